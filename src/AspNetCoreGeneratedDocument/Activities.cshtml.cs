/*
 * Renders the activity log page for an ActivityLogModel. It declares the client scripts the page
 * needs, then writes a container div whose id is unique to the request. After the div comes a
 * script block that, once the document is ready, builds a filter form from a dynamic form
 * definition. When that form loads, the script wires an auto-loading list into the div's
 * ul.overview; the list's rows come from the CmsLoggingController ActivityOverview action. The
 * same id is written into both the div and the script's selector, so each rendered copy of the
 * script finds only its own markup.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsLogging_Activities), @"mvc.1.0.view", @"/Portal/Views/CmsLogging/Activities.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line 1 "/Portal/Views/_ViewImports.cshtml"
using System.Text.Json;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "/Portal/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "/Portal/Views/_ViewImports.cshtml"
using Microsoft.AspNetCore.Mvc.Rendering;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "/Portal/Views/_ViewImports.cshtml"
using QuaraNo.Cms;

#line default
#line hidden
#nullable disable
#nullable restore
#line 5 "/Portal/Views/_ViewImports.cshtml"
using QuaraNo.Cms.Html;

#line default
#line hidden
#nullable disable
#nullable restore
#line 6 "/Portal/Views/_ViewImports.cshtml"
using System.Linq.Expressions;

#line default
#line hidden
#nullable disable
#nullable restore
#line 7 "/Portal/Views/_ViewImports.cshtml"
using System.Text.Json.Serialization;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"20a75267235f7cac1603b1c979c33ae4e32f76448e59cb611eec917201ffb6bf", @"/Portal/Views/CmsLogging/Activities.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsLogging/Activities.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Portal_Views_CmsLogging_Activities : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Portal.Logging.ActivityLogModel>
    #nullable disable
    {
        /// <summary>
        /// Attribute type="text/javascript" for the script tag helper; it is static because it
        /// holds the same value on every render.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// Current tag helper context; Begin assigns it and End restores the enclosing one.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use and bound to the page's writing-scope methods, so tag helper bodies
        /// are buffered rather than written straight to the response.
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
        /// Set fresh for each render, once the script element's scope has begun.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Output is written strictly in order, and the div's id attribute must be written with the
        /// same id value that the script later uses in its selector.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 2 "/Portal/Views/CmsLogging/Activities.cshtml"
// The inline script further down calls jQuery plugins such as autoLoadMoreFilter and the dynamic
// form's create, so the script requirements are declared before any markup.
Write(Html.RequiresScript(eClientScript.JqueryAutoLoad));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 3 "/Portal/Views/CmsLogging/Activities.cshtml"
Write(Html.RequiresScript(eClientScript.DynamicForm));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 4 "/Portal/Views/CmsLogging/Activities.cshtml"
Write(Html.RequiresScript(eClientScript.JqueryForms));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 5 "/Portal/Views/CmsLogging/Activities.cshtml"
Write(Html.RequiresScript(eClientScript.JqueryUIDialog));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 8 "/Portal/Views/CmsLogging/Activities.cshtml"
  
    // Computed once per render and reused in two places: as the div's id and inside the jQuery
    // selector. Two copies of this view on one page therefore get distinct ids.
    var id = RequestContext.UniqueClientId();

#line default
#line hidden
#nullable disable
            WriteLiteral("<div");
            // The numbers are positions in the view source: 264 is the prefix offset, 272 is the
            // suffix offset, and 1 is the count of value parts.
            BeginWriteAttribute("id", " id=\"", 264, "\"", 272, 1);
#nullable restore
#line 9 "/Portal/Views/CmsLogging/Activities.cshtml"
// isLiteral is false, so id is written through the page's encoder rather than verbatim.
WriteAttributeValue("", 269, id, 269, 3, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // div.filter is only a placeholder that the form replaces at the end of the script.
            // ul.overview starts empty and is filled by the auto-load list.
            WriteLiteral(">\n    <div class=\"filter\"></div>\n\n    <div class=\"container\">\n        <ul class=\"overview\"></ul>\n    </div>\n\n    ");
            // The async lambda is the script element's body. It only runs when the tag helper
            // output asks for its content, which happens after RunAsync.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "20a75267235f7cac1603b1c979c33ae4e32f76448e59cb611eec917201ffb6bf15146", async() => {
                WriteLiteral("\n        $(function () {\n            var $div = $(\"div#");
#nullable restore
#line 21 "/Portal/Views/CmsLogging/Activities.cshtml"
            // Closes the selector string "div#<id>" so the script looks only inside this page's
            // container.
            Write(id);

#line default
#line hidden
#nullable disable
                WriteLiteral("\");\n            var $divFilter = $div.find(\"div.filter\");\n            var $ul = $div.find(\"ul.overview\");\n\n            var $form = ");
#nullable restore
#line 27 "/Portal/Views/CmsLogging/Activities.cshtml"
                // Emits the client-side dynamic form definition for the ActivitiesFilter model,
                // using the given form view. The literal that follows calls create on it with a
                // load event handler.
                Write(Html.DynamicForm<QuaraNo.Cms.Portal.Logging.ActivitiesAutoloadModel.ActivitiesFilter>("~/Portal/Views/CmsLogging/Forms/ActivitiesFilter.cshtml"));

#line default
#line hidden
#nullable disable
                // On load, the filter form drives the ul through its #bttnFilter button. The
                // search button is looked up inside the form itself, not in the whole document.
                WriteLiteral(@"
                .create({
                    events: {
                        load: function() {
                            var $me = $(this);
                            var $ul = $div.find(""ul.overview"");

                            $me.autoLoadMoreFilter({
                                element: $ul,
                                searchButton: $me.find(""#bttnFilter"")
                            });

                            ");
#nullable restore
#line 39 "/Portal/Views/CmsLogging/Activities.cshtml"
                       // The template writes only the text $ul, which names the JavaScript
                       // variable holding the list element as the target. ActivityOverview(null)
                       // is passed as an expression together with Url to select the data action.
                       // The four column widths are 5, 69, 15 and 10, which add up to 99. Only the
                       // DateCreated column sets its width type explicitly, to Percentage.
                       // ActivityForm is the form view handed to the list.
                       Write(Html.AutoLoadMoreForm<QuaraNo.Cms.Portal.Logging.ActivityLogModel>(item => new global::Microsoft.AspNetCore.Mvc.Razor.HelperResult(async(__razor_template_writer) => {
                                                        PushWriter(__razor_template_writer);
                                                        WriteLiteral("$ul");
                                                        PopWriter();
                                                    }))
                                                    .Action<QuaraNo.Cms.Portal.Controllers.CmsLoggingController>(Url, c => c.ActivityOverview(null))
                                                    .AddTemplate<uint?>(c => c.Id, null, width: 5)
                                                    .AddTemplate<string>(c => c.Label, null, width: 69)
                                                    .AddTemplate<DateTime?>(c => c.DateCreated, null, width: 15, widthValueType: AutoLoadMoreTemplateValueType.Percentage)
                                                    .AddTemplate<short?>(c => c.Progress, null, width: 10)
                                                    .Form("~/Portal/Views/CmsLogging/Forms/ActivityForm.cshtml")
                                                    .Render());

#line default
#line hidden
#nullable disable
                // replaceWith runs after create has returned the form, so the placeholder
                // div.filter is swapped for the built filter form above the list.
                WriteLiteral("\n                        }\n                    }\n                });\n\n            $divFilter.replaceWith($form);\n\t    });\n    ");
            }
            );
            // The script tag helper is given its Type from the static attribute and also
            // registered as an output attribute, so type="text/javascript" is rendered.
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // If the tag helper left the content untouched, the buffered body is executed here so
            // the script text is emitted. If it did modify the content, its own content is used
            // instead.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends the script scope and restores the outer execution context before the closing
            // div is written.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n</div>\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The injected properties are assigned by the view activator before ExecuteAsync runs. The
        /// null! initializers only suppress nullability warnings. RequestContext supplies the
        /// unique client id, while Url and Html feed the form helpers.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = null!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = null!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = null!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = null!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = null!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<QuaraNo.Cms.Portal.Logging.ActivityLogModel> Html { get; private set; } = null!;
    }
}
#pragma warning restore 1591
