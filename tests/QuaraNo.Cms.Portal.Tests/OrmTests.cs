/*
 * Tests the entity data layer against the database that the shared portal fixture builds. It
 * covers saving and dirty tracking, nested transactions and their commit events, condition
 * operators, joins, grouping, paging, derived tables and deletes. It also covers merging joined
 * rows into nested models, and the method-output and collection caches. Each test first awaits the
 * fixture's Admin, so the one-time setup has run on the freshly emptied database before any entity
 * is touched. The helpers assert every save, so a failed insert stops the test where the row was
 * created, not at a later query.
 */
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Orm;
using QuaraNo.Orm.Entities;
using Xunit;

namespace QuaraNo.Cms.Portal.Tests
{
    /// <summary>
    /// The data layer and its caches on the test database, with the real entity
    /// classes. Rows carry a unique tag; most tests work in a transaction that Dispose rolls back.
    /// </summary>
    [Collection(nameof(PortalCollection))]
    public class OrmTests
    {
        private readonly PortalFactory factory;
        /// <summary>
        /// "ormt" plus the first 12 hex digits of a dash-free GUID gives a 16-character prefix;
        /// xUnit builds a new class instance per test, so each test gets its own prefix and its
        /// LIKE conditions match only its own rows.
        /// </summary>
        private readonly string tag = "ormt" + Guid.NewGuid().ToString("N")[..12];

        public OrmTests(PortalFactory factory) => this.factory = factory;

        /// <summary>
        /// Page is zero-based: with the rows ordered -a, -b, -c, Page 1 of size 2 holds only the
        /// third row, c.
        /// </summary>
        private class Pager : iPagerModel
        {
            public int Page { get; set; }
            public int PageSize { get; set; }
        }

        /// <summary>
        /// A projection whose Dns is a list of plain strings rather than nested models; the test
        /// expects one model per domain, keyed by Id, with the joined host names gathered into Dns.
        /// </summary>
        public class DnsListModel
        {
            [EntityProjector(true)]
            [DomainField(DomainFieldIndex.Id)]
            public uint? Id { get; set; }

            [DomainDnsField(DomainDnsFieldIndex.Dns)]
            public List<string> Dns { get; set; }
        }

        /// <summary>
        /// Saves through the caller's helper, so the row joins that helper's transaction; the
        /// default description "d" is what the column checks later expect, and passing null gives
        /// the row the IS NULL queries look for.
        /// </summary>
        private static DomainEntity NewDomain(EntityHelper eh, string name, string description = "d")
        {
            var domain = new DomainEntity { Name = name, Description = description, Role = DomainRole.Master, Author = "a" };
            Assert.True(domain.Save(eh).OK);
            return domain;
        }

        private static void NewDns(EntityHelper eh, DomainEntity domain, string dns, DateTime modified) =>
            Assert.True(new DomainDnsEntity { FkDomain = domain.Id, Dns = dns, DateModified = modified }.Save(eh).OK);

        /// <summary>
        /// Sorted so assertions do not depend on the order the rows come back in.
        /// </summary>
        private static uint[] Ids(IEnumerable<DomainEntity> domains) => domains.Select(d => d.Id).OrderBy(i => i).ToArray();

        [Fact]
        public async Task Transaction_rolls_back_on_dispose_and_commit_runs_events_once()
        {
            await factory.Admin();
            uint id;
            using (var eh = EntityHelper.Create())
            {
                // This transaction is never committed, so leaving the using block discards the
                // insert, which the next fetch confirms.
                eh.Transaction();
                id = NewDomain(eh, tag).Id;
                Assert.True(id > 0);
                Assert.NotNull(eh.FetchEntity<DomainEntity>(DomainFields.Id == id));
                // A second helper must not see the uncommitted row, so helpers do not share one
                // open transaction.
                using var other = EntityHelper.Create();
                Assert.Null(other.FetchEntity<DomainEntity>(DomainFields.Id == id));
            }
            using (var eh = EntityHelper.Create())
                Assert.Null(eh.FetchEntity<DomainEntity>(DomainFields.Id == id));

            var events = new List<string>();
            using (var eh = EntityHelper.Create())
            {
                // The inner Transaction call below returns a handle whose Commit leaves the
                // transaction open and fires no events; of the three commit calls, only one run of
                // events is expected: "before" while still in the transaction, "after" once it has
                // ended.
                var outer = eh.Transaction();
                eh.OnBeforeCommit += () => events.Add("before " + eh.InTransaction);
                eh.OnCommitSuccesfull += () => events.Add("after " + eh.InTransaction);
                id = NewDomain(eh, tag).Id;
                eh.Transaction().Commit();
                Assert.True(eh.InTransaction);
                Assert.Empty(events);
                outer.Commit();
                eh.Commit();
            }
            Assert.Equal(new[] { "before True", "after False" }, events);
            using (var eh = EntityHelper.Create())
            {
                var saved = eh.FetchEntity<DomainEntity>(DomainFields.Id == id);
                Assert.Equal(tag, saved.Name);
                // This row was really committed, so the test removes it itself and checks that no
                // row with the tag is left.
                Assert.True(eh.Delete(saved));
                Assert.Equal(0, eh.Count<DomainEntity>(DomainFields.Name == tag));
            }
        }

