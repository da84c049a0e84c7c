/*
 * Reads and writes tables of a database file through MDBAccessWrap, opening the file at the stored
 * path for each operation and closing it afterwards. LoadTable copies a whole table into a
 * caller's DataSet, sets up its ID column and accepts the loaded rows, so UpdateDatabase later
 * sees only user edits; UpdateDatabase then turns those pending changes into INSERT, DELETE and
 * UPDATE text run in row order. Table and column changes go through ALTER TABLE text, and the
 * IsFixed helpers decide from table and column names what the user may change.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Security;
using System.Globalization;
using AceMgdUtils;

namespace Autodesk.Electrical
{
    public class DBInterface
    {
        public const String CATALOGSEL = "CATALOGSEL";
        public const String FILL = "FILL";
        public const String FEED = "Feed";
        

        public const String MOTOR = "MOTOR";
        /// <summary>
        /// Name of the key column: LoadTable makes it unique and auto-numbered, and delete, update
        /// and copy use it to find rows.
        /// </summary>
        public const String ID = "ID";
        //motor I calc
        public const String MOTOR_I_CODE_COLUMN = "CODE";
        public const String MOTOR_I_CALC = "MOTOR_I_CALC";
        public const String MOTOR_I_DEFAULT_COLUMN = "DEFAULT";
        public const String MOTOR_I_MAP = "MOTOR_I_MAP";
        public const String MOTOR_I_DESC = "MOTOR_I_DESC";

        //WIRE SIZE
        public const String OPT = "OPT";
        public const String WIRESIZE = "WIRESIZE";
        public const String AMP = "AMP";
        public const String XLR = "XL&R";
        public const String INSUL = "INSUL";
        public const String SIZE = "SIZE";
        public const String SIZE_DESC = "SIZE_DESC";
        public const String CIRC_MIL = "CIRC_MIL";
        public const String INSUL_DESC = "INSUL_DESC";
        public const String TEMP = "TEMP";
        public const String TYPE = "TYPE";

        /// <summary>
        /// File opened by every OpenDB call in this class.
        /// </summary>
        private string sFilePath;
        private MDBAccessWrap db;
        public DBInterface()
        {
            sFilePath = AceCommonUtil.FindFile();
            db = new MDBAccessWrap();
        }
        public DBInterface(string path)
        {
            this.sFilePath = path;
            db = new MDBAccessWrap();
        }

        public void ExecuteCommand(string cmdText)
        {
            // Reuses an open connection, as within UpdateDatabase, and leaves it open on success;
            // otherwise opens, runs and closes. A failed statement closes the connection and
            // throws, and one that could not be opened throws as well.
            if (db.IsConnected())
            {
                if (!db.ExecuteSQL(cmdText))
                {
                    db.CloseDB();
                    throw new Exception();
                }
            }
            else
            {
                if (db.OpenDB(sFilePath))
                {
                    if (!db.ExecuteSQL(cmdText))
                    {
                        db.CloseDB();
                        throw new Exception();
                    }
                    else
                        db.CloseDB();
                }
                else
                    throw new Exception();
            }

        }

        public List<string> GetTableList()
        {
            List<string> tableList = new List<string>();
            // Each call opens and closes the file itself; a failed open throws and no list is
            // returned.
            if (db.OpenDB(sFilePath))
            {
                db.TableNames(ref tableList);
                db.CloseDB();
            }
            else
            {
                throw new Exception();
            }

            return tableList;
        }

        // to load table based on tablename from database into dataset if it is not there

        public void LoadTable(string tableName, DataSet dataset)
        {
            // A table already in the DataSet is not reloaded, so earlier edits in it are kept.
            if (dataset.Tables[tableName] == null)
            {
                if (db.OpenDB(sFilePath))
                {
                    DataSet ds = new DataSet();
                    //query is not actually used;
                    //pass tablename to get records request
                    String sql = String.Empty;
                    String order = String.Empty;
                    String limit = String.Empty;
                    db.GetRecords(tableName, sql, order, limit, ref ds);
                    if (ds.Tables[0] != null)
                    {
                        // Copied because a DataTable can belong to only one DataSet, and the
                        // source table still belongs to ds.
                        DataTable dt = ds.Tables[0].Copy();
                        dt.TableName = tableName;
                        dataset.Tables.Add(dt);

                    }
                    db.CloseDB();
                }
            }
            //if ID column is there make it as unique column
            if (dataset.Tables[tableName] != null && dataset.Tables[tableName].Columns[ID] != null)
            {
                dataset.Tables[tableName].Columns[ID].Unique = true;
                dataset.Tables[tableName].Columns[ID].AutoIncrement = true;
                // New rows get numbers past the loaded maximum, e.g. IDs 3, 7 and 12 give a seed
                // of 13; an empty table gives 1.
                dataset.Tables[tableName].Columns[ID].AutoIncrementSeed = 1 + GetMax(dataset.Tables[tableName].Columns[ID]);
            }


            // Marks the loaded rows Unchanged so UpdateDatabase's GetChanges skips them and won't
            // insert them again.
            dataset.Tables[tableName].AcceptChanges();
        }

        public long GetMax(DataColumn dc)
        {
            // Starts at 0, so an empty table or one with only non-positive IDs returns 0. Each
            // value must be boxed as long, since the unboxing cast throws for DBNull, int or any
            // other type.
            long max = 0;
            for (int x = 0; x < dc.Table.Rows.Count; x++)
            {
                if ((long)dc.Table.Rows[x][dc] > max)
                    max = (long)dc.Table.Rows[x][dc];
            }
            return max;
        }

        #region Update Database

        public void UpdateDatabase(DataTable dataTable)
        {
            Queue attQueue = new Queue();
            DataTable dtNew = dataTable.GetChanges();
            // GetChanges returns null when nothing is pending, so no file is opened.
            if (dtNew == null)
            {
                return;
            }
            string tableName = dataTable.TableName;
            // Bracketed names such as [ID]; GenerateUpdateQuery depends on this form to find the
            // key column.
            string[] colNames = GetTableColumnName(dataTable);
            foreach (DataRow dr in dtNew.Rows)
            {
                string[] values;
                switch (dr.RowState)
                {
                    case DataRowState.Added:
                        values = GetRowValues(dr, dataTable.Columns.Count);
                        attQueue.Enqueue(GenerateInsertQuery(tableName, colNames, values));
                        break;
                    case DataRowState.Deleted:
                        // The Original version is read because a deleted row's current values can
                        // no longer be accessed.
                        attQueue.Enqueue(GenerateDeleteQuery(tableName, dr[ID, DataRowVersion.Original].ToString()));
                        break;
                    case DataRowState.Modified:
                        values = GetRowValues(dr, dataTable.Columns.Count);
                        attQueue.Enqueue(GenerateUpdateQuery(tableName, colNames, values));
                        break;
                }
            }
            if (db.OpenDB(sFilePath))
            {
                // Statements run in the order of the changed rows. If one fails, ExecuteCommand
                // throws, the rest are skipped, statements already run stay applied and the table
                // keeps its pending changes.
                while (attQueue.Count != 0)
                {
                    string sql = (string)attQueue.Dequeue();
                    ExecuteCommand(sql);
                }

                db.CloseDB();
                // Only after every statement has succeeded are the edits accepted, so the next
                // call doesn't send them again.
                dataTable.AcceptChanges();
            }
            else
            {
                throw new Exception();
            }
        }

        private string[] GetRowValues(DataRow dr, int columnCount)
        {
            string[] value = new string[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                string cellVal = dr[i].ToString().Trim();
                // Empty or whitespace-only values, DBNull included since its text is empty, become
                // the SQL literal null.
                if (cellVal == null || cellVal.Equals(""))
                {
                    value[i] = "null";
                }
                else if (dr.Table.Columns[i].DataType == typeof(String))
                {
                    string genString = (string)cellVal.Clone();
                    // Single quotes are doubled before quoting, e.g. it's becomes 'it''s'.
                    genString = genString.Replace("'", "''");
                    value[i] = "'" + genString + "'";
                }
                else
                {
                    value[i] = (string)cellVal.Clone();
                    // Floating values are written with the invariant culture so the decimal mark
                    // is a point, e.g. 1,5 under a comma culture becomes 1.5.
                    if (dr[i] is double || dr[i] is decimal || dr[i] is float)
                        value[i] = Convert.ToString(dr[i], CultureInfo.InvariantCulture).Trim();
                }

            }
            return value;
        }

        private String GenerateInsertQuery(string tableName, string[] colNames, string[] values)
        {
            string cols = "";
            string vals = "";
            for (int i = 0; i < colNames.Length; i++)
            {
                cols += colNames[i] + ",";
                vals += values[i] + ",";
            }
            cols = cols.Remove(cols.Length - 1);
            vals = vals.Remove(vals.Length - 1);
            // E.g. table T, names [ID],[NAME], values 5,'x' gives INSERT INTO [T] ([ID],[NAME])
            // VALUES (5,'x'); with the trailing commas removed above.
            string sql = "INSERT INTO [" + tableName + "] (" + cols + ") VALUES (" + vals + ");";
            return sql;
        }

        private string GenerateDeleteQuery(string tableName, string id)
        {
            // The id is inserted unquoted, as a number.
            string sql = "DELETE FROM [" + tableName + "] WHERE ID = " + id;
            return sql;
        }

        private string GenerateUpdateQuery(string tableName, string[] colNames, string[] values)
        {
            string sql;
            string cols = "";
            string id = "";
            for (int i = 0; i < colNames.Length; i++)
            {
                // Exact, case-sensitive match on the bracketed name built by
                // GetTableColumnName(DataTable); every other column becomes an assignment.
                if (colNames[i].Equals("[ID]"))
                {
                    id = "ID" + "=" + values[i];
                }
                else
                {
                    cols += " " + colNames[i] + "=" + values[i] + ",";
                }
            }
            cols = cols.Remove(cols.Length - 1);
            // E.g. [ID],[SIZE],[AMP] with 4,'10',30 gives UPDATE [T] SET [SIZE]='10', [AMP]=30
            // WHERE ID=4; each assignment brings its own leading space.
            sql = "UPDATE [" + tableName + "] SET" + cols + " WHERE " + id + ";";
            return sql;
        }

        #endregion


        #region Remove, Copy & Get Columns

        public void RemoveTable(string tableName)
        {
            if (db.OpenDB(sFilePath))
            {
                db.DeleteTable(tableName);
                db.CloseDB();
            }
            else
            {
                throw new Exception();
            }
        }

        public void CopyTable(String oldTableName, String newTableName, DataSet dataset)
        {
            // SELECT INTO copies columns and rows but no primary key, hence the ALTER TABLE below.
            string cmdText = "SELECT * INTO [" + newTableName + "] FROM [" + oldTableName + "]";

            // The old table is loaded first so its columns can be checked for ID.
            if (dataset.Tables[oldTableName] == null)
                LoadTable(oldTableName, dataset);
            ExecuteCommand(cmdText);
            //Add back primary key for table which has ID column.
            if (dataset.Tables[oldTableName].Columns.Contains(ID))
            {
                cmdText = "ALTER TABLE [" + newTableName + "] ADD PRIMARY KEY (ID)";
                ExecuteCommand(cmdText);
            }
        }

        public string[] GetTableColumnName(string tableName, DataSet dataset)
        {
            DataTable dt;
            if (dataset.Tables[tableName] == null)
            {
                // A table not yet loaded is read into a throwaway DataSet, so the caller's DataSet
                // is not changed.
                DataSet newDs = new DataSet();
                LoadTable(tableName, newDs);
                dt = newDs.Tables[0];
            }
            else
            {
                dt = dataset.Tables[tableName];
            }
            string[] colName = new string[dt.Columns.Count];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Plain names, unlike the bracketed ones from the DataTable overload.
                colName[i] = dt.Columns[i].ColumnName;
            }
            return colName;
        }

        public string[] GetTableColumnName(DataTable dataTable)
        {
            string[] colName = new string[dataTable.Columns.Count];
            int i = 0;
            foreach (DataColumn dc in dataTable.Columns)
            {
                colName[i++] = "[" + dc.ColumnName + "]";
            }
            return colName;
        }

        #endregion

        #region Add & Remove Column

        public void AddColumn(String tableName, String colName, String colType)
        {
            String type = "";
            // Only TEXT and NUMBER are known; any other type, null included, becomes TEXT(255).
            switch (colType)
            {
                case "TEXT":
                    type = "TEXT(255)";
                    break;
                case "NUMBER":
                    type = "NUMBER";
                    break;
                default:
                    type = "TEXT(255)";
                    break;
            }
            String cmdText = "ALTER TABLE [" + tableName + "] ADD COLUMN [" + colName + "] " + type;

            ExecuteCommand(cmdText);
        }

        public void DropColumn(String tableName, String colName)
        {
            String cmdText = "ALTER TABLE [" + tableName + "] DROP COLUMN [" + colName + "]";
            ExecuteCommand(cmdText);
        }

        public void RenameColumn(String tableName, String oldColName, String newColName)
        {
            String cmdText = "ALTER TABLE [" + tableName + "] RENAME COLUMN [" + oldColName + "] TO [" + newColName + "]";
            ExecuteCommand(cmdText);
        }

        #endregion

        #region helper functions, controlling [table/column/content] access rights

        public bool IsFixedSchema(String tableName)
        {
            // Upper-cased before NameParser classifies it. Only two cases give false: type
            // NAME_MTR_WSTD_STD, and type MOTOR_I_SFX_STD with a name containing MOTOR_I_CALC;
            // every other table has a fixed schema.
            tableName = tableName.ToUpper();
            NameParser.TableType type = NameParser.getNamingType(tableName);

            if (type == NameParser.TableType.NAME_MTR_WSTD_STD) // pr_mtr_lvl_std
                return false;

            if (type == NameParser.TableType.MOTOR_I_SFX_STD)
                if (tableName.Contains(MOTOR_I_CALC)) // pr_mtr_i_calc_lvl_std
                    return false;
                else                                  // pr_mtr_i_lvl_std
                    return true;

            return true;
        }

        public bool IsFixedColumn(String tableName, String colName)
        {
            tableName = tableName.ToUpper();
            colName = colName.ToUpper();
            // Case-insensitive substring tests where the first match decides, so a name containing
            // both AMP and INSUL is handled as an AMP table. A name that matches none fixes every
            // column.
            if (tableName.Contains(AMP))  // pr_wire_amp_alt
            {
                if (colName.Equals(SIZE) || colName.Equals(SIZE_DESC))
                    return true;
                return false;
            }

            if (tableName.Contains(INSUL))  // pr_wire_ins_lvl_std
            {
                if (colName.Equals(INSUL) || colName.Equals(INSUL_DESC) || colName.Equals(TEMP))
                    return true;
                return false;
            }

            if (tableName.Contains(XLR))
            {
                if (colName.Equals(SIZE))
                    return true;
                return false;
            }

            if (tableName.Contains(MOTOR_I_CALC))  // pr_mtr_i_calc_lvl_std
            {
                if (colName.Equals(TYPE))
                    return true;
                return false;
            }

            return true;
        }

        public bool IsFixedContent(String tableName)
        {
            tableName = tableName.ToUpper();
            // Exact matches only, after upper-casing; a name that merely contains WIRESIZE is not
            // fixed.
            if (tableName.Equals(CATALOGSEL))
                return true;

            if (tableName.Equals(WIRESIZE))
                return true;

            return false;
        }

        #endregion

    }
}
