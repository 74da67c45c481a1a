namespace QuaraNo.Cms.Activities
{
    /// <summary>
    /// Work run in the background by the task helper; true when it succeeded.
    /// </summary>
    public interface ActivityTask
    {
        string TaskID { get; set; }

        bool ExecuteTask(CmsRequestContext requestContext);
    }
}
