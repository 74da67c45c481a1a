using System;

namespace QuaraNo.Cms.Activities
{
    /// <summary>
    /// The label under which an activity type is stored; one activity row per label.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActivityLabelAttribute : Attribute
    {
        public ActivityLabelAttribute(string label)
        {
            Label = label;
        }

        public string Label { get; }
    }
}
