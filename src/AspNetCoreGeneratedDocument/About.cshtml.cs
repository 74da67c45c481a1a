/*
 * Renders a diagnostics page as one form of grouped label/value rows, covering runtime, version,
 * session, settings, image tooling, the current request, cookies, storage paths, maintenance
 * schedule, request headers and known caches. ExecuteAsync first pulls helpers and services out of
 * RequestContext into locals, then writes the markup top to bottom, and several groups or rows
 * appear only when their data is present. The whole form is a tag-helper scope. When the cache
 * list is not empty, a nested script scope adds a Clear caches button wired to an AJAX call. Every
 * Begin on the scope manager is paired with an End, which restores the enclosing execution
 * context.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_Cms_About), @"mvc.1.0.view", @"/Portal/Views/Cms/About.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.Extensions.Configuration;
    using global::Microsoft.Extensions.DependencyInjection;
    using global::Microsoft.Extensions.Hosting;
    using global::Microsoft.Extensions.Logging;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.Routing;
    using global::QuaraNo.Cms;
    using global::QuaraNo.Cms.Html;
    
    #line default
    #line hidden
    #line 4 "/Portal/Views/_ViewImports.cshtml"
    using global::QuaraNo.Cms.Portal;
    
    #line default
    #line hidden
    #line 2 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Cms.Browser;
    
    #line default
    #line hidden
    #line 1 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Cms.Common;
    
    #line default
    #line hidden
    #line 3 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Cms.Common.Maintenance;
    
    #line default
    #line hidden
    #line 7 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Cms.Instance;
    
    #line default
    #line hidden
    #line 11 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Cms.Media;
    
    #line default
    #line hidden
    #line 4 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Cms.Portal.Controllers;
    
    #line default
    #line hidden
    #line 13 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Cms.Threading;
    
    #line default
    #line hidden
    #line 16 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Common.Caching;
    
    #line default
    #line hidden
    #line 19 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Common.Imaging;
    
    #line default
    #line hidden
    #line 20 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Common.ImageMagick;
    
    #line default
    #line hidden
    #line 21 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Common.IO;
    
    #line default
    #line hidden
    #line 24 "/Portal/Views/Cms/About.cshtml"
    using global::QuaraNo.Common.Schedular;

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Each checksum attribute records a SHA256 of one markup source, this view and its imports, so
    /// the hosting layer can tell when a source no longer matches what this class renders.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"5e0ff0946c19ab7eca05ba8684083165024dd296184210fe21072af4b59f1218", @"/Portal/Views/Cms/About.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/Cms/About.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Portal_Views_Cms_About : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// Holds the context of whichever tag-helper element is being rendered. It is reassigned by
        /// each Begin and End on the scope manager, so after the nested script ends it points back
        /// at the form.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Scratch buffer for rendering tag-helper attribute values. Nothing in this page writes to
        /// it.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the lazily created scope manager. It stays null until the first
        /// tag-helper element begins.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Returns the shared scope manager, creating it on first use so pages without tag helpers
        /// never allocate one.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    // The two writing-scope delegates let the manager redirect output into a
                    // buffer while a tag helper's child content is rendered, instead of writing
                    // straight to the response.
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Created fresh for the form element on each render and attached to the form's execution
        /// context below.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        /// <summary>
        /// Created for the script element inside the Known caches group, so it exists only when
        /// that group is rendered.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Builds the whole page in document order. The locals set up first are read by rows much
        /// further down, so the setup block must stay ahead of the markup that uses them.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#nullable restore
#line 37 "/Portal/Views/Cms/About.cshtml"
// Writes what Html.RequiresScript returns for the modal-box and editor script entries ahead of the
// page markup, with a newline literal after each.
Write(Html.RequiresScript(eClientScript.JqueryModalBox));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 38 "/Portal/Views/Cms/About.cshtml"
Write(Html.RequiresScript(eClientScript.JqueryEditor));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 1 "/Portal/Views/Cms/About.cshtml"
  
    // This id becomes the outer div's id and is used again in the button script's selector, so the
    // script only finds the Clear caches button inside this rendering of the view.
    var id = UniqueClientIdHtmlHelper.UniqueClientId(RequestContext);
    // Settings object read later for the temporary upload thumbnail size row.
    var settings = RequestContext.Settings();

    // The as-cast yields null when RequestContext is not an online context. The Uri and Referer
    // calls below dereference onlineRequest directly, so rendering this page requires an online
    // request context.
    QuaraNo.Cms.CmsOnlineRequestContext? onlineRequest = RequestContext as QuaraNo.Cms.CmsOnlineRequestContext;

    // Browser info
    CmsBrowserInfo ua = QuaraNo.Cms.Portal.HtmlExtensions.GetBrowserInfo(RequestContext);

    // Resolved from the request's services. Supplies the instance GUID, hostname, id and startup
    // rows.
    ICmsInstance instance = RequestContext.GetService<ICmsInstance>();

    // Each step is null-conditional, so request is null when the view context or HTTP context is
    // missing, and the Useragent/IP block below is then skipped.
    HttpRequest request = Html.ViewContext?.HttpContext?.Request;

    // Obtained here but not written by any row of the page.
    MediaHelper mediaHelper = RequestContext.MediaHelper();
    // Only read inside the Windows-only rows, for the Cygwin path and whether the file command is
    // available.
    QuaraNo.Common.Mimetypes.MimetypeDetectionHelper? mimetypeDetectionHelper = RequestContext.MimetypeDetectionHelper();

    // The request URL is shown as-is in the Url row. The referer is nullable, and a null value
    // renders as an empty cell because Write outputs nothing for null.
    Uri requestUri = onlineRequest.Request.Uri();
    Uri? requestReferer = onlineRequest.Request.Referer();

    // Supplies the httpOnly and secure flags for the Cookies group.
    var cookieInfo = AboutHelper.GetCookieSettings(RequestContext);

    // Drives both whether the Known caches group appears and which names it lists.
    var cacheObjects = RequestContext.GetService<ICacheControlService>().GetCacheControlTypes();


#line default
#line hidden
#nullable disable
            // Outer wrapper whose id attribute is built from the unique client id computed above.
            WriteLiteral("<div");
            // Opens the id attribute with its prefix and suffix quotes. The final 1 says exactly
            // one value part follows before EndWriteAttribute closes it.
            BeginWriteAttribute("id", " id=\"", 1077, "\"", 1085, 1);
#nullable restore
#line 39 "/Portal/Views/Cms/About.cshtml"
// Passes false for the literal flag, so the id value is HTML-encoded as it is written into the
// attribute.
WriteAttributeValue("", 1082, id, 1082, 3, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The container div opens here, and both divs close only after the form scope ends at
            // the very bottom.
            WriteLiteral(">\n    <div class=\"container\">\n        ");
            // Starts the form tag-helper scope. The async lambda holds every group of the page and
            // runs when the form's content is requested after the tag helpers run.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5e0ff0946c19ab7eca05ba8684083165024dd296184210fe21072af4b59f121815295", async() => {
                // First group, Runtime. Each row follows the same pattern: a label, then the value
                // inside a span with class control.
                WriteLiteral("\n            <ul class=\"form\">\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Runtime</h2></li>\n                        <li><label>AppID</label><span><span class=\"control\">");
#nullable restore
#line 44 "/Portal/Views/Cms/About.cshtml"
                                                                        // applicationInfo is an injected property, filled
                                                                        // before ExecuteAsync runs, and feeds the Runtime,
                                                                        // Version, Settings and Storage groups.
                                                                        Write(applicationInfo.AppID);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Culture</label><span><span class=\"control\">");
#nullable restore
#line 45 "/Portal/Views/Cms/About.cshtml"
                                                                         // Culture() is called again for the timezone row,
                                                                         // and both rows read from the value it returns at
                                                                         // the time of each call.
                                                                         Write(RequestContext.Culture().Current);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Timezone</label><span><span class=\"control\">");
#nullable restore
#line 46 "/Portal/Views/Cms/About.cshtml"
                                                                          Write(RequestContext.Culture().TimeZoneName);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Now</label><span><span class=\"control\">");
#nullable restore
#line 47 "/Portal/Views/Cms/About.cshtml"
                                                                // Now is shown in UTC, beside the server's local
                                                                // time in the row below.
                                                                Write(DateTime.UtcNow);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Now localtime</label><span><span class=\"control\">");
#nullable restore
#line 48 "/Portal/Views/Cms/About.cshtml"
                                                                         // Server local time, shown beside the UTC row above
                                                                         // for comparison.
                                                                         Write(DateTime.Now.ToLocalTime());

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Instance GUID</label><span><span class=\"control\">");
#nullable restore
#line 49 "/Portal/Views/Cms/About.cshtml"
                                                                         // The instance rows come from the ICmsInstance
                                                                         // resolved during setup.
                                                                         Write(instance.Current);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Instance hostname</label><span><span class=\"control\">");
#nullable restore
#line 50 "/Portal/Views/Cms/About.cshtml"
                                                                            Write(instance.Hostname);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Instance id</label><span><span class=\"control\">");
#nullable restore
#line 51 "/Portal/Views/Cms/About.cshtml"
                                                                      Write(instance.Id);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Instance startup</label><span><span class=\"control\">");
#nullable restore
#line 52 "/Portal/Views/Cms/About.cshtml"
                                                                         Write(instance.Startup);

#line default
#line hidden
#nullable disable
                // Closes the Runtime group and opens Version with its Branch row.
                WriteLiteral("</span></span></li>\n                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Version</h2></li>\n                        <li><label>Branch</label><span><span class=\"control\">");
#nullable restore
#line 58 "/Portal/Views/Cms/About.cshtml"
                                                                    Write(applicationInfo.Branch);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Commit</label><span><span class=\"control\">");
#nullable restore
#line 59 "/Portal/Views/Cms/About.cshtml"
                                                                    Write(applicationInfo.Commit);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Version</label><span><span class=\"control\">");
#nullable restore
#line 60 "/Portal/Views/Cms/About.cshtml"
                                                                    Write(applicationInfo.Version);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>RuntimeHash</label><span><span class=\"control\">");
#nullable restore
#line 61 "/Portal/Views/Cms/About.cshtml"
                                                                        Write(applicationInfo.RuntimeHash);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>OS</label><span><span class=\"control\">");
#nullable restore
#line 62 "/Portal/Views/Cms/About.cshtml"
                                                     // Written in the Version group even though it is not
                                                     // part of applicationInfo. The same value selects
                                                     // the Windows-only rows further down.
                                                     Write(OS.Current);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Profile</label><span><span class=\"control\">");
#nullable restore
#line 63 "/Portal/Views/Cms/About.cshtml"
                                                       Write(applicationInfo.ApplicationProfile);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Portal version</label><span><span class=\"control\">");
#nullable restore
#line 64 "/Portal/Views/Cms/About.cshtml"
                                                             // Reads the version of the assembly that defines
                                                             // PortalStartupBase. The null-conditional means a
                                                             // missing name writes nothing rather than throwing.
                                                             Write(typeof(PortalStartupBase).Assembly.GetName()?.Version);

#line default
#line hidden
#nullable disable
                // Session group. Every row reads the injected SettingsHelper rather than
                // per-request data.
                WriteLiteral("</span></span></li>\n                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Session</h2></li>\n                        <li><label>SessionCookieID</label><span><span class=\"control\">");
#nullable restore
#line 70 "/Portal/Views/Cms/About.cshtml"
                                                                   Write(SettingsHelper.SessionCookieID);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>SessionCookiePrefix</label><span><span class=\"control\">");
#nullable restore
#line 71 "/Portal/Views/Cms/About.cshtml"
                                                                     Write(SettingsHelper.SessionCookiePrefix);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>SessionTimeout</label><span><span class=\"control\">");
#nullable restore
#line 72 "/Portal/Views/Cms/About.cshtml"
                                                                   // The unit text in the next literal is appended
                                                                   // after the raw number, for example 1200 renders as
                                                                   // 1200 seconds.
                                                                   Write(SettingsHelper.SessionTimeout);

#line default
#line hidden
#nullable disable
                WriteLiteral(" seconds</span></span></li>\n                        <li><label>SessionExpireRestoreTimeout</label><span><span class=\"control\">");
#nullable restore
#line 73 "/Portal/Views/Cms/About.cshtml"
                                                                                          Write(SettingsHelper.SessionExpireRestoreTimeout);

#line default
#line hidden
#nullable disable
                WriteLiteral(" seconds</span></span></li>\n                        <li><label>SessionAutoRestore</label><span><span class=\"control\">");
#nullable restore
#line 74 "/Portal/Views/Cms/About.cshtml"
                                                                     Write(SettingsHelper.SessionAutoRestore);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Settings</h2></li>\n                        <li><label>Maximum request</label><span><span class=\"control\">");
#nullable restore
#line 80 "/Portal/Views/Cms/About.cshtml"
                                                                        // Shows the value returned by MaxRequestSize,
                                                                        // followed by a literal bytes suffix.
                                                                        Write(RequestContext.MaxRequestSize());

#line default
#line hidden
#nullable disable
                WriteLiteral(" bytes</span></span></li>\n                        <li><label>Temp. upload thumbnail</label><span><span class=\"control\">");
#nullable restore
#line 81 "/Portal/Views/Cms/About.cshtml"
                                                                                Write(settings.TemporaryUploadThumbnailSize);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Threads allowed</label><span><span class=\"control\">");
#nullable restore
#line 82 "/Portal/Views/Cms/About.cshtml"
                                                                          // Last row of the Settings group that is always
                                                                          // shown; the following rows depend on the operating
                                                                          // system.
                                                                          Write(applicationInfo.AllowThreads);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 83 "/Portal/Views/Cms/About.cshtml"
                         // The Cygwin path and file command rows exist only on Windows. On any
                         // other OS the Settings group ends after Threads allowed.
                         if (OS.Current == OS.RunningOS.Windows)
                        {

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <li><label>Cygwin path</label><span><span class=\"control\">");
#nullable restore
#line 85 "/Portal/Views/Cms/About.cshtml"
                                                                                // mimetypeDetectionHelper is declared nullable and
                                                                                // is dereferenced here with no check.
                                                                                Write(mimetypeDetectionHelper.FileCommand.WindowsCygwinBinPathStorage);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>File command available</label><span><span class=\"control\">");
#nullable restore
#line 86 "/Portal/Views/Cms/About.cshtml"
                                                                                     Write(mimetypeDetectionHelper.FileCommand.Available);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 87 "/Portal/Views/Cms/About.cshtml"
                        }

#line default
#line hidden
#nullable disable
                // Closes Settings and opens the Imagemagick group heading.
                WriteLiteral("                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Imagemagick</h2></li>\n");
#nullable restore
#line 92 "/Portal/Views/Cms/About.cshtml"
                         // The type pattern binds m only when the injected image helper is an
                         // ImageMagickHelper, and the full detail rows need Available to be true
                         // as well. A helper of another type, or an ImageMagickHelper with
                         // Available false, both fall to the single false row.
                         if (_imageConversionHelper is ImageMagickHelper m && m.Available)
                        {

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <li><label>available</label><span><span class=\"control\">");
#nullable restore
#line 94 "/Portal/Views/Cms/About.cshtml"
                                                                     // Available was true in the condition just above, so
                                                                     // this row shows the value that passed that check.
                                                                     Write(m.Available);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>Settings path</label><span><span class=\"control\">");
#nullable restore
#line 95 "/Portal/Views/Cms/About.cshtml"
                                                                         // Settings path and Timeout come from m.Settings,
                                                                         // while the other rows come from properties of m
                                                                         // itself.
                                                                         Write(m.Settings.ImageMagickPath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>UseMagick</label><span><span class=\"control\">");
#nullable restore
#line 96 "/Portal/Views/Cms/About.cshtml"
                                                                   Write(m.UseMagick);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>MogrifyPath</label><span><span class=\"control\">");
#nullable restore
#line 97 "/Portal/Views/Cms/About.cshtml"
                                                                    Write(m.MogrifyPath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>ConvertPath</label><span><span class=\"control\">");
#nullable restore
#line 98 "/Portal/Views/Cms/About.cshtml"
                                                                    Write(m.ConvertPath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>MagickPath</label><span><span class=\"control\">");
#nullable restore
#line 99 "/Portal/Views/Cms/About.cshtml"
                                                                   Write(m.MagickPath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>ColorSpace</label><span><span class=\"control\">");
#nullable restore
#line 100 "/Portal/Views/Cms/About.cshtml"
                                                                     Write(m.ColorSpace);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>Timeout</label><span><span class=\"control\">");
#nullable restore
#line 101 "/Portal/Views/Cms/About.cshtml"
                                                                  Write(m.Settings.ImageMagickTimeout);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 102 "/Portal/Views/Cms/About.cshtml"
                        }
                        else
                        {

#line default
#line hidden
#nullable disable
                // Fixed text rather than a value read from the helper, so the row reads false
                // whatever the reason the detail rows were skipped.
                WriteLiteral("                            <li><label>available</label><span><span class=\"control\">false</span></span></li>\n");
#nullable restore
#line 105 "/Portal/Views/Cms/About.cshtml"
                        }

#line default
#line hidden
#nullable disable
                // Request group, built from the online request context and the raw HTTP request.
                WriteLiteral("                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Request</h2></li>\n                        <li><label>Url</label><span><span class=\"control\">");
#nullable restore
#line 110 "/Portal/Views/Cms/About.cshtml"
                                                           Write(requestUri);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Hostname</label><span><span class=\"control\">");
#nullable restore
#line 111 "/Portal/Views/Cms/About.cshtml"
                                                              // GetHostname is called on the online request's
                                                              // Request, the same object that supplied the Url
                                                              // row.
                                                              Write(onlineRequest.Request.GetHostname());

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Referer</label><span><span class=\"control\">");
#nullable restore
#line 112 "/Portal/Views/Cms/About.cshtml"
                                                           Write(requestReferer);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 113 "/Portal/Views/Cms/About.cshtml"
                         // GetBrowserInfo may return null. The Browser row is then omitted instead
                         // of showing empty values.
                         if (ua != null)
                        {

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <li><label>Browser</label><span><span class=\"control\">");
#nullable restore
#line 115 "/Portal/Views/Cms/About.cshtml"
                                                              // Family and Version share one cell, separated by a
                                                              // slash, for example a family of Firefox and version
                                                              // 120 render as Firefox / 120.
                                                              Write(ua.Family);

#line default
#line hidden
#nullable disable
                WriteLiteral(" / ");
#nullable restore
#line 115 "/Portal/Views/Cms/About.cshtml"
                                               Write(ua.Version);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 116 "/Portal/Views/Cms/About.cshtml"
                        }

#line default
#line hidden
#nullable disable
#nullable restore
#line 117 "/Portal/Views/Cms/About.cshtml"
                         // Guards the rows that need the raw HTTP request. Without it the
                         // Useragent, IP and proxy rows are left out.
                         if (request != null)
                        {
                            // The result exposes both the address and a behindProxy flag, and both
                            // are written below from this one call.
                            var remoteIp = request.RemoteIPAddres();

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <li><label>Useragent</label><span><span class=\"control\">");
#nullable restore
#line 120 "/Portal/Views/Cms/About.cshtml"
                                                                 Write(request.UserAgent());

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>IP</label><span><span class=\"control\">");
#nullable restore
#line 121 "/Portal/Views/Cms/About.cshtml"
                                                        Write(remoteIp.address);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                            <li><label>Behind proxy</label><span><span class=\"control\">");
#nullable restore
#line 122 "/Portal/Views/Cms/About.cshtml"
                                                                  Write(remoteIp.behindProxy);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 123 "/Portal/Views/Cms/About.cshtml"
                        }

#line default
#line hidden
#nullable disable
                // Cookies group, reading the two flags returned by AboutHelper.GetCookieSettings
                // during setup.
                WriteLiteral("                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Cookies</h2></li>\n                        <li><label>Use httpOnly</label><span><span class=\"control\">");
#nullable restore
#line 128 "/Portal/Views/Cms/About.cshtml"
                                                                Write(cookieInfo.HttpOnlyCookies);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>Use secure</label><span><span class=\"control\">");
#nullable restore
#line 129 "/Portal/Views/Cms/About.cshtml"
                                                            Write(cookieInfo.UseSecureCookie);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Storage</h2></li>\n                        <li><label>ApplicationRootPath</label><span><span class=\"control\">");
#nullable restore
#line 134 "/Portal/Views/Cms/About.cshtml"
                                                                        // Storage group. All six paths come from
                                                                        // applicationInfo and are written unchanged.
                                                                        Write(applicationInfo.ApplicationRootPath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>WebRootPath</label><span><span class=\"control\">");
#nullable restore
#line 135 "/Portal/Views/Cms/About.cshtml"
                                                           Write(applicationInfo.WebRootPath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>PublicCachePath</label><span><span class=\"control\">");
#nullable restore
#line 136 "/Portal/Views/Cms/About.cshtml"
                                                              Write(applicationInfo.PublicCachePath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>PrivateStoragePath</label><span><span class=\"control\">");
#nullable restore
#line 137 "/Portal/Views/Cms/About.cshtml"
                                                                 Write(applicationInfo.PrivateStoragePath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>TemporaryUploadFilePath</label><span><span class=\"control\">");
#nullable restore
#line 138 "/Portal/Views/Cms/About.cshtml"
                                                                       Write(applicationInfo.TemporaryUploadFilePath);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n                        <li><label>AvatarPrivatePath</label><span><span class=\"control\">");
#nullable restore
#line 139 "/Portal/Views/Cms/About.cshtml"
                                                                  Write(applicationInfo.AvatarPrivatePath);

#line default
#line hidden
#nullable disable
                // Maintenance group. The three retention values come from the injected maintenance
                // settings and get a (days) suffix.
                WriteLiteral("</span></span></li>\n                    </ul>\n                </li>\n                \n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Maintenance</h2></li>\n                        <li><label>Cleanup sessions</label><span><span class=\"control\">");
#nullable restore
#line 146 "/Portal/Views/Cms/About.cshtml"
                                                                   Write(maintenance.DaysCleanupSessions);

#line default
#line hidden
#nullable disable
                WriteLiteral(" (days)</span></span></li>\n                        <li><label>Cleanup logs</label><span><span class=\"control\">");
#nullable restore
#line 147 "/Portal/Views/Cms/About.cshtml"
                                                               Write(maintenance.DaysCleanupLogs);

#line default
#line hidden
#nullable disable
                WriteLiteral(" (days)</span></span></li>\n                        <li><label>Cleanup requestLog</label><span><span class=\"control\">");
#nullable restore
#line 148 "/Portal/Views/Cms/About.cshtml"
                                                                   Write(maintenance.DaysCleanupRequestLog);

#line default
#line hidden
#nullable disable
                WriteLiteral(" (days)</span></span></li>\n");
#nullable restore
#line 149 "/Portal/Views/Cms/About.cshtml"
                        
                        // Looks up the scheduled instances of MaintenanceService. The
                        // null-conditional calls below make a null result yield null for both
                        // lastRun and scheduledTerm.
                        var instances = schedularService.HasInstances(typeof(MaintenanceService));
                        // lastRun is the latest LastRunOn across all returned instances.
                        var lastRun = instances?.Max(m=>m.LastRunOn);
                        // Orders by the term's integer value, largest first, and keeps that term,
                        // for example instances whose terms convert to 1 and 3 give the term that
                        // converts to 3. Any instance whose Term has no value would make .Value
                        // throw.
                        var scheduledTerm = instances?.OrderByDescending(m => (int)m.Term.Value)?.FirstOrDefault()?.Term;

#line default
#line hidden
#nullable disable
                WriteLiteral("                        <li><label>Scheduled</label><span><span class=\"control\">");
#nullable restore
#line 153 "/Portal/Views/Cms/About.cshtml"
                                                            // Written even when null, and a null term then shows
                                                            // as an empty Scheduled cell.
                                                            Write(scheduledTerm);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 154 "/Portal/Views/Cms/About.cshtml"
                         // The Last run row appears only when a scheduled term was found.
                         if (scheduledTerm != null)
                        {

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <li><label>Last run</label><span><span class=\"control\">");
#nullable restore
#line 156 "/Portal/Views/Cms/About.cshtml"
                                                               Write(lastRun);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 157 "/Portal/Views/Cms/About.cshtml"
                        }

#line default
#line hidden
#nullable disable
                // Headers group. Rows are written in the order the header collection enumerates.
                WriteLiteral("                    </ul>\n                </li>\n\n                <li class=\"group\">\n                    <ul>\n                        <li><h2>Headers</h2></li>\n\n");
#nullable restore
#line 164 "/Portal/Views/Cms/About.cshtml"
                         // Each header becomes one row, with the key as the label and its values
                         // passed to Combine with a semicolon separator.
                         foreach (var header in onlineRequest?.Request?.Headers)
                        {

#line default
#line hidden
#nullable disable
                WriteLiteral("                            <li><label>");
#nullable restore
#line 166 "/Portal/Views/Cms/About.cshtml"
                                                  Write(header.Key);

#line default
#line hidden
#nullable disable
                WriteLiteral("</label><span><span class=\"control\">");
#nullable restore
#line 166 "/Portal/Views/Cms/About.cshtml"
                                                                     Write(header.Value.Combine(";"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 167 "/Portal/Views/Cms/About.cshtml"
                        }

#line default
#line hidden
#nullable disable
                WriteLiteral("                    </ul>\n                </li>\n                \n");
#nullable restore
#line 170 "/Portal/Views/Cms/About.cshtml"
                 // When no cache-control types are returned, the whole Known caches group,
                 // including the Clear caches button and its script, is left out.
                 if (!cacheObjects.IsEmpty())
                {

#line default
#line hidden
#nullable disable
                WriteLiteral("                    <li class=\"group\">\n                        <ul>\n                            <li><h2>Known caches</h2></li>\n");
#nullable restore
#line 174 "/Portal/Views/Cms/About.cshtml"
                             // Lists each cache by its FullName, one row per entry, under an empty
                             // label.
                             foreach (var item in cacheObjects.Select(c=>c.FullName))
                            {

#line default
#line hidden
#nullable disable
                WriteLiteral("                                <li><label></label><span><span class=\"control\">");
#nullable restore
#line 176 "/Portal/Views/Cms/About.cshtml"
                                                                          Write(item);

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></span></li>\n");
#nullable restore
#line 177 "/Portal/Views/Cms/About.cshtml"
                            }

#line default
#line hidden
#nullable disable
                WriteLiteral("                        </ul>\n                        \n                        <div>\n                            ");
#nullable restore
#line 180 "/Portal/Views/Cms/About.cshtml"
                       // The button id bttnClearCaches must match the selector inside the script
                       // below, or the click handler binds to nothing.
                       Write(Html.FancyButton("bttnClearCaches", "Clear caches", FancyButtonIcon.Erase));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            \n                            ");
                // Begins a nested script scope inside the form's content. Its lambda holds the
                // jQuery handler that runs on document ready.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "5e0ff0946c19ab7eca05ba8684083165024dd296184210fe21072af4b59f121845945", async() => {
                    WriteLiteral("\n                                $(function () {\n                                    $(\"div#");
#nullable restore
#line 183 "/Portal/Views/Cms/About.cshtml"
                                         // Combining the outer div id with the button id limits
                                         // the click binding to this page's button.
                                         Write(id);

#line default
#line hidden
#nullable disable
                    WriteLiteral(" #bttnClearCaches\").setClick(function (event) {\n                                        app.ajax({\n                                            url: \"");
#nullable restore
#line 185 "/Portal/Views/Cms/About.cshtml"
                                              // The AJAX target is the URL built for the
                                              // ClearCaches action of CmsLoggingController.
                                              Write(Url.Action<CmsLoggingController>(c=>c.ClearCaches()));

#line default
#line hidden
#nullable disable
                    // On success a toast is shown. On failure the alert uses the response's Error
                    // text and falls back to the string written next.
                    WriteLiteral("\",\n                                            onSucces: function(response) {\n                                                app.toast(\"Cache forceUpdate called\");\n                                            },\n                                            onError: function(response) {\n                                                app.alertBox(\"Oops\", response.Error || \"");
#nullable restore
#line 189 "/Portal/Views/Cms/About.cshtml"
                                                                                            // Writing the fallback through Write HTML-encodes it
                                                                                            // before it lands inside the JavaScript string
                                                                                            // literal.
                                                                                            Write("UnknownError");

#line default
#line hidden
#nullable disable
                    WriteLiteral("\", \"");
#nullable restore
#line 189 "/Portal/Views/Cms/About.cshtml"
                                                                                                              Write(SweetAlertIcon.Error);

#line default
#line hidden
#nullable disable
                    WriteLiteral("\"); \n                                            }\n                                        });\n                        " +
"            })\n                                });\n                            ");
                }
                );
                // The script helper is attached to the nested context, so it runs for the script
                // element and not for the form.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                // The helper's Type property is set from the shared type attribute, and the
                // attribute is also recorded on the context so it appears in the output tag.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                // Runs every helper attached to the script context before any of its content is
                // produced.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // When no helper replaced the content, the body lambda is rendered as the script's
                // content.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // Ending the script scope restores the form's execution context. The form steps
                // below depend on this to attach to the right element.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                // Closes the button wrapper and the Known caches group item.
                WriteLiteral("\n                        </div>\n                    </li>\n");
#nullable restore
#line 198 "/Portal/Views/Cms/About.cshtml"
                }

#line default
#line hidden
#nullable disable
                // Last literal of the form's content, closing the outer list.
                WriteLiteral("            </ul>\n        ");
            }
            );
            // Attached to the form so that content queued for the end of the form is written
            // before the closing tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The class attribute is not bound to any helper property, so it is passed through
            // unchanged to the form tag.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Runs the form's helpers. As with the script, the body lambda is rendered only if no
            // helper modified the content.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends the outermost scope. Every Begin in this page has now been matched by an End.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the container and the outer div opened before the form.
            WriteLiteral("\n    </div>\n</div>\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Each property marked for injection is filled from the service container before
        /// ExecuteAsync runs, and default! only quiets the nullable warning until then.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.Common.CmsApplicationInfo applicationInfo { get; private set; } = default!;
        /// <summary>
        /// Queried once per render for the instances of MaintenanceService, which feed the
        /// Scheduled and Last run rows.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.Threading.iCmsSchedular schedularService { get; private set; } = default!;
        /// <summary>
        /// Supplies the three cleanup retention values shown in the Maintenance group.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.Common.Maintenance.MaintenanceSettings maintenance { get; private set; } = default!;
        /// <summary>
        /// Backs all five rows of the Session group.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.Common.CmsSettingsHelper SettingsHelper { get; private set; } = default!;
        /// <summary>
        /// Injected into the page, but no row reads it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Common.Mimetypes.MimetypeSettingsHelper mimetype { get; private set; } = default!;
        /// <summary>
        /// Only the ImageMagickHelper case gets detailed rows; any other implementation yields the
        /// single false row.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Common.Imaging.ImageConversionHelper _imageConversionHelper { get; private set; } = default!;
        /// <summary>
        /// Central source for culture, settings, services, media and mimetype helpers, and the
        /// online request cast during setup.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        /// <summary>
        /// Used to build the ClearCaches URL embedded in the button script.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Used for the script requirements at the top, the view context behind the raw request,
        /// and the Clear caches button.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        /// <summary>
        /// One runner per page instance. It executes the helpers attached to each execution
        /// context.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Static and shared by all renders. It supplies both the script helper's Type value and
        /// the type attribute written on the tag.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Shared class attribute for the form. Its value is already an HtmlString, so it is
        /// written without further encoding.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
