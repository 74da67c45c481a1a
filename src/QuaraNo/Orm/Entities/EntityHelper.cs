/*
 * Wraps one lazily opened database connection and turns entity operations into parameterized SQL.
 * Each method builds a fresh SqlContext, lets Query or Condition write the statement text into it,
 * and runs it through CreateCommand, which attaches the collected parameters and the current
 * transaction. Fetched rows are read column by column in the order of the select list passed to
 * ToSql, so that list and the reader positions must stay aligned. Transaction, Commit, Rollback
 * and Dispose share the _transaction field, and Dispose rolls back whatever is still open before
 * closing the connection.
 */
using System.Data;
using System.Text;
using Microsoft.Extensions.Logging;
using MySqlConnector;
using QuaraNo.Cms;
using QuaraNo.Orm;

namespace QuaraNo.Orm.Entities
{
    /// <summary>
    /// Reads and writes entities over one MySqlConnection of its own, opened on first use. A
    /// transaction started with Transaction() is rolled back on Dispose unless committed; the
    /// OnBeforeCommit and OnCommitSuccesfull handlers run around the commit.
    /// </summary>
    public class EntityHelper : IDisposable
    {
        /// <summary>
        /// Handle of a transaction. One taken while another was open is nested: its Commit does
        /// nothing and the outer commit decides.
        /// </summary>
        public class EntityHelperTransAction
        {
            private readonly EntityHelper _helper;
            /// <summary>
            /// True when an outer handle owns the real transaction, which makes this handle's
            /// Commit a no-op.
            /// </summary>
            private readonly bool _nested;

            internal EntityHelperTransAction(EntityHelper helper, bool nested)
            {
                _helper = helper;
                _nested = nested;
            }

            public void Commit()
            {
                // Only the outermost handle commits; an inner unit's work is undone only if the
                // outer scope skips its commit and the helper is disposed.
                if (!_nested)
                    _helper.Commit();
            }
        }

        private readonly IEntityProviderHandler _provider;
        private MySqlConnection _connection;
        private MySqlTransaction _transaction;
        private bool _disposed;

        internal EntityHelper(IEntityProviderHandler provider)
        {
            // A missing provider fails here, at construction, rather than on the first query.
            _provider = provider ?? throw new InvalidOperationException("No entity provider registered; EntityProviderHandler.RegisterGlobal() must run first");
        }

        /// <summary>A fresh helper on the global provider (EntityProviderHandler.RegisterGlobal).</summary>
        public static EntityHelper Create()
        {
            return new EntityHelper(EntityProviderHandler.Global);
        }

        public event Action OnBeforeCommit;

        public event Action OnCommitSuccesfull;

        public bool InTransaction => _transaction != null;

        /// <summary>
        /// Null when the provider is not an EntityProviderHandler; trace and rollback-warning
        /// logging is then skipped.
        /// </summary>
        private ILogger Logger => (_provider as EntityProviderHandler)?.Logger;

        internal MySqlConnection Connection
        {
            get
            {
                // Every query path goes through CreateCommand and so through this check after
                // Dispose.
                if (_disposed)
                    throw new ObjectDisposedException(nameof(EntityHelper));
                if (_connection == null)
                {
                    // Opened once; every later command of this helper reuses the same connection.
                    _connection = _provider.CreateConnection();
                    _connection.Open();
                }
                return _connection;
            }
        }

        #region Transactions

        public EntityHelperTransAction Transaction()
        {
            // A second call while a transaction is open starts nothing on the connection and hands
            // back a nested handle; ReadCommitted applies to the outermost one.
            if (InTransaction)
                return new EntityHelperTransAction(this, true);
            _transaction = Connection.BeginTransaction(IsolationLevel.ReadCommitted);
            return new EntityHelperTransAction(this, false);
        }

