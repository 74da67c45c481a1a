/*
 * Renders a form that shows the current user's dashboard cards in a list that loads more entries
 * as needed, building each card in the browser from an inline template. ExecuteAsync first writes
 * out the script registrations, then reads CardSettings and opens a form tag-helper scope. The
 * scope's body writes the markup and configures an AutoLoadMoreForm builder: a list target, the
 * CardsOverview action and a per-card template with a Decline button, plus an optional empty-list
 * handler. Once the body is built, the form tag helper runs, its output is written and the scope
 * is closed. The injected properties must be set before ExecuteAsync runs.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    using QuaraNo.Cms;
    using QuaraNo.Cms.Html;
    using QuaraNo.Cms.Cards;
    using QuaraNo.Cms.Portal.Controllers;

    /// <summary>
    /// SHA256 checksums tie this class to the view file and its imports file, and the Identifier
    /// metadata names the view path it serves.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"866950365b74bd29df7b436a67b1c14724380072e4a78e6014f19fd25407c223", @"/Portal/Views/CmsDashboard/Forms/CardsForm.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA256", @"945641482e3826e7351c3094c45bafd719592f19bd6ebf49d82139a283bf90c5", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsDashboard/Forms/CardsForm.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdate]
    internal sealed class Portal_Views_CmsDashboard_Forms_CardsForm : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Cards.CardModel>
    {
        /// <summary>
        /// Static, so every render shares this one attribute instance, and the class value is an
        /// HtmlString, so it is written as given without further encoding.
        /// </summary>
        private static readonly TagHelperAttribute __tagHelperAttribute_0 = new TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor dashboard-cards"), HtmlAttributeValueStyle.DoubleQuotes);

        /// <summary>
        /// Holds the context of the tag helper currently open; Begin sets it and End restores the
        /// enclosing one.
        /// </summary>
        private TagHelperExecutionContext __tagHelperExecutionContext;
        private TagHelperRunner __tagHelperRunner = new TagHelperRunner();
        private TagHelperScopeManager __backed__tagHelperScopeManager;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;

        /// <summary>
        /// Created on first use so that the scope manager is bound to this page instance's
        /// StartTagHelperWritingScope and EndTagHelperWritingScope callbacks.
        /// </summary>
        private TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }

        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // Each RequiresScript result is written before the form markup, so these registrations
            // come ahead of the inline script that uses the form.
            Write(Html.RequiresScript(eClientScript.AutoLoadMoreForm));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.SpinnerButton));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.Form));
            WriteLiteral("\n");
            Write(Html.RequiresScript(eClientScript.CmsForm));
            WriteLiteral("\n");

            // The setting is read once, before the form body lambda is defined; the lambda
            // captures showEmptyCard and only uses the value when the body actually executes.
            var settings = RequestContext.GetService<CardSettings>();
            var showEmptyCard = settings.ShowEmptyCard;

            // The lambda is the form's body. It does not run here: it runs when the tag helper
            // output requests its content, either during RunAsync or in SetOutputContentAsync
            // below.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "866950365b74bd29df7b436a67b1c14724380072e4a78e6014f19fd25407c22314485", async() => {
                // The <% %> placeholders are filled by app.templateEngine from each card's data.
                // Decline appears only when the card has an Id, and See more only when it has an
                // ActionPath.
                WriteLiteral("\n    <ul class=\"cards\"></ul>\n\n    <script type=\"text/template\" id=\"cardTemplate\">\n        <div class=\"card\">\n            <%if(this.Title){%><h2><%this.Title%></h2><%}%>\n            <%if(this.Message){%><div class=\"msg\"><%this.Message%></div><%}%>\n            <div class=\"barcontainer buttons\">\n                <div class=\"bc right\"><%if(this.Id){%><a href=\"#\" title=\"decline\" class=\"fancyButton decline lessPrio\"><i class=\"icon-cancel\"></i><span>Decline</span></a><%}%></div>\n                <div class=\"bc remaining\"><%if(this.ActionPath){%><a href=\"<%this.ActionPath%>\" title=\"See more\" class=\"fancyButton fbicon-cancel seeMore\"><i class=\"icon-right-open\"></i><span>See more</span></a><%}%></div>\n            </div>\n        </div>\n    </script>\n\n    <script type=\"text/javascript\">\n        $(function () {\n            var $form = $(\"");
                // The ScriptUID value is placed inside the jQuery selector string, so $form is
                // whatever element that value matches.
                Write(Html.ScriptUID("form"));
                WriteLiteral("\");\n            var cardTemplate = $form.find(\"#cardTemplate\").html();\n\n");

                // PushWriter redirects WriteLiteral into the helper's own writer until PopWriter,
                // so this text becomes the helper's list-target expression instead of going
                // straight into the page.
                var autoLoadMoreForm = Html.AutoLoadMoreForm<CardModel>(item => new HelperResult(async writer => {
                        PushWriter(writer);
                        WriteLiteral("$form.find(\"ul.cards\")");
                        PopWriter();
                    })).SetColumnElement("div")
                    .Action<CmsDashboardController>(Url, c => c.CardsOverview(null))
                    .AddTemplateControl(item => new HelperResult(async writer => {
                        PushWriter(writer);
                        // The click handler stops the link's default navigation and returns early
                        // while the link is disabled. Otherwise it posts the card's full data
                        // object through formHandler.
                        WriteLiteral("\n                        function(data) {\n                            var $template = $(app.templateEngine(cardTemplate, data));\n                            var id = data.Id;\n\n                            $template.find(\"a.decline\")\n                                .on(\"click\", function(event) {\n                                    var $me = $(this);\n                                    event.preventDefault();\n                                    if ($(this).isDisabled()) { return false; }\n\n                                    $form.formHandler()\n                                        .ajax({\n                                            url: \"");
                        // The CardDecline URL is resolved on the server with a null argument and
                        // written into the script as a fixed string.
                        Write(Url.Action<CmsDashboardController>(c => c.CardDecline(null)));
                        // On success only the clicked card's enclosing li.autoload slides up over
                        // 500 ms and is removed. The rest of the list is left untouched.
                        WriteLiteral("\",\n                                            data: data,\n                                            onSucces: function(response) {\n                                                $me.closest(\"li.autoload\").slideUp(500, function() { $(this).remove(); });\n                                            }\n                                        });\n                                });\n\n                            return $template;\n                        }\n                        ");
                        PopWriter();
                    }));

                // When ShowEmptyCard is false, no empty-list handler is registered on the builder.
                if (showEmptyCard)
                {
                    autoLoadMoreForm.OnInitialLoadEmpty(item => new HelperResult(async writer => {
                        PushWriter(writer);
                        // The handler clears the list and appends one card built from the same
                        // template with only a Message. That card has no Id or ActionPath, so it
                        // shows neither button.
                        WriteLiteral("function($ul) {\n                        $ul.empty();\n                        var $template = $(app.templateEngine(cardTemplate, {Message: \"No cards available\"}));\n                        $ul.append($(\"<li class='autoload accselect'/>\").append($(\"<div/>\").append($template)));\n                    }");
                        PopWriter();
                    }));
                }

                WriteLiteral("            ");
                // The rendered builder script comes after $form and cardTemplate are defined,
                // inside the same document-ready function, so it can refer to both.
                Write(autoLoadMoreForm.Render());
                WriteLiteral("\n        });\n    </script>\n");
            }
            );
            // The end-of-form tag helper and the class attribute are attached to the open form
            // context before it runs.
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no tag helper has replaced the content, the body lambda is executed here to
            // produce the form's inner markup.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ending the scope after the output is written restores the previous execution
            // context.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
        /// <summary>
        /// The injected properties start as default! and are assigned through RazorInject before
        /// the page executes.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.CmsRequestContext RequestContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Cms.Cards.CardModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
