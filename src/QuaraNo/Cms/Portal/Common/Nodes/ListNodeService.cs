/*
 * Reads and writes list nodes and the article nodes beneath them, using EntityHelper queries whose
 * rows EntityProjector maps onto models. List queries join nodes to their NodeList rows, then drop
 * every node that the site structure does not find or does not allow for the domain. Saving an
 * article goes through the Save overload that takes an EntityHelper. It writes the node, syncs
 * files and tags through NodeHelper, records a Lucene mutation and reads the article back through
 * Fetch inside the same helper. The other methods save RSS settings, turn a container node into a
 * list and replace the set of related child nodes of a parent.
 */
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Media;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Portal.Common.ListArticles;
using QuaraNo.Cms.Portal.Nodes;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Common.Nodes;

public class ListNodeService : IListNodeService
{
    /// <summary>
    /// Supplies the site structure container for ListNodes and checks that an article's path is
    /// unique within its domain in Save.
    /// </summary>
    public readonly SiteStructureHelper SiteStructureHelper;
    /// <summary>
    /// Records an Add or Update mutation for each article that Save writes.
    /// </summary>
    public readonly NodeLuceneMutationTracker NodeLuceneMutationTracker;
    /// <summary>
    /// Syncs an article's files and tags in Save and reports whether anything changed.
    /// </summary>
    public readonly NodeHelper NodeHelper;

    public ListNodeService(
        SiteStructureHelper siteStructureHelper,
        NodeLuceneMutationTracker nodeLuceneMutationTracker,
        NodeHelper nodeHelper)
    {
        SiteStructureHelper = siteStructureHelper;
        NodeLuceneMutationTracker = nodeLuceneMutationTracker;
        NodeHelper = nodeHelper;
    }
    /// <summary>
    /// Returns every list node with its menu title and RSS settings. A null domain skips the domain
    /// filter and returns all of them.
    /// </summary>
    public virtual List<ListNodeModel> ListNodesDomain(CmsRequestContext requestContext, IDomainEntity domain)
    {
        using var entityHelper = EntityHelper.Create();

        var projector = new EntityProjector<ListNodeModel>()
            .Add(m => m.Id, NodeFields.Id)
            .Add(m => m.Title, NodeFields.TitleMenu)
            .Add(m => m.RssAllowSyndicate, NodeListFields.RssAllowSyndicate)
            .Add(m => m.RssMaxDays, NodeListFields.RssMaxDays)
            .Add(m => m.RssMaxRecords, NodeListFields.RssMaxRecords)
            ;

        var query = new Query().SetTable(NodeFields.Table)
            .AddJoin(NodeListFields.Table, JoinType.Inner, NodeListFields.FkNode == NodeFields.Id)
            .AddCondition(NodeFields.ContentType == eNodeContentType.List | NodeListFields.Id != DBNull.Value)
            .AddGroupingAndFields(projector);

        var models = projector.Merge(entityHelper, query);

        if (domain != null)
        {
            // This filter reads the structure from requestContext, while ListNodes uses
            // SiteStructureHelper.Container() and requestContext.Domain.
            var container = requestContext.SiteStructure();
            var filteredModels = new List<ListNodeModel>();

            foreach (var model in models)
            {
                // A list node missing from the site structure is dropped, as in ListNodes.
                var node = container.NodeById(model.Id.Value);

                // Comparing with true makes a node that the structure cannot find count as not
                // valid.
                if (node?.IsValidForDomain(domain) == true)
                {
                    filteredModels.Add(model);
                }
            }
            
            models = filteredModels;
        }

        return models;
    }