        /// <summary>
        /// Runs OnBeforeCommit, commits the open transaction (if any), then runs
        /// OnCommitSuccesfull. The handlers are cleared, so each runs once.
        /// </summary>
        public void Commit()
        {
            // Each handler is detached before it runs, so a handler that calls Commit again does
            // not run itself twice; a new subscription waits for the next commit.
            var before = OnBeforeCommit;
            OnBeforeCommit = null;
            before?.Invoke();

            if (_transaction != null)
            {
                // _transaction is cleared before the commit is tried, so if it throws, Dispose
                // finds nothing to roll back and OnCommitSuccesfull stays subscribed without
                // having run.
                var transaction = _transaction;
                _transaction = null;
                try
                {
                    transaction.Commit();
                }
                finally
                {
                    transaction.Dispose();
                }
            }

            // Runs also when no transaction was open, so Commit on a plain helper still fires both
            // handlers.
            var after = OnCommitSuccesfull;
            OnCommitSuccesfull = null;
            after?.Invoke();
        }

        private void Rollback()
        {
            // With no open transaction the handlers are left subscribed.
            if (_transaction == null)
                return;
            var transaction = _transaction;
            _transaction = null;
            // The handlers are dropped so that a commit which never happened cannot fire them
            // later.
            OnBeforeCommit = null;
            OnCommitSuccesfull = null;
            try
            {
                transaction.Rollback();
            }
            catch (Exception e)
            {
                // A failed rollback is only logged, so Dispose still goes on to close the
                // connection.
                Logger?.LogWarning(e, "Rollback failed");
            }
            finally
            {
                transaction.Dispose();
            }
        }

