/*
 * Renders a form for editing a domain's service worker settings, typed to
 * DomainServiceWorkerSettingsModel. It contains a close/save button bar, a dropdown for Init, a
 * text box for NotificationTitle, a checkbox for AllowCache and an editable list of PathsToCache,
 * followed by an inline script that drives the form in the browser. ExecuteAsync writes the markup
 * in document order, and the form and its nested script element each pass through a tag helper
 * between a scope Begin and End. The script posts the form by ajax to
 * CmsDomainController.DomainServiceWorkerSave and raises close on the form when the response
 * reports success.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsDomain_Forms_DomainServiceWorker), @"mvc.1.0.view", @"/Portal/Views/CmsDomain/Forms/DomainServiceWorker.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line hidden
    using System;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using QuaraNo.Cms;
    using QuaraNo.Cms.Html;
    using QuaraNo.Cms.Portal;
    using QuaraNo.Cms.Portal.Common;
    using QuaraNo.Common.Extensions;
    using QuaraNo.Common.Validation;
    using QuaraNo.Cms.Portal.Common.ServiceWorker;
    using QuaraNo.Cms.Portal.Controllers;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    #line hidden
#nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"fa0cd2e377b547d4b5c7926989fcc67d74a526be02162ebb7e6decda2efc589f", @"/Portal/Views/CmsDomain/Forms/DomainServiceWorker.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsDomain/Forms/DomainServiceWorker.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable disable
    #nullable restore
    internal sealed class Portal_Views_CmsDomain_Forms_DomainServiceWorker : Microsoft.AspNetCore.Mvc.Razor.RazorPage<DomainServiceWorkerSettingsModel>
    {
        /// <summary>
        /// Static and read-only, so one attribute instance serves every render; its value is also
        /// copied into ScriptTagHelper.Type further down.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Held as an HtmlString so the class value is written as-is instead of being encoded; it
        /// goes onto the form element as a plain HTML attribute.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0169
        private string __tagHelperStringValueBuffer;
        #pragma warning restore 0169
        /// <summary>
        /// Holds the context of the element currently being processed. Begin replaces it and End
        /// hands back the enclosing one, so the nested script and the outer form share this one
        /// field.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first use rather than in a field initializer, because its constructor takes
        /// the instance methods StartTagHelperWritingScope and EndTagHelperWritingScope, which C#
        /// field initializers cannot reference.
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
        /// Assigned anew on each render by CreateTagHelper, then added to the form's execution
        /// context.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Runs once per request after the injected properties are set. Output goes to the page
        /// writer in document order, with the form body deferred until the form's content is
        /// requested.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Declares the Extensions and Validation client scripts as requirements of this view
            // before any form markup is written.
            Write(Html.RequiresScript(QuaraNo.Cms.eClientScript.Extensions));
            WriteLiteral("\n");
            Write(Html.RequiresScript(QuaraNo.Cms.eClientScript.Validation));
            WriteLiteral("\n");
            // Opens the form element's scope, with the lambda as its body. The lambda does not run
            // here but when SetOutputContentAsync further down asks for the form's content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "fa0cd2e377b547d4b5c7926989fcc67d74a526be02162ebb7e6decda2efc589f14359", async() => {
                WriteLiteral(@"
    <div class=""filter"">
        <div class=""flex-row flex-row-margin-bottom"">
            <div class=""shrink"">
                <div class=""button-bar"">
                    <a href=""#"" id=""bttnClose"" title=""Close""><i class=""icon-cancel""></i></a>
                    <a href=""#"" id=""bttnSave"" title=""Save""><i class=""icon-ok""></i></a>
                </div>
            </div>

            <div></div>
        </div>
    </div>
    
    <div class=""panel"">
        <div class=""scroll-panel"">
            <ul class=""form"">
                <li class=""group"">
                    <ul>
                        <li>");
                // Each field row pairs a CmsLabelFor label with its editor inside a span. The
                // label and the editor bind to the model property named by the same expression, so
                // renaming a property means updating both calls.
                Write(Html.CmsLabelFor(m => m.Init));
                WriteLiteral("<span>");
                Write(Html.CmsDropDownList(m => m.Init));
                WriteLiteral("</span></li>\n                        <li>");
                Write(Html.CmsLabelFor(m => m.NotificationTitle));
                WriteLiteral("<span>");
                Write(Html.CmsTextBox(m => m.NotificationTitle));
                WriteLiteral("</span></li>\n                        <li>");
                Write(Html.CmsLabelFor(m => m.AllowCache));
                WriteLiteral("<span>");
                Write(Html.CmsCheckBox(m => m.AllowCache));
                WriteLiteral("</span></li>\n                        <li>");
                Write(Html.CmsLabelFor(m => m.PathsToCache));
                WriteLiteral("<span>\n                            ");
                // The script expects an element with id PathsToCache inside the form and turns it
                // into an itemList. The newPath input beside it is not bound to the model and only
                // feeds that list.
                Write(Html.CmsUnsortedList(m => m.PathsToCache));
                WriteLiteral("\n                            <input type=\"text\" id=\"newPath\" placeholder=\"Add path\">\n                        </span></li>\n                    </ul>\n                </li>\n            </ul>    \n        </div>\n    </div>\n\n    ");
                // Begins the script element inside the form's body. This Begin replaces
                // __tagHelperExecutionContext with the script's context, and the matching End
                // after the Write restores the form's.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "fa0cd2e377b547d4b5c7926989fcc67d74a526be02162ebb7e6decda2efc589f18311", async() => {
                    // In the browser, each list item gets a cancel button that toggles the deleted
                    // class on its li instead of removing the row. Pressing Enter (key code 13) in
                    // newPath passes the text through slim, appends it only if the result is
                    // non-empty, and then clears the box.
                    WriteLiteral("\n        \"use strict\";\n        \n        $(function () {\n            var $form = $(\"");
                    // ScriptUID("form") supplies the selector for $form; every later lookup of
                    // PathsToCache, newPath and the two buttons is scoped under it.
                    Write(Html.ScriptUID("form"));
                    WriteLiteral("\");\n            \n            var $PathsToCache = $form.find(\"#PathsToCache\").itemList({\n                template: [\n                    function(data) {\n                        return $(\"<span class=\'hoverMenu\' />\")\n                            .append($(\"<a href=\'#\' class=\'button\'><i class=\'icon-cancel\'></i></a>\")\n                                .setClick(\"click\", function(event) {\n                                    $(this).closest(\"li\").toggleClass(\"deleted\");\n                                }))\n                    },\n                    function(data) { \n                        return $(\"<span/>\").css(\"width\", \"100%\").text(data);\n                    }\n                ],\n            });\n            \n            $form.find(\"#newPath\").keypress(function (e) {\n                if (e.which === 13) {\n                    var value = $(this).val().slim();\n                    if (value && value.length > 0) {\n                        $PathsToCache.trigger(\"append\", [value]);\n                        $(this).val(\"\");\n    ");
                    // The save click is set up with validateForm and slim options. The handler
                    // adds disabled-save to the form while the request is pending.
                    WriteLiteral(@"                }
                }
            });

            $form.find(""#bttnClose"").setClick(function (event) {
                $form.trigger(""close"");
            });

            $form.find(""#bttnSave"").setClick({ validateForm: true, slim: true }, function (event) {
                $form.addClass(""disabled-save"");
                
                $form.formHandler().ajax({
                    source: $(this),
                    url: """);
                    // The save URL is built on the server from an expression naming
                    // CmsDomainController.DomainServiceWorkerSave; the expression's argument is
                    // written as null.
                    Write(Url.Action((Expression<Action<CmsDomainController>>)(c => c.DomainServiceWorkerSave(null))));
                    // disabled-save is removed as soon as the request resolves, on both outcomes.
                    // A false Succes shows an error alert with response.Error, or
                    // app.messages.UnknownError when that is empty, and keeps the form open.
                    // Otherwise the form raises close with a null argument, whereas the close
                    // button raises close with no argument.
                    WriteLiteral(@"""
                }).then(request => {
                    $form.removeClass(""disabled-save"");
                    
                    if (!request.response.Succes) {
                        app.alertBox(""Oops"", (request.response.Error || app.messages.UnknownError), ""error"");  
                        return false;
                    }
                    
                    $form.trigger(""close"", [null]);
                });
            });
        });
    ");
                }
                );
                // The script tag helper is created per render and given the Type from the static
                // attribute. It is registered together with that attribute so the output keeps
                // type="text/javascript".
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // If no tag helper replaced the content, SetOutputContentAsync runs the body
                // lambda to fill it; skipping this would emit the script element without its text.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // End hands the field back to the form's context. The form's own Write after its
                // content is produced reads this field, so without End the script's output would
                // be written in place of the form.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            }
            );
            // These form steps run before the form body. The body lambda executes only inside
            // SetOutputContentAsync below, after RunAsync has processed the form with its
            // class="editor" attribute.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the outermost scope, so no element is left in progress when the page
            // finishes.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        #nullable restore
        /// <summary>
        /// Properties marked RazorInject are filled from the service container before ExecuteAsync
        /// runs; the page reads Url and Html through them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public CmsRequestContext RequestContext { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<DomainServiceWorkerSettingsModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
