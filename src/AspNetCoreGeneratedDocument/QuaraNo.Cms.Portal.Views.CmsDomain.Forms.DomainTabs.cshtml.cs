/*
 * Renders the domain editing form as a tab strip: it emits a form with an empty tab list and an
 * empty form container, plus an inline script that builds tab definitions and passes them to the
 * formtabs jQuery plugin. ExecuteAsync opens the form through the tag helper scope manager and
 * nests a script tag helper inside the form's body callback. Each Begin is paired with an End, so
 * the shared execution context returns to the form's context before the form's own tag helpers
 * run. The script reads isNew from the form handler's options: a new domain gets only the "Domain"
 * tab, while an existing domain also gets the fixed tabs and any extension tabs. Every tab URL
 * comes from Url.Action on CmsDomainController actions.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsDomain_Forms_DomainTabs), @"mvc.1.0.view", @"/Portal/Views/CmsDomain/Forms/DomainTabs.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using QuaraNo.Cms;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    #line hidden
    #line 5 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"

    #line default
    #line hidden
    #line 4 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
    using QuaraNo.Cms.Portal.Common;

    #line default
    #line hidden
    #line 3 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
    using QuaraNo.Cms.Portal.Controllers;

    #line default
    #line hidden
    #line 1 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
    using QuaraNo.Cms.Portal.Domain;

    #line default
    #line hidden
    #line 2 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
    using QuaraNo.Cms.Portal;

    #line default
    #line hidden
    #line 6 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
    using QuaraNo.Cms.Html;

    #line default
    #line hidden
#nullable restore
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"1452b325954b036b695faae2b79e10f92e9edbb62171d190b06528c5ee032936", @"/Portal/Views/CmsDomain/Forms/DomainTabs.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsDomain/Forms/DomainTabs.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Portal_Views_CmsDomain_Forms_DomainTabs : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Portal.Domain.DomainModel>
    {
        /// <summary>
        /// Holds the context of the innermost open tag helper element. Begin replaces it and End
        /// restores the outer one, so while the script body is built it points at the script, not
        /// the form.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext = default!;
        /// <summary>
        /// Runs the Process methods of all tag helpers added to a context. One runner is reused for
        /// both the script and the form element.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer = default!;
        /// <summary>
        /// Stays null until the __tagHelperScopeManager getter first runs, so a page instance
        /// creates at most one scope manager.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null!;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = default!;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = default!;
        /// <summary>
        /// Binds the scope manager to the page's writing-scope methods, so a body callback writes
        /// into a captured buffer rather than straight to the response.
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
        /// Shared by all renders. Its Value is copied into ScriptTagHelper.Type and the same
        /// attribute is added to the output, so the script keeps type="text/javascript".
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// No tag helper binds this attribute, so AddHtmlAttribute passes it through unchanged.
        /// Wrapping the value in HtmlString keeps it from being HTML-encoded again.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor tab-container"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 1998
        /// <summary>
        /// Order matters: the script requirement is written first, then the form is opened. The
        /// script tag helper is created, run and closed entirely inside the form's body callback,
        /// and only then is the form's tag helper run.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            Write(Html.RequiresScript(eClientScript.FormTabs));
            WriteLiteral("\n");
            // The body lambda does not run here. It runs only when the form's content is
            // requested, which happens in SetOutputContentAsync further down.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "1452b325954b036b695faae2b79e10f92e9edbb62171d190b06528c5ee03293613964", async() => {
                // The script below finds div.tabs > ul and div.form and passes them as
                // tabContainer and formContainer. Renaming these classes breaks those selectors.
                WriteLiteral("\n    <div class=\"tabs flexbox\">\n        <ul></ul>\n    </div>\n    <div class=\"form\"></div>\n    \n    ");
                {
                    // Opens the script element inside the form body. Until the matching End, the
                    // shared execution context belongs to the script.
                    __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "1452b325954b036b695faae2b79e10f92e9edbb62171d190b06528c5ee03293614350", async() => {
                        // The value written next lands inside the quoted jQuery selector, so $form
                        // is the element that Html.ScriptUID("form") identifies.
                        WriteLiteral("\n        \"use strict\";\n        \n        $(function() {\n            var $form = $(\"");
#nullable restore
#line 20 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                  Write(Html.ScriptUID("form"));

#line default
#line hidden
#nullable disable
                        // onCheckChanged reports only the active tab's form handler state, so
                        // unsaved edits on other tabs are not part of this check. The Domain tab
                        // sends a null Id for a new domain and data.Id otherwise, and its
                        // urlDetails is chosen by isNew.
                        WriteLiteral("\");\n            var $tabs = $form.find(\"div.tabs > ul\");\n            var $container = $form.find(\"div.form\");\n            var data = $form.dataSource();\n            var isNew = $form.formHandler().options.isNew === true;\n            \n            $form.formHandler().options.onCheckChanged = function () {\n                // return ischanged of current tab\n                return $form.data(\"formtabs\").current.currentForm.formHandler().isChanged();\n            }\n            \n            var tabs = [];\n            tabs.push({\n                label: \"Domain\",\n                trackChanges: true,\n                onPrepareData: function(data) {\n                    return {\n                        Id: isNew ? null :data.Id,\n                    };\n                },\n                urlDetails: isNew ?\n                    \"");
#nullable restore
#line 41 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                               // The null argument only identifies the action inside the
                               // expression. The generated URL targets DomainDetailsNew and is
                               // used when isNew is true.
                               Write(Url.Action<CmsDomainController>(c => c.DomainDetailsNew(null)));

#line default
#line hidden
#nullable disable
                        WriteLiteral("\" :\n                    \"");
#nullable restore
#line 42 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                               // URL for an existing domain's details. The Site owner and SMTP
                               // tabs below reuse this same action.
                               Write(Url.Action<CmsDomainController>(c => c.DomainDetails(null)));

#line default
#line hidden
#nullable disable
                        // All tabs inside if (!isNew) key on data.Id, so they appear only for a
                        // domain that already exists. The Icon tab loads DomainIconDetails with {
                        // Id }.
                        WriteLiteral("\",\n                form: function () { return $form.resolveForm(\"domainDetails\"); },\n                formOptions: {\n                    isNew: isNew\n                }\n            });\n            \n            if (!isNew) {\n                tabs.push({ \n                    label: \"Icon\",\n                    trackChanges: true,\n                    onPrepareData: function(data) {\n                        return { Id: data.Id };\n                    },\n                    urlDetails: \"");
#nullable restore
#line 54 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                                   Write(Url.Action<CmsDomainController>(c => c.DomainIconDetails(null)));

#line default
#line hidden
#nullable disable
                        // The Error views tab has no urlDetails and sends FkDomain instead of Id.
                        // The Site owner tab reshapes the loaded response; for example, Data { Id:
                        // 7, SiteOwner: { Name: "a" } } becomes { FkDomain: 7, Name: "a" }.
                        // Because $.extend lets later sources win, a FkDomain field inside
                        // SiteOwner would override the value taken from Id.
                        WriteLiteral("\",\n                    form: function () { return $form.resolveForm(\"domainIcon\"); }\n                });\n\n                tabs.push({\n                    label: \"Error views\",\n                    trackChanges: true,\n                    onPrepareData: function(data) {\n                        return { FkDomain: data.Id };\n                    },\n                    form: function () { return $form.resolveForm(\"domainErrorViews\"); }\n                });\n                \n                tabs.push({ \n                    label: \"Site owner\",\n                    trackChanges: true,\n                    onPrepareData: function(data) {\n                        return { Id: data.Id };\n                    },\n                    urlDetails: \"");
#nullable restore
#line 73 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                                   Write(Url.Action<CmsDomainController>(c => c.DomainDetails(null)));

#line default
#line hidden
#nullable disable
                        // The SMTP tab loads the DomainDetails URL and forwards isNew through
                        // formOptions to its form.
                        WriteLiteral("\",\n                    form: function () { return $form.resolveForm(\"domainSiteOwner\"); },\n                    onBeforeCreate: function(response) {\n                       response.Data = $.extend({ FkDomain: response.Data.Id }, response.Data.SiteOwner);\n                    }\n                });\n                \n                tabs.push({ \n                    label: \"SMTP\",\n                    trackChanges: true,\n                    onPrepareData: function(data) {\n                        return {\n                            Id: isNew ? null : data.Id,\n                        };\n                    },\n                    urlDetails: \"");
#nullable restore
#line 92 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                                   Write(Url.Action<CmsDomainController>(c => c.DomainDetails(null)));

#line default
#line hidden
#nullable disable
                        // The Cookies tab loads DomainCookies with { Id: data.Id }.
                        WriteLiteral("\",\n                    form: function () { return $form.resolveForm(\"domainSmtp\"); },\n                    formOptions: {\n                        isNew: isNew\n                    }\n                });\n                \n                tabs.push({\n                     label: \"Cookies\",\n                     trackChanges: true,\n                     onPrepareData: function(data) {\n                         return {\n                             Id: data.Id,\n                         }\n                     },\n                     urlDetails: \"");
#nullable restore
#line 105 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                                    Write(Url.Action<CmsDomainController>(c => c.DomainCookies(null)));

#line default
#line hidden
#nullable disable
                        // The Service worker tab loads DomainServiceWorker with { Id: data.Id }.
                        WriteLiteral("\",\n                     form: function () { return $form.resolveForm(\"domainCookies\"); }\n                });\n                \n                tabs.push({\n                     label: \"Service worker\",\n                     trackChanges: true,\n                     onPrepareData: function(data) {\n                         return {\n                             Id: data.Id,\n                         }\n                     },\n                     urlDetails: \"");
#nullable restore
#line 119 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                                    Write(Url.Action<CmsDomainController>(c => c.DomainServiceWorker(null)));

#line default
#line hidden
#nullable disable
                        WriteLiteral("\",\n                     form: function () { return $form.resolveForm(\"domainServiceWorker\"); }\n                });\n                \n");
#nullable restore
#line 123 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                 // Extension tabs for the DomainTabs location (where Domain.cshtml registers their
                 // forms) are serialized into the script. They are added only for an existing domain,
                 // and after all built-in tabs, so they always appear last.
                 var extenders = Html.GetTabExtensions(CmsExtenderViewLocation.DomainTabs); 

#line default
#line hidden
#nullable disable
                        // The serialized extensions become a JavaScript literal. The "|| []" that
                        // follows turns a falsy result, such as null, into an empty list, so the
                        // loop runs zero times.
                        WriteLiteral("                var extenders = ");
#nullable restore
#line 124 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsDomain\Forms\DomainTabs.cshtml"
                                 Write(Html.Serialize(extenders));

#line default
#line hidden
#nullable disable
                        // Falsy entries are skipped. An extension without onPrepareData gets a
                        // default that returns { Id: data.Id } (!!! is the same as !). Tabs reach
                        // formtabs in push order: Domain first, then the fixed tabs, then the
                        // extensions.
                        WriteLiteral(" || [];\n                for (let i=0; i<extenders.length; i++) {\n                    var extension = extenders[i];\n\n                    if (!!extension) {\n                        if (!!!extension.onPrepareData) {\n                            extension.onPrepareData = function(data) {\n                                return {\n                                    Id: data.Id,\n                                }\n                            };\n                        }\n                        \n                        tabs.push(extension);\n                    }\n                }\n            }\n            \n            $form.formtabs({\n                tabContainer: $tabs,\n                formContainer: $container,\n                tabs: tabs\n            });\n        });\n    ");
                    }
                    );
                    // The script tag helper is created only after its body callback is registered
                    // and before the runner runs it. Its Type property is set from the shared
                    // static attribute.
                    __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                    __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                    __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                    __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                    await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                    // When no tag helper has replaced the content, SetOutputContentAsync runs the
                    // body callback. This is the point where the inline script text is actually
                    // produced.
                    if (!__tagHelperExecutionContext.Output.IsContentModified)
                    {
                        await __tagHelperExecutionContext.SetOutputContentAsync();
                    }
                    Write(__tagHelperExecutionContext.Output);
                    // End pops the script context and returns the shared context to the form. This
                    // step must come before the form's tag helpers are added below.
                    __tagHelperExecutionContext = __tagHelperScopeManager.End();
                    WriteLiteral("\n");
                }
            }
            );
            // RenderAtEndOfFormTagHelper writes content that other helpers queued for the end of
            // the form, such as hidden inputs. It is attached to the form context restored by the
            // previous End.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Running the form's tag helpers and then SetOutputContentAsync executes the form body
            // lambda, which in turn renders the nested script.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the form scope, returning the shared context to whatever was open outside it.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.Portal.ICmsExtenderService _cmsExtenderService { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        /// <summary>
        /// Supplies the Url.Action calls that build every tab's urlDetails.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Typed to DomainModel. The page calls RequiresScript, ScriptUID, GetTabExtensions and
        /// Serialize on it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Cms.Portal.Domain.DomainModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
