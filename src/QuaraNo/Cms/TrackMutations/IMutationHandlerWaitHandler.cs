namespace QuaraNo.Cms.TrackMutations
{
    public interface IMutationHandlerWaitHandler
    {
        /// <summary>
        /// Wakes the mutation handler after a save so the change is processed without waiting for
        /// its next cycle.
        /// </summary>
        void Set();
    }
}
