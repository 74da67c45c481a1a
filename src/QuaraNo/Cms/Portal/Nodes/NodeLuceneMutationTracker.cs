/*
 * Keeps a Lucene index of node search documents in step with the site. RecreateFull walks the site
 * structure from its root nodes. It skips every subtree that needs authorization, collects search
 * models and builds the index in a single CreateIndex call. HandleMutation adds, updates or
 * removes single documents when this source reports a node change. The CreateSearchModel overloads
 * build a document from a site node, a node entity or a list article. The CreateArticleFromNode
 * overloads reduce article bodies to plain text according to their format.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Lucene;
using QuaraNo.Cms.MarkdownParser;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Orm.Entities;
using QuaraNo.Orm;

namespace QuaraNo.Cms.Portal.Nodes;

public class NodeLuceneMutationTracker : DefaultMutationHandler<NodeEntity> {

  public readonly LuceneModelIndexer<NodeSearchModel> LuceneIndex;

  public readonly CmsSettingsHelper CmsSettings;

  public readonly SiteStructureHelper SiteStructure;

  public readonly CmsMarkdownHelper MarkdownHelper;

  public readonly ILogger Logger;

  public NodeLuceneMutationTracker(LuceneHelper lucene, CmsSettingsHelper settings, SiteStructureHelper siteStructure, CmsMarkdownHelper markdown, MutationLoggerHelper loggerHelper, IServiceScopeFactory serviceScopeFactory, ILogger<NodeLuceneMutationTracker> logger) : base(loggerHelper, serviceScopeFactory) {
    // The typed indexer is taken once here and used by both the full rebuild and the
    // single-document updates.
    this.LuceneIndex = lucene.Get<NodeSearchModel>();
    this.CmsSettings = settings;
    this.SiteStructure = siteStructure;
    this.MarkdownHelper = markdown;
    this.Logger = logger;
  }

  /// <summary>
  /// Optional hook that turns a node's media into text for the Files field; when it is unset, Files
  /// stays null.
  /// </summary>
  public virtual FileContentDelegate? OnUpdateFetchFileContent { get; set; }

  /// <summary>
  /// Puts the same query text into every text field and filters on the given domain plus 0. For
  /// example, fkDomain 3 matches documents whose FkDomains contain 3 or 0.
  /// </summary>
  public virtual List<NodeSearchModel>? QueryIndex(string searchQuery, uint fkDomain) {
    return this.LuceneIndex.QueryIndex(new NodeSearchModel() {
      Title = searchQuery,
      Description = searchQuery,
      Tags = [searchQuery],
      Files = [searchQuery],
      Article = searchQuery,
      FkDomains = [fkDomain,0]
    });
  }

  /// <summary>
  /// The domain check throws before the try, so it reaches the caller. Any error during the walk or
  /// indexing is logged and swallowed, CreateIndex is then skipped, and the method still returns
  /// true.
  /// </summary>
  public override bool RecreateFull(CmsRequestContext requestContext) {

    if (this.CmsSettings.ForceDomainNodes) {
      throw new Exception("Domain separation not yet implemented");
    }

    var toIndexList = new List<NodeSearchModel>();

    try {

      using (var helper = EntityHelper.Create()) {
        var container = this.SiteStructure.Container();
        // With no container or no root nodes, CreateIndex runs with an empty list.
        if (container != null) {
          var list = container.GetRootNodes();
          if (list != null) {
            foreach (var item in list) {
              this.RecursiveAddNodes(helper, requestContext, item, toIndexList);
            }
          }
        }

        this.LuceneIndex.CreateIndex(toIndexList);
      }
    } catch (Exception ex) {
      this.Logger.LogError(ex, ex.Message);
    }

    return true;
  }

  /// <summary>
  /// Returns false only for mutations from another source and true for all others, including
  /// mutation types not handled here.
  /// </summary>
  public override bool HandleMutation(CmsRequestContext requestContext, TrackMutationModel mutation) {
    if (mutation.FkSource != this.FkSource) {
      return false;
    }

    switch (mutation.TypeOfMutation) {
      case TypeOfMutation.Update:
      case TypeOfMutation.Create:
        using (EntityHelper helper = EntityHelper.Create()) {
          var node = helper.FetchEntity<NodeEntity>(NodeFields.Id == mutation.FkMutation);
          // Only active nodes stay in the index. An inactive node, or one missing from the site
          // structure (search model is null), has its document removed.
          if (node.State == eNodeState.Active) {
            NodeSearchModel? searchModel = this.CreateSearchModel(helper, requestContext, node);
            if (searchModel != null) {
              this.LuceneIndex.AddOrUpdateDocument(searchModel);
            } else {
              this.LuceneIndex.DeleteFromIndex(new NodeSearchModel() { NodeID = node.Id });
            }
          } else {
            this.LuceneIndex.DeleteFromIndex(new NodeSearchModel() { NodeID = node.Id });
          }
        }
        break;
      case TypeOfMutation.Delete:
        // The node row is already gone, so the document is removed by the node id the mutation carries.
        this.LuceneIndex.DeleteFromIndex(new NodeSearchModel() { NodeID = mutation.FkMutation });
        break;
    }

    return true;
  }

  /// <summary>
  /// Checks the node and then each ancestor through Parent. A role, an access id, or any profile
  /// with an access id on any of them marks the node as protected. For example, a plain child under
  /// a parent with AuthorizationRole returns true, so RecursiveAddNodes skips it and its whole
  /// subtree.
  /// </summary>
  protected virtual bool RequiresAuthorization(SiteNode node) {
    if (node.AuthorizationRole.HasValue) {
      return true;
    }
    if (node.FkAuthorizationAccess.HasValue) {
      return true;
    }
    if (!node.Profiles.IsEmpty()) {
      int count = node.Profiles.Where(p => p.FkAuthorizationAccess.HasValue).Count();
      if (count > 0) {
        return true;
      }
    }
    if (node.Parent != null) {
      return this.RequiresAuthorization(node.Parent);
    }
    return false;
  }

  /// <summary>
  /// Grouping on the tag id removes duplicate tags, and the tags come back in alphabetical order.
  /// </summary>
  protected virtual List<string> NodeTags(EntityHelper helper, uint id) {
    var query = new Query().SetTable(NodeTagFields.Table).AddJoin(NodeTagFields.Relations.Tags).AddCondition(NodeTagFields.FkNode == id)
      .AddGroup(TagFields.Id).AddOrder(TagFields.Tag);

    return helper.FetchListSingleField<string>(TagFields.Tag, query);
  }

  /// <summary>
  /// Only media whose Hidden flag is null or false is passed to the hook.
  /// </summary>
  protected virtual List<string>? GetMediaContent(EntityHelper entityHelper, uint id) {

    if (this.OnUpdateFetchFileContent == null)
      return null;

    return this.OnUpdateFetchFileContent.Invoke(entityHelper.FetchCollection<MediaEntity>(
      MediaFields.FkNode == id & (MediaFields.Hidden == null | MediaFields.Hidden == false)));
  }

  /// <summary>
  /// Reads the node row again for its text fields and returns null when that row does not exist.
  /// The domains come from the site node.
  /// </summary>
  protected virtual NodeSearchModel? CreateSearchModel(EntityHelper entityHelper, CmsRequestContext requestContext, SiteNode node) {

    NodeEntity entity = entityHelper.FetchEntity<NodeEntity>(NodeFields.Id == node.Id);

    if (!entity.Exists()) {
      return null;
    }

    return new NodeSearchModel() {
      NodeID = entity.Id,
      Title = entity.Title,
      Description = entity.Description,
      Tags = NodeTags(entityHelper, entity.Id),
      Files = GetMediaContent(entityHelper, entity.Id),
      Article = this.CreateArticleFromNode(entityHelper, requestContext, entity),
      CmsUrl = entity.Url,
      FkDomains = node.FindAllDomains()
    };
  }

  /// <summary>
  /// Looks the entity up in the site structure to get its domains; a null result here makes
  /// HandleMutation delete the document.
  /// </summary>
  protected virtual NodeSearchModel? CreateSearchModel(EntityHelper entityHelper, CmsRequestContext requestContext, NodeEntity entity) {
    SiteNode? node = this.SiteStructure.Container().NodeById(entity.Id);
    if (node == null) {
      return null;
    }

    return new NodeSearchModel() {
      NodeID = entity.Id,
      Title = entity.Title,
      Description = entity.Description,
      Tags = NodeTags(entityHelper, entity.Id),
      Files = GetMediaContent(entityHelper, entity.Id),
      Article = this.CreateArticleFromNode(entityHelper, requestContext, entity),
      CmsUrl = entity.Url,
      FkDomains = node.FindAllDomains()
    };
  }

  /// <summary>
  /// The site node is found by PkId, but the document id, tags and media use article.Id.
  /// </summary>
  protected virtual NodeSearchModel? CreateSearchModel(EntityHelper entityHelper, CmsRequestContext requestContext, ArticleModel article) {

    if (!article.PkId.HasValue) {
      return null;
    }

    SiteNode? node = this.SiteStructure.Container().NodeById(article.PkId.Value);
    if (node == null) {
      return null;
    }

    return new NodeSearchModel() {
      NodeID = article.Id,
      Title = article.Title,
      Description = article.Description,
      Tags = NodeTags(entityHelper, article.Id),
      Files = GetMediaContent(entityHelper, article.Id),
      Article = this.CreateArticleFromNode(entityHelper, requestContext, article.ArticleFormat, article.Article, article.Id),
      CmsUrl = article.Url,
      FkDomains = node.FindAllDomains()
    };
  }

  /// <summary>
  /// Returns null for a missing entity, no format, an empty article, or a content type without an
  /// article body (null, Redirect, Link, None, Asset, List). Other types go to the format overload.
  /// </summary>
  protected virtual string? CreateArticleFromNode(EntityHelper entityHelper, CmsRequestContext requestContext, NodeEntity node) {
    if (!node.Exists()) {
      return null;
    }

    if (!node.ArticleFormat.HasValue) {
      return null;
    }

    if (string.IsNullOrEmpty(node.Article)) {
      return null;
    }

    switch (node.ContentType) {
      case null:
      case eNodeContentType.Redirect:
      case eNodeContentType.Link:
      case eNodeContentType.None:
      case eNodeContentType.Asset:
      case eNodeContentType.List:
        return null;
      default:
        return this.CreateArticleFromNode(entityHelper, requestContext, node.ArticleFormat, node.Article, node.Id);
    }
  }

  /// <summary>
  /// Markdown is rendered to HTML and then stripped; XDoc and XHtml use StripTags, Html uses
  /// StripHtml, and Text is returned as is. Any other format gives null.
  /// </summary>
  protected virtual string? CreateArticleFromNode(EntityHelper entityHelper, CmsRequestContext requestContext, eNodeArticleFormat? format, string article, uint? fkNode) {
    switch (format.Value) {
      case eNodeArticleFormat.Markdown:
        string htmlString = this.MarkdownHelper.Parse(null, requestContext, null, article, fkNode);
        return htmlString.StripHtml();
      case eNodeArticleFormat.XDoc:
      case eNodeArticleFormat.XHtml:
        return article.StripTags();
      case eNodeArticleFormat.Html:
        return article.StripHtml();
      case eNodeArticleFormat.Text:
        return article;
    }

    return null;
  }

  /// <summary>
  /// Collects documents depth-first. A node whose content is a list of articles counts as a leaf:
  /// its latest articles are indexed and its children are not visited. Any other node's children
  /// are always visited, even when the node itself is not indexed, such as an inactive Regular
  /// node.
  /// </summary>
  protected virtual void RecursiveAddNodes(EntityHelper entityHelper, CmsRequestContext requestContext, SiteNode node, List<NodeSearchModel> nodesToIndex) {

    if (node == null) {
      return;
    }

    if (this.RequiresAuthorization(node)) {
      return;
    }

    bool isLeaf = false;

    DynamicNode? dynamicNode = node as DynamicNode;

    if (node.ContentType.HasValue) {
      eNodeContentType contentType = node.ContentType.Value;
      if (node.AllowIndexing) {
        switch (contentType) {
          case eNodeContentType.Regular:
          case eNodeContentType.Cron:
          case eNodeContentType.Search:
            if (node.State == eNodeState.Active && node.AllowIndexing) {
              if (node.AllowIndexing) {
                nodesToIndex.AddNotNull(this.CreateSearchModel(entityHelper, requestContext, node));
              }

              // An active Regular, Cron or Search node is indexed itself, and it also becomes a
              // leaf when it has NodeList rows.
              isLeaf = entityHelper.Count<NodeListEntity>(NodeListFields.FkNode == node.Id) > 0;
            }
            break;
          case eNodeContentType.List:
            // A List node itself is never indexed, only its articles.
            isLeaf = true;
            break;
        }
      }
    }

    // A dynamic node with a ListNode is treated as a leaf whatever its content type.
    if (isLeaf || (dynamicNode != null && dynamicNode.ListNode != null)) {
      if (node.AllowIndexing && node.State == eNodeState.Active) {
        var articles = ViewNodeModel.FindArticles(entityHelper, node, ListArticleSelection.Latest);
        foreach (var item in articles) {
          if (item != null) {
            // Inactive articles are left out, and null search models are dropped by AddNotNull.
            if (item.State == eNodeState.Active) {
              nodesToIndex.AddNotNull(this.CreateSearchModel(entityHelper, requestContext, item));
            }
          }
        }
      }
    } else {
      foreach (var item in node.Children) {
        this.RecursiveAddNodes(entityHelper, requestContext, item, nodesToIndex);
      }
    }
  }

  /// <summary>
  /// Receives the visible media of one node and returns the strings stored in Files.
  /// </summary>
  public delegate List<string> FileContentDelegate(List<MediaEntity> mediaEntities);

}