    /// <summary>
    /// pager.Id is the parent list's PkId. The result is one page of that list's articles, newest
    /// DateArticle first. A null pager or a null Id throws InvalidRequestException.
    /// </summary>
    public virtual List<ListArticleModel> ListNodeArticles(CmsRequestContext requestContext, ListArticleAutoloadMoreModel pager)
    {
        if (pager?.Id == null)
        {
            throw new InvalidRequestException();
        }

        using var entityHelper = EntityHelper.Create();

        // Id is the article's own node id and NodeId is its parent, the same pair that Fetch
        // takes.
        var projector = new EntityProjector<ListArticleModel>()
            .Add(m => m.Id, NodeFields.Id)
            .Add(m => m.NodeId, NodeFields.PkId)
            .Add(m => m.Label, NodeFields.Label)
            .Add(m => m.Title, NodeFields.Title)
            .Add(m => m.DateArticle, NodeFields.DateArticle)
            .Add(m => m.State, NodeFields.State);

        var query = new Query().SetTable(NodeFields.Table)
            .AddCondition(NodeFields.PkId == pager.Id & NodeFields.ContentType == eNodeContentType.Article)
            .AddOrder(NodeFields.DateArticle, OrderByDirection.Descending)
            .UsePager(pager)
            .AddGroupingAndFields(projector);

        return projector.Merge(entityHelper, query);
    }

    /// <summary>
    /// Creates or updates the NodeList row keyed by the node id. It returns true only when a row
    /// was written and the save reported OK, so an existing row with unchanged values returns
    /// false.
    /// </summary>
    public virtual bool SaveListNode(ListNodeModel model)
    {
        var rv = false;

        using (var entityHelper = EntityHelper.Create())
        {
            var entity = entityHelper.FetchEntity<NodeListEntity>(NodeListFields.FkNode == model.Id);

            if (!entity.Exists())
            {
                entity = new NodeListEntity
                {
                    FkNode = model.Id,
                    DateModified = DateTime.Now,
                };
            }

            entity.RssAllowSyndicate = model.RssAllowSyndicate;
            entity.RssMaxDays = model.RssMaxDays;
            entity.RssMaxRecords = model.RssMaxRecords;

            if (entity.IsDirty)
            {
                entity.DateModified = DateTime.Now;
                rv = entityHelper.Save(entity).OK;
            }
        }

        return rv;
    }

    /// <summary>
    /// Pages through list nodes ordered by id. When pager.FkNode is set, only that one node is
    /// returned.
    /// </summary>
    public virtual List<ListNodeModel> ListNodes(CmsRequestContext requestContext, ListNodeAutoloadMoreModel pager)
    {
        using var entityHelper = EntityHelper.Create();

        var projector = EntityProjector<ListNodeModel>.CreateFromModel();

        var query = new Query().SetTable(NodeFields.Table)
            .AddJoin(NodeFields.Relations.NodeList)
            .AddCondition(NodeFields.ContentType == eNodeContentType.List | NodeListFields.Id != null)
            .AddOrder(NodeFields.Id)
            .UsePager(pager)
            .AddGroupingAndFields(projector);

        // The condition is added before Merge runs the query, so it still narrows the result.
        if (pager != null)
        {
            if (pager.FkNode.HasValue)
            {
                query.AddCondition(NodeFields.Id == pager.FkNode);
            }
        }

        var nodeContainer = SiteStructureHelper.Container();

        // The domain filter runs in memory after the paged query, so it can remove rows from a
        // page that is already limited. A page may therefore hold fewer items than the page size.
        return projector.Merge(entityHelper, query).Where(n =>
        {
            var node = nodeContainer.NodeById(n.Id.Value);

            return node?.IsValidForDomain(requestContext.Domain) ?? false;
        }).ToList();
    }

    /// <summary>
    /// Returns the child nodes related to the parent fkNode through NodesRelates. Grouping by node
    /// id gives one model per child, with the title drawn from the listed fields, the last of which
    /// is the id.
    /// </summary>
    public virtual List<ListNodeModel> ListNodeArticlesRelated(CmsRequestContext requestContext, uint fkNode)
    {
        using var entityHelper = EntityHelper.Create();

        var projector = new EntityProjectorMapping<ListNodeModel>()
            .Add(m => m.Id, NodeFields.Id)
            .Add(m => m.Title, new List<iEntityField>
            {
                NodeFields.Title,
                NodeFields.TitleMenu,
                NodeFields.Label,
                NodeFields.Id,
            });
        var query = new Query().SetTable(NodeFields.Table)
            .AddJoin(NodeFields.Relations.RelatedChild)
            .AddCondition(NodesRelatesFields.FkNodeParent == fkNode)
            .AddField(projector.Fields())
            .AddGroup(NodeFields.Id);

        return entityHelper.FetchProjection(projector, query);
    }

