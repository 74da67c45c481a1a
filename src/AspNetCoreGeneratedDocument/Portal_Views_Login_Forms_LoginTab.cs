/*
 * Renders the login panel as a form that holds an empty form container and an inline script, which
 * builds four client-side tabs (signin, 2fa, ChangePasswordForm, RequestPasswordForm) with the
 * formtabs plugin. The assembly attribute registers the page class under its view path so the view
 * engine can find it. ExecuteAsync writes the dynamic-form script requirement first. It then opens
 * a form scope whose body writes the container div and a nested script scope. The nested scope
 * must end before the form's helpers run, because both scopes share one execution-context field.
 * Every tab sends server responses through one shared script helper, which switches tab, reports
 * an error, delegates to a handler, or stores tokens and redirects.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_Login_Forms_LoginTab), @"mvc.1.0.view", @"/Portal/Views/Login/Forms/LoginTab.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    #line hidden
    #line default
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line hidden
    #nullable restore
    #line 1 "/Portal/Views/_ViewImports.cshtml"
using QuaraNo.Cms;

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 2 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 3 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 4 "/Portal/Views/_ViewImports.cshtml"
using QuaraNo.Cms.Portal;

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 5 "/Portal/Views/_ViewImports.cshtml"
using System;

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 6 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 7 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 8 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 9 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 10 "/Portal/Views/_ViewImports.cshtml"
using QuaraNo.Cms.Portal.Controllers;

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 11 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 12 "/Portal/Views/_ViewImports.cshtml"
using Newtonsoft.Json;

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 13 "/Portal/Views/_ViewImports.cshtml"
using QuaraNo.Cms.Html;

#line default
#line hidden
#nullable disable
    #nullable restore
    #line 14 "/Portal/Views/_ViewImports.cshtml"

#line default
#line hidden
#nullable disable
    /// <summary>
    /// Each attribute pairs one source path with a SHA-256 checksum of its content, so the hosting
    /// layer can tell whether this compiled page still matches the view and imports it came from.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7410e234377d566377c4fd77651cf5a75fcaeb719660edda1f6cc251d79ed837", @"/Portal/Views/Login/Forms/LoginTab.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/Login/Forms/LoginTab.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Portal_Views_Login_Forms_LoginTab : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// Shared by every render of the page. Its value is also copied into the script helper's
        /// Type.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The class value is wrapped in HtmlString, so it is written as-is without HTML encoding.
        /// Like attribute 0 it is static and shared by every render.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor tab-container panel"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Holds the context of the innermost open tag helper element. The form and script scopes
        /// overwrite it in turn, so its value only means something between a Begin and its matching
        /// End.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// Runs the processing of the attached helpers for one execution context. Each page
        /// instance gets its own runner.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the lazily created scope manager. It stays null until the property
        /// below is first read.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // The manager is built on first access with the page's writing-scope callbacks, so
                // tag helper bodies write into a buffer instead of the page output while their
                // content is captured. The same instance serves both the form and the script
                // scope.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// Reassigned on every render to the helper attached to the form element.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        /// <summary>
        /// Reassigned on every render to the helper attached to the nested script element.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// The output order is: script requirement, newline, the form element with its nested
        /// script, then two newlines. The body lambdas handed to Begin do not run when Begin is
        /// called; they run only when their element's content is requested.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 16 "/Portal/Views/Login/Forms/LoginTab.cshtml"
// The result of Html.RequiresScript is written ahead of the form, before the inline script below
// that calls dataSource, formHandler and formtabs on the form.
Write(Html.RequiresScript(eClientScript.PortalScripts.DynamicForm));

#line default
            #line hidden
#nullable disable
            // Separates the script requirement output from the opening form tag.
            WriteLiteral("\n");
            // This body lambda is only stored here. It runs when the form helper's content is
            // produced below, after the form helpers are attached.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "7410e234377d566377c4fd77651cf5a75fcaeb719660edda1f6cc251d79ed83714127", async() => {
                // The empty div.form is found again in the script as $container and handed to
                // formtabs as formContainer.
                WriteLiteral("\n    <div class=\"form\"></div>\n\n    ");
                // Opens the script element's scope. Its context replaces the form's in the shared
                // field until the End below restores it.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "7410e234377d566377c4fd77651cf5a75fcaeb719660edda1f6cc251d79ed83714444", async() => {
                    // The script runs on document ready and finds the form through the selector
                    // written next. It then reads the form's data source, its handler options and
                    // the selected tab from those options.
                    WriteLiteral("\n        \"use strict\";\n        \n        $(function () {\n            const $form = $(\"");
#nullable restore
#line 31 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                       // The output of Html.ScriptUID() is placed inside the quoted jQuery
                       // selector, so it must be text that is valid there. Write HTML-encodes it.
                       Write(Html.ScriptUID());

#line default
#line hidden
#nullable disable
                    // onCheckChanged asks the current tab's form whether it has changed, so the
                    // dirty check follows whichever tab is active. helper.next reads the next
                    // form's name and id from the two response keys written next.
                    WriteLiteral("\");\n            const data = $form.dataSource();\n            const options = $form.formHandler().options;\n            const $tabs = $form.find(\"div.tabs > ul\");\n            const $container = $form.find(\"div.form\");\n            const selectedTab = $form.formHandler().options.selectedTab;\n            const tabs = [];\n            \n            $form.formHandler().options.onCheckChanged = function() {\n                return $form.data(\"formtabs\").current.currentForm.formHandler().isChanged();\n            };\n\n            const helper = {\n                next: function ($eventForm, response, onError) {\n                    let nextForm = response[\"");
#nullable restore
#line 42 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                        // Write HTML-encodes this literal. Plain letters pass
                                        // through unchanged, so the script reads response["Form"].
                                        Write("Form");

#line default
#line hidden
#nullable disable
                    WriteLiteral("\"];\n                    let nextFormID = response[\"");
#nullable restore
#line 43 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                            // Written the same way, so the script reads
                                            // response["FormID"].
                                            Write("FormID");

#line default
#line hidden
#nullable disable
                    // The branch order matters. FormID wins: a response of {FormID:"2fa",
                    // Data:{...}} triggers change-tab to "2fa" with true and Data, even if Form is
                    // also set. Form alone raises an alert. A falsy Succes calls onError on the
                    // event form, if one was given. Otherwise a registered response-handler gets
                    // the response, and its result is returned. Only after all of these are tokens
                    // taken from Data.rv and Data.rt, the form emptied and disabled, and the
                    // browser sent to response.Redirect.
                    WriteLiteral("\"];\n                                                    \n                    // Goto form\n                    if (!!nextFormID) {\n                        $form.trigger(\"change-tab\", [nextFormID, true, response.Data]);\n                    } else if (!!nextForm) {\n                        alert(\"Inline form not supported\");\n                    } else if (!!!response.Succes) {\n                        onError && onError.call($eventForm, response);\n                    } else if ($form.hasEvent(\"response-handler\")) {\n                        return $form.triggerHandler(\"response-handler\", [response]);\n                    } else { \n                        // On succes, we redirect to the required page\n                        if (!!response && !!response.Data) {\n                            $(document.body).requestTokenUpdate(response.Data.rv);\n                            $(document.body).refreshTokenUpdate(response.Data.rt);\n                        }\n                        $eventForm.formHandler().fill({});\n                        $eventForm.addClass(\"disabled-redirect\");\n                        $eventForm.find(\":data(prop)\").addClass(\"disabled\");\n\n                        document.location.href = response.Redirect;\n                    }\n                }\n            };\n                        \n            tabs.push({\n                label: \"");
#nullable restore
#line 71 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                   // Tab labels double as the ids used by change-tab. The close handlers below
                   // return to this tab by triggering "signin".
                   Write("signin");

#line default
#line hidden
#nullable disable
                    WriteLiteral("\",\n                form: function () { return $form.resolveForm(\"");
#nullable restore
#line 72 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                                        Write("signin");

#line default
#line hidden
#nullable disable
                    // The next event of each tab cancels the default and forwards to helper.next,
                    // with the tab's own form as $eventForm. A change-tab raised inside the signin
                    // form is stopped and raised again on the outer form with the flag true, so
                    // the outer listener sees it only once.
                    WriteLiteral("\"); },\n                formOptions: {\n                    events: {\n                        next: function (event, response, onError) {\n                            event.preventDefault();\n                            helper.next($(this), response, onError);\n                        },\n                        \"change-tab\": function(event, id, data) {\n                            event.preventDefault();\n                            event.stopPropagation();\n                            $form.trigger(\"change-tab\", [id, true, data]);\n                        }\n                    }\n                }\n            });\n            \n            tabs.push({\n                label: \"");
#nullable restore
#line 89 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                   Write("2fa");

#line default
#line hidden
#nullable disable
                    WriteLiteral("\",\n                form: function () { return $form.resolveForm(");
#nullable restore
#line 90 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                                           // Unlike the other tabs, this argument is written
                                                           // without surrounding quotes. Html.Serialize must
                                                           // therefore produce a complete script value for the
                                                           // id of the 2Fa view.
                                                           Write(Html.Serialize(DynamicFormHelper.ViewPathID("~/Portal/Views/Login/Forms/2Fa.cshtml")));

#line default
#line hidden
#nullable disable
                    // The 2fa and change-password tabs close back to signin by triggering
                    // change-tab with ["signin", true] and no data.
                    WriteLiteral("); },\n                formOptions: {\n                    events: {\n                        next: function (event, response, onError) {\n                            event.preventDefault();\n                            helper.next($(this), response, onError);\n                        },\n                        close: function (event) {\n                            event.preventDefault();\n                            $form.trigger(\"change-tab\", [\"signin\", true]);\n                        }\n                    }\n                }\n            });\n            \n            tabs.push({\n                label: \"");
#nullable restore
#line 106 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                   Write("ChangePasswordForm");

#line default
#line hidden
#nullable disable
                    // The change-password and request-password tabs carry data: null. The first
                    // two tabs have no data key.
                    WriteLiteral("\",\n                data: null,\n                form: function () { return $form.resolveForm(\"");
#nullable restore
#line 108 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                                        Write("ChangePasswordForm");

#line default
#line hidden
#nullable disable
                    // Inside save, var $form shadows the outer $form, so there it means the
                    // change-password form itself. The form is marked disabled-save before the
                    // ajax call, and the class is removed once the request resolves.
                    WriteLiteral("\"); },\n                formOptions: {\n                    events: {\n                        next: function (event, response, onError) {\n                            event.preventDefault();\n                            helper.next($(this), response, onError);\n                        },\n                        close: function (event) {\n                            event.preventDefault();\n                            $form.trigger(\"change-tab\", [\"signin\", true]);\n                        },\n                        save: function (event) {\n                            event.preventDefault();\n                            var $form = $(this);\n                            var formHandler = $form.addClass(\"disabled-save\").formHandler(); \n                                            \n                            formHandler.ajax({\n                                url: \"");
#nullable restore
#line 127 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                // The URL for SignInChangePasswordForAccount is built with a null
                                // argument and written HTML-encoded into a double-quoted script
                                // string.
                                Write(Url.Action<LoginController>(c => c.SignInChangePasswordForAccount(null)));

#line default
#line hidden
#nullable disable
                    // Once the request resolves, the response goes through the form's own next
                    // event, and so through helper.next, together with an error callback. A
                    // response with Errors is passed to handleErrorResponse and flagged as
                    // handled. Any other failure shows response.Error in .errorMsg.
                    WriteLiteral(@""",
                                onError: null
                            }).then(request => {
                                $form.removeClass(""disabled-save"");

                                $form.trigger(""next"", [request.response, function (response) {
                                    if (response.Errors) {
                                        formHandler.handleErrorResponse.call(formHandler, $form, response);
                                        response.handled = true;
                                    } else {
                                        $form.find('.errorMsg').text(response.Error || ");
#nullable restore
#line 136 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                                                                // Written unquoted after ||, so ScriptUnknownError
                                                                                // must produce a script expression. It supplies the
                                                                                // fallback text when response.Error is empty.
                                                                                Write(Html.ScriptUnknownError());

#line default
#line hidden
#nullable disable
                    WriteLiteral(");    \n                                    }\n                                }]);\n                            });\n                        }\n                    }\n                }\n            });\n            \n            tabs.push({\n                label: \"");
#nullable restore
#line 145 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                   Write("RequestPasswordForm");

#line default
#line hidden
#nullable disable
                    WriteLiteral("\",\n                data: null,\n                form: function () { return $form.resolveForm(\"");
#nullable restore
#line 147 "/Portal/Views/Login/Forms/LoginTab.cshtml"
                                                        // This tab defines only a close event and no next
                                                        // event, so its responses never reach helper.next.
                                                        Write("RequestPasswordForm");

#line default
#line hidden
#nullable disable
                    // formtabs receives the tab list ul under div.tabs, the div.form container,
                    // all four tabs in push order, and the selectedTab read from the handler
                    // options. This literal also closes the ready callback.
                    WriteLiteral("\"); },\n                formOptions: {\n                    events: {\n                        \"close\": function (event) {\n                            event.preventDefault();\n                            event.stopPropagation();\n                            $form.trigger(\"change-tab\", [\"signin\", true]);\n                        }\n                    }\n                }\n            });\n            \n            $form.formtabs({\n                tabContainer: $tabs,\n                formContainer: $container,\n                tabs: tabs,\n                selected: selectedTab\n            });\n        });\n    ");
                }
                );
                // A new script helper is created on each render and attached to the script context
                // opened above.
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                // Recording the type attribute on the context keeps it on the rendered script
                // element.
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                // Runs the script helper's processing before any body content exists.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    // If no helper has replaced the content, this call runs the body lambda and
                    // captures the script text as the element's content.
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                // Writes the finished script element into the buffered body of the form.
                Write(__tagHelperExecutionContext.Output);
                // End restores the form's execution context, which the form's tag helpers below depend on.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                // Adds a newline before the closing form tag.
                WriteLiteral("\n");
            }
            );
            // The end-of-form helper is attached to the form context that End just restored.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // The class attribute is added as a plain HTML attribute; no helper property is bound
            // to it.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Runs the form's helpers on the context that holds the attached end-of-form helper.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                // This is where the form body lambda, and with it the nested script scope,
                // actually runs.
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the complete form element to the page output.
            Write(__tagHelperExecutionContext.Output);
            // Closing the form scope leaves no tag helper scope open.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Trailing newlines after the form.
            WriteLiteral("\n\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are filled by the page activator before ExecuteAsync runs.
        /// The default! value only silences nullable warnings until then.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        /// <summary>
        /// Used above to build the URL of the change-password action.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Used above for RequiresScript, ScriptUID, Serialize and ScriptUnknownError.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
