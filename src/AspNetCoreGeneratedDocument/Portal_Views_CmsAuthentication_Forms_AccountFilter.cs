/*
 * Renders the filter toolbar for an account overview as an HTML form whose client script raises a
 * "search" event on that form whenever the filter should be re-run. The page first asks for its
 * Select2, DatePicker and TimePicker scripts, then builds a list of domain id and name pairs from
 * the request's domain cache and looks up localized labels. The form scope is opened first and the
 * script scope is nested inside its content, so each End call must come back out in reverse order.
 * An options menu with a recreate-index action, and the script that wires it, are emitted only for
 * super users.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsAuthentication_Forms_AccountFilter), @"mvc.1.0.view", @"/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using QuaraNo.Cms;
    using QuaraNo.Cms.Html;
    using QuaraNo.Cms.Authentication;
    using QuaraNo.Cms.Portal.Controllers;
    using QuaraNo.Common;
    #line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"1743e0b989c91911efdbaa228e172d9a146f06452fcf30a49b01325a8a1f456a", @"/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Portal_Views_CmsAuthentication_Forms_AccountFilter : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Portal.Account.AccountOverviewAutoloadModel.AccountFilter>
    #nullable disable
    {
        /// <summary>
        /// Script type attribute; its value is copied into ScriptTagHelper.Type and the same object
        /// is also registered as a tag-helper attribute on the script element.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// class="editor" for the form element; wrapping it in HtmlString makes it written as-is
        /// rather than encoded, and it is added as a plain HTML attribute, not bound to any tag
        /// helper property.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// Context of the tag helper currently being built; Begin replaces it with the inner
        /// element's context and End hands back the outer one, which the form code after the nested
        /// script relies on.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        /// <summary>
        /// One runner serves both the script and the form tag helpers.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use so the scope manager receives the page's start and end
        /// writing-scope delegates, which buffer each element's child content instead of writing it
        /// straight to the response.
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
        /// Holds the helper instance for the current render; CreateTagHelper fills it just before
        /// the form's context runs.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page in a fixed order: script requirements, server-side setup, then the form,
        /// whose body and nested script are produced through the callbacks passed to Begin.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (1,2)-(1,36) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
// Writes whatever RequiresScript returns for Select2; the date and time picker requests below
// follow the same pattern.
Write(Html.RequiresScript(eClientScript.Select2 ));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line (2,2)-(2,35) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
Write(Html.RequiresScript(eClientScript.DatePicker ));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line (3,2)-(3,34) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
Write(Html.RequiresScript(eClientScript.TimePicker ));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line (4,2)-(4,8) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
 
    // Materialized once per render and used only by Html.Serialize in the inline script; an empty
    // cache gives an empty list, not null.
    var domains = RequestContext.DomainCache().Select(d =>
    {
        return new KeyValueModel<uint>(d.Id, d.Name);
    }).ToList();

    // Message lookups by key; these three become title attributes on the toolbar buttons.
    var titleRefresh = RequestContext.CmsMessages("label-refresh");
    var titleAddNew = RequestContext.CmsMessages("label-add-new");
    var titleShowInactive = RequestContext.CmsMessages("label-show-inactive");

    // Placeholder texts for the query text box and the domain dropdown.
    var querySearch = RequestContext.CmsMessages("placeholder-search-account");
    var domainSearch = RequestContext.CmsMessages("placeholder-search-domain");

#line default
#line hidden
#nullable disable

            // Opens the form element; the lambda is its child content, run only when the output
            // content is requested at the end of this scope.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "1743e0b989c91911efdbaa228e172d9a146f06452fcf30a49b01325a8a1f456a15697", async() => {
                WriteLiteral("\n    <div class=\"filter\">\n        <div class=\"flex-row\">\n            <div class=\"shrink\">\n                <div class=\"button-bar\">\n                    <a href=\"#\" id=\"bttnReload\"");
                // Starts a title attribute expecting one value piece; the numeric arguments are
                // positions within the .cshtml source.
                BeginWriteAttribute("title", " title=\"", 969, "\"", 990, 1);
#nullable restore
#line (16,41)-(16,54) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
// The last argument false marks the value as non-literal, so the label is HTML-encoded when
// written.
WriteAttributeValue("", 977, titleRefresh, 977, 13, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral("><i class=\"icon-cw\"></i></a>\n                    <a href=\"#\" id=\"bttnNew\"");
                BeginWriteAttribute("title", " title=\"", 1064, "\"", 1084, 1);
#nullable restore
#line (17,37)-(17,49) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
WriteAttributeValue("", 1072, titleAddNew, 1072, 12, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                // The ShowInactive wrapper carries data-prop naming the filter property, and its
                // toggle button carries data-toggle="1"; the script turns this wrapper into button
                // toggles.
                WriteLiteral(@"><i class=""icon-plus""></i></a>
                </div>
            </div>
            
            <div class=""shrink"">
                <div id=""ShowInactive"" name=""ShowInactive"" data-prop=""ShowInactive"" class=""button-bar source-toggles"">
                    <a href=""#"" id=""bttnShowInactive""");
                BeginWriteAttribute("title", " title=\"", 1376, "\"", 1402, 1);
#nullable restore
#line (23,57)-(23,75) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
WriteAttributeValue("", 1384, titleShowInactive, 1384, 18, false);

#line default
#line hidden
#nullable disable
                EndWriteAttribute();
                WriteLiteral(@" data-toggle=""1""><i class=""icon-eye-off""></i></a>
                </div>
            </div>

            <div class=""shrink"">
                <div class=""button-bar"">
                    ");
#nullable restore
#line (31,21)-(31,110) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
// Text box bound to the model's Query property, with a "week" class and the localized search
// placeholder.
Write(Html.CmsTextBox(m => m.Query, new { @class = "week", placeholder = querySearch }));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
                    <a href=""#"" id=""bttnSearch"" title=""Refresh""><i class=""icon-search""></i></a>
                </div>
            </div>

            <div class=""shrink"">
                <div class=""button-bar"">
                    ");
#nullable restore
#line (37,21)-(37,149) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
// Dropdown bound to FkDomain and flagged for checkbox selection; the script later looks it up as
// #FkDomain, so the rendered id and that selector must agree.
Write(Html.CmsDropDownList(c => c.FkDomain, new { isCheckboxSelect = true, placeholder = domainSearch }));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                </div>\n            </div>\n            \n            <div></div>\n\n            <div class=\"shrink\">\n                <div class=\"button-bar\">\n                    <a href=\"#\" id=\"bttnMenu\" title=\"Options\"><i class=\"icon-ellipsis-vert\"></i></a>\n                </div>\n            </div>\n        </div>\n        \n");
#nullable restore
#line (51,9)-(51,63) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
   // The menu markup is written only for super users; the same check around the menu script keeps
   // markup and handlers in step.
   if (RequestContext.IsAuthorized(CmsAuthorizationRoles.SuperUser)) { 

#line default
#line hidden
#nullable disable
                WriteLiteral("            <div class=\"action-menu hide\">\n                <ul>\n                    <li><a href=\"#\" id=\"bttnRecreateIndex\"><i class=\"icon-recycle\"></i><span>Recreate index</span></a></li>\n                </ul>\n            </div>\n");
#nullable restore
#line (56,9)-(56,16) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
   }

#line default
#line hidden
#nullable disable
                // Closes the filter div, then the script element is nested inside the form's
                // content.
                WriteLiteral("    </div>\n    \n    ");
                // Opens the inline script scope; its body is the lambda, and all of it is written
                // inside the enclosing form content.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "1743e0b989c91911efdbaa228e172d9a146f06452fcf30a49b01325a8a1f456a20331", async() => {
                    WriteLiteral("\n        \"use strict\";\n        \n        $(function() {\n            var $form = $(\"");
#nullable restore
#line (62,29)-(62,57) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
       // ScriptUID("form") supplies the selector text placed between the quotes, which the script
       // uses to locate this form.
       Write(Html.ScriptUID("form"));

#line default
#line hidden
#nullable disable
                    WriteLiteral("\");\n            var domains = ");
#nullable restore
#line (63,28)-(63,53) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
                     // Serialized domain list; the " || []" that follows gives the script an empty
                     // array when the serialized value is null or otherwise falsy.
                     Write(Html.Serialize(domains));

#line default
#line hidden
#nullable disable
                    WriteLiteral(" || [];\n            \n");
#nullable restore
#line (65,13)-(65,67) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
           // Emits the menu popper and the recreate-index handler only when the menu markup above
           // was also emitted.
           if (RequestContext.IsAuthorized(CmsAuthorizationRoles.SuperUser)) { 

#line default
#line hidden
#nullable disable
                    WriteLiteral("\n                var $bttnMenu = $form.find(\"#bttnMenu\");\n                var $menu = $form.find(\"div.action-menu\");\n                $bttnMenu.popper($menu);\n                \n                $form.find(\"#bttnRecreateIndex\").setClick(function () {\n                    app.ajax({\n                        url: \"");
#nullable restore
#line (71,30)-(71,118) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
                        // URL of the RecreateIndexes action on CmsAuthenticationController,
                        // written into the ajax call's url string.
                        Write(Url.Action<CmsAuthenticationController>(c => c.RecreateIndexes()));

#line default
#line hidden
#nullable disable
                    WriteLiteral("\",\n                        onSucces: function () {\n                            app.alertBox(\"Recreate index started\", \"Recreating the index should start in a moment. This might take some time\", \"");
#nullable restore
#line (73,108)-(73,128) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
// Icon value passed as the third argument to app.alertBox after the recreate request succeeds.
Write(SweetAlertIcon.Information);

#line default
#line hidden
#nullable disable
                    WriteLiteral("\");\n                        }\n                    })\n                });\n            ");
#nullable restore
#line (77,13)-(77,20) 1 "/Portal/Views/CmsAuthentication/Forms/AccountFilter.cshtml"
           }

#line default
#line hidden
#nullable disable
                    // Rebuilds #FkDomain with a leading empty option plus options made from
                    // domains, turns it into a checkbox dropdown, enables the ShowInactive
                    // toggles, and triggers "search" on the form from the reload and search
                    // buttons and from any change event, which is stopped from propagating
                    // further.
                    WriteLiteral(@"            
            $form.find(""#FkDomain"")
                .empty()
                .append($(""<option/>""))
                .append(domains.asOptions({ value: ""Id"", text: ""Label"" }))
                .checkboxDropDownList();
            
            $form.find(""#ShowInactive"").buttonToggles();
            
            $form.find(""#bttnReload, #bttnSearch"").setClick(function () {
               $form.trigger(""search""); 
            });
            
            $form.on(""change"", function(event) { 
                event.preventDefault();
                event.stopPropagation();
                $form.trigger(""search"");
            });
        });
    ");
                }
                );
                // Creates the script tag helper and copies the type value from the shared static
                // attribute.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // When no tag helper has set the content, SetOutputContentAsync runs the child
                // lambda to fill it, so the script body is produced here.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                // Writes the finished script element into the form's buffered content, then End
                // restores the form's context for the steps below.
                Write(__tagHelperExecutionContext.Output);
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            }
            );
            // Adds the helper that writes content registered for the end of the form before the
            // closing tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // As with the script, the form's child lambda runs here when no helper has set its
            // content.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the form scope, leaving no open tag-helper scope when rendering ends.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Injected request context; it supplies the domain cache, message lookups and the
        /// super-user check used while rendering.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// Injected URL helper used to build the recreate-index endpoint address.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// HTML helper typed to AccountFilter, which lets the m.Query and c.FkDomain expressions
        /// bind the text box and dropdown to the model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Cms.Portal.Account.AccountOverviewAutoloadModel.AccountFilter> Html { get; private set; } = default!;
        #nullable disable
    }
}
