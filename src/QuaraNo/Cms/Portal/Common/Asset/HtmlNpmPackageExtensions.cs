/*
 * Lets a view ask for a known npm package script. Only Sortable is mapped, and it adds its
 * minified file to the page's script container; any other value adds nothing.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.Portal.Common.Asset
{
  public static class HtmlNpmPackageExtensions
  {
    public static HtmlString RequiresScript(this IHtmlHelper htmlHelper, NpmPackage script)
    {
      switch (script)
      {
        case NpmPackage.Sortable:
          htmlHelper.ScriptContainer().Add("~/Asset/script/sortable.min.js");
          break;
      }

      // Returning null means a Razor expression calling this renders no output.
      return null;
    }
  }
}
