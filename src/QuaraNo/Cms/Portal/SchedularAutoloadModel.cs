/*
 * Declares an AutoloadModel subtype that adds no members of its own.
 */
namespace QuaraNo.Cms.Portal
{
    public class SchedularAutoloadModel : AutoloadModel
    {
        public SchedularAutoloadModel()
        {
        }
    }
}
