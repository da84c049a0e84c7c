/*
 * Serves the footprint database through a DbStore connection, with a QueryBuilder writing SQL in
 * that database's dialect. Reads go through Query, which raises errors. Writes go through
 * TryExecute, which logs a failed command in the DbStore error log and returns false, but still
 * raises connection errors. Table names come back upper-cased.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// The footprint database: plain tables of footprint records, each keyed by RECNUM.
    /// </summary>
    public class FootprintStore : IFootprintStore
    {
        private readonly DbStore _db;
        private readonly QueryBuilder _builder;

        /// <summary>The columns of a new footprint table, after the record number.</summary>
        private static readonly string[] FootprintColumns = { "MANUFACTURER", "CATALOG", "ASSEMBLYCODE", "BLOCKNAME", "DESCRIPTION" };

        internal FootprintStore(DbStore db, QueryBuilder builder)
        {
            _db = db;
            _builder = builder;
        }

        public DbStore DbStore
        {
            get { return _db; }
        }

        public DataTable getSchemaTable(string table)
        {
            return _db.SchemaTable(table);
        }

        public DataTable fillSchemaSource(string table)
        {
            return _db.TableSchema(table);
        }

        public int getFootprintRecordCount(string table)
        {
            // The table name goes through GetDbSafeName before it is joined into the SQL, since it
            // cannot be bound as a parameter.
            DataTable dt = _db.Query("SELECT COUNT(*) FROM " + _builder.GetDbSafeName(table));
            return Convert.ToInt32(dt.Rows[0][0], CultureInfo.InvariantCulture);
        }

        /// <summary>The table names, upper-cased.</summary>
        public IEnumerable<string> getTableNames()
        {
            return _db.TableNames().Select(n => n.ToUpperInvariant()).ToList();
        }

        public DataTable queryFootprintEntries(string sql)
        {
            return _db.Query(sql);
        }

        public bool execFootprintNonQueryCmd(string sql)
        {
            // On false, DbStore.getErrorLog gives the SQL and the message of the failure.
            return _db.TryExecute(sql);
        }

        public bool createNewFootprintTable(string table)
        {
            // Blank names and names with an unsupported character are refused before any SQL is
            // built or run.
            if (string.IsNullOrWhiteSpace(table) || _builder.hasTableNameUnsupportedCharacter(table))
                return false;
            return _db.TryExecute(_builder.BuildCreateTableQuery(table, FootprintColumns));
        }
    }
}
