/*
 * Renders a test page for CMS UI elements. It first writes four client-script requests. It then
 * writes a wrapper div whose id is unique to the request. Inside that div is a form holding a tab
 * strip, a toggle button, an action menu and an empty form area. Last comes an inline script that
 * registers dynamic forms and hands ten tab definitions to the formtabs plugin. Server values are
 * written straight into the script text: the id, the selected tab from ViewData, an action URL and
 * the rendered forms. The form and script tag helpers share one execution context, and each Begin
 * on it must be matched by an End.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsTest_CmsElementTest), @"mvc.1.0.view", @"/Portal/Views/CmsTest/CmsElementTest.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    // <_ViewImports.cshtml>
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Http.Features;
    using global::Microsoft.Extensions.Configuration;
    using global::Microsoft.Extensions.DependencyInjection;
    using global::Microsoft.Extensions.Hosting;
    using global::Microsoft.Extensions.Logging;
    using global::Microsoft.AspNetCore.Mvc;
    // </_ViewImports.cshtml>
    #nullable restore
    #line 1 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
    using QuaraNo.Cms;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line 2 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
    using QuaraNo.Cms.Portal;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line 3 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
    using QuaraNo.Cms.Portal.Test;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line 4 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
    using QuaraNo.Cms.Portal.Controllers;

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line 5 "/Portal/Views/CmsTest/CmsElementTest.cshtml"

#line default
#line hidden
    #nullable disable
    #nullable restore
    #line 6 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
    using QuaraNo.Cms.Html;

#line default
#line hidden
    #nullable disable
    // These Sha256 checksums identify the view file and its imports file for the Razor hosting
    // layer, and they change whenever either file changes.
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"0cbb463af7d5932208d1ef281b6e802f2127939d20664b49d9b9eb0fe53f9a25", @"/Portal/Views/CmsTest/CmsElementTest.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsTest/CmsElementTest.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Portal_Views_CmsTest_CmsElementTest : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    #nullable disable
    {
        /// <summary>
        /// This attribute is shared by every render and added to the form tag as a plain HTML
        /// attribute, so the form gets class "editor tab-container". No tag helper property is
        /// bound from it.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor tab-container"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Used twice further down: its value is assigned to ScriptTagHelper.Type, and the
        /// attribute itself is added so it still appears in the rendered script tag.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Always refers to the innermost open tag-helper element. Begin replaces it and End
        /// restores the parent, so the form and script blocks must not overlap.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Runs every tag helper that has been added to the current execution context.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created on first access, because it needs the page's own StartTagHelperWritingScope and
        /// EndTagHelperWritingScope methods to capture child content.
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page strictly top to bottom, so the order of the Write calls is the order of
        /// the HTML.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#nullable restore
#line 1 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
// The script below calls plugins such as formtabs and popper, and these four requests name the
// matching client scripts, so they come before the markup that uses them.
Write(Html.RequiresScript(eClientScript.TabNavigator));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 2 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
Write(Html.RequiresScript(eClientScript.FormTabs));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 3 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
Write(Html.RequiresScript(eClientScript.Popper));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 4 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
Write(Html.RequiresScript(eClientScript.NotificatorJs));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line 6 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
  
    // The id ties the markup to the script: it becomes the wrapper div's id and is written again
    // into the "div#" selector, so both uses must stay the same variable.
    var id = UniqueClientIdHtmlHelper.UniqueClientId(RequestContext);
    // The as cast yields null when the ViewData entry is missing or is not a string. The value is
    // only passed on to the script as the tab to select.
    var selectedTab = this.ViewData["selected-tab"] as string;

#line default
#line hidden
#nullable disable
            WriteLiteral("<div");
            // Opens id="…" with exactly one value part, which follows.
            BeginWriteAttribute("id", " id=\"", 289, "\"", 297, 1);
#nullable restore
#line 12 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
// The false flag marks the value as non-literal, so it is HTML-encoded before it is written.
WriteAttributeValue("", 294, id, 294, 3, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">\n    <div class=\"container\">\n        ");
            // Opens the form element. The lambda holds its child content, which only runs when the
            // tag helpers or SetOutputContentAsync ask for it.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "0cbb463af7d5932208d1ef281b6e802f2127939d20664b49d9b9eb0fe53f9a2515424", async() => {
                WriteLiteral("\n            <div class=\"tabs flexbox\">\n                <ul></ul>\n                <div class=\"buttons\">\n                    ");
#nullable restore
#line 17 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
               // The script binds this button's id, bttnToggleDisabled, to toggle the "disabled"
               // class on the form, so the id here and there must match.
               Write(Html.FancyButton("bttnToggleDisabled", "Toggle disabled", FancyButtonIcon.CleanSolid));

#line default
#line hidden
#nullable disable
                // The empty ul becomes $tabs and the empty div.form becomes $container in the
                // script, and formtabs fills both. The action menu starts hidden and is opened by
                // popper from the ellipsis icon.
                WriteLiteral(@"
                </div>
                <div class=""actions no-hover"">
                    <i class=""icon-ellipsis-vert""></i>
                    <div class=""action-menu hide"">
                        <ul>
                            <li><a href=""#"" id=""bttnClickMe""><i class=""icon-send""></i><span>Some menu item</span></a></li>
                        </ul>
                    </div>
                </div>
            </div>
            <div class=""form""></div>
        ");
            }
            );
            // Attaches the helper that renders any content queued for the end of the form just
            // before the closing tag.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no tag helper has replaced the content, the child lambda above is run now to
            // fill the form body.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Closes the form scope and returns to the enclosing context.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n    </div>\n    \n    ");
            // Opens the inline script element, whose body is the lambda below.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "0cbb463af7d5932208d1ef281b6e802f2127939d20664b49d9b9eb0fe53f9a2517503", async() => {
                WriteLiteral("\n        \"use strict\";\n        \n        $(function() {\n            var $div = $(\"div#");
#nullable restore
#line 58 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                        // Writing the same id as the div makes the selector find this page's
                        // wrapper even when several wrappers are on one page.
                        Write(id);

#line default
#line hidden
#nullable disable
                // The form is looked up as a direct child of the inner div, so changing that
                // nesting breaks $form and everything found through it.
                WriteLiteral("\");\n            var $form = $div.find(\">div>form\");\n            var $tabs = $form.find(\"div.tabs > ul\");\n            var $container = $form.find(\"div.form\");\n            var data = $form.dataSource();  ");
                WriteLiteral("\n            var selectedTab = ");
#nullable restore
#line 63 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                          // Becomes the formtabs "selected" option further down.
                          Write(Html.Serialize(selectedTab));

#line default
#line hidden
#nullable disable
                // Change tracking is delegated to the current tab's form, so isChanged reflects
                // only the visible tab.
                WriteLiteral(@";
            
            $form.formHandler().options.onCheckChanged = function () {
                // return ischanged of current tab
                return $form.data(""formtabs"").current.currentForm.formHandler().isChanged();
            }
            
            $form.registerForm(""buttonBar"", ");
#nullable restore
#line 69 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                                         // registerForm stores each form under a name. The Button
                                         // bar, Date, Upload, Container and ServiceWorker tabs
                                         // fetch theirs later through resolveForm with that exact
                                         // name.
                                         Write(Html.DynamicForm<CmsElementTestModel>("~/Portal/Views/CmsTest/Forms/ButtonBar.cshtml"));

#line default
#line hidden
#nullable disable
                // Each registerForm call takes a rendered form as its second argument, so the
                // literal text must close the previous call before opening the next.
                WriteLiteral(");\n            $form.registerForm(\"dateTimeTest\", ");
#nullable restore
#line 70 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                                               Write(Html.DynamicForm<CmsElementTestModel>("~/Portal/Views/CmsTest/Forms/DateTimeTest.cshtml"));

#line default
#line hidden
#nullable disable
                WriteLiteral(");\n            $form.registerForm(\"uploadTest\", ");
#nullable restore
#line 71 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                                             Write(Html.DynamicForm<CmsElementTestModel>("~/Portal/Views/CmsTest/Forms/UploadTest.cshtml"));

#line default
#line hidden
#nullable disable
                WriteLiteral(");\n            $form.registerForm(\"autoloadTreeTest\", ");
#nullable restore
#line 72 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                                                     // Unlike the other forms, this one and the next use
                                                     // the non-generic DynamicForm, which takes no model
                                                     // type.
                                                     Write(Html.DynamicForm("~/Portal/Views/CmsTest/Forms/AutoloadTreeTest.cshtml"));

#line default
#line hidden
#nullable disable
                WriteLiteral(");\n            $form.registerForm(\"serviceWorker\", ");
#nullable restore
#line 73 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                                               Write(Html.DynamicForm("~/Portal/Views/CmsTest/Forms/ServiceWorker.cshtml"));

#line default
#line hidden
#nullable disable
                WriteLiteral(@");
            
            // Hover menu
            var $menu = $form.find(""div.tabs > div.actions > div.action-menu"");
            var $bttnMenu = $form.find(""div.tabs > div.actions > i"");
            $bttnMenu.popper($menu);
            $form.find(""#bttnClickMe"").setClick(function() { app.alertBox(""Hi!"", ""Test message"", """);
#nullable restore
#line 78 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                                                                                                                                                // The icon value lands inside a quoted JavaScript
                                                                                                                                                // string as the third argument to app.alertBox.
                                                                                                                                                Write(SweetAlertIcon.Info);

#line default
#line hidden
#nullable disable
                // The first tab tracks changes, and its onPrepareData discards the incoming data
                // and returns an empty object.
                WriteLiteral(@"""); })
            
            var tabs = [];
            tabs.push({
                label: ""Element test"",
                trackChanges: true,
                onPrepareData: function(data) {
                    return {
                    }
                },
                urlDetails: """);
#nullable restore
#line 88 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                         // Builds the details URL from the controller expression, passing null as
                         // the action's argument.
                         Write(Url.Action<CmsTestController>(c => c.CmsElementTestDetails(null)));

#line default
#line hidden
#nullable disable
                WriteLiteral("\",\n                form: ");
#nullable restore
#line 89 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                 // The first tab's form is inlined directly, unlike the tabs further down that are
                 // resolved by name.
                 Write(Html.DynamicForm<CmsElementTestModel>("~/Portal/Views/CmsTest/Forms/CmsElementTest.cshtml"));

#line default
#line hidden
#nullable disable
                // The setFormData handler cancels the default handling. It refills the #Item
                // select only when formData.Items is an array, and otherwise leaves the select
                // unchanged.
                WriteLiteral(@",
                formOptions: {
                    validation: true,
                    events: {
                        setFormData: function(event, formData) {
                            // formData can also be found here: $form.formHandler().options.formData
                            event.preventDefault();

                            var $form = $(this);

                            if (formData && formData.Items && $.isArray(formData.Items)) {
                                $form.find(""#Item"").empty().append(formData.Items.asOptions());
                            }
                        }
                    }
                }
            });
            
            tabs.push({ label: ""Test tabs"" });
            
            tabs.push({ 
                label: ""Marked"",
                form: ");
#nullable restore
#line 111 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                 // This tab, Flex overlay and Session test embed their forms directly. "Test
                 // tabs", pushed just before, has no form at all.
                 Write(Html.DynamicForm<CmsElementTestModel>("~/Portal/Views/CmsTest/Forms/Marked.cshtml"));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
            });
            
            tabs.push({ 
                label: ""Flex overlay"",
                form: ");
#nullable restore
#line 117 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                 Write(Html.DynamicForm<CmsElementTestModel>("~/Portal/Views/CmsTest/Forms/FlexOverlay.cshtml"));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"
            });
            
            tabs.push({
                label: ""Session test"",
                form: ");
#nullable restore
#line 123 "/Portal/Views/CmsTest/CmsElementTest.cshtml"
                 // Uses object as the model type and points to a view outside the Forms folder.
                 Write(Html.DynamicForm<object>("~/Portal/Views/CmsTest/SessionTest.cshtml"));

#line default
#line hidden
#nullable disable
                // The closing literal pushes the five name-resolved tabs and starts formtabs with
                // navigation validation off. The {0} in usePopStateNavigator is a placeholder
                // within the tab path.
                WriteLiteral(@"
            })
            
            tabs.push({
                label: ""Button bar"",
                form: function() { return $form.resolveForm(""buttonBar""); }
            });
            
            tabs.push({
                label: ""Date"",
                form: function() { return $form.resolveForm(""dateTimeTest""); }
            });
            
            tabs.push({
                label: ""Upload"",
                form: function() { return $form.resolveForm(""uploadTest""); }
            });
            
            tabs.push({
                label: ""Container"",
                form: function() { return $form.resolveForm(""autoloadTreeTest""); }
            });
            
            tabs.push({
                label: ""ServiceWorker"",
                form: function() { return $form.resolveForm(""serviceWorker""); }
            });
            
            
            $form.formtabs({
                validateNavigation: false,
                tabContainer: $tabs,
                formContainer: $container,
                tabs: tabs,
                selected: selectedTab,
                usePopStateNavigator: ""/CmsTest/CmsElementTest/{0}""
            });

            $form.find(""#bttnToggleDisabled"")
                .setClick(function(event) {
                    $form.toggleClass(""disabled"");
                });
        });
    ");
            }
            );
            // The script helper's Type is set from the shared attribute before it runs, so the
            // rendered tag keeps type="text/javascript".
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_1.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // As with the form, the script body is only produced here if no tag helper supplied
            // content.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Emits the finished script element. The following End then closes its scope.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            // Closes the wrapper div opened with the unique id.
            WriteLiteral("\n</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// The injected properties are set before ExecuteAsync runs. RequestContext supplies the
        /// unique id, Url builds the details URL, and Html renders scripts, buttons and forms.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
