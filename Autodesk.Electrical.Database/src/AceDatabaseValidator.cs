using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.Electrical.AceDataStore.Common;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// Checks a catalog or footprint database against a template database: every table the two
    /// share must have all the template's columns, and a catalog must share at least one table
    /// with a template that has tables.
    /// </summary>
    public class AceDatabaseValidator
    {
        private readonly DbStore _template;

        internal AceDatabaseValidator(DbStore template)
        {
            _template = template;
        }

        /// <summary>
        /// Connects the store (a connection error is raised) and compares it with the template;
        /// without a template a database that opens is valid. An invalid database gives false, or
        /// with throwOnInvalid raises an AceDbValidationException that names what is missing.
        /// </summary>
        public bool validate(object store, AceDbType dbType, bool throwOnInvalid)
        {
            DbStore db = (store as ICatalogStore)?.DbStore ?? (store as IFootprintDbStore)?.DbStore;
            string problem = db == null || !db.connect() ? "No database is set." : Compare(db, dbType);
            if (problem != null && throwOnInvalid)
                throw new AceDbValidationException(problem);
            return problem == null;
        }

        /// <summary>What the database lacks, or null when it has all the template asks for.</summary>
        private string Compare(DbStore db, AceDbType dbType)
        {
            if (_template == null || (_template is AccessDbStore && !System.IO.File.Exists(_template.ConnectionContext)))
                return null;
            bool wasConnected = _template.IsConnected;
            try
            {
                List<string> tables = db.TableNames();
                List<string> templateTables = _template.TableNames();
                List<string> missing = new List<string>();
                int shared = 0;
                foreach (string table in templateTables)
                {
                    string name = tables.FirstOrDefault(t => string.Equals(t, table, StringComparison.OrdinalIgnoreCase));
                    if (name == null)
                        continue;
                    shared++;
                    DataColumnCollection columns = db.TableSchema(name).Columns;
                    foreach (DataColumn col in _template.TableSchema(table).Columns)
                    {
                        if (!columns.Contains(col.ColumnName))
                            missing.Add(table + "." + col.ColumnName);
                    }
                }
                if (missing.Count > 0)
                    return "Missing columns: " + string.Join(", ", missing);
                if (dbType == AceDbType.Catalog && shared == 0 && templateTables.Count > 0)
                    return "The database holds none of the template's tables.";
                return null;
            }
            finally
            {
                if (!wasConnected)
                    _template.disconnect();
            }
        }
    }
}
