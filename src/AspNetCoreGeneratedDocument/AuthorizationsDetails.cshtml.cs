/*
 * Renders the edit form for one CmsAuthorizationModel as HTML plus an inline script, and the
 * assembly attribute registers this class as the Razor view for the AuthorizationsDetails.cshtml
 * path. ExecuteAsync first asks Html.RequiresScript for the Forms and TinyMCE client scripts, then
 * opens a form tag helper whose body writes the label, description, type, domain,
 * child-authorization and role fields, followed by a nested script tag helper. The script refills
 * the domain, role and child dropdowns from the form's own data and wires the close, save and
 * delete buttons. Save posts to the AuthorizationSave action. A change handler hides the default
 * rows when the selected type is Page. The current tag helper context is held in one shared field,
 * so every Begin must be matched by an End in nested order.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsAuthentication_Forms_AuthorizationsDetails), @"mvc.1.0.view", @"/Portal/Views/CmsAuthentication/Forms/AuthorizationsDetails.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using global::QuaraNo.Cms;
    using global::QuaraNo.Cms.Portal;
    using global::QuaraNo.Cms.Portal.Controllers;
    using global::QuaraNo.Cms.Authentication;
    using global::QuaraNo.Cms.Entities;
    using QuaraNo.Cms.Html;
    #line hidden

    /// <summary>
    /// Typed to CmsAuthorizationModel, so every m =&gt; m.X expression in the body is checked
    /// against that model and the injected Html helper carries the same type.
    /// </summary>
    internal sealed class Portal_Views_CmsAuthentication_Forms_AuthorizationsDetails : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<global::QuaraNo.Cms.Authentication.CmsAuthorizationModel>
    {
        /// <summary>
        /// Feeds both ScriptTagHelper.Type and the script element's attribute list, so the
        /// type="text/javascript" attribute still reaches the output.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Added to the form as a plain HTML attribute; wrapping the value in HtmlString keeps it
        /// from being encoded a second time.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Points at the context of whichever element is being rendered; Begin and End reassign it,
        /// so its value depends on how deep the nesting currently is.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// One runner serves both elements; it runs every tag helper that has been added to the
        /// context passed in.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first use and then reused, and it binds the page's start and end writing scopes
        /// so that an element's body is buffered instead of written straight to the response.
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
        /// Write and WriteLiteral go to the current writer, which is the buffered scope while a
        /// Begin body runs, so the order of calls decides where each piece of text lands.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
// Whatever RequiresScript returns is written ahead of the form, once for Forms and once for
// TinyMCE.
Write(Html.RequiresScript(eClientScript.Forms));
WriteLiteral("\n");
Write(Html.RequiresScript(eClientScript.TinyMCE));
WriteLiteral("\n");
// The lambda passed to Begin is not run at this point; it runs only when the form's content is
// requested, for example by SetOutputContentAsync further down.
__tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "c3b4282204556242877265369adbf401e657af8c6b920f405d2b445116979f3714456", async() => {
                WriteLiteral("\n    <h2>Authorization</h2>\n    \n    <div class=\"filter\">\n" +
                    "        <div class=\"flex-row flex-row-margin-bottom\">\n" +
                    "            <div class=\"shrink\">\n" +
                    "                <div class=\"button-bar\">\n" +
                    "                    <a href=\"#\" id=\"bttnClose\" title=\"Close\"><i class=\"icon-cancel\"></i></a>\n" +
                    "                    <a href=\"#\" id=\"bttnSave\" title=\"Save\"><i class=\"icon-ok\"></i></a>\n" +
                    "                </div>\n" +
                    "            </div>\n" +
                    "        \n" +
                    "            <div></div>\n" +
                    "            \n" +
                    "            <div class=\"shrink\">\n" +
                    "                <div class=\"button-bar\">\n" +
                    "                    <a href=\"#\" id=\"bttnDelete\" title=\"Delete\" class=\"fbicon-icon-delete\"><i class=\"icon-trash\"></i></a>\n" +
                    "                </div>\n" +
                    "            </div>\n" +
                    "        </div>\n" +
                    "    </div>\n" +
                    "    \n" +
                    "    <div class=\"panel\">\n" +
                    "        <div class=\"scroll-panel\">\n" +
                    "            <ul class=\"form\">\n" +
                    "                <li class=\"group\">\n" +
                    "                    <ul>\n" +
                    "                        <li>");
                       // Label and Description render as a label plus text box; the field name
                       // comes from the property expression.
                       Write(Html.CmsLabelFor(m => m.Label));
                                            WriteLiteral("<span>");
                                                                              Write(Html.CmsTextBox(m => m.Label));
                                                                                                 WriteLiteral("</span></li>\n                        <li>");
                       Write(Html.CmsLabelFor(m => m.Description));
                                                 WriteLiteral("<span>");
                                                                                      Write(Html.CmsTextBox(m => m.Description));
                                                                                                        WriteLiteral("</span></li>\n                    </ul>\n                </li>\n                <li class=\"group\">\n                    <ul>\n                        <li>");
                       Write(Html.CmsLabelFor(m => m.AuthorizationType));
                                                       WriteLiteral("<span>");
                                                                                            // GetEnumSelectList fills the options from
                                                                                            // AuthorizationType using the numeric enum values,
                                                                                            // which is why the change handler in the script
                                                                                            // compares against an int.
                                                                                            Write(Html.CmsDropDownList(m => m.AuthorizationType, Html.GetEnumSelectList<AuthorizationType>()));
                                                                                                                                         WriteLiteral("</span></li>\n                        <li>");
                       // The script looks up #FkDomain, #FkAuthChildren and #Roles by id, so
                       // renaming these model properties also requires changing those selectors.
                       Write(Html.CmsLabelFor(m => m.FkDomain));
                                              WriteLiteral("<span>");
                                                                                      Write(Html.CmsDropDownList(m => m.FkDomain));
                                                                                                      WriteLiteral("</span></li>\n                        <li class=\"default\">");
                                      // The default class marks the two rows that the change
                                      // handler hides or shows.
                                      Write(Html.CmsLabelFor(m => m.FkAuthChildren));
                                                            WriteLiteral("<span>");
                                                                                                 // The anonymous object becomes HTML attributes, so
                                                                                                 // this renders a multi-select; the script later
                                                                                                 // replaces its options and wraps it with
                                                                                                 // checkboxDropDownList.
                                                                                                 Write(Html.CmsDropDownList(m => m.FkAuthChildren, new { multiple = true }));
                                                                                                                                         WriteLiteral("</span></li>\n                        <li class=\"default\">");
                                      Write(Html.CmsLabelFor(m => m.Roles));
                                         WriteLiteral("<span>");
                                                                              Write(Html.CmsDropDownList(m => m.Roles, new { multiple = true }));
                                                                                                 WriteLiteral("</span></li>\n                    </ul>\n                </li>\n            </ul>\n        </div>\n    </div>\n    \n    ");
// Opens the script element inside the form body; it is closed by the End call after its output is
// written, which returns control to the form's context.
__tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "c3b4282204556242877265369adbf401e657af8c6b920f405d2b445116979f3720330", async() => {
                WriteLiteral("\n        \"use strict\";\n        \n        $(function() {\n            var $form = $(\"");
// The value is written between the quotes of $("..."), so it has to resolve to a selector that
// finds this form.
Write(Html.ScriptUID("form"));
                              // formData is read once on load, and its Roles, Authorizations and
                              // Domains lists supply option text from Label and values from Id.
                              // Each select is emptied first so server-rendered options are
                              // replaced rather than duplicated. Save validates the form and adds
                              // disabled-save before sending.
                              WriteLiteral("\");\n" +
                                  "            var formData = $form.formData();\n" +
                                  "            \n" +
                                  "            $form.find(\"#Roles\")\n" +
                                  "                .empty()\n" +
                                  "                .append(formData.Roles.asOptions({ text:\"Label\", value: \"Id\" }))\n" +
                                  "                .checkboxDropDownList();\n" +
                                  "            \n" +
                                  "            $form.find(\"#FkAuthChildren\")\n" +
                                  "                .empty()\n" +
                                  "                .append(formData.Authorizations.asOptions({ text:\"Label\", value: \"Id\" }))\n" +
                                  "                .checkboxDropDownList();\n" +
                                  "\n" +
                                  "            $form.find(\"#FkDomain\")\n" +
                                  "                .empty()\n" +
                                  "                .append(formData.Domains.asOptions({ text:\"Label\", value: \"Id\" }));\n" +
                                  "            \n" +
                                  "            $form.find(\"#bttnClose\").setClick(() => {\n" +
                                  "                $form.trigger(\"close\");\n" +
                                  "            });\n" +
                                  "\n" +
                                  "            $form.find(\"#bttnDelete\").setClick(() => {\n" +
                                  "                alert(\"not implemented\");\n" +
                                  "            });\n" +
                                  "\n" +
                                  "            $form.find(\"#bttnSave\").setClick({ validateForm: true, slim: true }, function(event) {\n" +
                                  "                $form.addClass(\"disabled-save\").formHandler().ajax({\n" +
                                  "                   ");
                WriteLiteral(" url: \"");
                // The action URL is written inside a JavaScript string literal, and the form
                // handler posts the serialized form to it.
                Write(Url.Action<CmsAuthenticationController>(c => c.AuthorizationSave(null)));
                                                                                             // Once the response arrives, disabled-save is
                                                                                             // removed. If the response is unsuccessful, the
                                                                                             // alert shows the server's Error or, when that is
                                                                                             // empty, the fallback text from ScriptUnknownError.
                                                                                             // On success, close is triggered with the response
                                                                                             // Data so whoever opened the form receives the saved
                                                                                             // record.
                                                                                             WriteLiteral("\",\n                }).then(request => {\n                    $form.removeClass(\"disabled-save\");\n                    \n                    if (!request.response.Succes) {\n                        app.alertBox(\"Oops\", (request.response.Error || ");
                                                                           Write(Html.ScriptUnknownError());
                                                                        WriteLiteral("), \"");
      // The icon name is written inside a JavaScript string as the third alertBox argument.
      Write(SweetAlertIcon.Error);
                                // On each change, the delete button is hidden when formHandler
                                // options mark the record as new. The type is read through
                                // data.AuthorizationType || "", so a missing type falls to the
                                // default branch and the rows stay visible.
                                WriteLiteral("\");  \n                        return false;\n                    }\n                    \n        " +
"            $form.trigger(\"close\", [request.response.Data]);\n                });\n            });\n\n            $form.on(\"change\", function" +
"(event) {\n                var isNew = $form.formHandler().options.isNew === true;\n                var data = $form.fo" +
"rmHandler().serialize();\n\n                $form.find(\"#bttnDelete\").toggleClass(\"hide\", isNew === true);\n               " +
" \n                switch (data.AuthorizationType || \"\") {\n                    case ");
                    // The select serializes the type as its number, so the case is the number of
                    // AuthorizationType.Page. When it matches, the li.default rows (child
                    // authorizations and roles) are hidden.
                    Write((int)AuthorizationType.Page);
                                              // Example: selecting Page serializes its number,
                                              // that number matches the case, and both li.default
                                              // rows get hide; picking any other type, or none,
                                              // removes hide again.
                                              WriteLiteral(":\n                        $form.find(\"li.default\").addClass(\"hide\");\n                   " +
"     break;\n                    default:\n                        $form.find(" +
"\"li.default\").removeClass(\"hide\");\n                        break;\n                " +
"}\n            });\n        });\n    ");
}
);
// A new ScriptTagHelper is created on each render and attached to the script's context before the
// runner executes it.
__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
__tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
// After the helpers run, the body lambda is executed only if none of them replaced the content, so
// the script text is filled in exactly once.
await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
if (!__tagHelperExecutionContext.Output.IsContentModified)
{
    await __tagHelperExecutionContext.SetOutputContentAsync();
}
Write(__tagHelperExecutionContext.Output);
// Returning to the form's context here is required, so that the helper created next is attached to
// the form and not to the finished script.
__tagHelperExecutionContext = __tagHelperScopeManager.End();
WriteLiteral("\n");
    }
    );
// RenderAtEndOfFormTagHelper is what lets content registered for the end of the form be appended
// when the form's output is produced.
__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
__tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
__tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
// The same run, fill and write sequence as the script; here SetOutputContentAsync is what executes
// the whole form body, including the nested script.
await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
if (!__tagHelperExecutionContext.Output.IsContentModified)
{
    await __tagHelperExecutionContext.SetOutputContentAsync();
}
Write(__tagHelperExecutionContext.Output);
// Closing the outermost scope leaves no element open when ExecuteAsync returns.
__tagHelperExecutionContext = __tagHelperScopeManager.End();
    }
    #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are filled from the service container before ExecuteAsync
        /// runs, so the body can use Url and Html without null checks.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::System.IServiceProvider serviceProvider { get; private set; }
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
        /// <summary>
        /// Typed to CmsAuthorizationModel so that the CmsLabelFor, CmsTextBox and CmsDropDownList
        /// expressions bind to the model's properties.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<global::QuaraNo.Cms.Authentication.CmsAuthorizationModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