        [Fact]
        public async Task Save_writes_changed_columns_only_and_UpdateDirect_sets_assigned_fields()
        {
            await factory.Admin();
            using var eh = EntityHelper.Create();
            eh.Transaction();

            var x = new DomainEntity { Name = tag + "x" };
            Assert.True(x.IsNew && x.IsDirty);
            Assert.True(x.Save(eh).OK);
            Assert.True(x.IsExisting && !x.IsDirty && x.Id > 0);

            var a = eh.FetchEntity<DomainEntity>(DomainFields.Id == x.Id);
            var b = eh.FetchEntity<DomainEntity>(DomainFields.Id == x.Id);
            // Assigning the value the entity already holds does not mark it dirty, and SetValue
            // reports false; a real change returns true and passes the entity to the callback.
            a.Name = tag + "x";
            Assert.False(a.IsDirty);
            Assert.False(a.SetValue(DomainFields.Name, tag + "x"));
            EntityBase changed = null;
            Assert.True(a.SetValue(DomainFields.SiteTitle, "title", e => changed = e));
            Assert.Same(a, changed);
            Assert.True(a.IsDirty && a.Save(eh).OK && !a.IsDirty);
            // b was read before a's save, yet saving b's description leaves a's SiteTitle intact,
            // because only changed columns are written.
            b.Description = "desc";
            Assert.True(b.Save(eh).OK);
            var reread = eh.FetchEntity<DomainEntity>(DomainFields.Id == x.Id);
            Assert.Equal(("title", "desc"), (reread.SiteTitle, reread.Description));

            var y = NewDomain(eh, tag + "y");
            var z = NewDomain(eh, tag + "z");
            // Author is assigned null on purpose: UpdateDirect writes every assigned field, null
            // included, to both rows in the id list; an entity with nothing assigned updates
            // nothing and returns 0.
            var values = new DomainEntity { Author = null, SiteTitle = "direct" };
            Assert.Equal(2, eh.UpdateDirect(values, DomainFields.Id == new List<uint> { y.Id, z.Id }));
            Assert.Equal(0, eh.UpdateDirect(new DomainEntity(), DomainFields.Id == y.Id));
            // Ordered by name, so the rows come back x, y, z: x keeps "title" and "desc", while y
            // and z get "direct" and keep the helper's default "d".
            var rows = eh.FetchCollection<DomainEntity>(new Query(DomainFields.Name).AddCondition(DomainFields.Name % (tag + "%")));
            Assert.Equal(new[] { "title", "direct", "direct" }, rows.Select(r => r.SiteTitle));
            Assert.All(rows, r => Assert.Null(r.Author));
            Assert.Equal(new[] { tag + "x", tag + "y", tag + "z" }, rows.Select(r => r.Name));
            Assert.Equal(new[] { "desc", "d", "d" }, rows.Select(r => r.Description));
        }

