/*
 * Renders the icon editor form for a domain, typed to DomainIconModel. ExecuteAsync first writes
 * the result of Html.RequiresScript for six client scripts, then writes the form markup: a button
 * bar, the icon image and an inline script. All of it goes inside a form element that
 * RenderAtEndOfFormTagHelper processes. The script connects the Icon element to an upload widget
 * posting to UploadController.UploadTempFile, and connects Save and Delete to ajax posts against
 * CmsDomainController. The form's script ID, the action URLs and the maximum request size are
 * written into that script at render time, using helpers set through the properties marked with
 * RazorInjectAttribute.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsDomain_Forms_DomainIcon), @"mvc.1.0.view", @"/Portal/Views/CmsDomain/Forms/DomainIcon.cshtml")]
namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#line default
#line hidden
#nullable restore
    using global::QuaraNo.Cms;
#nullable disable
    using global::QuaraNo.Cms.Html;
    using global::QuaraNo.Cms.Portal.Controllers;
#nullable restore
    using global::QuaraNo.Cms.Domain;
#line default
#line hidden
#nullable disable
    using Microsoft.AspNetCore.Html;
#line default
#line hidden
    using global::System.Linq.Expressions;
    using global::Microsoft.AspNetCore.Razor.Hosting;
    using global::Microsoft.AspNetCore.Razor.TagHelpers;
    using global::Microsoft.AspNetCore.Mvc.Razor;
    using global::Microsoft.AspNetCore.Mvc.TagHelpers;

    /// <summary>
    /// The Identifier metadata and the two SHA-256 checksums tie this class to its view path and to
    /// the shared _ViewImports file.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsDomain/Forms/DomainIcon.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"51169f44f308564cdaaef5a5cebe2f7327ea1887d263bf3f069e7b27e2790eb4", @"/Portal/Views/CmsDomain/Forms/DomainIcon.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    internal sealed class Portal_Views_CmsDomain_Forms_DomainIcon : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Domain.DomainIconModel>
    {
        /// <summary>
        /// Static, so one instance serves every rendering; it adds class="editor" to the form
        /// element once the tag helper context exists.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Holds the context for the form element between Begin and End in ExecuteAsync; Add and
        /// AddHtmlAttribute are only valid inside that window.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Created lazily on first use of the property below and then reused for the rest of this
        /// page instance.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    // Binding the page's writing-scope methods lets tag helper child content be
                    // captured into a buffer instead of going straight to the response.
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        /// <summary>
        /// A fresh instance is created through CreateTagHelper during each ExecuteAsync call.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The inline script below calls jQuery plugins such as uploadElement, formHandler and
            // dataSource, so these script requirements are written before the form, not inside it.
            Write(Html.RequiresScript(eClientScript.jqueryFileUpload));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.cmsForms));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.cmsForms_Text));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.cmsForms_Visibility));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.wlmFormHandler));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.wlmUploadElement));
            WriteLiteral("\n");
            // Begin opens a scope for a form with both start and end tags. The async lambda that
            // writes the form body is only stored here. It runs when output content is requested,
            // which happens later in ExecuteAsync if no tag helper has modified the content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "51169f44f308564cdaaef5a5cebe2f7327ea1887d263bf3f069e7b27e2790eb415103", async() => {
                WriteLiteral(@"
    <div class=""filter"">
        <div class=""flex-row flex-row-margin-bottom"">
            <div class=""shrink"">
                <div class=""button-bar"">
                    <a href=""#"" id=""bttnClose"" title=""Close""><i class=""icon-cancel""></i></a>
                    <a href=""#"" id=""bttnSave"" title=""Save""><i class=""icon-ok""></i></a>
                    <a href=""#"" id=""bttnUpload"" title=""Upload""><i class=""icon-upload-cloud""></i></a>
                </div>
            </div>
        
            <div></div>
            
            <div class=""shrink"">
                <div class=""button-bar"">
                    <a href=""#"" id=""bttnDelete"" class=""fbicon-icon-delete"" title=""Delete""><i class=""icon-trash""></i></a>
                </div>
            </div>
        </div>
    </div>
    
    <div class=""panel"">
        <div class=""scroll-panel"">
            <ul class=""form"">
                <li");
                // Zero value parts are written, so the list item gets an empty class attribute.
                BeginWriteAttribute("class", " class=\"", 1241, "\"", 1249, 0);
                EndWriteAttribute();
                WriteLiteral("><span>");
#nullable restore
                // Renders the image for the model's Icon property. The script's later lookups use
                // the literal string "Icon" rather than a name taken from this expression, so the
                // two must be kept in step by hand if the property changes.
                Write(Html.CmsImage(m => m.Icon));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n            </ul>\n        </div>\n    </div>\n    \n    <script>\n        \"use strict\";\n        $(function () {\n            var $form = $(\'");
#nullable restore
                // The form's script ID is placed inside a single-quoted jQuery selector; every
                // later lookup is then scoped with $form.find, so ids like bttnSave only need to
                // be unique within this form.
                Write(Html.ScriptUID("form"));

#line default
#line hidden
#nullable disable
                // isNew is true only when formHandler options carry isNew === true; any other
                // value, including undefined, counts as an existing icon, and the flag later hides
                // the Delete button.
                WriteLiteral(@"');
            var data = $form.dataSource();
            var formData = $form.formData();
            var isNew = $form.formHandler().options.isNew === true;
         
            $form.find(""#bttnUpload"").setClick(() => {
                $form.find(""#");
#nullable restore
                // Written through Write, so the string is HTML-encoded; a plain identifier like
                // this passes through unchanged.
                Write("Icon");

#line default
#line hidden
#nullable disable
                WriteLiteral(@""").trigger(""click"");
            });
            $form.find(""#");
#nullable restore
                Write("Icon");

#line default
#line hidden
#nullable disable
                // The formHandlerSerializable class and the serialize handler make the element's
                // dataSource the field's value. The set-value handler stores the new value and,
                // only when it is truthy, points src at value.Thumbnail; a null value clears the
                // data but leaves the old image shown.
                WriteLiteral(@""")
                .addClass(""formHandlerSerializable"")
                .on(""serialize"", function (event) {
                    return $(this).dataSource();
                })
                .on(""set-value"", function (event, value) {
                    event.preventDefault();
                    $(this).dataSource(value);
                    if (value) $(this).attr(""src"", value.Thumbnail);
                })
                .uploadElement({
                    url: """);
#nullable restore
                // The null argument only identifies the UploadTempFile action for URL generation
                // and is not a real request value.
                Write(Url.Action<UploadController>(c => c.UploadTempFile(null)));

#line default
#line hidden
#nullable disable
                WriteLiteral("\",\n                    dropZone: $(\"body\"), \n                    singleFileUploads: true,\n                    maxFileSize: ");
#nullable restore
                // Written as a bare number into the JavaScript maxFileSize option, so uploads
                // above the server's request limit are refused before they are sent.
                Write(RequestContext.MaxRequestSize());

#line default
#line hidden
#nullable disable
                // onDone takes only response.Data[0]; with singleFileUploads set to true each
                // upload request carries one file, and that file becomes the Icon element's value.
                WriteLiteral(",\n                    accept: \"image/*\",\n                    onStart: function() {\n                         // progressBar.show();\n                    },\n                    onProgress: function(progress) {\n                        // progressBar.update(progress);\n                    },\n                    onDone: function (response) {\n                        // progressBar.hide();\n                        var file = response.Data[0];\n                        $form.find(\"#");
#nullable restore
                Write("Icon");

#line default
#line hidden
#nullable disable
                // Delete asks for confirmation first. During the request the form carries
                // disabled-delete, which is removed when the request resolves. On failure it shows
                // Error or app.messages.UnknownError and stays open; on success it triggers close
                // with [null, true].
                WriteLiteral(@""").setElementValue(file);
                    },
                    onFinish: function() {
                        // progressBar.hide();
                    }
                });

            // Delete button
            $form.find(""#bttnDelete"")
                .toggleClass(""hide"", isNew)
                .setClick(function (event) {
                    var $me = $(this);
                    app.alertBox({
                      title: ""Are you sure?"",
                      text: ""Do you really want to remove the icon?"",
                      type: ""warning"",
                      showCancelButton: true,
                      confirmButtonText: ""Yes, delete it!"",
                      cancelButtonText: ""Cancel"",
                    },
                    function(){
                        $form.addClass(""disabled-delete"").formHandler().ajax({
                            source: $me,
                            url: """);
#nullable restore
                // Builds the DomainIconDelete URL from the controller expression; the null
                // argument only selects the action.
                Write(Url.Action<CmsDomainController>(c => c.DomainIconDelete(null)));

#line default
#line hidden
#nullable disable
                // Success is read from request.response.Succes exactly as spelled; the server
                // response must use that property name, or every delete is reported as failed.
                WriteLiteral(@"""
                        }).then(request => {
                            $form.removeClass(""disabled-delete"");
                                                
                            if (!request.response.Succes) {
                                app.alertBox(""Oops"", (request.response.Error || app.messages.UnknownError), ""error"");  
                                return false;
                            }
                            
                            $form.trigger(""close"", [null, true]);
                        });
                    });
                });

            $form.find(""#bttnClose"").setClick(function (event) {
                $form.trigger(""close"");
            });

            $form.find(""#bttnSave"").setClick({ slim: true, validateForm: true }, function (event) {
                $form.addClass(""disabled-save"").formHandler().ajax({
                    source: $(this),
                    url: """);
#nullable restore
                // Save sends the form through formHandler with the slim and validateForm options
                // and disables the form with disabled-save until the response arrives.
                Write(Url.Action<CmsDomainController>(c => c.DomainIconSave(null)));

#line default
#line hidden
#nullable disable
                WriteLiteral(@"""
                }).then(request => {
                    $form.removeClass(""disabled-save"");
                                        
                    if (!request.response.Succes) {
                        app.alertBox(""Oops"", (request.response.Error || ");
#nullable restore
                // Unlike the Delete handler, which uses app.messages.UnknownError, Save takes its
                // fallback message from the server-side Html.ScriptUnknownError helper.
                Write(Html.ScriptUnknownError());

#line default
#line hidden
#nullable disable
                WriteLiteral(@"), ""error"");  
                        return false;
                    }
                    
                    $form.trigger(""close"");
                });
            });
        });
    </script>
");
            }
            );
            // The tag helper is added after the body lambda is registered; it can still change
            // attributes or content before the body runs.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // If no tag helper replaced the content, SetOutputContentAsync runs the body lambda so
            // the form markup fills the output.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // The finished form element is written only after the tag helper has run, and End then
            // closes this scope.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked with RazorInjectAttribute are set before ExecuteAsync runs; default!
        /// only quiets nullability checks until then. RequestContext supplies MaxRequestSize for
        /// the upload limit.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        /// <summary>
        /// Url builds the upload, save and delete action URLs from controller expressions.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Typed to DomainIconModel, so expressions like m =&gt; m.Icon are checked against the
        /// model.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<QuaraNo.Cms.Domain.DomainIconModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
