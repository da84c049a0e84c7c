/*
 * Exposes footprint database operations to AutoLISP as registered LISP functions. Each function
 * turns its ResultBuffer into a TypedValue array, checks the argument count and sometimes the
 * types, and gets an IFootprintStore for the connection context from CatalogStoreFactory. It then
 * connects, runs one store call, disconnects, and converts the result through LispUtil into a
 * ResultBuffer, double or bool. Insert, delete and update functions build their SQL with the
 * factory's active IQueryBuilder before any store is created. Authentication, connection,
 * inaccessible-database and timeout exceptions raise a popup, other exceptions are logged to the
 * debug window, and after a caught exception each function returns its initial value: null, 0 or
 * false.
 */
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.SharedControl;

namespace Autodesk.Electrical.AceCatalogBrowser
{
	/// <summary>
	/// lisp functions for footprint database operations
	/// </summary>
	public class LispFootprintDbInterface
	{
		/// <summary>
		/// Asks the factory singleton for a store on every call, so no store or connection is kept
		/// between LISP calls; callers treat a null store like a failed connect.
		/// </summary>
		private static IFootprintStore GetFootprintDataStore(string connContext)
		{
			return CatalogStoreFactory.Instance.CreateFootprintStore(connContext);
		}

		/// <summary>
		/// Get the ResultBuffer containing field names and field type from a table schema
		///   GetFieldSpecs ConnContext Table
		/// </summary>
		[LispFunction("AEFootprintGetFieldSpecs")]
		public static ResultBuffer FootprintGetFieldSpecs(ResultBuffer args)
		{
			// Stays null for every rejected argument list, failed connect or caught exception, so
			// the caller gets no buffer in all those cases.
			ResultBuffer rb = null;

			if (args == null)
				return rb;

			TypedValue[] values = args.AsArray();
			// Exactly two values are accepted: the connection context and the table name, and both
			// must be text.
			if (values.Length != 2)
				return rb;

			if (values[0].TypeCode != (Int32)LispDataType.Text ||
				values[1].TypeCode != (Int32)LispDataType.Text)
				return rb;

			try
			{
				string ConnContext = values[0].Value.ToString();
				string tableName = values[1].Value.ToString();

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					// Both the schema table and the schema source are read while connected; only
					// the first decides whether a buffer is built, and the second is passed along
					// even if it is null.
					DataTable dt = footprintStore.getSchemaTable(tableName);
					DataTable dt2 = footprintStore.fillSchemaSource(tableName);
					// Disconnects before converting, so the conversion works only on the
					// DataTables already loaded into memory.
					footprintStore.DbStore.disconnect();

					if (dt != null)
						rb = LispUtil.createFieldSpecReturnBuf(dt, dt2);
				}
			}
			catch (Exception ex)
			{
				// Only these four connection-related exception types reach the popup tagged as a
				// footprint database error; any other exception, including bad argument values, is
				// only logged.
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return rb;
		}

