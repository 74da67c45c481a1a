/*
 * Builds the portal's buttons: an anchor with the fancyButton class that holds an icon element and
 * a span with the text. The overload that takes only an icon code picks the id and text the
 * scripts expect and passes them to the general overload. That overload gets its icon from Icon,
 * which turns the code into an icon-font class through IconName.
 */
using System;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace QuaraNo.Cms.Html
{
    public static class FancyButtonExtensions
    {
        /// <summary>
        /// A standard button; its id is the one the scripts bind (Save: bttnSave, SaveChanges:
        /// bttnUpdate, Cancel: bttnClose, others bttn + the icon name).
        /// </summary>
        public static IHtmlContent FancyButton(this IHtmlHelper htmlHelper, FancyButtonIcon icon)
        {
            // The enum's ToString gives the member name, so Login gives id "bttnLogin" with text
            // "Login", and INFO gives "bttnINFO" with text "INFO".
            return icon switch
            {
                FancyButtonIcon.Save => htmlHelper.FancyButton("bttnSave", "Save", icon),
                FancyButtonIcon.SaveChanges => htmlHelper.FancyButton("bttnUpdate", "Save changes", icon),
                FancyButtonIcon.Cancel => htmlHelper.FancyButton("bttnClose", "Cancel", icon),
                _ => htmlHelper.FancyButton("bttn" + icon, icon.ToString(), icon),
            };
        }

        /// <summary>
        /// The cssClass is added after fancyButton; a null or empty value adds no class.
        /// </summary>
        public static IHtmlContent FancyButton(this IHtmlHelper htmlHelper, string id, string text, FancyButtonIcon icon, string cssClass = null)
        {
            var a = new TagBuilder("a");
            a.Attributes["href"] = "#";
            a.Attributes["id"] = id;
            // The text is the tooltip as well as the visible label. The title attribute is encoded
            // when written.
            a.Attributes["title"] = text;
            a.AddCssClass("fancyButton");
            if (!string.IsNullOrEmpty(cssClass)) a.AddCssClass(cssClass);
            a.InnerHtml.AppendHtml(Icon(icon));
            var span = new TagBuilder("span");
            // Append encodes the text as plain text, and a null text leaves an empty span.
            span.InnerHtml.Append(text ?? "");
            a.InnerHtml.AppendHtml(span);
            return a;
        }

        /// <summary>
        /// The icon element of an icon code (SiteNode.Icon holds the number).
        /// </summary>
        public static IHtmlContent Icon(FancyButtonIcon icon)
        {
            var i = new TagBuilder("i");
            // For example, Home gives the class "icon-home".
            i.AddCssClass("icon-" + IconName(icon));
            return i;
        }

        /// <summary>
        /// The name in the portal's icon font (the icon-* classes the markup also uses).
        /// </summary>
        public static string IconName(FancyButtonIcon icon)
        {
            // Check, Save and SaveChanges all show "ok". A number cast to the enum that has no arm
            // here gets "circle".
            return icon switch
            {
                FancyButtonIcon.Add => "plus",
                FancyButtonIcon.Cancel => "cancel",
                FancyButtonIcon.Check or FancyButtonIcon.Save or FancyButtonIcon.SaveChanges => "ok",
                FancyButtonIcon.Erase => "trash",
                FancyButtonIcon.CleanSolid => "recycle",
                FancyButtonIcon.Login => "login",
                FancyButtonIcon.Logout => "off",
                FancyButtonIcon.Users => "users",
                FancyButtonIcon.Bundle => "box",
                FancyButtonIcon.Boardgame => "th",
                FancyButtonIcon.ErrorBroken => "attention",
                FancyButtonIcon.INFO => "info",
                FancyButtonIcon.Home => "home",
                FancyButtonIcon.Dashboard => "gauge",
                _ => "circle",
            };
        }
    }
}
