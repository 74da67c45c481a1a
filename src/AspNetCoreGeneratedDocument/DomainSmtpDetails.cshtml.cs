/*
 * Renders the edit form for a `QuaraNo.Common.Mail.SmtpProfile` model. `ExecuteAsync` first writes
 * the `Html.RequiresScript(eClientScript.Crypto)` result, then a form element whose body holds
 * labelled inputs in three groups: server and credentials, sender and reply-to addresses, and DKIM
 * settings. Save and cancel buttons and an inline jQuery script follow the inputs. The script
 * raises a "close" event on the form, passing false from the close button and [true] from the
 * update button, and focuses the Hostname input on load. Both tag-helper elements share one
 * `__tagHelperExecutionContext` field, which the scope manager's Begin and End calls swap in and
 * restore, so the nested script element has to be ended before the form's output is written.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsDomain_Forms_DomainSmtpDetails), @"mvc.1.0.view", @"/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Localization;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Localization;
    using QuaraNo.Common.Mail;
    using QuaraNo.Cms;
    using Microsoft.Extensions.FileProviders;
    using Newtonsoft.Json.Linq;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    #nullable restore
    #line (1,2)-(1,78) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (2,2)-(2,71) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (3,2)-(3,78) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (4,2)-(4,67) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"

    #line default
    #line hidden
    #nullable disable
    #nullable restore
    #line (5,2)-(5,56) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
using QuaraNo.Cms.Html

    #line default
    #line hidden
    #nullable disable
    ;
#nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"97f0b3db5383f669e5e07e84b793e01e869815d9d054ae15a96f185f3cbb76b9", @"/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Portal_Views_CmsDomain_Forms_DomainSmtpDetails : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Common.Mail.SmtpProfile>
    #nullable disable
    {
        /// <summary>
        /// Static and read-only, so one instance of the type="text/javascript" attribute serves
        /// every rendering of this page; the script tag helper reads its value and it is also
        /// written to the output tag.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The class value is wrapped in an `HtmlString`, so "editor" is emitted as-is rather than
        /// HTML-encoded again when the form tag is rendered.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Holds the context of whichever tag-helper element is currently open; Begin replaces it
        /// and End puts back the enclosing one.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// One runner per page instance; `RunAsync` calls Init and Process on every tag helper
        /// added to the given context.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Starts null and is filled on first use by the property below.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Created lazily because the constructor needs the page's own
                // `StartTagHelperWritingScope`/`EndTagHelperWritingScope` methods, which buffer a
                // tag helper's child content separately from the page output.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Set by `CreateTagHelper` just before the form element runs; the field only keeps a
        /// reference for the context.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        public Portal_Views_CmsDomain_Forms_DomainSmtpDetails()
        {
        }
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page in document order through Write (values are HTML-encoded) and
        /// WriteLiteral (raw markup). Tag-helper bodies are passed as async lambdas and run only
        /// when their content is requested, not at the point of Begin.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (7,1)-(7,72) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
// Runs before the form markup, so whatever this helper emits precedes the form in the response.
Write(Html.RequiresScript(eClientScript.Crypto));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
            // Opens the form element: it pushes a new execution context and makes it current, and
            // stores the lambda as the element's child content. The lambda's markup is not
            // produced until `SetOutputContentAsync` or a tag helper asks for it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "97f0b3db5383f669e5e07e84b793e01e869815d9d054ae15a96f185f3cbb76b914008", async() => {
                // The first group of fields: each input is preceded by its label from the model
                // expression, and the pair is wrapped in a span inside a list item.
                WriteLiteral("\n    <h2>SMTP Profile</h2>\n\n    <div class=\"panel\">\n        <div class=\"scroll-panel\">\n            <ul class=\"form\">\n                <li class=\"group\">\n                    <ul>\n                        <li>");
#nullable restore
#line (14,30)-(14,85) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.Hostname));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (14,102)-(14,151) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.Hostname));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (15,30)-(15,81) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.Port));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (15,98)-(15,143) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.Port));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (16,30)-(16,80) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.Ssl));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (16,97)-(16,150) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
// Ssl is a checkbox, unlike the other fields in this group, which are text or password inputs.
Write(Html.CmsCheckBox(m => m.Ssl));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (17,30)-(17,85) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.Account));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (17,102)-(17,154) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
// The anonymous object supplies an autocomplete value alongside the expression for Account.
Write(Html.CmsTextBox(m => m.Account, new { autocomplete = "new-account" }));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (18,30)-(18,85) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.Password));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (18,102)-(18,177) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
// Password uses a password-style input with size 50 and autocomplete="new-password", which
// browsers treat as a request not to fill in a saved password.
Write(Html.CmsPassword(m => m.Password, new { size = 50, autocomplete="new-password" }));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                    </ul>\n                </li>\n        \n                <li class=\"group\">\n                    <ul>\n                        <li>");
#nullable restore
#line (24,30)-(24,90) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.AddressFromName));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (24,107)-(24,165) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.AddressFromName));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (25,30)-(25,85) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.AddressFrom));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (25,102)-(25,155) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.AddressFrom));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (26,30)-(26,90) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.AddressReplyToName));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (26,107)-(26,165) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.AddressReplyToName));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (27,30)-(27,85) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.AddressReplyTo));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (27,102)-(27,155) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.AddressReplyTo));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                    </ul>\n                </li>\n        \n                <li class=\"group\">\n                    <ul>\n                        <li>");
#nullable restore
#line (33,30)-(33,85) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.DkimDomain));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (33,102)-(33,155) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.DkimDomain));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (34,30)-(34,86) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.DkimSelector));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (34,103)-(34,157) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsTextBox(m => m.DkimSelector));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line (35,30)-(35,89) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.CmsLabelFor(m => m.DkimPrivateKey));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line (35,106)-(35,166) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
// The DKIM private key gets a textarea rather than a text box, since a key can span several lines.
Write(Html.CmsTextarea(m => m.DkimPrivateKey));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                    </ul>\n                </li>\n            </ul>\n        </div>\n    </div>\n\n    <div class=\"buttons\">\n        ");
#nullable restore
#line (44,9)-(44,49) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
// The save and cancel buttons are rendered by `FancyButton`; the inline script below finds them by
// the ids #bttnUpdate and #bttnClose.
Write(Html.FancyButton(FancyButtonIcon.SaveChanges));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        ");
#nullable restore
#line (45,9)-(45,44) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
Write(Html.FancyButton(FancyButtonIcon.Cancel));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n    </div>\n\n    ");
                // Opens a nested script element inside the form's body; from here until the End
                // call below, `__tagHelperExecutionContext` points at the script's context.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "97f0b3db5383f669e5e07e84b793e01e869815d9d054ae15a96f185f3cbb76b923977", async() => {
                    WriteLiteral("\n        \"use strict\";\n        $(function () {\n            var $form = $(\"");
#nullable restore
#line (51,28)-(51,59) "/Portal/Views/CmsDomain/Forms/DomainSmtpDetails.cshtml"
                       // The value from `ScriptUID("form")` is placed inside a JavaScript string
                       // literal and used as a jQuery selector. Later lookups go through
                       // `$form.find`, so the element ids are searched only within this form.
                       Write(Html.ScriptUID("form"));

#line default
#line hidden
#nullable disable
                    // Close triggers "close" with a single false argument. Update passes an
                    // options object with validateForm before its handler and triggers "close"
                    // with [true], which jQuery spreads as the extra argument true.
                    WriteLiteral("\");\n\n            $form.find(\"#bttnClose\").setClick(function (event) {\n                $form.trigger(\"close\", false);\n            });\n\n            $form.find(\"#bttnUpdate\").setClick({ validateForm: true},  function (event) {\n                $form.trigger(\"close\", [true]);\n            });\n\n            $form.find(\"#Hostname\").focus();\n        });\n    ");
                }
                );
                // The script tag helper is created and registered with the current (script)
                // context before its Type is set, so `RunAsync` sees both the property and the
                // attribute.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                // Type is taken from the shared static attribute, and the same attribute is then
                // added so it appears on the rendered tag.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // If no tag helper has set the content, the stored lambda is run now and its
                // buffered output becomes the element's content.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                // Writes the finished script element, tag and content together, into the form's
                // body buffer.
                Write(__tagHelperExecutionContext.Output);
                // End pops the script context and returns the form's context. This matters because
                // the form's Write further down reads the same field after this body has run.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            }
            );
            // The form gets only `RenderAtEndOfFormTagHelper`, which appends any end-of-form
            // content collected for the view's form context after the form's own content.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Added as a plain HTML attribute rather than a tag-helper property, so class="editor"
            // is copied unchanged onto the output form tag.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // The runner processes the form before its body has run. The body lambda, including
            // the nested script element, executes inside `SetOutputContentAsync` just below.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the form scope, leaving no open tag-helper context when the page ends.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Each `RazorInject` property is set by the view activator before `ExecuteAsync` runs, so
        /// none of them is filled in when the constructor runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Typed to `SmtpProfile`, which is what lets the `m =&gt; m.Hostname`-style expressions
        /// above name model properties and be checked at compile time.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Common.Mail.SmtpProfile> Html { get; private set; }
    }
}
#pragma warning restore 1591