    /// <summary>
    /// Builds the stored Url for Save. Null stays null, and any other value is passed through Slim
    /// and then LettersDigitsOnly with '-' as the allowed extra character.
    /// </summary>
    public static string StringToUrl(string url)
    {
        if (url == null)
        {
            return null;
        }

        url = url.Slim();

        return url?.LettersDigitsOnly('-');
    }

    /// <summary>
    /// NodeId is the parent list id and Id is the article id. They arrive in the overload below as
    /// PkId and fkNode.
    /// </summary>
    public virtual ListArticleModel Fetch(CmsRequestContext requestContext, uint NodeId, uint Id)
    {
        using var entityHelper = EntityHelper.Create();
        return Fetch(entityHelper, requestContext, NodeId, Id);
    }

    public virtual ListArticleModel Fetch(EntityHelper entityHelper, CmsRequestContext requestContext, uint PkId, uint fkNode)
    {
        // Marks a file as default only when its media id equals the node's FkDefaultMedia. Every
        // other file gets null rather than false.
        var projector = EntityProjector<ListArticleModel>.CreateFromModel()
          .Add(m => m.Files[0].IsDefault, (m, v) =>
          {
              return v.ByField<uint?>(MediaFields.Id) == v.ByField<uint?>(NodeFields.FkDefaultMedia) ? (bool?)true : null;
          });


        // Tags and media are outer joins, so an article without them is found; an article whose
        // parent is not a list is not found and causes the exception below.
        var query = new Query().SetTable(NodeFields.Table)
             .AddJoin(new Join(JoinType.Inner, NodeListFields.FkNode, NodeFields.PkId))
             .AddJoin(NodeFields.Relations.NodeTags, JoinType.Left)
             .AddJoin(NodeTagFields.Relations.Tags, JoinType.Left)
             .AddJoin(NodeFields.Relations.Media, JoinType.Left)
             .AddJoin(MediaFields.Relations.Mimetype, JoinType.Left)
             .AddCondition(NodeFields.Id == fkNode & NodeFields.PkId == PkId & NodeFields.ContentType == eNodeContentType.Article)
             .AddGroupingAndFields(projector);

        // Several joined rows can come back for one article, one for each tag or media
        // combination, and Merge folds them into models, of which only the first is used.
        var rv = projector.Merge(entityHelper, query).FirstOrDefault();

        if (rv == null)
        {
            throw new Exception("Article doesnt exist");
        }

        // Thumbnails are built only for files whose Failed value is null or 0.
        // TemporaryUploadThumbnailSize is used for both width and height, and the result is turned
        // into a content URL.
        if (!rv.Files.IsEmpty())
        {
            var urlHelper = requestContext.GetService<Microsoft.AspNetCore.Mvc.IUrlHelper>();

            var mediaHelper = requestContext.GetService<Media.MediaHelper>();
            var mimetypeHelper = requestContext.GetService<Media.MimetypeHelper>();

            var settings = requestContext.Settings();

            var thumbFiles = rv.Files.Where(m => m.Failed.GetValueOrDefault() == 0);

            foreach (var file in thumbFiles)
            {
                var fileInfo = mediaHelper.FileInfo(file);
                var thumbNail = mediaHelper.CreateThumbnail(fileInfo, mimetypeHelper.FindMimetypeItem(file.Mimetype), QuaraNo.Common.Imaging.ThumbnailScaling.Scale, settings.TemporaryUploadThumbnailSize, settings.TemporaryUploadThumbnailSize);

                file.Thumbnail = urlHelper.Content(thumbNail);
            }
        }

        return rv;
    }

    /// <summary>
    /// Wraps the transaction-aware Save in its own transaction. If the inner Save throws, Commit is
    /// never reached and the helper is disposed.
    /// </summary>
    public virtual ListArticleModel Save(CmsRequestContext requestContext, ListArticleModel model)
    {
        using var entityHelper = EntityHelper.Create();
        entityHelper.Transaction();


        var rv = Save(requestContext, entityHelper, model);


        entityHelper.Commit();

        return rv;
    }