        [Fact]
        public async Task Query_forms_return_the_right_rows()
        {
            await factory.Admin();
            using var eh = EntityHelper.Create();
            eh.Transaction();
            var a = NewDomain(eh, tag + "-a");
            var b = NewDomain(eh, tag + "-b");
            var c = NewDomain(eh, tag + "-c", null);
            var t = new DateTime(2020, 1, 2, 3, 4, 5);
            NewDns(eh, a, tag + "-a1.test", t);
            NewDns(eh, a, tag + "-a2.test", t.AddHours(1));
            NewDns(eh, b, tag + "-b1.test", t.AddHours(2));
            // The pattern is upper-cased, and the count of 3 below expects the match to ignore
            // case.
            var like = DomainFields.Name % ("%" + tag.ToUpperInvariant() + "%");

            Assert.Equal(3, eh.Count<DomainEntity>(like));
            // Comparing with a list selects by membership, != with a list excludes its members,
            // and an empty list matches no row.
            Assert.Equal(new[] { a.Id, c.Id }, Ids(eh.FetchCollection<DomainEntity>(DomainFields.Id == new List<uint> { a.Id, c.Id })));
            Assert.Equal(new[] { b.Id }, Ids(eh.FetchCollection<DomainEntity>(like & (DomainFields.Id != new List<uint> { a.Id, c.Id }))));
            Assert.Empty(eh.FetchCollection<DomainEntity>(DomainFields.Id == new List<uint>()));
            // Both == null and != DBNull.Value are expected to act as null tests on the column.
            Assert.Equal(new[] { c.Id }, Ids(eh.FetchCollection<DomainEntity>(like & DomainFields.Description == null)));
            Assert.Equal(new[] { a.Id, b.Id }, Ids(eh.FetchCollection<DomainEntity>(like & DomainFields.Description != DBNull.Value)));
            Assert.Equal(new[] { a.Id, c.Id }, Ids(eh.FetchCollection<DomainEntity>((DomainFields.Name == a.Name) | (DomainFields.Id == c.Id))));

            // Joins: inner through a relation, grouped single field, left join keeps c.
            var joined = new Query(DomainFields.Table).AddJoin(DomainFields.Relations.DomainDns).AddCondition(DomainDnsFields.Dns == tag + "-b1.test");
            Assert.Equal(new[] { b.Id }, Ids(eh.FetchCollection<DomainEntity>(joined)));
            // The inner join drops c, which has no host names, and grouping by Id folds a's two
            // joined rows into one id.
            Assert.Equal(new[] { a.Id, b.Id }, eh.FetchListSingleField<uint>(DomainFields.Id, new Query(DomainFields.Table)
                .AddJoin(DomainFields.Relations.DomainDns).AddCondition(like).AddGroup(DomainFields.Id).AddOrder(DomainFields.Id)));
            var rows = new List<(uint, string)>();
            // The left join keeps c with a null host name; ordering by Dns places that null row
            // first, ahead of a1, a2 and b1.
            eh.FetchWithDelegate(new Query(DomainFields.Table).AddJoin(DomainFields.Relations.DomainDns, JoinType.Left).AddCondition(like)
                .AddField(DomainFields.Id).AddField(DomainDnsFields.Dns).AddOrder(DomainDnsFields.Dns),
                (n, row) => rows.Add((row.ByField<uint>(DomainFields.Id), row.ByField<string>(DomainDnsFields.Dns))));
            Assert.Equal(new (uint, string)[] { (c.Id, null), (a.Id, tag + "-a1.test"), (a.Id, tag + "-a2.test"), (b.Id, tag + "-b1.test") }, rows);

            // Paging counts rows in order.
            Assert.Equal(new[] { c.Id }, Ids(eh.FetchCollection<DomainEntity>(new Query(DomainFields.Name).AddCondition(like).UsePager(new Pager { Page = 1, PageSize = 2 }))));
            Assert.Equal(3, eh.FetchCollection<DomainEntity>(new Query(DomainFields.Name).AddCondition(like).UsePager(null)).Count);

            // GROUP BY with MAX, as the domain overview does, paged by groups.
            var projector = EntityProjector<SimpleDomainModel>.CreateFromModel().Set(m => m.MutationDate, DomainDnsFields.DateModified.Aggregation(FieldAggregation.Max));
            var overview = projector.Merge(eh, new Query(DomainFields.Table).AddJoin(DomainFields.Relations.DomainDns, JoinType.Left)
                .AddCondition(like).AddOrder(DomainFields.Name).AddGroupingAndFields(projector));
            Assert.Equal(new (uint, DateTime?)[] { (a.Id, t.AddHours(1)), (b.Id, t.AddHours(2)), (c.Id, null) }, overview.Select(m => (m.Id.Value, m.MutationDate)));
            // Page 0 of size 2 returns a and b even though a has two joined rows, so the page
            // counts groups, not raw join rows.
            var page = projector.Merge(eh, new Query(DomainFields.Table).AddJoin(DomainFields.Relations.DomainDns, JoinType.Left)
                .AddCondition(like).AddOrder(DomainFields.Name).UsePager(new Pager { Page = 0, PageSize = 2 }).AddGroupingAndFields(projector));
            Assert.Equal(new uint?[] { a.Id, b.Id }, page.Select(m => m.Id));

            // Derived table: the second domain (by id) that has host names.
            var sub = new Query(DomainDnsFields.Table).AddField(DomainDnsFields.FkDomain).AddCondition(DomainDnsFields.Dns % ("%" + tag + "%"))
                .AddGroup(DomainDnsFields.FkDomain).AddOrder(DomainDnsFields.FkDomain).UsePager(new Pager { Page = 1, PageSize = 1 });
            var derived = new Query(DomainFields.Table).AddJoin(sub, DomainFields.Id.Field, DomainDnsFields.FkDomain.Field, JoinType.Inner);
            Assert.Equal(new[] { b.Id }, Ids(eh.FetchCollection<DomainEntity>(derived)));

            // Deletes: through a join (host names of a only), then by condition.
            Assert.Equal(2, eh.DeleteEntities<DomainDnsEntity>(new Query(DomainFields.Table).AddJoin(DomainFields.Relations.DomainDns).AddCondition(DomainFields.Id == a.Id)));
            Assert.Equal(1, eh.Count<DomainDnsEntity>(DomainDnsFields.Dns % ("%" + tag + "%")));
            Assert.Equal(3, eh.DeleteEntities<DomainEntity>(like));
        }

