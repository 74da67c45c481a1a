/*
 * Renders the portal log page by writing the output of three RequiresScript calls, then a wrapper
 * div carrying a per-request unique client id, with a filter placeholder and an empty overview
 * list. An inline script, run through the ScriptTagHelper, finds that div by the same id once the
 * DOM is ready. It replaces the placeholder with a dynamic filter form. When that form raises its
 * load event, the script attaches load-more filtering and an auto-load-more table fed by
 * CmsLoggingController.LogOverview. The id local is the only link between the markup and the
 * script, so it must be written into both.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsLogging_Log), @"mvc.1.0.view", @"/Portal/Views/CmsLogging/Log.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    #nullable restore
    using System.Collections.Concurrent;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq.Expressions;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.Sockets;
    using System.Runtime.Loader;
    using System.Text.Encodings.Web;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Diagnostics;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Http.Extensions;
    using Microsoft.AspNetCore.Http.Features;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Hosting;
    using Microsoft.Extensions.Logging;
    using Microsoft.Extensions.Primitives;
    using Newtonsoft.Json;
    using QuaraNo.Common;
    using QuaraNo.Common.IO;
    using QuaraNo.Common.Caching;
    using QuaraNo.Common.Extensions;
    using QuaraNo.Common.Formatting;
    using QuaraNo.Common.Imaging;
    using QuaraNo.Common.ImageMagick;
    using QuaraNo.Common.Lucene;
    using QuaraNo.Common.Mail;
    using QuaraNo.Common.Schedular;
    using QuaraNo.Common.Threading;
    using QuaraNo.Common.Validation;
    using QuaraNo.Cms;
    using QuaraNo.Cms.Lucene;
    using QuaraNo.Cms.Portal.Controllers;
    using QuaraNo.Cms.Portal.Logging;
    using QuaraNo.Cms.Html;
    using QuaraNo.Cms.MonitorExecution;
    using QuaraNo.Cms.Signals;
    using QuaraNo.Cms.Validation;
    using QuaraNo.Orm;
    #line hidden
    #nullable disable
    #nullable restore
    /// <summary>
    /// Sha256 checksums of the log view and the view-imports file that this class is bound to; the
    /// hex values are opaque and must not be edited by hand.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"2996024aa00e7c161cad1a132549cc4b93762488fa653a2e93275266722b72f6", @"/Portal/Views/CmsLogging/Log.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsLogging/Log.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Portal_Views_CmsLogging_Log : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Portal.Logging.LogDataModel>
    {
        /// <summary>
        /// Holds the context of the script element between Begin and End; End hands back the
        /// enclosing context, which is null here because no tag helper is nested.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext = null;
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private string __tagHelperStringValueBuffer = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created lazily on first use, bound to StartTagHelperWritingScope and
        /// EndTagHelperWritingScope so that the script body is buffered into the tag helper output
        /// instead of going straight to the page.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Set by CreateTagHelper inside ExecuteAsync on each render, so an instance never carries
        /// state from one request to the next.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page strictly in document order: script requirements first, then the markup,
        /// then the script element; any reordering changes the emitted HTML.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (3, 10)-(3, 70) 16 "/Portal/Views/CmsLogging/Log.cshtml"
// Each RequiresScript result is written to the output before any markup; the three calls name the
// filtering, bars-filtering and log-page client scripts.
Write(Html.RequiresScript(QuaraNo.Cms.eClientScript.FORMS_AUTOLOAD_MORE_FILTERING));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line (4, 10)-(4, 81) 17 "/Portal/Views/CmsLogging/Log.cshtml"
Write(Html.RequiresScript(QuaraNo.Cms.eClientScript.BARS_FORMS_AUTOLOAD_MORE_FILTERING));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line (5, 10)-(5, 67) 18 "/Portal/Views/CmsLogging/Log.cshtml"
Write(Html.RequiresScript(QuaraNo.Cms.eClientScript.CMS_LOGGING_LOG));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line (6, 3)-(6, 49) 19 "/Portal/Views/CmsLogging/Log.cshtml"
// One id per render keeps the jQuery selector div#id pointing at this instance even if several
// widgets share a page.
var id = RequestContext.UniqueClientId();

#line default
#line hidden
#nullable disable
            WriteLiteral("<div");
            // Opens the id attribute with one value part; the numbers are positions in Log.cshtml,
            // not values that reach the HTML.
            BeginWriteAttribute("id", " id=\"", 215, "\"", 223, 1);
#nullable restore
#line (7, 15)-(7, 17) 20 "/Portal/Views/CmsLogging/Log.cshtml"
// The false flag marks id as a non-literal value, so it is HTML-encoded as it is written into the
// attribute.
WriteAttributeValue("", 220, id, 220, 3, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // div.filter is only a placeholder that the script swaps for the filter form;
            // ul.overview is the list that both the filter and the auto-load table target.
            WriteLiteral(">\n    <div class=\"filter\"></div>\n\n    <div class=\"container\">\n        <ul class=\"overview\"></ul>\n    </div>\n\n    ");
            // The async lambda does not run here; it writes the inline JavaScript only when the
            // tag helper content is requested further down.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "2996024aa00e7c161cad1a132549cc4b93762488fa653a2e93275266722b72f614752", async() => {
                WriteLiteral("\n        \"use strict\";\n        \n        $(function() {\n            var $div = $(\"div#");
#nullable restore
#line (17, 32)-(17, 34) 28 "/Portal/Views/CmsLogging/Log.cshtml"
// Must match the value written into the div's id attribute above, or $div is empty and nothing is
// wired.
Write(id);

#line default
#line hidden
#nullable disable
                WriteLiteral(@""");
            var $divFilter = $div.find(""div.filter"");
            var $ul = $div.find(""ul.overview"");
            var logFilterForm = ");
#nullable restore
#line (20, 32)-(20, 148) 31 "/Portal/Views/CmsLogging/Log.cshtml"
// The filter form is written as a JavaScript expression assigned to logFilterForm; the script then
// calls create on it, with the filter model LogAutoloadFilterModel.
Write(Html.DynamicForm<QuaraNo.Cms.Portal.Logging.LogAutoloadModel.LogAutoloadFilterModel>("~/Portal/Views/CmsLogging/Forms/LogFilter.cshtml"));

#line default
#line hidden
#nullable disable
                // The load handler stops the event from bubbling and then attaches
                // autoLoadMoreFilter to $ul, with #bttnFilter inside the form as the search
                // button.
                WriteLiteral(";\n            \n            $divFilter.replaceWith(\n                logFilterForm.create({\n                    events: {\n                        load: function(event) {\n                            event.preventDefault();\n                            event.stopPropagation();\n                            \n                            var $form = $(this);\n                            $form.autoLoadMoreFilter({\n                                element: $ul,\n                                searchButton: $form.find(\"#bttnFilter\")\n                            });\n\n                            ");
#nullable restore
#line (35, 29)-(43, 224) 46 "/Portal/Views/CmsLogging/Log.cshtml"
// The template emits the literal $ul, so the table is bound to the same list the filter drives.
// Rows are keyed by Id, use the table layout and load from the LogOverview action URL, where null
// only serves to build that URL. The column sizes 15, 15 and 70 add up to 100; Date and Category
// also get a fixed 125px.
Write(Html.AutoLoadMoreForm<LogDataModel>(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => {
    PushWriter(__razor_template_writer);
    WriteLiteral("$ul");
    PopWriter();
}
))
									.SetUniqueField(m => m.Id)
                                    .SetLayout(AutoloadMoreLayout.TABLE)
                                    .Action<CmsLoggingController>(Url, c => c.LogOverview(null))
                                    .AddTemplate(d => d.DateCreated, "Date", 15, "datetime", null, null, null, null, null, false, "125px")
									.AddTemplate(d => d.Category, "Category", 15, null, null, null, null, null, null, false, "125px")
									.AddTemplate(d => d.Log, "Log", 70, null, null, null, null, null, null, false, null)
                                    .Form("~/Portal/Views/CmsLogging/Forms/LogDetails.cshtml")
                                    .Render());

#line default
#line hidden
#nullable disable
                // Closes the load handler, the events object, the create call and the ready
                // callback, in that order.
                WriteLiteral("; \n                        }\n                    }\n                }));\n        });\n    ");
            }
            );
            // Type is copied from the shared static attribute, and the same attribute is added to
            // the context, so the output keeps type="text/javascript".
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            // If the helper leaves the content untouched, SetOutputContentAsync runs the body
            // lambda to fill it, so the script text appears only after this point.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Must pair with Begin above; skipping it leaves the scope manager on the script
            // element for the rest of the page.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n</div>\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The view activator sets these injected properties before ExecuteAsync runs, and default!
        /// applies only until then. RequestContext supplies the unique id and Url builds the
        /// LogOverview address.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<QuaraNo.Cms.Portal.Logging.LogDataModel> Html { get; private set; } = default!;
        /// <summary>
        /// Runs the tag helpers of the script element during RunAsync.
        /// </summary>
        global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
