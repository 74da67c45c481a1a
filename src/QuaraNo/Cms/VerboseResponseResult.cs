using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace QuaraNo.Cms
{
    /// <summary>
    /// The JSON answer of an AJAX action: Succes, the Data, an Error (with per-field errors in
    /// Errors), a Message, a Redirect, the FormID of the form to show and extra FormData.
    /// </summary>
    public class VerboseResponseResult
    {
        public bool Succes { get; set; }
        public object Data { get; set; }
        public string Error { get; set; }

        /// <summary>
        /// Field name to its error messages; null without field errors.
        /// </summary>
        public Dictionary<string, List<string>> Errors { get; set; }

        public string Message { get; set; }
        public string Redirect { get; set; }
        public string FormID { get; set; }
        public object FormData { get; set; }

        /// <summary>
        /// Takes the errors of an invalid model state; the first one becomes Error.
        /// </summary>
        public virtual VerboseResponseResult SetError(ModelStateDictionary modelState)
        {
            Succes = false;
            if (modelState == null)
            {
                return this;
            }

            foreach (var entry in modelState.Where(e => e.Value != null && e.Value.Errors.Count > 0))
            {
                foreach (var error in entry.Value.Errors)
                {
                    var message = !string.IsNullOrEmpty(error.ErrorMessage) ? error.ErrorMessage : error.Exception?.Message;
                    AddError(entry.Key, message);
                }
            }

            return this;
        }

        public virtual VerboseResponseResult SetError(string error)
        {
            Succes = false;
            Error = error;

            return this;
        }

        public virtual VerboseResponseResult SetError(string field, string error)
        {
            Succes = false;
            AddError(field, error);

            return this;
        }

        protected void AddError(string field, string message)
        {
            Errors ??= new Dictionary<string, List<string>>();
            field ??= string.Empty;
            if (!Errors.TryGetValue(field, out var list))
            {
                Errors[field] = list = new List<string>();
            }
            list.Add(message);
            Error ??= message;
        }
    }

    /// <summary>
    /// A response whose Data is typed.
    /// </summary>
    public class VerboseResponseResult<T> : VerboseResponseResult
    {
        // Written through the base property, so the JSON holds the whole runtime object, not only T's members.
        [System.Text.Json.Serialization.JsonIgnore]
        public new T Data
        {
            get { return base.Data is T value ? value : default; }
            set { base.Data = value; }
        }
    }
}
