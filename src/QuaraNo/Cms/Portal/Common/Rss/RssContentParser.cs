/*
 * Content parser for RSS output: its BBCode context renders absolute URLs and paragraphs and sends
 * each URL through the RSS feed service.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.TagHelpers;
using System.Text.Encodings.Web;
using QuaraNo.Cms.BBCode.TagSets.CmsTagset;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Portal.Common.Rss
{
    public class RssContentParser : Html.ContentParser
    {

        public readonly CmsRequestContext RequestContext;
        public readonly CmsSettingsHelper SettingsHelper;

        public RssContentParser(IHtmlHelper HtmlHelper, CmsRequestContext requestContext, CmsSettingsHelper settingsHelper) : base(HtmlHelper)
        {
            RequestContext = requestContext;
            SettingsHelper = settingsHelper;
        }

        /// <summary>
        /// FkNode is always null, whatever is passed in. With RssUseTrackedUrl on, each URL becomes
        /// a tracked link keyed by its own path. Otherwise every URL is replaced by the article's
        /// canonical URL, dropping the original path.
        /// </summary>
        public override BBCodeCmsContext CreateBBCodeContext(uint? fkNode, ArticleModel articleModel)
        {
          

            ICmsRssFeedService rss = RequestContext.GetService<ICmsRssFeedService>();
            var urlHelper = RequestContext.UrlHelper();

            return new BBCodeCmsContext()
            {
                FkNode = null,
                HtmlHelper = HtmlHelper,
                RequestContext=RequestContext,
                AbsoluteUrls = true,
                AbsoluteUrlTarget=false,
                CreateParagraphs = true,
                DoSomethingWithUrl = (context, path) => SettingsHelper.RssUseTrackedUrl ?
                rss.GetTrackedUrl(RequestContext, urlHelper, articleModel,path) :
                 rss.GetArticleUrl(RequestContext, urlHelper, articleModel)
            };



        }
    }
}
