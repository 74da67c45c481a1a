/*
 * Renders a test page: a form with Value, Counter and Moment fields, a row of buttons, and an
 * inline script that sends the form through formHandler().ajax to one URL per button and reports
 * the outcome with alert boxes and toasts. ExecuteAsync first writes the script and
 * validation-message registrations, then opens a form scope whose body lambda writes the fields,
 * the buttons and a nested script scope. The form and script scopes share one
 * __tagHelperExecutionContext field, so each Begin must be matched by its End before the outer
 * scope's output is used again. The injected Html and Url properties must be set before
 * ExecuteAsync runs, since most Write calls in it go through them.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsTest_Forms_CallbackTestsAjaxForm), @"mvc.1.0.view", @"/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line 1 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using Microsoft.AspNetCore.Html;
    
    #line default
    #line hidden
    #line 2 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using Microsoft.AspNetCore.Http;
    
    #line default
    #line hidden
    #line 3 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using Microsoft.AspNetCore.Mvc.Rendering;
    
    #line default
    #line hidden
    #line 4 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    
    #line default
    #line hidden
    #line 5 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using Newtonsoft.Json;
    
    #line default
    #line hidden
    #line 6 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using Newtonsoft.Json.Linq;
    
    #line default
    #line hidden
    #line 7 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 8 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 9 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using System;
    
    #line default
    #line hidden
    #line 10 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 11 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 12 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using System.Net.Sockets;
    
    #line default
    #line hidden
    #line 13 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 14 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 15 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using System.Text.Encodings.Web;
    
    #line default
    #line hidden
    #line 16 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 17 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 18 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using global::QuaraNo.Cms;
    
    #line default
    #line hidden
    #line 19 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 20 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using global::QuaraNo.Cms.Html;
    
    #line default
    #line hidden
    #line 21 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using QuaraNo.Cms.Logging;
    
    #line default
    #line hidden
    #line 22 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using QuaraNo.Cms.Portal;
    
    #line default
    #line hidden
    #line 23 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using QuaraNo.Cms.Portal.Common;
    
    #line default
    #line hidden
    #line 24 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using global::QuaraNo.Cms.Portal.Controllers;
    
    #line default
    #line hidden
    #line 25 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 26 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    
    #line default
    #line hidden
    #line 27 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using global::Microsoft.AspNetCore.Mvc.Routing;
    
    #line default
    #line hidden
    #line 28 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using QuaraNo.Cms.Signals;
    
    #line default
    #line hidden
    #line 29 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    
    #line default
    #line hidden
    #line 30 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
    using QuaraNo.Cms.Portal.Controllers;
    
    #line default
    #line hidden
    #pragma warning disable 0105
    // The two SHA-256 checksums identify the exact contents of this view and of the _ViewImports
    // file, tying this class to those sources.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"adb5e2e05a2e2b1e1d233f41203b06531916da2607dd2e11983266a5b5063e1e", @"/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    #pragma warning restore 0105
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Portal_Views_CmsTest_Forms_CallbackTestsAjaxForm : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Portal.Common.CallbackTestsAjaxModel>
    #nullable disable
    {
        /// <summary>
        /// Static and read-only, so one instance of the type="text/javascript" attribute is shared
        /// by every render; it is both copied into the script helper's Type property and added to
        /// the output so the tag keeps the attribute.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The form's class list, "editor dispose", is added as a plain HTML attribute rather than
        /// bound to a helper property; the HtmlString wrapper keeps it from being encoded again.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor dispose"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page top to bottom into the view's output; literals and Write calls run in
        /// document order, so moving a block moves it in the rendered HTML. The form and script
        /// bodies are lambdas that run only when their scope asks for content, further down.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#nullable restore
#line 4 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
// Each RequiresScript result is written in place, one per line. The inline script further down
// calls jQuery, dataSource, formHandler, setClick and app functions that this page does not define
// itself.
Write(Html.RequiresScript(eClientScript.FormHandler));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 5 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.SweetAlert));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 6 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.Datasource));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 7 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.Datasource_Common));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 8 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.Application));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 9 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.Filewatcher));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 11 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.Jquery));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 12 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.JqueryMigration));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 13 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.JqueryValidation));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 14 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
Write(Html.RequiresScript(eClientScript.JqueryValidationUnobtrusive));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 15 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
// Registers the XMLHttpRequestError entry from eClientValidationMessages and writes whatever the
// helper returns here, ahead of the form.
Write(Html.RegisterValidationMessage(eClientValidationMessages.XMLHttpRequestError));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
            // Opens the form scope; the third argument is a unique id for this element. Begin only
            // creates the context: the lambda is the form's child content and runs later, inside a
            // writing scope, so its output is buffered rather than sent straight to the page.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "adb5e2e05a2e2b1e1d233f41203b06531916da2607dd2e11983266a5b5063e1e17529", async() => {
                // Static panel markup; the scroll-panel holds one group with a heading line and a
                // separator before the three field rows.
                WriteLiteral("\n    <div class=\"panel\">\n        <div class=\"scroll-panel\">\n            \n            <ul class=\"form\">\n                <li class=\"group\">\n                    <ul>\n                        <li><p>Use default ajax callback to validate model</p></li>\n                        <li class=\"seperator\"></li>\n                        <li>");
#nullable restore
#line 44 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                       // Each row writes a label and then an input for the same model property
                       // inside a span; Value and Counter get text boxes.
                       Write(Html.CmsLabelFor(m => m.Value));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 44 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                         Write(Html.CmsTextBox(m => m.Value));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 45 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                       Write(Html.CmsLabelFor(m => m.Counter));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 45 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                           Write(Html.CmsTextBox(m => m.Counter));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 46 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                       Write(Html.CmsLabelFor(m => m.Moment));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 46 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                         // Moment gets a date input from CmsDate instead of a
                                                         // text box.
                                                         Write(Html.CmsDate(m => m.Moment));

#line default
#line hidden
#nullable disable
                // Closes the field list and both panels, then opens the buttons div.
                WriteLiteral("</span></li>\n                    </ul>\n                </li>\n            </ul>\n        </div>\n    </div>\n    \n    <div class=\"buttons\">\n        ");
#nullable restore
#line 55 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
   // This is the only button created without an explicit id, yet the script below looks up
   // #bttnSave and binds the CallbackTestsAjax URL to it.
   Write(Html.FancyButton(FancyButtonIcon.Save));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        ");
#nullable restore
#line 56 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
   // The ids given here are the ones the script's $form.find selectors expect; renaming one on
   // only one side leaves that button with neither a URL nor a click handler.
   Write(Html.FancyButton("bttnSaveWithSse", "Save with SSE", FancyButtonIcon.Save));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        ");
#nullable restore
#line 57 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
   Write(Html.FancyButton("bttnSaveException", "Save with fail", FancyButtonIcon.Save));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        ");
#nullable restore
#line 58 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
   // bttnSaveWithAbort is kept out of the shared click selector and gets its own handler, which
   // tries to abort its call after a second.
   Write(Html.FancyButton("bttnSaveWithAbort", "Save with abort", FancyButtonIcon.Cancel));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        ");
#nullable restore
#line 59 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
   // Test retry is the only button whose data also carries retry: true, which turns on allowRetry
   // for its request.
   Write(Html.FancyButton("bttnTestRetry", "Test retry", FancyButtonIcon.Cancel));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        ");
#nullable restore
#line 60 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
   // No server action is behind this button: the script gives it the literal URL /does/not/exist.
   Write(Html.FancyButton("bttnDoesNotExist", "404", FancyButtonIcon.Cancel));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        ");
#nullable restore
#line 61 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
   // The script points this button at the Return502 action.
   Write(Html.FancyButton("bttn502", "502", FancyButtonIcon.Cancel));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n        \n    </div>\n    \n    ");
                // The script scope is begun inside the form body, so its output lands inside the
                // form element; Begin replaces __tagHelperExecutionContext with the script's
                // context until End below.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "adb5e2e05a2e2b1e1d233f41203b06531916da2607dd2e11983266a5b5063e1e22910", async() => {
// The string written by Html.ScriptUID("form") becomes the jQuery selector between the double
// quotes, and every later find call is scoped to the resulting $form.
WriteLiteral("\n        \"use strict\";\n    \n        $(function () {\n            var $form = $(\"");
#nullable restore
#line 70 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                      Write(Html.ScriptUID("form"));

#line default
#line hidden
#nullable disable
WriteLiteral("\");\n            var data = $form.dataSource() || {};\n            \n            $form.find(\"#bttnSave\").data(\"url\", \"");
#nullable restore
#line 73 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                       // Url.Action with a lambda on CmsTestSignalsController
                                       // resolves an action's URL, which is written inside the
                                       // JavaScript string and stored on the matching button with
                                       // data("url").
                                       Write(Url.Action<CmsTestSignalsController>(c => c.CallbackTestsAjax(null)));

#line default
#line hidden
#nullable disable
WriteLiteral("\");\n            $form.find(\"#bttnSaveWithSse\").data(\"url\", \"");
#nullable restore
#line 74 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                  Write(Url.Action<CmsTestSignalsController>(c => c.CallbackTestsAjaxWithSse(null)));

#line default
#line hidden
#nullable disable
WriteLiteral("\");\n            $form.find(\"#bttnSaveException\").data(\"url\", \"");
#nullable restore
#line 75 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                    Write(Url.Action<CmsTestSignalsController>(c => c.CallbackTestsAjaxException(null)));

#line default
#line hidden
#nullable disable
WriteLiteral("\");\n            $form.find(\"#bttnSaveWithAbort\").data(\"url\", \"");
#nullable restore
#line 76 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                   Write(Url.Action<CmsTestSignalsController>(c => c.CallbackTestsAjaxWithWait(null)));

#line default
#line hidden
#nullable disable
WriteLiteral("\");\n            $form.find(\"#bttnTestRetry\")\n                .data(\"url\", \"");
#nullable restore
#line 78 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                          // CallbackTestsSseRetry takes a CancellationToken, so None fills that
                          // argument in the lambda where the other actions are given null.
                          Write(Url.Action<CmsTestSignalsController>(c => c.CallbackTestsSseRetry(System.Threading.CancellationToken.None)));

#line default
#line hidden
#nullable disable
// The chained .data("retry", true) makes bttnTestRetry the only button with a retry flag;
// bttn502's URL follows.
WriteLiteral("\")\n                .data(\"retry\", true);\n            $form.find(\"#bttnDoesNotExist\").data(\"url\", \"/does/not/exist\");\n            $form.find(\"#bttn502\").data(\"url\", \"");
#nullable restore
#line 81 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                    Write(Url.Action<CmsTestSignalsController>(c => c.Return502(null)));

#line default
#line hidden
#nullable disable
// Shared handler for six buttons. It reads the button's URL, coerces its retry flag with !!
// (undefined becomes false, so only bttnTestRetry gets allowRetry true), and throws "Url not set"
// if no URL was stored. onStreamMessage logs every streamed payload but shows a toast, always with
// the fixed id "my-toast", only when payload.Message is truthy. The options object is stored on
// the button as fetch-options so the dispose handler can find it and call abort.
WriteLiteral("\");\n    \n            $form.find(\"#bttnSave, #bttnSaveWithSse, #bttnSaveException, #bttnTestRetry, #bttnDoesNotExist, #bttn502\").setClick(function () {\n                let $me = $(this);\n                let url = $(this).data(\"url\");\n                let retry = !!$me.data(\"retry\");\n                let data = $form.formHandler().serialize();\n    \n                if (!!!url) throw \"Url not set\";\n    \n                var options = {\n                    url: url,\n                    loadIndicator: false,\n                    allowRetry: retry,\n                    onError: null, \n                    onStreamMessage: function (payload) {\n                        console.log(\"onStreamMessage\", payload);\n\n                        if (!!payload.Message) {\n                            var toast = { id: \"my-toast\", text: payload.Message };\n                            app.toast(toast);\n                        }\n                    },\n                };\n\n                $me.data(\"fetch-options\", options);\n                \n    ");
// On completion fetch-options is cleared first. If the returned request's options have allowRetry
// or sseAllowRetry set, no alert is shown. Otherwise only a response whose Succes is exactly false
// gets the error box, with response.Error or the UnknownError message; a missing Succes falls
// through to success. Example: { Succes: false } shows "Oops" with the generic message, while {
// Data: {...} } shows "Succes" and fills the form from Data.
WriteLiteral("            $form.formHandler().ajax(options).then(function (request) {\n                    $me.data(\"fetch-options\", null);\n                \n                    var retry = !!request && !!request.options && (!!request.options.allowRetry || !!request.options.sseAllowRetry);\n                \n                    if (!!retry) {\n                        console.log(\"With retry, we don\'t want to alert on the cancellation of the request\");\n                    } else if (request.response.Succes === false) {\n                        app.alertBox(\"Oops\", request.response.Error || app.messages.UnknownError, \"");
#nullable restore
#line 112 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                                                                                                       // The SweetAlertIcon value is written into the
                                                                                                                                       // third, quoted alertBox argument; the success
                                                                                                                                       // branch below does the same with the success icon.
                                                                                                                                       Write(SweetAlertIcon.Error);

#line default
#line hidden
#nullable disable
WriteLiteral("\");\n                    } else {\n                        app.alertBox(\"Succes\", \"Callback complete!\", \"");
#nullable restore
#line 114 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                               Write(SweetAlertIcon.Success);

#line default
#line hidden
#nullable disable
// onStart schedules a check 1000 ms later: if by then options.abort exists on this same object it
// is called and a toast announces the attempt, otherwise a toast reports that no abort function
// was found. Unlike the shared handler, these options include the serialized form data and are
// stored on the form, which carries the disabled-abort class while the call runs.
WriteLiteral("\");\n                        !!request.response && !!request.response.Data && $form.formHandler().fill(request.response.Data);\n                    }\n                });\n            })\n    \n            $form.find(\"#bttnSaveWithAbort\").setClick(function () {\n                var url = $(this).data(\"url\");\n                var options = {\n                    url: url,\n                    data: $form.formHandler().serialize(),\n                    onStart: () => {\n                        setTimeout(function () {\n                            if (options && options.abort) {\n                                app.toast(\"attempt to abort call\");\n                                options.abort();\n                            } else {\n                                app.toast(\"attempt to abort call fails to call abort\");\n                            }\n                        }, 1000);\n                    }\n                };\n    \n                // app.fetch(options)\n                $form.data(\"fetch-options\", options).addClass(\"d");
// The then callback clears the stored options and removes disabled-abort before alerting; there is
// no retry check here, so every completed call reaches the Succes test.
WriteLiteral("isabled-abort\").formHandler().ajax(options).then(function (request) {\n                    $form.data(\"fetch-options\", null).removeClass(\"disabled-abort\");\n                    \n                    if (request.response.Succes === false) {\n                        app.alertBox(\"Oops\", request.response.Error || app.messages.UnknownError, \"");
#nullable restore
#line 151 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                                                                                                                       Write(SweetAlertIcon.Error);

#line default
#line hidden
#nullable disable
WriteLiteral("\");\n                    } else {\n                        app.alertBox(\"Succes\", \"Callback complete!\", \"");
#nullable restore
#line 153 "/Portal/Views/CmsTest/Forms/CallbackTestsAjaxForm.cshtml"
                                               Write(SweetAlertIcon.Success);

#line default
#line hidden
#nullable disable
// Every fancy button gets the dispose class and a handler for a "dispose" event that stops the
// event from going further and calls abort on the fetch-options stored on the event target, if
// there are any.
WriteLiteral("\");\n                    }\n                });\n            });\n\n            $form.find(\"a.fancyButton\").addClass(\"dispose\").on(\"dispose\", (e) => {\n                e.preventDefault();\n                e.stopPropagation();\n                \n                var $me = $(e.target);\n                var options = $me.data(\"fetch-options\");\n                !!options && !!options.abort && options.abort();\n            });\n        });\n    ");
                }
                );
                // The script helper is created for this render and added to the current context,
                // which is the script's at this point.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                // Type is copied from the shared static attribute; the cast is needed because
                // TagHelperAttribute.Value is typed as object.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // When no helper has set the content, SetOutputContentAsync runs the body lambda
                // above to produce it; this is where the JavaScript literals are actually written.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                // Writing the output emits the finished script element into the form body's
                // buffer.
                Write(__tagHelperExecutionContext.Output);
                // End hands back the form's context. This lambda runs inside the form's content
                // step further down, and the Write and End after that step read the shared field,
                // so leaving this out would make them use the script's context.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            }
            );
            // These lines run before the form's body: Begin only created the context, so the form
            // helper is set up first, and the fields, buttons and script come from the body lambda
            // afterwards.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Puts class="editor dispose" on the form element.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Runs the form's helper; the content then comes from the body lambda, either when a
            // helper requests child content or through SetOutputContentAsync below.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the complete form, nested script included, to the page.
            Write(__tagHelperExecutionContext.Output);
            // Ends the form scope, returning the context field to the outermost level.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are filled in by the view activator before ExecuteAsync;
        /// default! only silences null-state analysis, so a property read before activation is
        /// still null.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        /// <summary>
        /// Url resolves the controller action URLs that the script stores on the buttons.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Html is typed to CallbackTestsAjaxModel, which is what lets the m =&gt; m.Value style
        /// lambdas name model properties.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Cms.Portal.Common.CallbackTestsAjaxModel> Html { get; private set; } = default!;
        #nullable disable
        /// <summary>
        /// Holds the context of the innermost open element; Begin and End on the scope manager swap
        /// it, and every Add, RunAsync and Output access reads it.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// One runner per page instance, reused for both the form and the script.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Stays null until first use; the getter then creates the manager with the page's Start
        /// and End writing-scope methods, so body lambdas write into buffers rather than straight
        /// to the page.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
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
        /// Reassigned on each render by CreateTagHelper and kept in a field so the lines after Add
        /// can set properties on the same instance.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