		/// <summary>
		/// Get number of records in footprint database
		///   GetRecordCount ConnContext Table
		/// </summary>
		[LispFunction("AEFootprintGetRecordCount")]
		public static Double FootprintGetRecordCount(ResultBuffer args)
		{
			// The count is returned as a Double, and 0 is also the result when the arguments are
			// rejected or the store cannot connect.
			Double count = 0;

			if (args == null)
				return count;

			TypedValue[] values = args.AsArray();
			// Only a lower bound is checked and the types are not, so extra values are ignored and
			// any value is read through ToString inside the try.
			if (values.Length < 2)
				return count;

			try
			{
				string ConnContext = values[0].Value.ToString();
				string tableName = values[1].Value.ToString();

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					count = footprintStore.getFootprintRecordCount(tableName);
					footprintStore.DbStore.disconnect();
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return count;
		}

		/// <summary>
		/// Get the names of all the tablse in the database
		/// The table names are returned in a stringlist
		///   GetTableNames ConnContext
		/// </summary>
		[LispFunction("AEFootprintGetTableNames")]
		public static ResultBuffer FootprintGetTableNames(ResultBuffer args)
		{
			ResultBuffer rb = null;

			if (args == null)
				return rb;

			TypedValue[] values = args.AsArray();
			// Takes exactly one text value, the connection context.
			if (values.Length != 1 ||
				values[0].TypeCode != (Int32)LispDataType.Text)
				return rb;

			try
			{
				string ConnContext = values[0].Value.ToString();

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ( (footprintStore != null) && footprintStore.DbStore.connect())
				{
					List<string> tableList = footprintStore.getTableNames().ToList<string>();
					// The string list buffer is built while the connection is still open, before
					// the disconnect.
					rb = LispUtil.createStringListReturnBuf(tableList);
					footprintStore.DbStore.disconnect();
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return rb;
		}

		/// <summary>
		/// Check if a given Table Name exist in the database
		/// Returns true if the table exist, false if it does not.
		///   DoesTableExist ConnContext TableName
		/// </summary>
		[LispFunction("AEFootprintDoesTabExist")]
		public static bool FootprintDoesTableExist(ResultBuffer args)
		{
			if (args == null)
				return false;

			TypedValue[] values = args.AsArray();
			if (values.Length != 2 ||
				values[0].TypeCode != (Int32)LispDataType.Text ||
				values[1].TypeCode != (Int32)LispDataType.Text)
				return false;

			try
			{
				string ConnContext = values[0].Value.ToString();
				string tableName = values[1].Value.ToString();

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ( (footprintStore != null) && footprintStore.DbStore.connect())
				{
					List<string> tableList = footprintStore.getTableNames().ToList<string>();
					footprintStore.DbStore.disconnect();

					// Only the requested name is upper-cased and List.Contains compares
					// case-sensitively, so "pinlist" matches only when the store reports
					// "PINLIST".
					if (tableList.Contains(tableName.ToUpper()))
					{
						return true;
					}
					// This false means the store connected but had no such table; a null store or
					// failed connect falls through to the final return instead.
					return false;
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return false;
		}

		/// <summary>
		/// Try to open a connection to the database.
		/// Returns true if successfully opened, false for all other cases.
		///   OpenDb 
		///   OpenDb ConnContext
		/// </summary>
		[LispFunction("AEFootprintOpenDb")]
		public static bool FootprintOpenDb(ResultBuffer args)
		{
			if (args == null)
				return false;

			var result = false;

			TypedValue[] values = args.AsArray();
			// An empty argument list is rejected; a first value that is not text is still accepted
			// below.
			if (values.Length < 1)
				return result;

			try
			{
				string connContext = string.Empty;
				// A first value that is not text leaves the context empty, and the empty string is
				// passed unchanged to the factory.
				if (values[0].TypeCode == (Int32)LispDataType.Text)
				{
					connContext = values[0].Value.ToString();
				}

				IFootprintStore footprintStore = GetFootprintDataStore(connContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					// True means only that connecting succeeded; the connection is closed at once
					// and nothing is kept open for later calls.
					result = true;
					footprintStore.DbStore.disconnect();
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return result;
		}

		/// <summary>
		/// Retrieve the table entries based on the Sql query
		/// call lisp as
		///   (setq table (AEFootprintSelect ConnContext sql))
		/// </summary>
		[LispFunction("AEFootprintSelect")]
		public static ResultBuffer CatSqlSelect(ResultBuffer args)
		{
			ResultBuffer rb = null;
			if (args == null)
				return rb;

			TypedValue[] values = args.AsArray();

			// At least two text values are required; any values after the SQL text are ignored.
			if (values.Length < 2 ||
				values[0].TypeCode != (Int32)LispDataType.Text ||
				values[1].TypeCode != (Int32)LispDataType.Text)
				return rb;

			try
			{
				string ConnContext = values[0].Value.ToString();
				string sql = values[1].Value.ToString();

				// An empty SQL string returns null before any store is created.
				if (String.IsNullOrEmpty(sql))
					return rb;

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					// The SQL text from LISP is passed to the store exactly as given.
					DataTable dt = footprintStore.queryFootprintEntries(sql);
					footprintStore.DbStore.disconnect();

					if (dt != null)
						rb = LispUtil.createTableReturnBuf(dt);
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return rb;
		}

		/// <summary>
		/// Add a record to the footprint table
		///   AddRecord ConnContext TableName FieldNameList 
		/// </summary>
		[LispFunction("AEFootprintAddRecord")]
		public static bool FootprintAddRecord(ResultBuffer args)
		{
			if (args == null)
				return false;

			TypedValue[] values = args.AsArray();
			// The field list is expected from the third value onward.
			if (values.Length < 3)
				return false;

			bool result = false;
			try
			{
				string ConnContext = values[0].Value.ToString();
				string tableName = values[1].Value.ToString();

				if (String.IsNullOrEmpty(tableName))
					return result;

				List<Tuple<string, string>> valueList = null;
				// GetFieldDataList parses the arguments starting at index 2 into name and value
				// tuples; if parsing fails, no SQL is built.
				if (!LispUtil.GetFieldDataList(args, 2, out valueList))
					return result;

				//constuct the fieldnames and values string
				string strFieldnames = string.Empty;
				string strValues = string.Empty;
				IQueryBuilder footprintQueryBuilder = CatalogStoreFactory.Instance.ActiveQueryBuilder;

				// Joins the names and the quoted values in the same order, for example ("A","1")
				// and ("B","x") give "A,B" and the two quoted values separated by a comma.
				for (int i = 0; i < valueList.Count; i++)
				{
					var ntuple = valueList[i];
					strFieldnames += ntuple.Item1;
					strValues += footprintQueryBuilder.GetQuotedValue(ntuple.Item2, false);
					if (i != (valueList.Count - 1))
					{
						strFieldnames += ",";
						strValues += ",";
					}
				}

				string insertCmd;

				// The insert text is built before connecting, so a builder exception never opens a
				// connection.
				insertCmd = footprintQueryBuilder.BuildInsertQuery(tableName, strFieldnames, strValues);

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					// The result comes from the store's non-query execution and is false when the
					// store is null or cannot connect.
					result = footprintStore.execFootprintNonQueryCmd(insertCmd);
					footprintStore.DbStore.disconnect();
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}
			return result;
		}

		/// <summary>
		/// Delete records from footprint table
		///   DeleteRecords ConnContext TableName FilterQuery 
		/// </summary>
		[LispFunction("AEFootprintDeleteRecords")]
		public static bool FootprintDeleteRecords(ResultBuffer args)
		{
			bool result = false;
			if (args == null)
				return result;

			TypedValue[] values = args.AsArray();
			// Exactly three values are required: context, table and filter.
			if (values.Length != 3)
				return result;

			try
			{
				string ConnContext = values[0].Value.ToString();
				string tableName = values[1].Value.ToString();
				// The filter text is passed to BuildDeleteQuery as given; an empty filter is not
				// rejected here.
				string filterQuery = values[2].Value.ToString();

				if (String.IsNullOrEmpty(tableName))
					return result;

				string deleteCmd = CatalogStoreFactory.Instance.ActiveQueryBuilder.BuildDeleteQuery(tableName, filterQuery);

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					result = footprintStore.execFootprintNonQueryCmd(deleteCmd);
					footprintStore.DbStore.disconnect();
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Modify records from footprint table
		///   ModifyRecords ConnContext TableName FilterQuery FieldNameValueList
		/// </summary>
		[LispFunction("AEFootprintModifyRecords")]
		public static bool FootprintModifyRecords(ResultBuffer args)
		{
			if (args == null)
				return false;

			bool result = false;

			TypedValue[] values = args.AsArray();
			if (values.Length < 3)
				return false;

			try
			{
				string ConnContext = values[0].Value.ToString();
				string tableName = values[1].Value.ToString();
				string filterQuery = values[2].Value.ToString();

				//field name and value is stored as a list in fourth element of list
				int i = 3;
				// The fourth value must open a LISP list, which holds the name and value pairs to
				// assign.
				if (values[i].TypeCode != (Int32)LispDataType.ListBegin)
					return false;

				List<Tuple<string, string>> valueList = null;
				// Parsing starts at that list, index 3, and produces the name and value tuples.
				if (!LispUtil.GetFieldDataList(args, i, out valueList))
					return result;

				//constuct the fieldnames and values string
				int valueCount = valueList.Count;
				string fieldValues = string.Empty;
				IQueryBuilder footprintQueryBuilder = CatalogStoreFactory.Instance.ActiveQueryBuilder;

				// The index variable used above is reused as the loop counter.
				for (i = 0; i < valueCount; i++)
				{
					string name = valueList[i].Item1;
					// Entries with an empty field name produce no assignment.
					if (String.IsNullOrEmpty(name))
						continue;

					string value = valueList[i].Item2;

					// A null, empty or whitespace-only value becomes an explicit NULL assignment
					// on the db-safe name, for example a value of "  " gives " <name> = NULL";
					// other values go through GetDbSafeAssignment.
					if (String.IsNullOrEmpty(value?.Trim()))
						fieldValues = $"{fieldValues} {footprintQueryBuilder.GetDbSafeName(name)} = NULL";
					else
						fieldValues += footprintQueryBuilder.GetDbSafeAssignment(name, value);

					if (i != valueCount - 1)
						fieldValues += ",";
				}

				fieldValues.Replace("''", "NULL");

				// The assignment list and the filter text become a single update command.
				string modifyCmd = footprintQueryBuilder.BuildUpdateQuery(tableName, fieldValues, filterQuery);

				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					result = footprintStore.execFootprintNonQueryCmd(modifyCmd);
					footprintStore.DbStore.disconnect();
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}
			return result;
		}

		/// <summary>
		/// Get records from footprint table
		///   GetRecords ConnContext TableName QueryFilter Parameterfield TopNto
		/// </summary>
		[LispFunction("AEFootprintGetRecords")]
		public static ResultBuffer FootprintGetRecords(ResultBuffer args)
		{
			ResultBuffer rb = null;

			if (args == null)
				return rb;

			TypedValue[] values = args.AsArray();
			// Exactly five values are required: context, table, filter, parameter field and the
			// top-N text.
			if (values.Length != 5)
				return rb;

			try
			{
				// The fixed TOP value is used only when no parameter field is given.
				const int topN = 10; // TOP value used for query
				bool bGetItemsAlphabetically = false;

				string ConnContext = values[0].Value.ToString();
				string tableName = values[1].Value.ToString();
				string filterQuery = values[2].Value.ToString();
				string paraField = values[3].Value.ToString();
				string nTopToStr = values[4].Value.ToString();

				if (String.IsNullOrEmpty(tableName))
					return rb;

				// An empty filter is replaced by "*" before it reaches the query builder.
				if (String.IsNullOrEmpty(filterQuery))
				{
					filterQuery = "*";
				}

				// An empty parameter field selects the top-N query; otherwise any "*" is turned
				// into "%", so "ABC*" becomes "ABC%".
				if (String.IsNullOrEmpty(paraField))
				{
					bGetItemsAlphabetically = true;
				}
				else
				{
					//when it contains *, it should convert to fit sql server.
					if (paraField.Contains("*"))
						paraField = paraField.Replace("*", "%");
				}

				string queryStr = string.Empty;
				IQueryBuilder footprintQueryBuilder = CatalogStoreFactory.Instance.ActiveQueryBuilder;

				if (bGetItemsAlphabetically)
				{
					// The fourth builder argument is null, and the caller's top-N text is passed
					// through unparsed.
					queryStr = footprintQueryBuilder.BuildSelectTopNQuery(
						tableName, topN, filterQuery, null, nTopToStr);
				}
				else
				{
					queryStr = footprintQueryBuilder.BuildSelectQuery(tableName, filterQuery, paraField);
				}
				IFootprintStore footprintStore = GetFootprintDataStore(ConnContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					DataTable dt = footprintStore.queryFootprintEntries(queryStr);
					footprintStore.DbStore.disconnect();

					// A query that returns no rows gives null, not an empty record buffer.
					if (dt != null && dt.Rows.Count > 0)
						rb = LispUtil.createRecordsReturnBuf(ref dt);
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return rb;
		}

		/// <summary>
		/// Create new footprint table
		///   CreateNewTable ConnContext NewTableName 
		/// </summary>
		[LispFunction("AEFootprintCreateNewTable")]
		public static bool FootprintCreateNewTable(ResultBuffer args)
		{
			// The null-conditional call avoids calling AsArray on a null buffer, and the null
			// check that follows short-circuits before Length is read.
			var values = args?.AsArray();
			if (args == null || values.Length < 2)
				return false;

			bool result = false;
			try
			{
				string connContext = string.Empty;
				// As in the open function, a first value that is not text leaves the connection
				// context empty.
				if (values[0].TypeCode == (Int32)LispDataType.Text)
				{
					connContext = values[0].Value.ToString();
				}

				string footprintTable = values[1].Value.ToString();
				if (String.IsNullOrEmpty(footprintTable))
					return result;

				bool overWrite = false;
				// The optional third value must read as "true" or "false" to Boolean.TryParse,
				// ignoring case; any other text leaves overwrite off.
				if (values.Length > 2)
					Boolean.TryParse(values[2].Value.ToString(), out overWrite);

				IFootprintStore footprintStore = GetFootprintDataStore(connContext);
				if ((footprintStore != null) && footprintStore.DbStore.connect())
				{
					var tableList = footprintStore.getTableNames();
					//there is an existing table then drop it
					if (overWrite && tableList.Contains(footprintTable))
					{
						string dropFootprintCmd = CatalogStoreFactory.Instance.ActiveQueryBuilder.BuildDropTableQuery(footprintTable);
						footprintStore.execFootprintNonQueryCmd(dropFootprintCmd);
					}
					//create table
					result = footprintStore.createNewFootprintTable(footprintTable);
					footprintStore.DbStore.disconnect();
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return result;
		}

		/// <summary>
		/// Return the sql server path info (data source\database name)
		/// in a list of one item when the sql server mode is active.
		/// </summary>
		[LispFunction("AEFootprintSqlServerPath")]
		public static ResultBuffer AECatSqlServerPath(ResultBuffer args)
		{
			// The arguments are not read; the path comes from the factory's footprint connection
			// string.
			ResultBuffer rb = null;
			try
			{
				// In any other database mode the function returns null.
				if (CatalogStoreFactory.Instance.DbMode == DbStoreMode.SqlServer)
				{
					// The builder parses the connection string and throws if it is malformed,
					// which lands in the generic log branch.
					var sbuilder = new System.Data.SqlClient.SqlConnectionStringBuilder(CatalogStoreFactory.Instance.FootprintDbConnString);

					// For example, data source "SRV\INST" and catalog "Footprints" give
					// "SRV\INST\Footprints".
					string sqlPath = sbuilder.DataSource + "\\" + sbuilder.InitialCatalog;
					List<string>  valueList = new List<string> { sqlPath  };
					// The path goes back as a string list with one element.
					rb = LispUtil.createStringListReturnBuf(valueList);
				}
			}
			catch (Exception ex)
			{
				if (ex is AceDbSqlAuthenticationException ||
					ex is AceDbSqlConnectionException ||
					ex is AceDbSqlDbInaccessibleException ||
					ex is AceDbSqlTimeoutException)
				{
					CatalogGrid.DatabaseConnectionErrorPopup(ex, null,
						AceDbType.Footprint);
				}
				else
				{
					LispUtil.LogExceptionToDebugWindow(ex);
				}
			}

			return rb;
		}
	}
}