        public void Dispose()
        {
            // A second Dispose does nothing.
            if (_disposed)
                return;
            Rollback();
            _connection?.Dispose();
            _connection = null;
            _disposed = true;
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Fetch

        public T FetchEntity<T>(ICondition condition) where T : EntityBase, new()
        {
            // Limit 1 means at most one entity is built; null when no row matches.
            return FetchEntities<T>(new Query(TableOf<T>()).AddCondition(condition), 1).FirstOrDefault();
        }

        /// <summary>The first row of the query (joins and order honoured), entity columns only.</summary>
        public T FetchEntity<T>(Query query) where T : EntityBase, new()
        {
            // When the query carries a pager, no LIMIT is appended, but FetchEntities still stops
            // after the first row.
            return FetchEntities<T>(query, 1).FirstOrDefault();
        }

        public List<T> FetchCollection<T>(ICondition condition) where T : EntityBase, new()
        {
            // A null limit loads every matching row.
            return FetchEntities<T>(new Query(TableOf<T>()).AddCondition(condition), null);
        }

        public List<T> FetchCollection<T>(Query query) where T : EntityBase, new()
        {
            return FetchEntities<T>(query, null);
        }

        /// <summary>All rows of T, in this order.</summary>
        public List<T> FetchCollection<T>(OrderByCollection orderBy) where T : EntityBase, new()
        {
            var query = new Query(TableOf<T>());
            // Items are added in sequence, so the first one is the primary sort key.
            foreach (var (field, direction) in orderBy.Items)
                query.AddOrder(field, direction);
            return FetchEntities<T>(query, null);
        }

        public List<TV> FetchListSingleField<TV>(iEntityField field, ICondition condition)
        {
            return FetchListSingleField<TV>(field, new Query(field.Field.Parent).AddCondition(condition));
        }

        public List<TV> FetchListSingleField<TV>(iEntityField field, Query query)
        {
            var rv = new List<TV>();
            var ctx = new SqlContext();
            // Only the one field is selected, so column 0 is that field; NULL converts to
            // default(TV), for example 0 for int.
            var sql = query.ToSql(ctx, new List<iMetaDataField> { field.Field }, field.Field.Parent);
            using var command = CreateCommand(sql, ctx);
            using var reader = command.ExecuteReader();
            while (reader.Read())
                rv.Add(EntityValueConverter.Convert<TV>(reader.GetValue(0)));
            return rv;
        }

        /// <summary>
        /// Rows mapped to models. When the query selects no fields, the mapping's fields are added.
        /// </summary>
        public List<T> FetchProjection<T>(EntityProjectorMapping<T> mapping, Query query) where T : class, new()
        {
            // This changes the caller's Query: a second call with the same object finds fields
            // present and adds none.
            if (!query.HasFields)
                query.AddField(mapping.Fields());
            var rv = new List<T>();
            FetchRows(query, null, (recnr, row) => rv.Add(mapping.FromDictionary<T>(row)));
            return rv;
        }

        public List<T> FetchProjection<T>(EntityProjectorMapping<T> mapping, ICondition condition) where T : class, new()
        {
            // The query starts without a table, so its columns come from the mapping's fields that
            // the overload above adds.
            return FetchProjection(mapping, new Query().AddCondition(condition));
        }

        /// <summary>The only three-argument overload; a null pager means all rows.</summary>
        public List<T> FetchProjection<T>(EntityProjectorMapping<T> mapping, Query query, iPagerModel pager) where T : class, new()
        {
            // UsePager also changes the caller's query.
            if (pager != null)
                query.UsePager(pager);
            return FetchProjection(mapping, query);
        }

        /// <summary>Calls the delegate for each row; the row maps each selected field to its value (null for NULL).</summary>
        public void FetchWithDelegate(Query query, EntityRowDelegate rowDelegate)
        {
            FetchRows(query, null, (recnr, row) => rowDelegate(recnr, row));
        }

        public int Count<T>(ICondition condition) where T : EntityBase, new()
        {
            var table = TableOf<T>();
            var ctx = new SqlContext();
            var sb = new StringBuilder("SELECT COUNT(*) FROM ").Append(SqlContext.Quote(table.Name)).Append(" WHERE ");
            // The WHERE text and its parameters are written into the same ctx that CreateCommand
            // then attaches.
            Condition.WriteOrTrue(condition, ctx, sb);
            using var command = CreateCommand(sb.ToString(), ctx);
            // COUNT(*) comes back as a 64-bit value; Convert.ToInt32 throws OverflowException
            // above int.MaxValue.
            return System.Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>MAX of the table's [EntityFieldLastModifiedIndex] column; null when it has none or no rows.</summary>
        public DateTime? ValidateLastModified(EntityTableInfo table)
        {
            var field = table?.LastModified;
            if (field == null)
                return null;
            var ctx = new SqlContext();
            var sql = "SELECT MAX(" + ctx.Column(field) + ") FROM " + SqlContext.Quote(table.Name);
            using var command = CreateCommand(sql, ctx);
            // MAX over an empty table is NULL, which converts to null.
            return EntityValueConverter.Convert<DateTime?>(command.ExecuteScalar());
        }

        /// <summary>Runs the query and hands each row as a dictionary of its selected fields.</summary>
        internal void FetchRows(Query query, EntityTableInfo defaultTable, Action<int, Dictionary<iMetaDataField, object>> onRow)
        {
            // Each row's dictionary follows this list, which is also what ToSql selects.
            var select = query.SelectedFields();
            if (select.Count == 0)
            {
                // Fallback order is the query's table, then defaultTable, otherwise it throws.
                var table = query.Table ?? defaultTable ?? throw new InvalidOperationException("The query has no table and no fields");
                select = table.Fields.ToList();
            }
            var ctx = new SqlContext();
            var sql = query.ToSql(ctx, select, defaultTable);
            using var command = CreateCommand(sql, ctx);
            using var reader = command.ExecuteReader();
            var recnr = 0;
            while (reader.Read())
            {
                // Keyed by field object, so if one field is selected twice, the later column wins.
                var row = new Dictionary<iMetaDataField, object>(select.Count);
                for (int i = 0; i < select.Count; i++)
                {
                    var value = reader.GetValue(i);
                    // DBNull is turned into null so that row consumers only test for null.
                    row[select[i]] = value is DBNull ? null : value;
                }
                onRow(recnr++, row);
            }
        }

        private List<T> FetchEntities<T>(Query query, int? limit) where T : EntityBase, new()
        {
            var table = TableOf<T>();
            // The select list given to ToSql is table.Fields, and reader column i is loaded into
            // select[i].
            var select = table.Fields;
            var ctx = new SqlContext();
            var sql = query.ToSql(ctx, select, table);
            // With a pager no LIMIT is appended; the break below still caps how many entities are
            // built.
            if (limit.HasValue && query.Pager == null)
                sql += " LIMIT " + limit.Value;
            var rv = new List<T>();
            using var command = CreateCommand(sql, ctx);
            using var reader = command.ExecuteReader();
            while (reader.Read())
            {
                var entity = new T();
                for (int i = 0; i < select.Count; i++)
                {
                    var value = reader.GetValue(i);
                    entity.Load(select[i], value is DBNull ? null : value);
                }
                // MarkSaved is also what Save calls after writing, so a fetched entity starts in
                // the same state as a just-saved one.
                entity.MarkSaved();
                rv.Add(entity);
                if (limit.HasValue && rv.Count >= limit.Value)
                    break;
            }
            return rv;
        }

        #endregion

        #region Write

        /// <summary>
        /// INSERT when the entity is new (a generated id is set on the entity at once), UPDATE of
        /// the changed columns when it exists. Afterwards the entity is existing and clean.
        /// </summary>
        public EntitySaveResult Save(EntityBase entity)
        {
            var table = entity.EntityTable;
            var ctx = new SqlContext();
            if (entity.IsNew)
            {
                // Only dirty fields are inserted. Columns and parameters come from one list, so
                // with Name and Age dirty the SQL reads (`Name`, `Age`) VALUES (@p0, @p1).
                var dirty = entity.DirtyFields.ToList();
                var columns = string.Join(", ", dirty.Select(f => SqlContext.Quote(f.Name)));
                var values = string.Join(", ", dirty.Select(f => ctx.AddParameter(entity[f])));
                var sql = $"INSERT INTO {SqlContext.Quote(table.Name)} ({columns}) VALUES ({values})";
                using var command = CreateCommand(sql, ctx);
                command.ExecuteNonQuery();

                var auto = table.Fields.FirstOrDefault(f => f.AutoGenerated);
                // The generated id is copied only when the auto column is still empty (null or
                // numeric zero), so a key that was set explicitly stays as written.
                if (auto != null && IsEmptyKey(entity[auto]))
                    entity.Load(auto, command.LastInsertedId);
                entity.MarkSaved();
                return new EntitySaveResult(true);
            }

            // A clean existing entity writes nothing and reports success.
            if (!entity.IsDirty)
                return new EntitySaveResult(true);

            // SET parameters are added before KeyCondition adds the key ones, so numbering
            // continues: with two dirty fields, SET uses @p0 and @p1 and the key uses @p2.
            var set = string.Join(", ", entity.DirtyFields.ToList().Select(f => SqlContext.Quote(f.Name) + " = " + ctx.AddParameter(entity[f])));
            var where = KeyCondition(entity, ctx);
            using (var command = CreateCommand($"UPDATE {SqlContext.Quote(table.Name)} SET {set} WHERE {where}", ctx))
            {
                // found > 0 decides OK; the entity is marked saved even when no row matched.
                var found = command.ExecuteNonQuery();
                entity.MarkSaved();
                return new EntitySaveResult(found > 0);
            }
        }

        /// <summary>Deletes the entity's row by its primary key; true when a row was deleted.</summary>
        public bool Delete(EntityBase entity)
        {
            // Null and unsaved entities report false without touching the database.
            if (entity == null || entity.IsNew)
                return false;
            var ctx = new SqlContext();
            var sql = $"DELETE FROM {SqlContext.Quote(entity.EntityTable.Name)} WHERE {KeyCondition(entity, ctx)}";
            using var command = CreateCommand(sql, ctx);
            return command.ExecuteNonQuery() > 0;
        }

        public int DeleteEntities<T>(ICondition condition) where T : EntityBase, new()
        {
            var table = TableOf<T>();
            var ctx = new SqlContext();
            var sb = new StringBuilder("DELETE FROM ").Append(SqlContext.Quote(table.Name)).Append(" WHERE ");
            Condition.WriteOrTrue(condition, ctx, sb);
            using var command = CreateCommand(sb.ToString(), ctx);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes the rows of T the query reaches, also when it starts at another table and joins
        /// to T (a multi-table DELETE of T only).
        /// </summary>
        public int DeleteEntities<T>(Query query) where T : EntityBase, new()
        {
            var table = TableOf<T>();
            var ctx = new SqlContext();
            // The DELETE target names only T, so joined tables in the FROM part lose no rows.
            var sb = new StringBuilder("DELETE ").Append(SqlContext.Quote(table.Name));
            var present = query.WriteFrom(ctx, sb, table);
            // Throws before any SQL runs when the query's joins never reach T.
            if (!present.Contains(table))
                throw new InvalidOperationException($"The query does not reach table {table.Name}");
            query.WriteWhere(ctx, sb, null);
            using var command = CreateCommand(sb.ToString(), ctx);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// UPDATE T SET (the fields assigned on values, null included) WHERE condition; returns
        /// the rows matched.
        /// </summary>
        public int UpdateDirect<T>(T values, ICondition condition) where T : EntityBase
        {
            var table = values.EntityTable;
            var fields = values.DirtyFields.ToList();
            // Nothing assigned means no statement is run and 0 is returned.
            if (fields.Count == 0)
                return 0;
            var ctx = new SqlContext();
            var sb = new StringBuilder("UPDATE ").Append(SqlContext.Quote(table.Name)).Append(" SET ");
            // A null value becomes DBNull through AddParameter, so the column is set to NULL.
            sb.Append(string.Join(", ", fields.Select(f => SqlContext.Quote(f.Name) + " = " + ctx.AddParameter(values[f]))));
            sb.Append(" WHERE ");
            Condition.WriteOrTrue(condition, ctx, sb);
            using var command = CreateCommand(sb.ToString(), ctx);
            return command.ExecuteNonQuery();
        }

        #endregion

        internal MySqlCommand CreateCommand(string sql, SqlContext ctx)
        {
            var command = Connection.CreateCommand();
            command.CommandText = sql;
            // Every command joins the open transaction, if any; otherwise it runs on its own.
            command.Transaction = _transaction;
            if (ctx != null)
                command.Parameters.AddRange(ctx.Parameters.ToArray());
            // Only the SQL text is logged, not the parameter values.
            Logger?.LogTrace("{sql}", sql);
            return command;
        }

        internal static EntityTableInfo TableOf<T>() where T : EntityBase, new()
        {
            return EntityTableCache<T>.Table;
        }

        private static class EntityTableCache<T> where T : EntityBase, new()
        {
            /// <summary>
            /// Built once per closed generic type by constructing a throwaway T; every later
            /// TableOf&lt;T&gt; returns this same instance.
            /// </summary>
            public static readonly EntityTableInfo Table = new T().EntityTable;
        }

        private static bool IsEmptyKey(object value)
        {
            // 0, 0L, 0m and false count as empty, as does null; a string such as "0" and a Guid do
            // not.
            return value is null || (value is IConvertible && !(value is string) && System.Convert.ToDecimal(value) == 0);
        }

        private static string KeyCondition(EntityBase entity, SqlContext ctx)
        {
            // A composite key is joined with AND; each key column is compared with a parameter
            // holding the entity's current value.
            var keys = entity.EntityTable.Fields.Where(f => f.PrimaryKey).ToList();
            // Tables without a primary key cannot be updated or deleted per entity.
            if (keys.Count == 0)
                throw new InvalidOperationException($"Table {entity.EntityTable.Name} has no primary key");
            return string.Join(" AND ", keys.Select(k => ctx.Column(k) + " = " + ctx.AddParameter(entity[k])));
        }
    }
}
