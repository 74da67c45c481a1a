[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_CmsDomain_Forms_DomainSiteOwner), @"mvc.1.0.view", @"/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Razor.Hosting;
    using global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using global::Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
#line 1 "/Portal/Views/_ViewImports.cshtml"
using System;

#line default
#line hidden
#nullable disable
    #nullable restore
#line 1 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
using QuaraNo.Cms;

#line default
#line hidden
#nullable disable
    #nullable restore
#line 2 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
using QuaraNo.Common.Geocode;

#line default
#line hidden
#nullable disable
    #nullable restore
#line 1 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
using QuaraNo.Cms.Html;

#line default
#line hidden
#nullable disable
    #nullable restore
#line 2 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
using QuaraNo.Cms.Portal;

#line default
#line hidden
#nullable disable
    #nullable restore
#line 3 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
using QuaraNo.Cms.Portal.Controllers;

#line default
#line hidden
#nullable disable
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"7e24f98a7db691231bc3d1945985efb2b1fb547908bff5fb6fc3898b03fb2308", @"/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml")]
    [System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Portal_Views_CmsDomain_Forms_DomainSiteOwner : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.SiteOwnerModel>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("class", new global::Microsoft.AspNetCore.Html.HtmlString("editor"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        #pragma warning disable 1998
        public override async Task ExecuteAsync()
        {
#line 1 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
Write(Html.RequiresScript(eClientScript.Signals));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#line 2 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
Write(Html.RequiresScript(eClientScript.OverlayHandler));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#line 3 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
Write(Html.RequiresScript(eClientScript.Validate));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#line 4 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
Write(Html.RequiresScript(eClientScript.PlaceHolderAutoComplete));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#line 5 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
Write(Html.RequiresScript(eClientScript.DynamicObjects));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "7e24f98a7db691231bc3d1945985efb2b1fb547908bff5fb6fc3898b03fb230815273", async() => {
                WriteLiteral("\n    <div class=\"filter\">\n        <div class=\"flex-row flex-row-margin-bottom\">\n            <div class=\"shrink\">\n                <div class=\"button-bar\">\n                    <a href=\"#\" id=\"bttnClose\" title=\"Close\"><i class=\"icon-cancel\"></i></a>\n                    <a href=\"#\" id=\"bttnSave\" title=\"Save\"><i class=\"icon-ok\"></i></a>\n                </div>\n            </div>\n        \n            <div></div>\n        </div>\n    </div>\n    \n    <div class=\"panel\">\n        <div class=\"scroll-panel\">\n            <ul class=\"form\">\n                <li class=\"group\">\n                    <ul>\n                        <li>");
#nullable restore
#line 20 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.CompanyName));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 20 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                 Write(Html.CmsTextBox(c => c.CompanyName));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 21 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.AlternateName));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 21 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                   Write(Html.CmsTextBox(c => c.AlternateName));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 22 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Description));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 22 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                Write(Html.CmsTextBox(c => c.Description));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 23 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Address));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 23 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                             Write(Html.CmsTextBox(c => c.Address));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 24 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.ZipCode));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 24 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                              Write(Html.CmsTextBox(c => c.ZipCode));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 25 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.City));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 25 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                           Write(Html.CmsTextBox(c => c.City));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 26 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.PhoneNumber));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 26 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                 Write(Html.CmsTextBox(c => c.PhoneNumber));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 27 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.FaxNumber));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 27 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                               Write(Html.CmsTextBox(c => c.FaxNumber));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 28 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Email));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 28 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                           Write(Html.CmsTextBox(c => c.Email));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 29 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Website));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 29 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                             Write(Html.CmsTextBox(c => c.Website));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 30 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Iban));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 30 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                         Write(Html.CmsTextBox(c => c.Iban));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 31 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.VatNr));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 31 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                            Write(Html.CmsTextBox(c => c.VatNr));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 32 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.ChamberOfCommerce));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 32 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                    Write(Html.CmsTextBox(c => c.ChamberOfCommerce));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 33 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Office));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 33 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                           Write(Html.CmsUnsortedList(c => c.Office));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                    </ul>\n                </li>\n\n                <li class=\"group\">\n                    <ul>\n                        <li>");
#nullable restore
#line 38 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Twitter));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 38 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                          Write(Html.CmsTextBox(c => c.Twitter));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 39 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Facebook));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 39 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                           Write(Html.CmsTextBox(c => c.Facebook));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 40 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Instagram));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 40 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                            Write(Html.CmsTextBox(c => c.Instagram));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 41 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.LinkedIn));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 41 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                           Write(Html.CmsTextBox(c => c.LinkedIn));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 42 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.GooglePlus));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 42 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                            Write(Html.CmsTextBox(c => c.GooglePlus));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 43 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.YouTube));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 43 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                           Write(Html.CmsTextBox(c => c.YouTube));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 44 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.Pinterest));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 44 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                            Write(Html.CmsTextBox(c => c.Pinterest));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                    </ul>\n                </li>\n\n                <li class=\"seperator\"></li>\n\n                <li class=\"group\">\n                    <ul>\n                        <li>");
#nullable restore
#line 51 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.FacebookAppId));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 51 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                Write(Html.CmsTextBox(c => c.FacebookAppId));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 52 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.FacebookPixelId));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 52 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                 Write(Html.CmsTextBox(c => c.FacebookPixelId));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>\n                            ");
#nullable restore
#line 54 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.GoogleSiteVerification));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            <span>\n                                <div class=\"barcontainer\">\n                                    <div class=\"bc right\">");
#nullable restore
#line 57 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                     Write(Html.FancyButton("bttnAddGoogleSiteVerification", "Add", FancyButtonIcon.Add, "iconOnly"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                    <div class=\"bc remaining\">");
#nullable restore
#line 58 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                         Write(Html.CmsUnsortedList(c => c.GoogleSiteVerification));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                </div>\n                            </span>\n                        </li>\n                        <li>\n                            ");
#nullable restore
#line 63 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.GoogleAnalyticsIDs));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            <span>\n                                <div class=\"barcontainer\">\n                                    <div class=\"bc right\">");
#nullable restore
#line 66 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                     Write(Html.FancyButton("bttnAddGoogleAnalyticsIDs", "Add", FancyButtonIcon.Add, "iconOnly"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                    <div class=\"bc remaining\">");
#nullable restore
#line 67 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                         Write(Html.CmsUnsortedList(c => c.GoogleAnalyticsIDs));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                </div>\n                            </span>\n                        </li>\n                        <li>\n                            ");
#nullable restore
#line 72 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.GAAllowRenderAnonymous));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            <span>\n                                ");
#nullable restore
#line 74 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                           Write(Html.CmsCheckBox(c => c.GAAllowRenderAnonymous));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            </span>\n                        </li>\n\n                        <li>\n                            ");
#nullable restore
#line 79 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.GoogleTagManager));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            <span>\n                                <div class=\"barcontainer\">\n                                    <div class=\"bc right\">");
#nullable restore
#line 82 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                     Write(Html.FancyButton("bttnGoogleTagManager", "Add", FancyButtonIcon.Add, "iconOnly"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                    <div class=\"bc remaining\">");
#nullable restore
#line 83 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                         Write(Html.CmsUnsortedList(c => c.GoogleTagManager));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                </div>\n                            </span>\n                        </li>\n                        \n                        \n                        <li>\n                            ");
#nullable restore
#line 89 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.BingSiteAuth));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            <span>\n                                <div class=\"barcontainer\">\n                                    <div class=\"bc right\">");
#nullable restore
#line 92 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                     Write(Html.FancyButton("bttnAddBingSiteAuth", "Add", FancyButtonIcon.Add, "iconOnly"));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                    <div class=\"bc remaining\">");
#nullable restore
#line 93 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                         Write(Html.CmsUnsortedList(c => c.BingSiteAuth));

#line default
#line hidden
#nullable disable
                WriteLiteral("</div>\n                                </div>\n                            </span>\n                        </li>\n                        <li>");
#nullable restore
#line 97 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.GoogleMapsApi));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 97 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                               Write(Html.CmsTextBox(c => c.GoogleMapsApi));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 98 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.PDomainVerification));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 98 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                    Write(Html.CmsTextBox(c => c.PDomainVerification));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 99 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.AlexaVerifyId));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 99 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                              Write(Html.CmsTextBox(c => c.AlexaVerifyId));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 100 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.NortonSafewebSiteVerification));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 100 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                               Write(Html.CmsTextBox(c => c.NortonSafewebSiteVerification));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                    </ul>\n                </li>\n\n                <li class=\"group\">\n                    <ul>\n                        <li>");
#nullable restore
#line 105 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.ManifestJson));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 105 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                            Write(Html.CmsTextBox(c => c.ManifestJson));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 106 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.FaviconPath));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 106 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                            Write(Html.CmsTextBox(c => c.FaviconPath));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 107 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.DefaultSiteIconPath));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 107 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                    Write(Html.CmsTextBox(c => c.DefaultSiteIconPath));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 108 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.SearchAction));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 108 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                            Write(Html.CmsTextBox(c => c.SearchAction, new { placeholder = "For example \"~/search?q={search_term_string}\"" }));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n                        <li>");
#nullable restore
#line 109 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.OpenSearch));

#line default
#line hidden
#nullable disable
                WriteLiteral("<span>");
#nullable restore
#line 109 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                          Write(Html.CmsTextBox(c => c.OpenSearch, new { placeholder = "For example \"~/opensearch.xml\"" }));

#line default
#line hidden
#nullable disable
                WriteLiteral("</span></li>\n\n                        <li>\n                            ");
#nullable restore
#line 112 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                       Write(Html.CmsLabelFor(c => c.MetaTags));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            <span>\n                                ");
#nullable restore
#line 114 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                           Write(Html.CmsTextBox(c => c.MetaTags));

#line default
#line hidden
#nullable disable
                WriteLiteral("\n                            </span>\n                        </li>\n                    </ul>\n                </li>\n            </ul>\n        </div>\n    </div>\n\n    <!--\n    public AddressModel PostalAddress { get; set; }\n    public Coordinate Office { get; set; }\n    -->\n\n    ");
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "7e24f98a7db691231bc3d1945985efb2b1fb547908bff5fb6fc3898b03fb230846571", async() => {
                    WriteLiteral("\n        \"use strict\";\n        $(function () {\n            var $form = $(\"");
#nullable restore
#line 132 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                    Write(Html.ScriptUID("form"));

#line default
#line hidden
#nullable disable
                    WriteLiteral("\");\n            var data = $form.dataSource();\n\n            $form.find(\"#MetaTags\").placeHolderAutoComplete();\n\n            $form.find(\"#GoogleSiteVerification, #GoogleAnalyticsIDs, #BingSiteAuth, #");
#nullable restore
#line 137 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                                                       Write("GoogleTagManager");

#line default
#line hidden
#nullable disable
                    WriteLiteral("\")\n                .each(function() {\n                    var $bttn, getValue;\n                    if($(this).is(\"#GoogleSiteVerification\")) {\n                        $bttn = $(\"#bttnAddGoogleSiteVerification\");\n                    } else if ($(this).is(\"#GoogleAnalyticsIDs\")) {\n                        $bttn = $(\"#bttnAddGoogleAnalyticsIDs\");\n                    } else if ($(this).is(\"#");
#nullable restore
#line 145 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                                 Write("GoogleTagManager");

#line default
#line hidden
#nullable disable
                    WriteLiteral("\")) {\n                        $bttn = $(\"#bttnGoogleTagManager\");\n                    } else if ($(this).is(\"#BingSiteAuth\")) {\n                        $bttn = $(\"#bttnAddBingSiteAuth\");\n                    } else {\n                        return;\n                    }\n\n                    $(this).itemList({\n                        //data: data.GoogleSiteVerification,\n                        newButtonElement: $bttn,\n                        distinct: true,\n                        onBeforeForm: function ($li, data) {\n                            return { Text: (data ? new String(data) : null) };\n                        },\n                        template: [\n                            function (data) {\n                                return $(\"<span class='hoverMenu' />\")\n                                    .append($(\"<a href='#' class='button'><i class='icon-edit'></i></a>\")\n                                        .setClick(function (event) {\n                                            $(this).closest(\"li\").tri");
                    WriteLiteral("gger(\"click\");\n                                        }))\n                                    .append($(\"<a href='#' class='button'><i class='icon-cancel'></i></a>\")\n                                        .setClick(function (event) {\n                                            $(this).closest(\"li\").toggleClass(\"deleted\");\n                                        }))\n                            }\n                        ],\n                        overlay: {\n                            additionClasses: \"small\"\n                        },\n                        form: $.extend(");
#nullable restore
#line 172 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                          Write(Html.DynamicForm<StringFormModel>("~/Portal/Views/CmsDomain/Forms/DomainSiteOwnerString.cshtml"));

#line default
#line hidden
#nullable disable
                    WriteLiteral(", {\n                            validation: true,\n                            events: {\n                                close: function(event, value) {\n                                    event.preventDefault();\n                                    event.stopPropagation();\n\n                                    if (value) { // (requiresUpdate || false) === true) {\n                                        var data = value; // $(this).find(\"#Text\").elementValue();\n                                        var itemList = $(this).data(\"itemList\");\n                                        var $originLi = $(this).data(\"itemListItem\");\n\n                                        // Append or update the new schedule to the list\n                                        if (($originLi || null) == null) {\n                                            itemList.prependListItem(data);\n                                        } else {\n                                            itemList.updateListItem($originLi, data);\n                  ");
                    WriteLiteral("                      }\n                                    }\n\n                                    $(this).overlay().close();\n                                }\n                            }\n                        })\n                    });\n                });\n\n            var coordinateForm = ");
#nullable restore
#line 199 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                                    Write(Html.DynamicForm<CoordinateFormModel>("~/Portal/Views/CmsDomain/Forms/DomainSiteOwnerCoordinate.cshtml"));

#line default
#line hidden
#nullable disable
                    WriteLiteral(";\n            $form.find(\"#Office\")\n                .singleItemList({\n                    template: [{ data: \"Latitude\", width: \"50%\" }, { data: \"Longitude\", width: \"50%\" }],\n                    addForm: coordinateForm,\n                    searchForm: coordinateForm,\n                    editForm: coordinateForm,\n                    overlay: {\n                        additionClasses: \"small\"\n                    }\n                });\n\n            $form.find(\"#bttnClose\")\n                .setClick(function (event) {\n                    $form.trigger(\"close\");\n                });\n\n            $form.find(\"#bttnSave\").setClick({ validateForm: true }, function (event) {\n                $form.formHandler().ajax({\n                    source: $(this),\n                    url: \"");
#nullable restore
#line 221 "/Portal/Views/CmsDomain/Forms/DomainSiteOwner.cshtml"
                            Write(Url.Action<CmsDomainController>(c => c.DomainSiteOwnerSave(null)));

#line default
#line hidden
#nullable disable
                    WriteLiteral("\",\n                    onSucces: function(response) {\n                        $form.trigger(\"close\", [response.Data]);\n                    }\n                });\n            });\n        });\n    ");
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
                __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
                WriteLiteral("\n");
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
        }
        #pragma warning restore 1998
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Cms.SiteOwnerModel> Html { get; private set; }
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
    }
}
#pragma warning restore 1591
