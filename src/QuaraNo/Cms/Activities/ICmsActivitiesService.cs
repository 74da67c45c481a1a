namespace QuaraNo.Cms.Activities
{
    public interface ICmsActivitiesService
    {
        /// <summary>
        /// The label of the activity type, from its ActivityLabel attribute.
        /// </summary>
        string GetActivityLabel<T>();

        /// <summary>
        /// The stored activity with that stream id, or null when there is none of that type.
        /// </summary>
        T FetchById<T>(uint? id) where T : class, IActivity;
    }
}
