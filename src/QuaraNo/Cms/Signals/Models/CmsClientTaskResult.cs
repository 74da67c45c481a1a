namespace QuaraNo.Cms.Signals.Models
{
    /// <summary>
    /// One message of a server-sent event stream: a response result with the task's state.
    /// </summary>
    public class CmsClientTaskResult : VerboseResponseResult
    {
        public string State { get; set; }
    }
}
