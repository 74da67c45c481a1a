using System.Reflection;

namespace QuaraNo.Common.Lucene
{
    /// <summary>
    /// Base of the search models. A result gets its relevance in the model's own Score property
    /// (float or float?), when it declares one.
    /// </summary>
    public abstract class LuceneScoreModel
    {
        public virtual void SetScore(float score)
        {
            var property = GetType().GetProperty("Score", BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
                return;
            if (property.PropertyType == typeof(float) || property.PropertyType == typeof(float?))
                property.SetValue(this, score);
        }
    }
}
