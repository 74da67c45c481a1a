using System;

namespace QuaraNo.Cms.Portal.Common
{
    /// <summary>
    /// The values the callback test form sends and gets back.
    /// </summary>
    public class CallbackTestsAjaxModel
    {
        public string Value { get; set; }
        public int? Counter { get; set; }
        public DateTime? Moment { get; set; }
    }
}
