/*
 * Renders a portal page layout that sits between content pages and the default CMS layout. It
 * registers the portal script and stylesheets, turns off social media and tracking on the shared
 * view helper, and places its own output inside `DefaultCmsLayout`. When the session has an
 * account and navigation is not hidden, it does three things: it builds navigation entries from
 * the portal node container, filtered by authorization; it defines a "Navigation" section with an
 * account panel and those entries; and it draws a tab strip under the top ancestor of the current
 * node. The locals computed early (`hasAccount`, `hideNavigation`, `currentNode`,
 * `currentParentNode`, `selectedNode`, `viewNodes`) are read later by the section and tab markup,
 * so these steps must stay in this order. The inner page's body is rendered last, followed by a
 * script that shows a reload prompt.
 */
[assembly: global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemAttribute(typeof(AspNetCoreGeneratedDocument.Portal_Views_Cms_Layout_PortalView), @"mvc.1.0.view", @"/Portal/Views/Cms/Layout/PortalView.cshtml")]
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    #line default
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
    using global::Microsoft.AspNetCore.Razor.TagHelpers;
    using QuaraNo.Cms;
    using QuaraNo.Cms.Common;
    using QuaraNo.Cms.Html;
    using QuaraNo.Cms.Nodes;
    using QuaraNo.Cms.Portal.Account;
    using QuaraNo.Cms.Portal.Controllers;
    
    #line (1,6)-(11,3) "/Portal/Views/_ViewImports.cshtml"
    
    
    #line (1,6)-(177,29) "/Cms/_ViewImports.cshtml"
    using QuaraNo.Cms.Portal;
    
    #line (2,4)-(177,29) "/Portal/Views/_ViewImports.cshtml"
    using PortalNode = QuaraNo.Cms.Portal.ICmsPortalNodeView;
    
    #line default
    #line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"a8bd560e156221cb0690d3595221fbaeaae643ad27835cf940ec6e00fea88371", @"/Portal/Views/Cms/Layout/PortalView.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"Sha256", @"9d63d9c7fd813b2212d82fa61a5ee7837d39a7fb0b76034f60823f74e5d7268f", @"/Portal/Views/_ViewImports.cshtml")]
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Portal/Views/Cms/Layout/PortalView.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    #nullable restore
    internal sealed class Portal_Views_Cms_Layout_PortalView : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<QuaraNo.Cms.Nodes.ViewNodeModel>
    #nullable disable
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page in document order. Statements that change shared state, such as
        /// helper flags, the layout choice and `ViewBag.Title`, run here, before the outer layout
        /// executes.
        /// </summary>
        public override async Task ExecuteAsync()
        {
#nullable restore
#line (1,1)-(1,54) "/Portal/Views/Cms/Layout/PortalView.cshtml"
 // Asks the HTML helper for the portal service script and writes whatever it returns into the
 // output at this point.
 Write(Html.RequiresScript(eClientScript.CmsPortalService));

#line default
#line hidden
#nullable disable
            WriteLiteral("\n");
#nullable restore
#line (2,1)-(2,58) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// The null-conditional passes a null path instead of throwing when `_knownScripts` is null.
Html.RegisterCss(this._knownScripts?.VirtualPathPortalCss);

#line default
#line hidden
#nullable disable
#nullable restore
#line (3,1)-(3,66) "/Portal/Views/Cms/Layout/PortalView.cshtml"
Html.RegisterCss(this._knownScripts?.VirtualPathPortalIconFontCss);

#line default
#line hidden
#nullable disable
#nullable restore
#line (5,1)-(5,35) "/Portal/Views/Cms/Layout/PortalView.cshtml"
 // These flags are set on the shared view helper while this page runs, which is before the outer
 // layout renders, so the layout can already see them.
 _viewHelper.DisableSocialMedia = true;

#line default
#line hidden
#nullable disable
#nullable restore
#line (6,1)-(6,31) "/Portal/Views/Cms/Layout/PortalView.cshtml"
 _viewHelper.DisableTracking = true;

#line default
#line hidden
#nullable disable
#nullable restore
#line (8,1)-(8,40) "/Portal/Views/Cms/Layout/PortalView.cshtml"
 // This layout is itself wrapped by the default CMS layout. Everything written here becomes that
 // layout's body, and the "Navigation" section defined below is offered to it.
 this.Layout = this._defaultViews.DefaultCmsLayout;

#line default
#line hidden
#nullable disable
#nullable restore
#line (14,1)-(14,49) "/Portal/Views/Cms/Layout/PortalView.cshtml"
       // Combined with `hasAccount` further down: both the navigation section and the tab strip
       // need an account and navigation not hidden.
       bool hideNavigation = this._viewHelper.PortalLayoutHideNavigation;

#line default
#line hidden
#nullable disable
#nullable restore
#line (16,1)-(16,32) "/Portal/Views/Cms/Layout/PortalView.cshtml"
       bool hasAccount = this.RequestContext.Session.HasAccount();

#line default
#line hidden
#nullable disable
#nullable restore
#line (18,1)-(19,59) "/Portal/Views/Cms/Layout/PortalView.cshtml"
 // `as string` yields null when the inner page set nothing or set a non-string. A null value is
 // left out of the class attribute, giving just "portalView".
 string? cssClasses = ViewBag.PortalViewClasses as string;
 // `currentNode` prefers the model's node and falls back to the portal node. It can still be null
 // when both are missing.
 var portalNode = this.RequestContext.PortalNode();
 SiteNode? currentNode = Model?.Node ?? portalNode?.Node;    

#line default
#line hidden
#nullable disable
#nullable restore
#line (21,12)-(21,40) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// Starts at the current node. The loop further down replaces it with the top ancestor, whose
// children feed the tab strip.
var currentParentNode = currentNode;
    var nodes = this._cmsPortalHelper.NodeContainer;

#line default
#line hidden
#nullable disable
WriteLiteral("<div");
BeginWriteAttribute("class", " class=\"", 911, "\"", 938, 2);
WriteAttributeValue("", 919, "portalView", 919, 10, true);
#nullable restore
#line (23,35)-(23,47) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// Appended with a leading space after "portalView". When `cssClasses` is null, both the value and
// its space are dropped.
WriteAttributeValue(" ", 929, cssClasses, 930, 8, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(">\n");
#nullable restore
#line (24,1)-(43,2) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// Everything in this block, including the "Navigation" section definition, happens only for
// sessions with an account and navigation shown. Otherwise the section is never defined.
if (hasAccount && !hideNavigation)
{
    // Holds the first navigation node found to be selected. It is filled as a side effect of the
    // projection below.
    SiteNode? selectedNode = null;
    // `Cast` throws if any navigation node is not a `PortalSiteNode`. The trailing `ToList` runs
    // the lambda right away, so `selectedNode` is already set when the fallback check runs.
    var viewNodes = nodes.NavigationNodes.Cast<PortalSiteNode>().Select(node =>
    {
        var nodeIsAuthorized = node.IsAuthorized(this.RequestContext);
        // Keeps only authorized children and excludes the node itself if it lists itself as a
        // child. The result is null when `node.Children` is null.
        var children = node.Children?.Where(c => c != node && c.IsAuthorized(this.RequestContext)).ToList();
        // Example: node A is not authorized and its authorized children are [C, D]. Then
        // `navigationNode` is C and A is shown as a link to C. An authorized node always gets a
        // null `navigationNode`, and `selected` is true only when it is authorized and is the
        // current node.
        var viewNode = new
        {
            node, 
            navigationNode = !nodeIsAuthorized && children != null && children.Any() ? children.FirstOrDefault() : null,
            nodeIsAuthorized,
            hide = node.HideFromPortalNavigation,                                            
            children,
            selected = nodeIsAuthorized && node == currentNode
        };
        // Only the first match is kept, so later entries cannot replace it.
        if (selectedNode == null && viewNode.selected)
        {
            selectedNode = node;
        }
        return viewNode;
    }).ToList();
    
    // Fallback when no navigation entry matched directly. Example: the current node is a tab under
    // group G, and G's children include a navigation node N. Then N is marked selected. Only the
    // first navigation node in G's children is taken.
    if (selectedNode == null && currentNode?.Parent is {} tabGroup)
    {
        var tabGroupNodes = tabGroup.Children;
        selectedNode = nodes.NavigationNodes.FirstOrDefault(n => tabGroupNodes.Contains(n));
    }

    // Walks up the tree to the top ancestor. It stops when there is no parent or when a node is
    // its own parent, which would otherwise loop forever.
    while (currentParentNode?.Parent is {} && currentParentNode.Parent != currentParentNode)
    {
        currentParentNode = currentParentNode.Parent;
    }

#line default
#line hidden
#nullable disable
#nullable restore
#line (68,1)-(115,2) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// The section body runs only when the layout renders "Navigation". It reads `viewNodes` and
// `selectedNode` as computed above.
DefineSection("Navigation", async () =>
    {

#line default
#line hidden
#nullable disable
WriteLiteral(@"
            <nav>
                <div class=""themeColor"">
                    <div>
                        <div class=""closeButton""><a href=""#""><i class=""icon-cancel""></i></a></div>
                        <div class=""account"">
");
#nullable restore
#line (74,1)-(76,287) "/Portal/Views/Cms/Layout/PortalView.cshtml"
                            // `action` links to the account page and is used for both the avatar
                            // link and the name link.
                            var avatarUrl = this.RequestContext.GetAvatarPath();
                            var action = this.Url.Action<CmsAccountController>(c => c.Account(null));
                            var name = this.RequestContext.Account.Name;

#line default
#line hidden
#nullable disable
WriteLiteral("                            <div class=\"avatar\">\n                                <a");
BeginWriteAttribute("href", " href=\"", 3156, "\"", 3174, 1);
#nullable restore
#line (77,38)-(77,44) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 3163, action, 3163, 11, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
BeginWriteAttribute("title", " title=\"", 3175, "\"", 3195, 1);
#nullable restore
#line (77,52)-(77,56) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 3183, name, 3183, 12, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral("><img id=\"avatar\"");
BeginWriteAttribute("title", " title=\"", 3213, "\"", 3249, 1);
#nullable restore
#line (77,76)-(77,108) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 3221, this.RequestContext.Account.Name, 3221, 28, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
BeginWriteAttribute("src", " src=\"", 3250, "\"", 3280, 1);
#nullable restore
#line (77,117)-(77,141) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// `Url.Content` resolves an app-relative "~/" avatar path to a URL the browser can use.
WriteAttributeValue("", 3256, this.Url.Content(avatarUrl), 3256, 24, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(" /></a>\n                            </div>\n                            <div class=\"meta\">\n                                <div class=\"name\"><a");
BeginWriteAttribute("href", " href=\"", 3423, "\"", 3441, 1);
#nullable restore
#line (79,64)-(79,70) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 3430, action, 3430, 11, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
BeginWriteAttribute("title", " title=\"", 3442, "\"", 3462, 1);
#nullable restore
#line (79,78)-(79,82) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 3450, name, 3450, 12, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(">");
#nullable restore
#line (79,84)-(79,88) "/Portal/Views/Cms/Layout/PortalView.cshtml"
      Write(name);

#line default
#line hidden
#nullable disable
WriteLiteral("</a></div>\n                                <div class=\"links\"><a");
BeginWriteAttribute("href", " href=\"", 3540, "\"", 3595, 1);
#nullable restore
#line (80,66)-(80,119) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// The sign-out link target comes from the `SignOut` action on `LoginController`.
WriteAttributeValue("", 3547, this.Url.Action<LoginController>(c => c.SignOut()), 3547, 48, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(" title=\"Sign out\"><i class=\"icon-off\"></i>Sign out</a></div>\n                            </div>\n                        </div>\n                        \n                        <ul class=\"navigation\">\n                            <li class=\"node\">");
#nullable restore
#line (86,47)-(86,124) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// Fixed Home and Dashboard entries always come before the node-based entries.
Write(Html.NodeLinkWithIcon(this.Url.Content("~/"), "Home", 25));

#line default
#line hidden
#nullable disable
WriteLiteral("</li>\n                            <li class=\"node\">");
#nullable restore
#line (87,47)-(87,139) "/Portal/Views/Cms/Layout/PortalView.cshtml"
Write(Html.NodeLinkWithIcon(this.Url.Content("~/cms"), "Dashboard", 137));

#line default
#line hidden
#nullable disable
WriteLiteral("</li>\n");
#nullable restore
#line (88,1)-(106,35) "/Portal/Views/Cms/Layout/PortalView.cshtml"
                            foreach (var viewNode in viewNodes)
                            {
                                // Hidden nodes are skipped even when they would be the selected
                                // entry.
                                if (viewNode.hide) { continue; }
                                
                                var node = viewNode.node;
                                // Compares against `selectedNode`, not `viewNode.selected`, so an
                                // entry picked by the tab-group fallback is also highlighted.
                                bool selected = selectedNode == node;
                                
                                // An authorized node links to itself. An unauthorized node links
                                // to its first authorized child while keeping its own title and
                                // icon. An unauthorized node without such a child is not rendered
                                // at all.
                                if (viewNode.nodeIsAuthorized)
                                {

#line default
#line hidden
#nullable disable
WriteLiteral("                                        <li");
BeginWriteAttribute("class", " class=\"", 4579, "\"", 4631, 2);
WriteAttributeValue("", 4587, "node", 4587, 4, true);
#nullable restore
#line (97,69)-(97,83) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// The "selected" value is appended only for the selected entry. Null drops it, leaving
// class="node".
WriteAttributeValue(" ", 4591, selected ? "selected" : null, 4592, 39, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(">");
#nullable restore
#line (97,85)-(97,120) "/Portal/Views/Cms/Layout/PortalView.cshtml"
Write(Html.NodeLinkWithIcon(node));

#line default
#line hidden
#nullable disable
WriteLiteral("</li>\n");
#nullable restore
#line (98,45)-(100,45) "/Portal/Views/Cms/Layout/PortalView.cshtml"
                                }
                                else if(viewNode.navigationNode is {} navigationNode)
                                {

#line default
#line hidden
#nullable disable
WriteLiteral("                                        <li");
BeginWriteAttribute("class", " class=\"", 4879, "\"", 4931, 2);
WriteAttributeValue("", 4887, "node", 4887, 4, true);
#nullable restore
#line (101,69)-(101,83) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue(" ", 4891, selected ? "selected" : null, 4892, 39, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral(">");
#nullable restore
#line (101,85)-(103,55) "/Portal/Views/Cms/Layout/PortalView.cshtml"
Write(Html.NodeLinkWithIcon(Url.Action(navigationNode), node.Title,
                                            node.Icon));

#line default
#line hidden
#nullable disable
WriteLiteral("</li>\n");
#nullable restore
#line (104,45)-(104,47) "/Portal/Views/Cms/Layout/PortalView.cshtml"
                                }
                            }                       

#line default
#line hidden
#nullable disable
WriteLiteral(@"                        </ul>
                    </div>
                </div>
            </nav>
        ");
    }
    );

#line default
#line hidden
#nullable disable
#nullable restore
#line (114,1)-(114,3) "/Portal/Views/Cms/Layout/PortalView.cshtml"
}

#line default
#line hidden
#nullable disable
WriteLiteral("    <div>\n");
#nullable restore
#line (117,1)-(160,2) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// Same condition as the navigation block. `currentParentNode` was only climbed inside that block,
// and this one depends on it.
if (hasAccount && !hideNavigation)
{
    if (currentNode != null)
    {
        // Set before the outer layout runs, so a title the layout reads from `ViewBag` reflects
        // the current node.
        ViewBag.Title = currentNode.Title;
    }
    
    // Request-unique ids let the inline scripts below find exactly these elements. Each id is
    // written both into the element and into its script.
    var btnMenu = this.RequestContext.UniqueClientId("bttnMenu");
    var tabsId = this.RequestContext.UniqueClientId("tabs");

#line default
#line hidden
#nullable disable
WriteLiteral("            <div class=\"tabContainer\">\n                <div class=\"flex-row\">\n                    <div class=\"shrink menu\">\n                        <a href=\"#\"");
BeginWriteAttribute("id", " id=\"", 5887, "\"", 5900, 1);
#nullable restore
#line (126,49)-(126,57) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 5892, btnMenu, 5892, 8, false);

#line default
#line hidden
#nullable disable
EndWriteAttribute();
WriteLiteral("><i class=\"icon-menu\"></i></a>\n                        ");
// Starts a script tag-helper scope. The lambda writes the script content only when the tag helper
// asks for it.
__tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "a8bd560e156221cb0690d3595221fbaeaae643ad27835cf940ec6e00fea8837127134", async() => {
                // On click, the script toggles "toggle-navigation" on the body and fires a window
                // resize 255 ms later so that layout-dependent widgets re-measure. The close
                // button inside the nav only toggles the class.
                WriteLiteral("\n                            $(function () {\n                                let resizeTrigger = null;\n                                $(\'#");
#nullable restore
#line (130,39)-(130,46) "/Portal/Views/Cms/Layout/PortalView.cshtml"
Write(btnMenu);

#line default
#line hidden
#nullable disable
                WriteLiteral(@"')
                                    .on('click', function (event) {
                                        event.preventDefault();
                                        event.stopPropagation();
                                        $(""body"").toggleClass(""toggle-navigation"");
                                        resizeTrigger = setTimeout(function() { $(window).trigger(""resize""); resizeTrigger=null;}, 255);
                                    });
                                
                                $(""body > nav > div > div > div.closeButton > a"").on(""click"", function(event) {
                                    event.preventDefault();
                                    $(""body"").toggleClass(""toggle-navigation"");
                                });
                            });
                        ");
            }
            );
            // Each script block creates a fresh `ScriptTagHelper`, gives it the shared `type`
            // attribute and runs it in the current execution context.
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper.Type = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // Uses the block's own content unless the tag helper has already replaced it.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends this tag-helper scope, which restores the writer used before the scope began.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n                    </div>\n                \n                    <div");
            BeginWriteAttribute("id", " id=\"", 7050, "\"", 7062, 1);
#nullable restore
#line (151,30)-(151,37) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 7055, tabsId, 7055, 7, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"tabs\">\n                        <div class=\"scroll-container\">\n");
#nullable restore
#line (153,1)-(161,2) "/Portal/Views/Cms/Layout/PortalView.cshtml"
                        // If the top ancestor has children, the full navigation list is rendered
                        // from it, with `currentNode` passed as the node to mark. Otherwise a
                        // single selected link to the current node is shown. With no current node
                        // the scroll container stays empty.
                        if (currentParentNode?.Children?.Any() == true)
                        {
                            Write(Html.NavigationList(currentParentNode, 0, currentNode));
                        }
                        else if (currentNode != null)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral("                                <ul><li class=\"selected\"><a");
            BeginWriteAttribute("href", " href=\"", 7518, "\"", 7549, 1);
#nullable restore
#line (159,72)-(159,95) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 7525, Url.Action(currentNode), 7525, 24, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 7550, "\"", 7576, 1);
#nullable restore
#line (159,101)-(159,120) "/Portal/Views/Cms/Layout/PortalView.cshtml"
WriteAttributeValue("", 7558, currentNode.Title, 7558, 18, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line (159,122)-(159,140) "/Portal/Views/Cms/Layout/PortalView.cshtml"
                             Write(currentNode.Title);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a></li></ul>\n");
#nullable restore
#line (160,1)-(161,2) "/Portal/Views/Cms/Layout/PortalView.cshtml"
                        }

#line default
#line hidden
#nullable disable
            WriteLiteral("                        </div>\n                        ");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "a8bd560e156221cb0690d3595221fbaeaae643ad27835cf940ec6e00fea8837132610", async() => {
                // This script adds horizontal scroll handles to the tab strip and scrolls the
                // first selected tab into view, centred, when the browser supports
                // `scrollIntoView`.
                WriteLiteral("\n                            $(function() {\n                                let $navigationContainer = $(\"#");
#nullable restore
#line (164,93)-(164,100) "/Portal/Views/Cms/Layout/PortalView.cshtml"
Write(tabsId);

#line default
#line hidden
#nullable disable
                WriteLiteral(@""")
                                    .scrollHandles({
                                        scrollContainer: function() { return this.$container.find(""div.scroll-container""); }, 
                                        direction: ""horizontal""
                                    });
                            
                                let selected = $navigationContainer.find(""li.selected"").eq(0)[0];
                                if (!!selected && selected.scrollIntoView) {
                                    selected.scrollIntoView({
                                        behavior: ""auto"",
                                        block: 'center'
                                    });
                                }
                            });
                        ");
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
            WriteLiteral("\n                    </div>\n\n                    <div class=\"shrink notifications\">\n");
            WriteLiteral("                    </div>\n                </div>\n            </div>\n");
#nullable restore
#line (189,1)-(190,2) "/Portal/Views/Cms/Layout/PortalView.cshtml"
}

#line default
#line hidden
#nullable disable
WriteLiteral("        \n        <div class=\"bodySpace\">");
#nullable restore
#line (192,35)-(192,47) "/Portal/Views/Cms/Layout/PortalView.cshtml"
// Writes the body of the page that uses this layout, inside "bodySpace". It runs for every
// session, whether or not navigation was shown.
Write(RenderBody());

#line default
#line hidden
#nullable disable
WriteLiteral("</div>\n    </div>\n    \n    ");
            // This script is always emitted. When the body receives "sw-controller-waiting", it
            // cancels the event and shows a toast that can reload the page or hide itself.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("script", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "a8bd560e156221cb0690d3595221fbaeaae643ad27835cf940ec6e00fea8837135751", async() => {
                WriteLiteral("\n        \"use strict\";\n        \n        document.body.addEventListener(\"sw-controller-waiting\", (event) => {\n            event.preventDefault();\n\n            !!app && !!app.debug && console.log(\"sw-controller-waiting event, so we should show a warning to reload\");\n\n            app.toast({\n                id: \"controllerchange\",\n                text: \"This page requires to be reloaded. Click here to reload all instances.\",\n                buttons: [\n                    { text: \"Ok\", onClick: function() { this.remove(() => document.location.reload()); } },\n                    { text: \"Hide\", onClick: function() { this.remove(); } },\n                ]\n            });\n        });\n    ");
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
            // Closes the "portalView" div opened at the top of the page.
            WriteLiteral("\n</div>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Shared helper whose flags and `PortalLayoutHideNavigation` value are read and set during
        /// rendering.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.CmsViewHelper _viewHelper { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.ICmsViewHelperDefaults _defaultViews { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.Html.CmsKnownScripts _knownScripts { get; private set; } = default!;
        /// <summary>
        /// Supplies the `NodeContainer` whose `NavigationNodes` feed the navigation list and the
        /// tab-group fallback.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::QuaraNo.Cms.Portal.ICmsPortalNodeService _cmsPortalHelper { get; private set; } = default!;
        /// <summary>
        /// Gives access to the session, account, portal node, avatar path, authorization checks and
        /// unique client ids.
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
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<QuaraNo.Cms.Nodes.ViewNodeModel> Html { get; private set; } = default!;
        /// <summary>
        /// One execution context field is reused by all three script blocks. Each block sets it at
        /// scope begin and restores it at scope end.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// Created on first use and then reused, with the page's writing-scope callbacks passed in.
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.ScriptTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_ScriptTagHelper;
        /// <summary>
        /// A single static `type="text/javascript"` attribute is shared by every script tag helper
        /// on the page.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("type", "text/javascript", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
