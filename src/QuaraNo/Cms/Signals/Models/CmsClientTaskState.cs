namespace QuaraNo.Cms.Signals.Models
{
    /// <summary>
    /// The State of a CmsClientTaskResult; Done and Error end the stream.
    /// </summary>
    public enum CmsClientTaskState
    {
        Started,
        Processing,
        Done,
        Error
    }
}
