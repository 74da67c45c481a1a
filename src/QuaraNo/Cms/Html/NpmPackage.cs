/*
 * An enumeration of npm packages, with Sortable as its only member.
 */
namespace QuaraNo.Cms.Html
{
    public enum NpmPackage
    {
        Sortable,
    }
}
