/*
 * Renders a fixed "browser not supported" message inside the UniformErrorPage layout. ExecuteAsync
 * first sets the layout and a fallback title, then writes the static title and message markup. The
 * page does not read the dynamic model.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsError_Incompatible), @"mvc.1.0.view", @"/Portal/Views/CmsError/Incompatible.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using QuaraNo.Cms;
    #line hidden
    #line 3 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsError\Incompatible.cshtml"

    #line default
    #line hidden
    #line 2 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsError\Incompatible.cshtml"
    using QuaraNo.Cms.Portal;

    #line default
    #line hidden
    #line 1 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsError\Incompatible.cshtml"

    #line default
    #line hidden
#nullable restore
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"708692f81ab6f9728b021aa3f1b24c8237c562f1697ef7cae40a39c9c09542ab", @"/Portal/Views/CmsError/Incompatible.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksum(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsError/Incompatible.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Portal_Views_CmsError_Incompatible : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
            #nullable restore
#line (2,2)-(4,2) 20 "E:\Data\TFS\BelviDex\trunk\Src\QuaraNo.Cms.Portal\Views\CmsError\Incompatible.cshtml"

    // The "./" path is resolved against this view's own folder, so the layout is taken from the
    // CmsError views folder. Layout must be set during ExecuteAsync, because the layout is applied
    // after the page body has rendered.
    Layout = "./UniformErrorPage.cshtml";
    // ??= assigns the fallback title only when ViewBag.Title is null, so a title already set by
    // the controller or action is kept.
    ViewBag.Title ??= "Browser not compatible";

#line default
#line hidden
#nullable disable
            // Static markup with no model or ViewBag values. It becomes the body that the layout
            // renders.
            WriteLiteral("<div class=\"title\">\n    <p>Your browser is not supported</p></div>\n<div class=\"message\">\n    <p>\n        It seems your browser does not support some of the features that are required for this website.\n        Please upgrade your browser for the best experience and security features.\n    </p>\n</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the page activator before ExecuteAsync runs, like the other RazorInject
        /// properties below.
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
