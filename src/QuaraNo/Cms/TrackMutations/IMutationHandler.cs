namespace QuaraNo.Cms.TrackMutations
{
    /// <summary>
    /// Receives the recorded changes of one entity type, e.g. to keep a search index in step.
    /// </summary>
    public interface IMutationHandler
    {
        /// <summary>
        /// The source (entity type) whose mutations this handler takes.
        /// </summary>
        uint FkSource { get; }

        /// <summary>
        /// False when the mutation is not for this handler.
        /// </summary>
        bool HandleMutation(CmsRequestContext requestContext, TrackMutationModel mutation);

        /// <summary>
        /// Rebuilds everything the handler keeps (e.g. the whole index) from the stored data.
        /// </summary>
        bool RecreateFull(CmsRequestContext requestContext);
    }
}