    /// <summary>
    /// Runs inside the caller's entityHelper, so the caller decides the transaction. The returned
    /// model is read back through Fetch.
    /// </summary>
    public virtual ListArticleModel Save(CmsRequestContext requestContext, EntityHelper entityHelper, ListArticleModel model)
    {
        var rv = false;
        var isNew = false;
        // Counts the steps that wrote something, so the final save and the mutation still run when
        // the node itself was clean at that point.
        var fieldsChanged = 0;

        // A missing node becomes a new article under model.NodeId. An existing node keeps the PkId
        // it already has.
        var entity = entityHelper.FetchEntity<NodeEntity>(NodeFields.Id == model.Id) ?? new NodeEntity
        {
            PkId = model.NodeId,
            ContentType = eNodeContentType.Article,
            DateCreated = DateTime.Now
        };

        isNew = entity.IsNew;

        entity.Title = model.Title.Slim().NormalizeResponse(NodeFields.Title);
        entity.Description = model.Description.Slim().NormalizeResponse(NodeFields.Description);
        entity.DateArticle = model.DateArticle;
        entity.DateEnd = model.DateEnd;
        entity.Article = model.Article;
        entity.ArticleShort = model.ArticleShort;
        entity.ArticleFormat = model.ArticleFormat;
        entity.ClassID = model.ClassID.NormalizeResponse(NodeFields.ClassID);
        entity.State = model.State;
        // A Url that becomes null or empty here ends in the "Path for url is missing" exception
        // below, before anything is written.
        entity.Url = StringToUrl(model.Url).Max(NodeFields.Url);

        // With ForceDomainNodes on, the article takes the single root domain of its parent. The
        // parent must exist in the site structure, or Save throws "Invalid root node".
        if (requestContext.Settings().ForceDomainNodes)
        {
            var nodeContainer = requestContext.SiteStructure();

            var root = nodeContainer.NodeById(entity.PkId.Value);

            if (root == null)
            {
                throw new Exception("Invalid root node");
            }

            var domainId = root.FindSingleRootDomain();

            entity.FkDomain = domainId;
        }
        else
        {
            entity.FkDomain = null;
        }

        if (string.IsNullOrEmpty(entity.Url))
        {
            throw new Exception("Path for url is missing");
        }

        // Only DomainConflictPath stops the save; every other result is accepted.
        var isUniquePath = SiteStructureHelper.ValidateUniquePathForDomain(entityHelper, entity);

        switch (isUniquePath)
        {
            case eNodesTreeConflictType.DomainConflictPath:
                throw new Exception("Path exists in domain");
            default:
                break;
        }

        // Writes the node before files and tags are synced against it. A write here also counts as
        // a change, so the save below runs again.
        if (entity.IsDirty)
        {
            entity.DateModified = DateTime.Now;
            entity.Save(entityHelper);

            fieldsChanged++;
        }

        if (NodeHelper.SyncFiles(entityHelper, requestContext, entity, model.Files))
        {
            fieldsChanged++;
        }


        if (NodeHelper.SyncTags(entityHelper, entity, model.Tags))
        {
            fieldsChanged++;
        }

        // isNew was taken before the first save, so a newly created article is reported as Add
        // even though it was already written above.
        if (entity.IsDirty || fieldsChanged > 0)
        {
            entity.DateModified = DateTime.Now;

            rv = entityHelper.Save(entity).OK;

            NodeLuceneMutationTracker.AddMutation(requestContext, entityHelper, entity.Id, isNew ? TypeOfMutation.Add : TypeOfMutation.Update);
        }

        // The read-back goes through the same helper, so it sees the uncommitted writes. Fetch
        // throws if the parent is not a list.
        return Fetch(entityHelper, requestContext, entity.PkId.Value, entity.Id);
    }

    /// <summary>
    /// Returns null when fkNode is not a node that has a NodeList row.
    /// </summary>
    public virtual ListNodeModel ListNodeDetails(EntityHelper entityHelper, uint fkNode)
    {
        var projector = EntityProjector<ListNodeModel>.CreateFromModel();
        var query = new Query().SetTable(NodeFields.Table)
            .AddJoin(new Join(JoinType.Inner, NodeListFields.FkNode, NodeFields.Id))
            .AddCondition(NodeFields.ContentType == eNodeContentType.List | NodeListFields.Id != DBNull.Value)
            .AddCondition(NodeFields.Id == fkNode)
            .AddGroupingAndFields(projector);

        return projector.Merge(entityHelper, query).FirstOrDefault();
    }