        [Fact]
        public async Task Projector_merges_joined_rows_into_nested_lists_by_key()
        {
            await factory.Admin();
            using var eh = EntityHelper.Create();
            eh.Transaction();
            var a = NewDomain(eh, tag + "-a");
            var b = NewDomain(eh, tag + "-b");
            NewDns(eh, a, tag + "-1.test", DateTime.Today);
            NewDns(eh, a, tag + "-2.test", DateTime.Today);
            foreach (var host in new[] { "smtp1", "smtp2" })
                Assert.True(new DomainSmtpEntity { FkDomain = a.Id, Hostname = host }.Save(eh).OK);
            // Builds a fresh query on every call, so the grouping added for one pass does not
            // carry into the other.
            Query Details() => new Query(DomainFields.Table).AddJoin(DomainFields.Relations.DomainDns, JoinType.Left)
                .AddJoin(DomainFields.Relations.Smtp, JoinType.Left).AddCondition(DomainFields.Name % (tag + "%")).AddOrder(DomainFields.Name);

            // 2 x 2 joined rows for a, one row for b; grouped in SQL and merged in memory alike.
            var projector = EntityProjector<Domain.DomainModel>.CreateFromModel();
            // Grouped in SQL or merged from raw rows, both queries must yield the same models.
            foreach (var query in new[] { Details().AddGroupingAndFields(projector), Details() })
            {
                var models = projector.Merge(eh, query);
                Assert.Equal(new uint?[] { a.Id, b.Id }, models.Select(m => m.Id));
                Assert.Equal(new[] { tag + "-1.test", tag + "-2.test" }, models[0].DnsNames.Select(d => d.Dns).OrderBy(s => s));
                Assert.Equal(new[] { "smtp1", "smtp2" }, models[0].Smtp.Select(s => s.Hostname).OrderBy(s => s));
                Assert.Empty(models[1].DnsNames);
                Assert.Empty(models[1].Smtp);
            }

            // The string-list projection is only run grouped; b still gets an empty list, not a
            // missing one.
            var values = EntityProjector<DnsListModel>.CreateFromModel();
            var lists = values.Merge(eh, Details().AddGroupingAndFields(values));
            Assert.Equal(new[] { tag + "-1.test", tag + "-2.test" }, lists[0].Dns.OrderBy(s => s));
            Assert.Empty(lists[1].Dns);
        }

        [Fact]
        public async Task CacheMethodOutput_and_collection_cache_rebuild_after_table_change_and_ForceUpdate()
        {
            await factory.Admin();
            var builds = 0;
            // The cached value is the build count, so each assertion shows whether the method ran
            // again or the stored result was returned.
            var cache = new CacheMethodOutput<int> { Dependencies = new List<iEntityField> { TagFields.DateModified }, MethodCall = () => ++builds };
            var tags = new EntityCollectionCache<TagEntity>();
            // DateModified lies 50 years ahead, and the later UpdateDirect moves it to 51, so each
            // change raises the column that the cache depends on.
            var entity = new TagEntity { Tag = tag, DateCreated = DateTime.Now, DateModified = DateTime.Today.AddYears(50) };
            try
            {
                // The first call builds (1); the second is served from the cache.
                Assert.Equal(1, cache.GetObject());
                Assert.Equal(1, cache.GetObject());
                Assert.DoesNotContain(tags.Collection, x => x.Tag == tag);

                using (var eh = EntityHelper.Create())
                    Assert.True(entity.Save(eh).OK);
                // Saving a tag row makes the method-output cache rebuild (2) and the collection
                // cache pick up the new tag.
                Assert.Equal(2, cache.GetObject());
                Assert.Equal(2, cache.GetObject());
                Assert.Contains(tags.Collection, x => x.Tag == tag);

                // ForceUpdate makes the next call rebuild (3) with no table change.
                cache.ForceUpdate();
                Assert.Equal(3, cache.GetObject());
                Assert.Equal(3, cache.GetObject());

                using (var eh = EntityHelper.Create())
                    Assert.Equal(1, eh.UpdateDirect(new TagEntity { DateModified = DateTime.Today.AddYears(51) }, TagFields.Id == entity.Id));
                Assert.Equal(4, cache.GetObject());
            }
            finally
            {
                // Runs even when an assertion fails, so the committed tag row is always removed;
                // the delete itself causes the fifth build and drops the tag from the collection.
                using var eh = EntityHelper.Create();
                eh.DeleteEntities<TagEntity>(TagFields.Tag == tag);
            }
            Assert.Equal(5, cache.GetObject());
            Assert.DoesNotContain(tags.Collection, x => x.Tag == tag);
        }
    }
}
