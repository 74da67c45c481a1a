/*
 * Loads, saves, restructures and deletes CMS nodes along with their profiles, media files, tags
 * and redirect rows, and also reads and saves node view definitions. Most public operations come
 * in pairs: one opens and disposes its own EntityHelper, and the other takes the caller's so that
 * several steps can share one transaction. SaveNode writes the node row first, then syncs
 * profiles, files and tags against it, records a search-index mutation and registers a
 * structure-cache refresh to run after commit. Disk work is tied to the transaction through
 * OnBeforeCommit and OnCommitSuccesfull hooks, so files move or disappear only when the database
 * work commits. A cached list of ActionUrl views feeds ActionUrlList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using QuaraNo.Cms.Authentication;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Media;
using QuaraNo.Cms.Media.FileCache;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Common.Caching;
using QuaraNo.Common.Formatting;
using QuaraNo.Common.Imaging;
using QuaraNo.Common.IO;
using QuaraNo.Common.Mimetypes;
using QuaraNo.Common.Mimetypes.Tags;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal.Nodes;

public class NodeHelper : ICacheControl
{
    /// <summary>
    /// URLs a node may not use. SaveNode compares the whole normalized URL case-insensitively, so
    /// "Login" is rejected but "login-help" is allowed.
    /// </summary>
    private static string[] ReservedUrl =
        new[]
        {
            "cms", "data", "error", "login"
        };
    public readonly ILogger Logger;
    public readonly NodeLuceneMutationTracker NodeLuceneMutationTracker;
    public readonly CmsEvents CmsEvents;
    public readonly SiteStructureHelper SiteStructureHelper;
    public readonly MediaHelper MediaHelper;
    /// <summary>
    /// Always true, so Delete removes the whole subtree and its "has children" guard never throws.
    /// </summary>
    public const bool DeleteChildren = true;
    public NodeHelper(ILogger<NodeHelper> logger, NodeLuceneMutationTracker nodeLuceneMutationTracker, CmsEvents cmsEvents, SiteStructureHelper siteStructureHelper, MediaHelper mediaHelper)
    {

        // Holds every view of type ActionUrl. It reloads through a short-lived EntityHelper, lists
        // NodeViewFields.DateModified as its dependency, and can be reset explicitly through
        // ForceUpdate.
        _CacheActionUrlList = new()
            {
                Dependencies = new() {NodeViewFields.DateModified},
                MethodCall = () =>
                {
                    using var eh = EntityHelper.Create();

                    return eh.FetchCollection<NodeViewEntity>(NodeViewFields.ViewType == eNodeViewType.ActionUrl);
                }
            };

        NodeLuceneMutationTracker = nodeLuceneMutationTracker;
        CmsEvents = cmsEvents;
        SiteStructureHelper = siteStructureHelper;
        MediaHelper = mediaHelper;
        Logger = logger;
    }

    /// <summary>
    /// Raises the CmsEvents node update. Its callers invoke it only after a commit: from
    /// OnCommitSuccesfull in SaveNode and SaveStructure, and after Commit in Delete.
    /// </summary>
    protected virtual void TriggerForceUpdateStructureCache() => CmsEvents.NodeUpdate();

    public void ForceUpdate() => this._CacheActionUrlList.ForceUpdate();

    protected CacheMethodOutput<List<NodeViewEntity>> _CacheActionUrlList { get; }

    /// <summary>
    /// Rebuilds the dictionary from the cached list on every access. For example, view 7 with
    /// description "Contact" and path "/contact" becomes 7 → "Contact (/contact)".
    /// </summary>
    public virtual Dictionary<uint, string> ActionUrlList =>
        this._CacheActionUrlList.GetObject().ToDictionary(k => k.Id, v => $"{v.Description} ({v.ViewPath})");

    /// <exception cref="NodeDoesNotExistException"></exception>
    public virtual NodeModel FetchNode(CmsRequestContext requestContext, uint requestedNodeId)
    {
        // Convenience overload that scopes its own EntityHelper to this one fetch.
        using var eh = EntityHelper.Create();
        return this.FetchNode(eh, requestContext, requestedNodeId);
    }

    /// <exception cref="NodeDoesNotExistException"></exception>
    public virtual NodeModel FetchNode(EntityHelper entityHelper, CmsRequestContext requestContext, uint requestedNodeId)
    {
        var urlHelper = requestContext.GetService<IUrlHelper>();

        NodeModel? node = null;

        // The joins return one row per profile, tag and media combination. The projector's
        // grouping and Merge combine those rows into NodeModel objects, and the ordering by media
        // Prio and then Tag puts Files and Tags in display order.
        var projector = EntityProjector<NodeModel>.CreateFromModel();
        var query =
            new Query()
                .SetTable(NodeFields.Table)
                .AddJoin(NodeFields.Relations.Profiles)
                .AddJoin(NodeFields.Relations.NodeTags)
                .AddJoin(NodeTagFields.Relations.Tags)
                .AddJoin(NodeFields.Relations.Media)
                .AddCondition(NodeFields.Id == requestedNodeId)
                .AddOrder(MediaFields.Prio)
                .AddOrder(TagFields.Tag)
                .AddGroupingAndFields(projector)
                ;

        node = projector.Merge(entityHelper, query).FirstOrDefault();

        // A missing id is reported as NodeDoesNotExistException, never as a null result.
        if (node == null)
            throw new NodeDoesNotExistException();

        // IsDefault is not read from the media rows. It is derived from the node's FkDefaultMedia,
        // and if that id is not among the loaded files, no file is flagged.
        if (node.FkDefaultMedia is uint fkDefaultMedia)
        {
            var mediaDefault = node.Files.FirstOrDefault(f => f.Id == fkDefaultMedia);
            if (mediaDefault != null)
            {
                mediaDefault.IsDefault = true;
            }
        }

        // Only LinkToNode content gets ReferenceNode filled. The target's Description comes from
        // the Label, TitleMenu, Title and Id fields given to Set. SaveNode later reads the first
        // entry back as FkNodeReference.
        if (node.ContentType == eNodeContentType.LinkToNode)
        {
            if (node.FkNode is uint fkNode)
            {
                var projRef =
                    EntityProjector<NodeReferenceModel>
                        .CreateFromModel()
                            .Set(m => m.Description,
                                NodeFields.Label, NodeFields.TitleMenu, NodeFields.Title, NodeFields.Id)
                            ;

                var queryRef =
                    new Query()
                        .SetTable(NodeFields.Table)
                        .AddCondition(NodeFields.Id == node.FkNode)
                        .AddGroupingAndFields(projRef)
                        ;

                node.ReferenceNode = projRef.Merge(entityHelper, queryRef);
            }
        }

        return node;
    }

    /// <summary>
    /// Filters on both node and media id, so a media id belonging to another node returns null.
    /// </summary>
    public virtual MediaEntity? FetchMediaEntity(uint fkNode, uint fkMedia)
    {
        using var eh = EntityHelper.Create();
        return eh.FetchEntity<MediaEntity>(MediaFields.FkNode == fkNode & MediaFields.Id == fkMedia);
    }

    /// <exception cref="NotAuthorizedException"></exception>
    /// <exception cref="Exception"></exception>
    public virtual uint SaveNode(CmsRequestContext requestContext, NodeModel node, CmsAuthorizationRoles role)
    {
        using var eh = EntityHelper.Create();
        return this.SaveNode(eh, requestContext, node, role);
    }

    /// <exception cref="NotAuthorizedException"></exception>
    /// <exception cref="Exception"></exception>
    public virtual uint SaveNode(EntityHelper entityHelper, CmsRequestContext requestContext, NodeModel node, CmsAuthorizationRoles role)
    {
        // Opens a transaction only when the caller has none, and commits only that one at the end.
        // Inside a caller's transaction, committing is left to the caller.
        EntityHelper.EntityHelperTransAction? entityTrans = null;

        if (!entityHelper.InTransaction) entityTrans = entityHelper.Transaction();

        NodeEntity? nodeEntity = null;
        NodeEntity? parentNode = null;

        // A non-null PkId must name an existing node. A null PkId makes this a root node.
        if (node.PkId != null)
        {
            parentNode = entityHelper.FetchEntity<NodeEntity>(NodeFields.Id == node.PkId);

            if (parentNode == null) throw new Exception("Invalid parent node");
        }

        // Administrators may create a node (null Id) or edit one. Any other role may only edit an
        // existing node, and an unknown id raises NotAuthorizedException.
        if (role == CmsAuthorizationRoles.Administrator)
        {
            if (node.Id == null)
            {
                nodeEntity = new NodeEntity() { DateCreated = DateTime.Now };
            }
            else
            {
                nodeEntity = entityHelper.FetchEntity<NodeEntity>(NodeFields.Id == node.Id);
            }
        }
        else
        {
            nodeEntity = entityHelper.FetchEntity<NodeEntity>(NodeFields.Id == node.Id);

            if (!nodeEntity.Exists()) throw new NotAuthorizedException();
        }

        // Captured before any Save, because saving changes IsNew. It later decides the mutation
        // type and gates the redirect rule.
        var isNew = nodeEntity.IsNew;

        // Structural fields are administrator-only. Each capability check nulls fields the content
        // type does not use, so changing a node's type clears values left over from the old type.
        if (role == CmsAuthorizationRoles.Administrator)
        {
            nodeEntity.ContentType = node.ContentType;
            nodeEntity.PkId = node.PkId;
            nodeEntity.Prio = node.Prio;
            nodeEntity.Label = node.Label.NormalizeResponse();
            nodeEntity.DontAllowIndexing = NodeModelCapabilities.DontAllowIndexing(node.ContentType) ? node.DontAllowIndexing : null;
            nodeEntity.ArticleFormat = NodeModelCapabilities.ArticleFormat(node.ContentType) ? node.ArticleFormat : null;
            nodeEntity.FkView = NodeModelCapabilities.RequiresView(node.ContentType) ? node.FkView : null;
            nodeEntity.HttpsRequired = NodeModelCapabilities.HttpsRequired(node.ContentType) ? node.HttpsRequired : null;
            nodeEntity.FkActionUrl = NodeModelCapabilities.ActionUrl(node.ContentType) ? node.FkActionUrl : null;
            nodeEntity.FkNodeReference = NodeModelCapabilities.FkNodeReference(node.ContentType) ? node.ReferenceNode.FirstOrDefault()?.Id : null;
            nodeEntity.Culture = node.Culture;

            // The boolean results of SetValue are kept as changedState and changedUrl, and they
            // drive the redirect rule below.
            var changedState = nodeEntity.SetValue(NodeFields.State, NodeModelCapabilities.State(node.ContentType) ? node.State : null);
            var setUrl = NodeModelCapabilities.Url(node.ContentType);
            // Read before SetValue overwrites the URL, so the old path is still available for a
            // redirect.
            var prevUrl = nodeEntity.Url;
            var changedUrl = nodeEntity.SetValue(NodeFields.Url, setUrl ? Normalize.UrlPath(node.Url) : null);

            if (setUrl)
            {
                // Content types that carry a URL must end up with a non-empty one after
                // Normalize.UrlPath.
                if (string.IsNullOrEmpty(nodeEntity.Url)) throw new Exception("URL is required");

                if (ReservedUrl.FirstOrDefault(u => nodeEntity.Url.Equals(u, StringComparison.OrdinalIgnoreCase)) != null)
                    throw new Exception("Requested url is reserved!");

                // Only DomainConflictPath rejects the save. Every other conflict kind, including
                // values not listed, lets the save continue.
                var validUniqueresult = this.SiteStructureHelper.ValidateUniquePathForDomain(entityHelper, nodeEntity);
                switch (validUniqueresult)
                {
                    case eNodesTreeConflictType.DomainConflictPath: throw new Exception("Path exists in domain");
                    case eNodesTreeConflictType.DomainPathSame: break;
                    case eNodesTreeConflictType.TreePathConflictChildPath: break;
                    case eNodesTreeConflictType.TreePathConflictNode: break;
                    case eNodesTreeConflictType.TreePathSame: break;
                }

                // A redirect is stored only when an existing, published node keeps its state but
                // changes a non-empty URL. For example, renaming "about" to "about-us" records
                // "about" for this node, but a save that also changes the state records nothing.
                if (!isNew
                    && nodeEntity.State == eNodeState.Published
                    && !changedState && changedUrl
                    && prevUrl != null && prevUrl.Length > 0)
                {
                    entityHelper.Save(new NodesRedirectEntity()
                    {
                        FkNode = nodeEntity.Id,
                        Url = prevUrl,
                        DateCreated = DateTime.Now,
                        DateModified = DateTime.Now
                    });

                    var redirectCheck = entityHelper.FetchEntity<NodesRedirectEntity>(NodesRedirectFields.Url == prevUrl);
                }
            }

            // With ForceDomainNodes on, a non-domain node with a parent gets the root domain found
            // from its parent id in the current structure. In every other case FkDomain is
            // cleared.
            if (requestContext.Settings().ForceDomainNodes && node.ContentType != eNodeContentType.Domain && node.PkId != null)
            {
                var structure = SiteStructureHelper.FetchCurrent(entityHelper);

                nodeEntity.FkDomain = structure.FindSingleRootDomain(node.PkId.Value);

            }
            else
            {
                nodeEntity.FkDomain = null;
            }
        }

        // These fields are written for every role that reaches this point. Title, TitleMenu and
        // Description are nulled when the content type lacks them, then passed through
        // NormalizeResponse.
        nodeEntity.ClassID = node.ClassID;
        nodeEntity.Icon = node.Icon;
        nodeEntity.Title = (NodeModelCapabilities.Title(node.ContentType) ? node.Title : null).NormalizeResponse();
        nodeEntity.TitleMenu = (NodeModelCapabilities.TitleMenu(node.ContentType) ? node.TitleMenu : null).NormalizeResponse();
        nodeEntity.Description = (NodeModelCapabilities.Description(node.ContentType) ? node.Description.Max(NodeFields.Description) : null).NormalizeResponse();

        // Article has three modes: single-line types store only the first line of
        // RelativePathToView, article types store Article, and all other types clear it.
        if (NodeModelCapabilities.ArticleSingleLine(node.ContentType))
        {
            nodeEntity.Article = node.RelativePathToView.NormalizeResponse().FirstLine();
        }
        else if (NodeModelCapabilities.Article(node.ContentType))
        {
            nodeEntity.SetValue(NodeFields.Article, node.Article);
        }
        else
        {
            nodeEntity.Article = null;
        }

        // Unlike Article, ArticleShort is left untouched rather than cleared when the content type
        // does not support it.
        if (NodeModelCapabilities.ArticleShort(node.ContentType))
        {
            nodeEntity.SetValue(NodeFields.ArticleShort, node.ArticleShort);
        }

        // A View node's Title mirrors its Article, which for single-line types is the view path
        // line.
        if (nodeEntity.ContentType == eNodeContentType.View) nodeEntity.Title = nodeEntity.Article;

        // This first save gives a new node its Id before any profile, media or tag rows refer to
        // it. SyncFiles throws if the node is not persisted yet.
        if (nodeEntity.IsDirty)
        {
            nodeEntity.DateModified = DateTime.Now;
            nodeEntity.Save(entityHelper);
        }

        // Counts changes to related rows. Any such change bumps DateModified and saves the node
        // again, and SyncFiles may also dirty the node by setting FkDefaultMedia.
        var changes = 0;

        if (role == CmsAuthorizationRoles.Administrator)
        {
            if (UpdateNodeProfiles(entityHelper, nodeEntity, node))
            {
                changes++;
            }
        }

        // Content types without file support skip SyncFiles, so their existing media stays as it
        // is. Tags differ: passing null to SyncTags removes every tag link from the node.
        if (NodeModelCapabilities.Files(node.ContentType) && SyncFiles(entityHelper, requestContext, nodeEntity, node.Files))
        {
            changes++;
        }

        if (SyncTags(entityHelper, nodeEntity, NodeModelCapabilities.Tags(node.ContentType) ? node.Tags : null))
        {
            changes++;
        }

        if (nodeEntity.IsDirty)
        {
            changes++;
        }
        

        if (changes > 0 || nodeEntity.IsDirty)
        {
            nodeEntity.DateModified = DateTime.Now;

            nodeEntity.Save(entityHelper);
        }

        // The index mutation is recorded with the same EntityHelper, alongside the node's other
        // writes.
        this.NodeLuceneMutationTracker.AddMutation(requestContext, entityHelper, nodeEntity.Id, isNew ? TypeOfMutation.ModelCreate : TypeOfMutation.ModelChange);

        

        // first entity should have profile to domain
        if (nodeEntity.PkId is null)
        {
            // This checks the submitted model's profiles, not the stored ones, and only after all
            // writes. A root node without a domain profile therefore throws before this method
            // commits.
            if (node.Profiles.IsEmpty() || node.Profiles.All(p => p.FkDomain == null))
            {
                throw new Exception("A root node requires at least on domain profile");
            }
        }

        // Attached to the EntityHelper, so it also fires when a caller commits a shared
        // transaction.
        entityHelper.OnCommitSuccesfull += () =>
        {
            this.TriggerForceUpdateStructureCache();
        };

        // Null when the caller owns the transaction.
        entityTrans?.Commit();

        return nodeEntity.Id;
    }

    /// <exception cref="Exception"></exception>
    public virtual bool SyncFiles(EntityHelper entityHelper, CmsRequestContext requestContext, NodeEntity nodeEntity, List<NodeFileModel> files)
    {
        // These services are resolved from the request context, not from the MediaHelper held by
        // this instance.
        var cmsApplicationInfo = requestContext.GetService<CmsApplicationInfo>();
        var mediaHelper = requestContext.GetService<MediaHelper>();
        var mimeHelper = requestContext.GetService<MimetypeHelper>();

        var changes = 0;

        // The node must already be stored because new media rows need its Id. A transaction is
        // required because all file moves and deletions hang off its commit events.
        if (nodeEntity is not { IsExisting: true }) throw new Exception("Node doesn't exist yet");
        if (!entityHelper.InTransaction) throw new Exception("EntityHelper not in transaction");

        uint? fkDefaultMedia = null;

        // Loaded once. Incoming files are matched to existing rows by Id, and an unmatched or null
        // Id becomes a new media row.
        var existingMedia = entityHelper.FetchCollection<MediaEntity>(MediaFields.FkNode == nodeEntity.Id);
        var filesToKeep = new List<MediaEntity>();

        // Filenames of new uploads. A removed row with the same filename must not delete the disk
        // file, because the upload is written to that same path.
        var filesToDelete = new HashSet<string>();

        if (!files.IsEmpty())
        {
            // Prio is renumbered 0, 1, 2 in list order, so the submitted order becomes the display
            // order.
            var prio = 0;

            // Files live in MediaPath/<node id>, and that directory must already exist.
            var dir = PathHelpers.Normalize(cmsApplicationInfo.MediaPath, nodeEntity.Id.ToString());

            if (!PathHelpers.DirectoryExists(dir)) throw new Exception("Storage path does not exist");

            foreach (var nodeFile in files)
            {
                var mediaEntity = existingMedia.FirstOrDefault(e => e.Id == nodeFile.Id);
                if (mediaEntity == null)
                {
                    mediaEntity = new MediaEntity() { FkNode = nodeEntity.Id, DateCreated = DateTime.Now, };
                }

                // Only new media that carry a TempFileKey look up their temporary upload.
                var tmpFile = mediaEntity.IsNew && !string.IsNullOrEmpty(nodeFile.TempFileKey) ? nodeFile.GetTemporaryUpload(requestContext) : null;

                if (mediaEntity.IsNew)
                {
                    // New media
                    mediaEntity.SetValue(MediaFields.Filename, nodeFile.Filename);
                    // The file type comes from the upload, or else from its mimetype. It is
                    // registered through ValidateMimetypeInDB to obtain FkMimetype, and image
                    // types with a tag handler also get width and height read from the temporary
                    // file.
                    var fileType = tmpFile.FileType ?? mimeHelper.FindMimetypeItem(tmpFile.Mimetype);
                    mediaEntity.FkMimetype = mimeHelper.ValidateMimetypeInDB(entityHelper, fileType)?.Id;
                    if (fileType is not null and var t)
                    {
                        if (Image.List.Contains(t) && t.HasTagHandler)
                        {
                            if (t.GetImageProperties(tmpFile.TemporaryFile) is ImageTags imageTags)
                            {
                                mediaEntity.ImageWidth = imageTags.Width;
                                mediaEntity.ImageHeight =  imageTags.Height;
                            }
                        }
                    }

                    // The move to dir/Filename overwrites any existing file. It is deferred to
                    // OnBeforeCommit, and the caches for that path are cleared first so older
                    // cached data for the same name is dropped.
                    var destinationFile = PathHelpers.FileInfo(dir, nodeFile.Filename);
                    filesToDelete.Add(nodeFile.Filename); // dont do this twice
                    entityHelper.OnBeforeCommit += () =>
                    {
                        mediaHelper.ClearCacheForFile(destinationFile);
                        mediaHelper.DeleteFromCache(destinationFile);

                        File.Move(tmpFile.TemporaryFile.FullName, destinationFile.FullName, true);
                    };
                }
                else
                {
                    // existing file with possible new mimetype

                    var existingFile = new FileInfo(MediaHelper.VirtualPath(mediaEntity));

                    // Existing media is only re-typed when no mimetype is stored and its file
                    // exists on disk. Otherwise its type and dimensions stay unchanged.
                    if (existingFile is { Exists: true } && mediaEntity.FkMimetype is null )
                    {
                        if (mimeHelper.FindMimetype(existingFile) is not null and var fileType)
                        {
                            mediaEntity.FkMimetype = mimeHelper.ValidateMimetypeInDB(entityHelper, fileType)?.Id;

                            if (Image.List.Contains(fileType) && fileType.HasTagHandler)
                            {
                                if (fileType.GetImageProperties(existingFile) is ImageTags imageTags)
                                {
                                    mediaEntity.ImageWidth = imageTags.Width;
                                    mediaEntity.ImageHeight = imageTags.Height;
                                }
                            }
                        }
                    }
                }

                // These editable fields apply to both new and existing media.
                mediaEntity.SetValue(MediaFields.Title, nodeFile.Title);
                mediaEntity.SetValue(MediaFields.Description, nodeFile.Description);
                mediaEntity.SetValue(MediaFields.Url, nodeFile.Url);
                mediaEntity.ThumbnailGravity = nodeFile.Gravity;
                mediaEntity.Hidden = nodeFile.Hidden;
                mediaEntity.Prio = prio++;
                // A row is saved and counted only when dirty. New rows are always saved, since
                // their FkNode and dates were set.
                if (mediaEntity.IsDirty)
                {
                    mediaEntity.DateModified = DateTime.Now;
                    mediaEntity.Save(entityHelper);

                    changes++;
                }

                // The first file flagged default wins, because ??= ignores later ones. With files
                // [A, B default, C default], FkDefaultMedia becomes B; with none flagged it
                // becomes null.
                if (nodeFile.IsDefault == true)
                {
                    fkDefaultMedia ??= mediaEntity.Id;
                }

                filesToKeep.Add(mediaEntity);
            }
        }

        // Assigned even for an empty list, which clears the default media.
        nodeEntity.FkDefaultMedia = fkDefaultMedia;

        // Kept rows are the same instances taken from existingMedia, so Except leaves exactly the
        // rows that no submitted file matched.
        var toDelete = existingMedia.Except(filesToKeep);
        foreach (var deleteEntity in toDelete)
        {
            if (!entityHelper.Delete(deleteEntity)) throw new Exception("Failed to delete the media entity");

            // Disk deletion waits until the commit succeeds, and failures are only logged because
            // the rows are already gone. Only removals whose filename is not reused by an upload
            // count as a change here.
            if (!filesToDelete.Contains(deleteEntity.Filename))
            {
                var physicalFile = new FileInfo(MediaHelper.VirtualPath(deleteEntity));

                if (physicalFile.Exists)
                {
                    entityHelper.OnCommitSuccesfull += () =>
                    {
                        try
                        {
                            physicalFile.Delete();

                            mediaHelper.ClearCacheForFile(physicalFile);
                            mediaHelper.DeleteFromCache(physicalFile);
                        }
                        catch
                        {
                            requestContext.GetService<ILogger<NodeEntity>>()?.LogError("Failed to delete file {PhysicalFileFullName}", physicalFile.FullName);
                        }
                    };
                }

                changes++;
            }
        }

        return changes > 0;
    }

    /// <summary>
    /// Each tag is trimmed by Slim and empty results are skipped. Tag rows are shared by their text
    /// and created when missing, and a link row is added when the node lacks one. Then every link
    /// whose tag id was not kept is deleted. For example, with links "red" and "blue" and input
    /// ["red","green"], green is linked and blue is removed.
    /// </summary>
    public virtual bool SyncTags(EntityHelper entityHelper, NodeEntity node, List<string>? tags)
    {
        bool hasChanged = false;

        TagEntity? tagEntity;

        var deleteKeepRef = new List<uint>();
        // check new
        if (tags != null && tags.Count > 0)
        {
            foreach (var item in tags)
            {
                var slim = item.Slim();
                if (string.IsNullOrEmpty(slim)) continue;

                tagEntity = entityHelper.FetchEntity<TagEntity>(TagFields.Tag == slim) ?? new TagEntity() { Tag = slim, DateCreated = DateTime.Now };
                if (tagEntity.IsDirty)
                {
                    tagEntity.DateModified = DateTime.Now;
                    tagEntity.Save(entityHelper);
                }

                var bindingEntity = entityHelper.FetchEntity<NodeTagEntity>(NodeTagFields.FkTag == tagEntity.Id & NodeTagFields.FkNode == node.Id) ??
                    new NodeTagEntity() { FkNode = node.Id, FkTag = tagEntity.Id, DateCreated = DateTime.Now };
                if (bindingEntity.IsDirty)
                {
                    bindingEntity.Save(entityHelper);
                    hasChanged = true;
                }

                deleteKeepRef.Add(bindingEntity.FkTag!.Value);
            }
        }

        ICondition deleteCondition;
        // With no tags kept, the condition covers every link of the node, so a null or empty list
        // unlinks all tags. The tag rows themselves are never deleted.
        if (deleteKeepRef.Count > 0)
        {
            deleteCondition = NodeTagFields.FkNode == node.Id & NodeTagFields.FkTag != deleteKeepRef;
        }
        else
        {
            deleteCondition = NodeTagFields.FkNode == node.Id;
        }

        if (entityHelper.DeleteEntities<NodeTagEntity>(deleteCondition) > 0)
        {
            hasChanged = true;
        }

        return hasChanged;
    }

    /// <exception cref="Exception"></exception>
    protected virtual bool UpdateNodeProfiles(EntityHelper helper, NodeEntity entity, NodeModel node)
    {
        // Follows the same pattern as SyncFiles. A submitted profile with an Id must already
        // belong to this node or the call throws, profiles without an Id are created, and stored
        // profiles not submitted are deleted. If the type lacks profile support or the list is
        // empty, every profile of the node is removed.
        var hasChanged = false;

        var existingProfiles = helper.FetchCollection<NodeProfileEntity>(NodeProfileFields.FkNode == entity.Id);
        var toKeep = new List<NodeProfileEntity>();

        if (NodeModelCapabilities.Profiles(node.ContentType) && !node.Profiles.IsEmpty())
        {
            foreach (var requestProfile in node.Profiles)
            {
                NodeProfileEntity profileEntity;

                if (requestProfile.Id != null)
                {
                    profileEntity = existingProfiles.FirstOrDefault(p => p.Id == requestProfile.Id);
                    if (profileEntity == null) throw new Exception("Requested profile doesnt exist");
                }
                else
                {
                    profileEntity = new NodeProfileEntity() { DateCreated = DateTime.Now, FkNode = entity.Id };
                }

                profileEntity.Description = requestProfile.Description;
                profileEntity.FkAuthorizationAccess = requestProfile.FkAuthorizationAccess;
                profileEntity.FkDomain = requestProfile.FkDomain;
                profileEntity.FkDomainDns = requestProfile.FkDomainDns;
                profileEntity.FkLayout = requestProfile.FkLayout;
                profileEntity.FkView = requestProfile.FkView;
                profileEntity.FkCulture = requestProfile.FkCulture;
                profileEntity.HttpsRequired = requestProfile.HttpsRequired;
                profileEntity.AccountRequired = requestProfile.AccountRequired;
                profileEntity.ForceSession = requestProfile.ForceSession;

                if (profileEntity.IsDirty)
                {
                    profileEntity.DateModified = DateTime.Now;
                    profileEntity.Save(helper);
                    hasChanged = true;
                }

                toKeep.Add(profileEntity);
            }

            var toDelete = existingProfiles.Except(toKeep);
            foreach (var deleteEntity in toDelete)
            {
                if (!helper.Delete(deleteEntity)) throw new Exception("Failed to delete entity");
                hasChanged = true;
            }
        }
        else
        {
            if (helper.DeleteEntities<NodeProfileEntity>(NodeProfileFields.FkNode == entity.Id) > 0)
                hasChanged = true;
        }

        return hasChanged;
    }

    public virtual bool SaveStructure(NodeStructureModel model)
    {
        using var eh = EntityHelper.Create();

        return this.SaveStructure(eh, model);
    }

    /// <summary>
    /// Walks model.str depth-first, parents before children, sharing one prio counter through ref.
    /// A tree A(B, C), D gives A=1, B=2, C=3, D=4; B and C get parent A, while A and D get a null
    /// parent.
    /// </summary>
    public virtual bool SaveStructure(EntityHelper entityHelper, NodeStructureModel model)
    {
        EntityHelper.EntityHelperTransAction? entityTrans = null;

        if (!entityHelper.InTransaction) entityTrans = entityHelper.Transaction();

        int hasChanges = 0;
        uint prio = 0;

        HashSet<uint> changeList = new();

        // Registered before the walk, but it reads hasChanges only when the commit succeeds, so it
        // sees the final count.
        entityHelper.OnCommitSuccesfull += () =>
        {
            if (hasChanges > 0)
            {
                this.TriggerForceUpdateStructureCache();
            }
        };

        foreach (var node in model.str)
        {
            if (this.SaveStructureNodeRecursive(entityHelper, ref prio, node, null, changeList))
            {
                hasChanges++;
            }
        }

        // Nodes whose parent or order row was updated get DateModified set in a single batch
        // update.
        if (!changeList.IsEmpty())
        {
            entityHelper.UpdateDirect<NodeEntity>(new NodeEntity() { DateModified = DateTime.Now }, NodeFields.Id == changeList.ToList());
        }

        // Commits only when this method opened the transaction.
        if (entityTrans is not null) entityHelper.Commit();

        return hasChanges > 0;
    }

    protected virtual bool SaveStructureNodeRecursive(EntityHelper entityHelper, ref uint prio, NodeStructureModel.NodeStructure node, NodeStructureModel.NodeStructure? parent, HashSet<uint> changeList)
    {
        var hasChanges = 0;

        // A node counts as changed when UpdateDirect reports affected rows. Its id then joins
        // changeList for the DateModified update.
        if (this.UpdateNodeParentOrder(entityHelper, node.id, parent?.id, ref prio))
        {
            hasChanges++;
            changeList.Add(node.id);
        }

        if (!node.ch.IsEmpty())
        {
            foreach (var child in node.ch)
            {
                if (this.SaveStructureNodeRecursive(entityHelper, ref prio, child, node, changeList))
                {
                    hasChanges++;
                }
            }
        }

        return hasChanges > 0;
    }

    public virtual bool UpdateNodeParentOrder(EntityHelper entityHelper, uint fkNode, uint? fkParent, ref uint prio)
    {
        // The pre-increment means the first node of a SaveStructure run gets Prio 1.
        return entityHelper.UpdateDirect<NodeEntity>(
            new NodeEntity { PkId = fkParent, Prio = ++prio }, NodeFields.Id == fkNode) > 0;
    }

    /// <exception cref="Exception"></exception>
    public virtual bool Delete(NodeModelBase nodeModel)
    {
        // This overload always opens its own transaction and returns true, or throws.
        using var eh = EntityHelper.Create();

        eh.Transaction();

        var nodeEntity = eh.FetchEntity<NodeEntity>(NodeFields.Id == nodeModel.Id);
        // A missing node throws before anything is deleted.
        if (!nodeEntity.Exists()) throw new Exception("Node doesn't exist");

        var hasChildren = eh.Count<NodeEntity>(NodeFields.PkId == nodeEntity.Id) > 0;
        if (hasChildren && !DeleteChildren)
        {
            throw new Exception("Node has children, remove children first");
        }

        // Deletes the node and its whole subtree within one transaction. The structure cache
        // refresh below runs only after Commit returns.
        this.DeleteNodeRecursive(eh, DeleteChildren, nodeEntity);

        eh.Commit();

        this.TriggerForceUpdateStructureCache();

        return true;
    }

    /// <exception cref="Exception"></exception>
    protected virtual void DeleteNodeRecursive(EntityHelper entityHelper, bool recursive, NodeEntity nodeEntity)
    {
        // Descends into children first, so every descendant's rows are removed with the parent.
        if (!nodeEntity.Exists()) return;

        if (recursive)
        {
            var children = entityHelper.FetchCollection<NodeEntity>(NodeFields.PkId == nodeEntity.Id);
            if (!children.IsEmpty())
            {
                foreach (var child in children)
                {
                    this.DeleteNodeRecursive(entityHelper, recursive, child);
                }
            }
        }

        var media = entityHelper.FetchCollection<MediaEntity>(MediaFields.FkNode == nodeEntity.Id);

        // File paths are resolved from the media rows before those rows are deleted.
        var files = media.Select(m => this.MediaHelper.FileInfo(m)).ToList();

        // Removes the node, its media rows and every row that refers to it: profiles, redirects,
        // relations on either side, lists, tag links and node-media links.
        entityHelper.Delete(nodeEntity);

        foreach (var mediaEntity in media)
        {
            entityHelper.Delete(mediaEntity);
        }

        entityHelper.DeleteEntities<NodeProfileEntity>(NodeProfileFields.FkNode == nodeEntity.Id);

        entityHelper.DeleteEntities<NodesRedirectEntity>(NodesRedirectFields.FkNode == nodeEntity.Id);

        entityHelper.DeleteEntities<NodesRelatesEntity>(NodesRelatesFields.FkNodeChild == nodeEntity.Id | NodesRelatesFields.FkNodeParent == nodeEntity.Id);

        entityHelper.DeleteEntities<NodeListEntity>(NodeListFields.FkNode == nodeEntity.Id);

        entityHelper.DeleteEntities<NodeTagEntity>(NodeTagFields.FkNode == nodeEntity.Id);

        entityHelper.DeleteEntities<NodeMediaEntity>(NodeMediaFields.FkCmsNode == nodeEntity.Id);

        if (!files.IsEmpty())
        {
            // Files are deleted from disk only after the commit succeeds. A failing file is logged
            // and the loop continues with the rest.
            entityHelper.OnCommitSuccesfull += () =>
            {
                foreach (var file in files)
                {
                    try
                    {
                        if (file.Exists)
                        {
                            file.Delete();
                        }

                        this.MediaHelper.FileCache.DeleteFromCache(file);
                    }
                    catch (Exception e)
                    {
                        this.Logger?.LogError(e, "Failed to delete {Fullname}, will continue", file.FullName);
                    }
                }
            };
        }
    }

    public virtual List<NodeDefinedViewModel> ViewOverview(CmsRequestContext requestContext, iPagerModel pager)
    {
        using var eh = EntityHelper.Create();

        // Returns one page of the view definitions, using the pager passed in.
        return eh.FetchProjection(EntityProjectorMapping<NodeDefinedViewModel>.CreateFromModel(), new(NodeViewFields.Description), pager);
    }

    public virtual NodeDefinedViewModel? ViewDetails(uint fkView)
    {
        using var eh = EntityHelper.Create();

        return this.ViewDetails(eh, fkView);
    }

    /// <summary>
    /// Returns null when no view has that id.
    /// </summary>
    public virtual NodeDefinedViewModel? ViewDetails(EntityHelper entityHelper, uint fkView)
    {
        return entityHelper.FetchProjection(EntityProjectorMapping<NodeDefinedViewModel>.CreateFromModel(),
            NodeViewFields.Id == fkView).FirstOrDefault();
    }

    public virtual NodeDefinedViewModel? ViewSave(CmsRequestContext requestContext, NodeDefinedViewModel model)
    {
        using var eh = EntityHelper.Create();

        return this.ViewSave(eh, requestContext, model);
    }

    /// <summary>
    /// Updates the view with model.Id, or creates a new one when none is found. The row is saved
    /// only when dirty, then read back through ViewDetails so the caller receives the stored
    /// values, including a new Id.
    /// </summary>
    public virtual NodeDefinedViewModel? ViewSave(EntityHelper entityHelper, CmsRequestContext requestContext, NodeDefinedViewModel model)
    {
        var entity = entityHelper.FetchEntity<NodeViewEntity>(NodeViewFields.Id == model.Id);
        if (entity == null) entity = new() { DateCreated = DateTime.Now, };
        entity.FkDomain = model.FkDomain;
        entity.ViewType = model.ViewType.Value;
        entity.SetValue(NodeViewFields.Description, model.Description);
        entity.SetValue(NodeViewFields.ViewPath, model.ViewPath);


        if (entity.IsDirty)
        {
            entity.DateModified = DateTime.Now;
            entity.Save(entityHelper);
        }

        return this.ViewDetails(entityHelper, entity.Id);
    }
}