    /// <summary>
    /// Works like SaveListNode, but returns the reloaded list details, and it reloads them even
    /// when nothing was written.
    /// </summary>
    public virtual ListNodeModel SaveListNodeRssProperties(ListNodeModel model)
    {
        using var entityHelper = EntityHelper.Create();
        var entity = entityHelper.FetchEntity<NodeListEntity>(NodeListFields.FkNode == model.Id);

        if (entity == null)
        {
            entity = new NodeListEntity
            {
                FkNode = model.Id,
                DateModified = DateTime.Now,
            };
        }

        entity.RssAllowSyndicate = model.RssAllowSyndicate;
        entity.RssMaxDays = model.RssMaxDays;
        entity.RssMaxRecords = model.RssMaxRecords;

        if (entity.IsDirty)
        {
            entity.DateModified = DateTime.Now;
            entity.Save(entityHelper);
        }

        return ListNodeDetails(entityHelper, entity.FkNode.Value);
    }

    /// <summary>
    /// Adds a NodeList row, which turns a node into a list. The checks run in order: the node must
    /// exist, must have a content type and must not already be a list. Only Container nodes pass
    /// the switch, and every other content type throws.
    /// </summary>
    public virtual bool ListNodePromote(ListNodeModel model)
    {
        using var entityHelper = EntityHelper.Create();

        var nodeEntity = entityHelper.FetchEntity<NodeEntity>(NodeFields.Id == model.Id);

        if (!nodeEntity.Exists())
        {
            throw new Exception("Invalid node");
        }

        if (!nodeEntity.ContentType.HasValue)
        {
            throw new Exception("Unknown contenttype");
        }

        var nodeListEntity = entityHelper.FetchEntity<NodeListEntity>(NodeListFields.FkNode == model.Id);

        if (nodeListEntity.Exists())
        {
            throw new Exception("Node is already a list");
        }

        switch (nodeEntity.ContentType.Value)
        {
            default:
                throw new Exception($"Invalid contenttype: {nodeEntity.ContentType}");
            case eNodeContentType.Container:
                nodeListEntity = new NodeListEntity
                {
                    FkNode = model.Id,
                    DateCreated = DateTime.Now,
                    DateModified = DateTime.Now,
                };
                nodeListEntity.Save(entityHelper);

                return true;
        }
    }

    /// <summary>
    /// Within one transaction, makes the parent's relations match model.RelatedNodes. Duplicate ids
    /// are collapsed and a relation to the parent itself is skipped. For example, with parent 3,
    /// existing children {5, 7} and a request of [7, 7, 9], 7 is kept, 9 is added and 5 is deleted.
    /// The method returns true whenever it finishes without an exception.
    /// </summary>
    public virtual bool ListNodeRelatedSave(RelatedNodeModel model)
    {
        using var entityHelper = EntityHelper.Create();
        entityHelper.Transaction();

        var existingRelations = entityHelper.FetchCollection<NodesRelatesEntity>(NodesRelatesFields.FkNodeParent == model.FkNode);
        var validRelations = new List<NodesRelatesEntity>();

        foreach (uint? fkChildNode in model.RelatedNodes.Select(r => r.Id).Distinct())
        {
            if (fkChildNode != model.FkNode)
            {
                var relation = existingRelations.FirstOrDefault(e => e.FkNodeChild == fkChildNode);

                if (relation == null)
                {
                    relation = new NodesRelatesEntity
                    {
                        FkNodeParent = model.FkNode,
                        FkNodeChild = fkChildNode
                    };
                }

                // An existing relation is unchanged and so not dirty, which means it is kept
                // without a write.
                if (relation.IsDirty)
                {
                    relation.DateModified = DateTime.Now;
                    relation.Save(entityHelper);
                }

                validRelations.Add(relation);
            }
        }

        // The kept relations are the same instances taken from existingRelations, so Except leaves
        // exactly the ones that were not requested.
        foreach (var delete in existingRelations.Except(validRelations))
        {
            entityHelper.Delete(delete);
        }

        entityHelper.Commit();

        return true;
    }
}
