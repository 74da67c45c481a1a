/*
 * Reads and writes scheduled job definitions through the ORM. A schedule row may have child rows
 * that point back to it through PkId, and a set of limit rows keyed by FkCmsSchedular. Overview
 * pages the top-level rows. Details builds one root with its ordered children and its limits from
 * a single joined query. Delete removes a root and its direct children in one transaction. Save
 * writes the root, syncs its children and limits against what is stored, records an insert or
 * update mutation, commits, and returns a fresh Details read from the same EntityHelper.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using QuaraNo.Cms;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Signals;
using QuaraNo.Cms.TrackMutations;
using QuaraNo.Common.Extensions;
using QuaraNo.Common.IO;
using QuaraNo.Common.Schedular;
using QuaraNo.Common.Threading;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;

namespace QuaraNo.Cms.Portal
{
    public class SchedularHelper
    {
        /// <summary>
        /// Injected through the constructor; Save uses it to record an insert or update mutation
        /// for the root schedule inside its transaction.
        /// </summary>
        public readonly QuaraNo.Cms.TrackMutations.DefaultMutationHandler<QuaraNo.Cms.Entities.CmsSchedularEntity> CmsSchedularMutationHandler;
        /// <summary>
        /// Built once, on first access: the full names of the types that FindTypesWithInterface
        /// returns for CmsSchedularInstance, sorted by full name.
        /// </summary>
        public virtual Lazy<List<string>> SchedularIntancesList { get; } = new Lazy<List<string>>(() => QuaraNo.Common.Types.FindTypesWithInterface(typeof(QuaraNo.Cms.Threading.CmsSchedularInstance)).OrderBy(m => m.FullName).Select(m => m.FullName).ToList());

        public SchedularHelper(QuaraNo.Cms.TrackMutations.DefaultMutationHandler<QuaraNo.Cms.Entities.CmsSchedularEntity> cmsSchedularHandler)
        {
            this.CmsSchedularMutationHandler = cmsSchedularHandler;
        }

        /// <summary>
        /// Lists only top-level schedules (PkId null), ordered by Id and paged through pager;
        /// children and limits are not loaded here, and request is not read.
        /// </summary>
        public virtual List<SchedularModel> Overview(QuaraNo.Cms.CmsRequestContext request, QuaraNo.Cms.iPagerModel pager)
        {
            using var entityHelper = QuaraNo.Orm.Entities.EntityHelper.Create();

            // The projected columns come from the field attributes on SchedularModel.
            var mapping = QuaraNo.Orm.Entities.EntityProjectorMapping<SchedularModel>.CreateFromModel();

            var q = new QuaraNo.Orm.Query()
                .SetTable(QuaraNo.Cms.Entities.CmsSchedularFields.Table)
                .AddCondition(QuaraNo.Cms.Entities.CmsSchedularFields.PkId == null)
                .AddOrder(QuaraNo.Cms.Entities.CmsSchedularFields.Id)
                .AddField(mapping.Fields());

            return entityHelper.FetchProjection(mapping, q, pager);
        }

        /// <summary>
        /// Opens its own EntityHelper and disposes it once the shared overload returns.
        /// </summary>
        public virtual SchedularModel Details(uint fkSchedule)
        {
            using (var entityHelper = QuaraNo.Orm.Entities.EntityHelper.Create())
                return Details(entityHelper, fkSchedule);
        }

        /// <summary>
        /// Returns schedule fkSchedule as a tree, or null when no row matches. The query selects
        /// the schedule and every row whose PkId is fkSchedule, left-joined to limits, so a
        /// schedule appears once per limit. For fkSchedule 5 with limits 1 and 2 and children 7 and
        /// 8, the rows (5,L1), (5,L2), (7,-), (8,-) give models {5,7,8}, with 5.Limits [1,2] and
        /// 5.Children [7,8] in Prio order.
        /// </summary>
        public virtual SchedularModel Details(QuaraNo.Orm.Entities.EntityHelper entityHelper, uint fkSchedule)
        {
            var mapping = QuaraNo.Orm.Entities.EntityProjectorMapping<SchedularModel>.CreateFromModel();
            var mappingLimit = QuaraNo.Orm.Entities.EntityProjectorMapping<SchedularLimitModel>.CreateFromModel();

            var q = new QuaraNo.Orm.Query()
                .SetTable(QuaraNo.Cms.Entities.CmsSchedularFields.Table)
                .AddJoin(QuaraNo.Cms.Entities.CmsSchedularFields.Relations.SchedularLimit, QuaraNo.Orm.JoinType.Left_Outer)
                .AddCondition(QuaraNo.Cms.Entities.CmsSchedularFields.Id == fkSchedule | QuaraNo.Cms.Entities.CmsSchedularFields.PkId == fkSchedule)
                .AddField(mapping.Fields())
                .AddField(mappingLimit.Fields());

            // Keyed by schedule Id, so repeated join rows reuse one model instead of mapping a new
            // one each time.
            var models = new Dictionary<uint, SchedularModel>();

            entityHelper.FetchWithDelegate(q, delegate (int recnr, Dictionary<QuaraNo.Orm.iMetaDataField, object> values)
            {
                var fkSchedular = values.ByField<uint>(QuaraNo.Cms.Entities.CmsSchedularFields.Id);

                var model = models.Where(m => m.Key == fkSchedular).Select(m => m.Value).FirstOrDefault();

                if (model == null)
                {
                    model = mapping.FromDictionary<SchedularModel>(values);
                    models.Add(model.Id.Value, model);
                }

                // Children stop here, so only a root (PkId null) collects limits.
                if (model.PkId != null)
                    return;

                uint? fkSchedularLimit = values.ByField<uint?>(QuaraNo.Cms.Entities.CmsSchedularLimitFields.Id);

                if (fkSchedularLimit != null)
                {
                    // A limit Id already in the list came from an earlier join row and is skipped.
                    if (model.Limits.IsEmpty() || model.Limits.FirstOrDefault(l => l.Id == fkSchedularLimit) == null)
                    {
                        if (model.Limits == null)
                            model.Limits = new List<SchedularLimitModel>();

                        var limit = mappingLimit.FromDictionary<SchedularLimitModel>(values);

                        // The limit times come back as strings and are converted to TimeSpan here
                        // rather than by the mapping.
                        limit.TimeStart = values.ByField<string>(QuaraNo.Cms.Entities.CmsSchedularLimitFields.TimeStart).ToTimeSpan();
                        limit.TimeEnd = values.ByField<string>(QuaraNo.Cms.Entities.CmsSchedularLimitFields.TimeEnd).ToTimeSpan();

                        model.Limits.Add(limit);
                    }
                }
            });

            //Add to first parent
            foreach (var model in models.Values.Where(s => s.PkId.HasValue))
            {
                // The parent's child list is re-sorted by Prio after each add, so the final list
                // is in Prio order.
                if (models.ContainsKey(model.PkId.Value))
                {
                    var parent = models[model.PkId.Value];

                    parent.Children = (parent.Children ?? new List<SchedularModel>()).AddNotNull(model).OrderBy(o => o.Prio).ToList();
                }
                else
                    model.PkId = null;
            }

            // Returns the first model without a PkId, which is the requested schedule when it
            // exists.
            return models.Values.FirstOrDefault(i=>!i.PkId.HasValue);
        }

        /// <summary>
        /// Deletes the schedule and the rows whose PkId is its Id in one transaction; returns true
        /// when at least one row was removed.
        /// </summary>
        public virtual bool Delete(QuaraNo.Cms.CmsRequestContext request, SchedularModel model)
        {
            int nr = 0;

            using (var entityHelper = QuaraNo.Orm.Entities.EntityHelper.Create())
            {
                entityHelper.Transaction();

                nr += entityHelper.DeleteEntities<QuaraNo.Cms.Entities.CmsSchedularEntity>(QuaraNo.Cms.Entities.CmsSchedularFields.Id==model.Id);
                nr += entityHelper.DeleteEntities<QuaraNo.Cms.Entities.CmsSchedularEntity>(QuaraNo.Cms.Entities.CmsSchedularFields.PkId == model.Id);

                entityHelper.Commit();
            }

            return nr > 0;

        }

        public virtual SchedularModel Save(QuaraNo.Cms.CmsRequestContext requestContext, SchedularModel model)
        {
            using (var entityHelper = QuaraNo.Orm.Entities.EntityHelper.Create())
            {
                int nr = 0;

                entityHelper.Transaction();

                // A missing Id yields a new entity stamped with DateCreated. isNew is read before
                // any save, so the mutation type reflects the state on entry.
                var entity = entityHelper.FetchEntity<QuaraNo.Cms.Entities.CmsSchedularEntity>(QuaraNo.Cms.Entities.CmsSchedularFields.Id == model.Id) ?? new QuaraNo.Cms.Entities.CmsSchedularEntity() {  DateCreated=DateTime.Now };
                bool isNew = entity.IsNew;

                entity.FkDomain = model.FkDomain;
                // The owner is always taken from the request's account, not from the model.
                entity.FkAccount = requestContext.Account.Id;
                entity.Term = model.Term;
                // A null Quantity is stored as 0.
                entity.Quantity = model.Quantity.GetValueOrDefault();
                entity.Objecttype = model.ObjectType;
                entity.Catchup = model.Catchup;
                // Only true is stored; false and null both store null.
                entity.Inactive = model.Inactive.GetValueOrDefault() ? true:null;
                entity.Parameters = model.Parameters;

                // Saving before the sync calls lets them use entity.Id as the parent key for child
                // and limit rows.
                if (entity.IsDirty)
                {
                    entity.DateModified = DateTime.Now;
                    entity.Save(entityHelper);
                }

                if (this.SyncScheduleChildren(entityHelper, entity, model.Children))
                    nr++;

                if (this.SyncScheduleLimites(entityHelper, entity, model))
                    nr++;

                // A change in children or limits alone still bumps DateModified on the root,
                // saving it a second time if it was already written above.
                if (nr > 0)
                {
                    entity.DateModified = DateTime.Now;
                    entity.Save(entityHelper);
                }

                this.CmsSchedularMutationHandler.AddMutation(requestContext, entityHelper, entity.Id, isNew ? QuaraNo.Cms.Entities.TypeOfMutation.InsertEntity : QuaraNo.Cms.Entities.TypeOfMutation.UpdateEntity);

                entityHelper.Commit();

                // Reads back through the same EntityHelper, so the returned tree shows the
                // committed state, including the Ids of new rows.
                return Details(entityHelper,entity.Id);
            }
        }


        /// <summary>
        /// Makes the stored children of entity match the list: matches them by Id, creates new ones
        /// and deletes missing ones. Returns true if any child was saved or deleted.
        /// </summary>
        public virtual bool SyncScheduleChildren(QuaraNo.Orm.Entities.EntityHelper entityHelper, QuaraNo.Cms.Entities.CmsSchedularEntity entity, List<SchedularModel> children)
        {
            int nr = 0;
            // Prio follows list order: children [A,B,C] get 1, 2 and 3, so reordering the list
            // rewrites Prio and marks moved children dirty.
            uint prio = 1;

           var entities= entityHelper.FetchCollection<QuaraNo.Cms.Entities.CmsSchedularEntity>(QuaraNo.Cms.Entities.CmsSchedularFields.PkId==entity.Id);

            var childSet = new List<QuaraNo.Cms.Entities.CmsSchedularEntity>();

           // No children (null, as Details leaves it, or empty) deletes every existing child.
           foreach(var child in children ?? new List<SchedularModel>())
            {
                // An incoming child whose Id matches no stored child, including a null Id, becomes
                // a new row under entity.
                var childEntity = entities.FirstOrDefault(e=>e.Id==child.Id);

               if (childEntity==null) {
                    childEntity=new QuaraNo.Cms.Entities.CmsSchedularEntity();
                    childEntity.PkId = entity.Id;
                }

                childEntity.Objecttype = child.ObjectType;
                childEntity.Parameters=child.Parameters.NormalizeResponse();
                // Copied as given, so a child can store false, unlike the root in Save.
                childEntity.Inactive = child.Inactive;
                childEntity.Prio = prio++;

                //Save if it is dirty
                if(childEntity.IsDirty)
                {
                    childEntity.Save(entityHelper);
                    nr++;
                }

                childSet.Add(childEntity);
            }

            // Stored children not carried into childSet are deleted, and each successful delete
            // counts as a change.
            foreach(var missing in entities.Except(childSet))
            {
                if(entityHelper.Delete(missing))
                    nr++;
            }

            return nr > 0;
        }

        /// <summary>
        /// Runs the same sync as SyncScheduleChildren for the limits of entity, matched by Id, with
        /// no ordering field. Returns true if any limit was saved or deleted.
        /// </summary>
        public virtual bool SyncScheduleLimites(QuaraNo.Orm.Entities.EntityHelper entityHelper, QuaraNo.Cms.Entities.CmsSchedularEntity entity, SchedularModel model)
        {
            int nr = 0;

            var entities = entityHelper.FetchCollection<QuaraNo.Cms.Entities.CmsSchedularLimitEntity>(QuaraNo.Cms.Entities.CmsSchedularLimitFields.FkCmsSchedular == entity.Id);

            var limitSet = new List<QuaraNo.Cms.Entities.CmsSchedularLimitEntity>();

            // No limits (null, as Details leaves it, or empty) deletes all stored limits.
            foreach (var limitModel in model.Limits ?? new List<SchedularLimitModel>())
            {
                var limitEntity = entities.FirstOrDefault(e => e.Id==limitModel.Id);

                if (limitEntity == null)
                {
                    limitEntity = new QuaraNo.Cms.Entities.CmsSchedularLimitEntity();
                    limitEntity.FkCmsSchedular = entity.Id;
                }

                limitEntity.Day = limitModel.Day;
                limitEntity.TimeStart=limitModel.TimeStart;
                limitEntity.TimeEnd = limitModel.TimeEnd;

                //Save if it's dirty
                if (limitEntity.IsDirty)
                {
                    limitEntity.Save(entityHelper);
                    nr++;
                }

                limitSet.Add(limitEntity);
            }

            // Stored limits absent from the model's list are deleted, each successful delete
            // counting as a change.
            foreach (var missing in entities.Except(limitSet))
            {
                if (entityHelper.Delete(missing))
                    nr++;
            }

            return nr > 0;
        }
    }

    /// <summary>
    /// Flat projection of one schedule row; the attributes bind each property to a schedule column.
    /// Details fills Limits and Children, and Save reads them back.
    /// </summary>
    public class SchedularModel
    {
        [QuaraNo.Orm.Entities.EntityProjector(true)]
        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.Id)]
        public uint? Id { get; set; }

        /// <summary>
        /// Holds the parent schedule's Id; null marks a top-level schedule.
        /// </summary>
        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.FkParent)]
        public uint? PkId { get; set; }

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.Prio)]
        public uint? Prio { get; set; }

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.FkDomain)]
        public uint? FkDomain { get; set; }

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.Term)]
        public QuaraNo.Common.Schedular.SchedularTerm? Term{get;set;}

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.Quantity)]
        public uint? Quantity { get; set; }

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.Catchup)]
        public QuaraNo.Common.Schedular.SchedularCatchup? Catchup { get; set; }

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.Inactive)]
        public bool? Inactive { get; set; }

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.LastRunOn)]
        public DateTime? LastRunOn { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.ObjectType)]
        public string ObjectType { get; set; }

        [QuaraNo.Cms.Entities.CmsSchedularField(QuaraNo.Cms.Entities.CmsSchedularFieldIndex.Parameters)]
        public string Parameters { get; set; }

        [QuaraNo.Orm.Entities.EntityProjector]
        public List<SchedularLimitModel> Limits { get; set; }

        /// <summary>
        /// Carries no column attribute; Details fills it only on the root, ordered by Prio.
        /// </summary>
        public List<SchedularModel> Children { get; set; }
    }

    /// <summary>
    /// Adds no members to its base.
    /// </summary>
    public class SchedularLimitModel:QuaraNo.Cms.Threading.CmsSchedularLimitModel { }

    /// <summary>
    /// Adds no members to SchedularModel.
    /// </summary>
    public class SchedularViewModel:SchedularModel
    {
    }

    /// <summary>
    /// Form model carrying one required text value.
    /// </summary>
    public class StringFormModel
    {
        [System.ComponentModel.DataAnnotations.Required]
        public string Text { get; set; }
    }
}
