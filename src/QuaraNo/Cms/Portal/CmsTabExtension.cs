namespace QuaraNo.Cms.Portal
{
    /// <summary>
    /// An extra tab: its label, the action that loads its data, and the form (a view) it shows
    /// under a reference name. Serialized with the names the tab script reads.
    /// </summary>
    public class CmsTabExtension
    {
        [System.Text.Json.Serialization.JsonPropertyName("label"), Newtonsoft.Json.JsonProperty("label")]
        public string Label { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("trackChanges"), Newtonsoft.Json.JsonProperty("trackChanges")]
        public bool TrackChanges { get; set; } = true;

        [System.Text.Json.Serialization.JsonPropertyName("urlDetails"), Newtonsoft.Json.JsonProperty("urlDetails")]
        public string UrlDetails { get; set; }

        /// <summary>
        /// The name the form is registered under (registerForm) and resolved by.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("reference"), Newtonsoft.Json.JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// The path of the form's view.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore, Newtonsoft.Json.JsonIgnore]
        public string ViewPath { get; set; }
    }
}
