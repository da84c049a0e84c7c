using System;
using Exception = System.Exception;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using AceSelectionSet = Autodesk.Electrical.SharedControl.AceSelectionSet;
using FilterValue = System.Tuple<int, string>;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.AceDataStore.Common;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.AutoCAD.Windows;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;



namespace Autodesk.Electrical.AceCatalogBrowser
{
    public class LispCatalogDbInterface
    {

        // This methods retreives the relevant ICatalogStore object based *only* on the connectionContext
        // that is passed. It does not set the active category so that the active categoy ( which was set 
        // when the catalog was opened ) does not get overwithen. It will reuse the associated CatalogStore
        // if it is given the same connection string

        private static ICatalogStore GetDataStore(string connContext)
        {
            return CatalogStoreFactory.Instance.CreateCatalogStore(connContext);
        }  

        private static IQueryBuilder queryBuilder
        {
            get
            {
                return CatalogStoreFactory.Instance.ActiveQueryBuilder;
            }
        }



        /// <summary>
        ///    Return the Field Spec of the items in the a given database
        /// </summary>
        /// <param name="args">[in] args[ 0 ] Connection Context :
        ///    This string defines access mode and the connection string "DBMOD=AccessDB" or "DBMODE=MsSQLDB; Connectionstring='Ds=MyServer'..."
        /// <param name="args">[in] args[ 1 ] TableName
        /// <returns> A resultbuffer of the format
        /// ( (0 (<"column name"><"display name"><"column description"><"column datatype"><Column datatype info>)) 
        /// ( 1 (<"column name"><"display name"><"column description"><"column datatype"><Column datatype info>)) 
        /// ( 2 (<"column name"><"display name"><"column description"><"column datatype"><Column datatype info>)) 
        /// </returns>
        /// 
        [LispFunction("AECatGetFieldSpecs")]
        public static ResultBuffer CatGetFieldSpecs(ResultBuffer args)
        {
            ResultBuffer retVal = null;
            if (args == null)
            {
                return retVal;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length != 2 || tVals[0].TypeCode != (int)LispDataType.Text || tVals[1].TypeCode != (int)LispDataType.Text)
            {
                return retVal;
            }

            try
            {
                string connContext = tVals[0].Value.ToString();
                string catName = tVals[1].Value.ToString();
              
                ICatalogStore catStore = GetDataStore(connContext);

                // Connect to Primary DB store 
                if (catStore != null && catStore.DbStore.connect())
                {
                    DataTable colSchema = catStore.getSchemaTable(catName);
                    if (colSchema != null)
                    {
                        DataTable schemaSource = catStore.fillSchemaSource( catName );
                        retVal = LispUtil.createFieldSpecReturnBuf(colSchema, schemaSource);
                    }
                    ReleaseDbConnection(catStore);
                }
            }
            catch
            {
                // still return null, no need log in this command to disrupt main flow
            }
            return retVal;
        }

        /// <summary>
        ///  close temporary db connection 
        /// </summary>
        private static void ReleaseDbConnection(ICatalogStore catStore)
        {
            // disconnect from Alternate Db - only if its not the Primary Db
            if (catStore.DbStore.ConnectionContext != CatalogStoreFactory.Instance.PrimaryDbConnString)
            {
                catStore.DbStore.disconnect();
            }
        } 

        /// <summary>
        ///    Lisp interface to fetch all table names in a given database
        /// </summary>
        /// <param name="args">[in] args[ 0 ] Connection Context
        ///    This string defines access mode and the connection string "DBMOD=AccessDB" or "DBMODE=MsSQLDB; Connectionstring='Ds=MyServer'..."
        /// <returns> A resultbuffer of the format
        /// ( (0 TableName1 ) ( 1 TableName2 ) ( 2 TableName3 ) )
        /// </returns>
        /// 
        [LispFunction("AECatGetTableNames")]
        public static ResultBuffer CatGetTableNames(ResultBuffer args)
        {
            ResultBuffer retVal = null;
            if (args == null)
            {
                return retVal;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length != 1 || tVals[0].TypeCode != (int)LispDataType.Text)
            {
                return retVal;
            }
            try
            {
                string connContext = tVals[0].Value.ToString();
                ICatalogStore catStore = GetDataStore(connContext);
                              
                // Connect to Primary DB store 
                if (catStore != null && catStore.DbStore.connect())
                {
                    //Get Category List
                    List<string> tableNames = catStore.getCategoryNames().ToList();
                    tableNames = tableNames.ConvertAll(x => x.ToUpper());

                    retVal = LispUtil.createStringListReturnBuf(tableNames);
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e) 
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }         
            return retVal;
        }

        /// <summary>
        /// Returns the list of lookups category names 
        /// </summary>
        /// <param name="connContext"></param>
        /// <returns></returns>
        [LispFunction("AECatLukupTabNames")]
        public static ResultBuffer AECatLukupTabNames(ResultBuffer args)
        {
            ResultBuffer retVal = null;
            if (args == null)
            {
                return retVal;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length != 1 || tVals[0].TypeCode != (int)LispDataType.Text)
            {
                return retVal;
            }
            try
            {
                string connContext = tVals[0].Value.ToString();
                ICatalogStore catStore = GetDataStore(connContext);

                // Connect to Primary DB store 
                if (catStore != null && catStore.DbStore.connect())
                {
                    //Get Category List
                    List<string> lukupTableNames = catStore.getLookupCategoryNames().ToList();
                    retVal = LispUtil.createStringListReturnBuf(lukupTableNames);
                    ReleaseDbConnection(catStore);              
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retVal;
        }

        /// <summary>
        ///    Get item records matching the search criteria. Ex : ( "DB0=MyAccessDb;DBQ=C:\MyFolder;DBQ=MYDB.accdb" "Fuse" "*" "SW=3.5" "SizeUp 5")
        /// </summary>
        ///  
        /// <param name="args">[ 0 ] is "ConnectionString",
        ///          [ 1 ] is "tableName", 
        ///          [ 2 ] is "Select statement" - this will be the column id names. 
        ///          [ 3 ] is "criteria for WHERE" 
        ///          [ 4 ] is "Order by" - this will have the column id names + (append 'DESC' for Descending or 'ASC' for ascending results)
        ///
        /// <returns> A resultbuffer of the format 
        /// ( ("<"Field Id1 i.e Column1 Name "> <"Field Id2 i.e Column2 Name ">....<"Field IdN i.e ColumnN Name"> ") 
        ///   ("<"Field1 Value"><"Field2 Value">..<"FieldN Value">")
        ///   ("<"Field1 Value"><"Field2 Value">..<"FieldN Value">")
        ///   ("<"Field1 Value"><"Field2 Value">..<"FieldN Value">")
        /// </returns>
        /// 
        [LispFunction("AECatGetRecords")]
        public static ResultBuffer CatGetRecords(ResultBuffer args)
        {
            ResultBuffer retVal = null;
            if (args == null)
            {
                return retVal;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length != 5)
            {
                return retVal;
            }

            try
            {
                bool findAll = false;
               
                string connContext = tVals[0].Value.ToString();
                string category = tVals[1].Value.ToString();
                string selectStatement = tVals[2].Value.ToString();
                string whereStr = tVals[3].Value.ToString();
                string orderBy = tVals[4].Value.ToString();

                if (String.IsNullOrEmpty(category))
                {
                    return retVal;
                }
                if (String.IsNullOrEmpty(selectStatement))
                {
                    selectStatement = "*";
                }
                if (String.IsNullOrEmpty(whereStr))
                {
                    findAll = true;
                }
                else
                {
                    // For database querying, asterisks (*) will be translated as % 
                    if (whereStr.Contains("*"))
                    {
                        whereStr = whereStr.Replace("*", "%");
                    }
                }

                // get a query string
                string sqlStr = string.Empty;
                if (findAll)
                {
                    sqlStr = queryBuilder.BuildSelectTopNQuery(category, 10, selectStatement, null, orderBy);
                }
                else
                {
                    sqlStr = queryBuilder.BuildSelectQuery(category, selectStatement, whereStr);
                }

                ICatalogStore catStore = GetDataStore(connContext);
                if (catStore != null && catStore.DbStore.connect())
                {
                    DataTable resTable = catStore.queryCatalogEntries(sqlStr);
                    if (resTable != null && resTable.Rows.Count > 0 )
                    {
                        retVal = LispUtil.createRecordsReturnBuf(ref resTable);
                    }
                    // disconnect from Alternate Db - only if its not the Primary Db
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException  ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException )
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retVal;
        }

     

        [LispFunction("AECatGetRecordCount")]
        public static double CatGetRecordCount(ResultBuffer args)
        {
            double retVal = 0.0 ;
            if (args == null)
            {
                return retVal;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 2)
            {
                return retVal;
            }
            try
            {
                string connContext = tVals[0].Value.ToString();
                string catName = tVals[1].Value.ToString();

                ICatalogStore catStore = GetDataStore(connContext);
               
                if (catStore != null && catStore.DbStore.connect())
                {
                    retVal = catStore.getCatalogRecordCount(catName);
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException  ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException )
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retVal; 
        }
  
        /// <summary>
        ///    Delete item records matching the search criteria
        /// </summary>
        ///  
        /// <param name="args">[0] conext, [ 1 ] is "tableName", [ 2 ] is "WHERE CLAUSE"  
        ///
        [LispFunction("AECatDeleteRecords")]
        public static bool CatDeleteRecords(ResultBuffer args)
        {
            bool retVal = false;
            if (args == null)
            {
                return retVal;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length != 3)
            {
                return retVal;
            }

            try
            {
                string connContext = tVals[0].Value.ToString();
                // the target category name 
                string catName = tVals[1].Value.ToString();
                string whereStr = tVals[2].Value.ToString();

                if (String.IsNullOrEmpty(catName))
                {
                    return retVal;
                }

                // get a query string
                string sqlStr = CatalogStoreFactory.Instance.ActiveQueryBuilder.BuildDeleteQuery(catName, whereStr);
                ICatalogStore catStore = GetDataStore(connContext);
                if (catStore != null && catStore.DbStore.connect())
                {
                    retVal = catStore.execCatalogNonQueryCmd(sqlStr);
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                    {
                        CatalogGrid.DatabaseConnectionErrorPopup(e);
                    }
                else
                    {
                        LispUtil.LogExceptionToDebugWindow(e);
                    }
            }
            return retVal;
        }

        /// <summary>
        ///    Lisp interface to change item records matching the modify criteria
        /// </summary>
        ///  
        /// <param name="args">[ 0 ] [IN] "connection context string"
        ///                    [ 1 ] [IN] "tableName"
        ///                    [ 2 ] [IN] "WHERE string eg: Model = '1030 505'" 
        ///                    [ 3 ] [IN] List of fields/values in the MapSetDataCollection format
	    ///                    List( List( field1Id, field1Val, RowMask1),
        ///                                     List( field2Id, field2Val, RowMask2),
        ///                                     List( field3Id, field3Val, RowMask3)
        ///                               )
        /// <returns>[OUT] true if the update command succeeded </returns>
        /// 
        [LispFunction("AECatModifyRecords")]
        public static bool CatModifyRecords(ResultBuffer args)
        {
            if (args == null)
            {
                return(false);
            }

            bool retVal = false;
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 3)
            {
                return(false);
            }
            try
            {
                string connContext = tVals[0].Value.ToString();
                // the target category name 
                string catName = tVals[1].Value.ToString();
                string whereStr = tVals[2].Value.ToString();


                // fillup the key value pair that will contain the column's db-safe name and its value to be updated  
                int fieldValStartIdx = 3;
                if (tVals[fieldValStartIdx].TypeCode != (int)LispDataType.ListBegin)
                {
                    return(false);
                }

                // now traverse all the LISP (listof fieldname fieldvalue)
                List<Tuple<string, string>> updateFieldValPair;
                if (!LispUtil.GetFieldDataList(args, fieldValStartIdx, out updateFieldValPair) )
                {
                    return retVal;
                }

                int numFieldsSet = updateFieldValPair.Count;
                string sqlAssignments = string.Empty;

                fieldValStartIdx = 0;
                // Append the column name/coresponding new value to the update query string. eg: "UPDATE foo SET bar='1', bogo='2'....."
                for (; fieldValStartIdx < numFieldsSet; ++fieldValStartIdx)
                {
                    sqlAssignments += queryBuilder.GetDbSafeAssignment( updateFieldValPair[fieldValStartIdx].Item1, updateFieldValPair[fieldValStartIdx].Item2);
                    if (fieldValStartIdx != numFieldsSet - 1)
                    {
                        sqlAssignments += ",";
                    }
                }

                // Only an empty value becomes NULL; a quote doubled inside a value stays.
                sqlAssignments = System.Text.RegularExpressions.Regex.Replace(sqlAssignments, "= ''(?=,|$)", "= NULL");

                // get a query string
                string sqlStr = queryBuilder.BuildUpdateQuery( catName, sqlAssignments, whereStr);
                ICatalogStore catStore = GetDataStore(connContext);
              
                if (catStore != null && catStore.DbStore.connect())
                {
                    retVal = catStore.execCatalogNonQueryCmd(sqlStr);
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException )
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retVal;
        }

        /// <summary>
        ///    Lisp interface to execute a catalog command on the db
        /// </summary>
        /// <param name="args">[0] connection Context, [ 1 ] is the order command object 
        [LispFunction("AECatCommand")]
        public static bool CatCommand(ResultBuffer args)
        {
            if (args == null)
            {
                return false;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 2 || tVals[0].TypeCode != (int)LispDataType.Text || tVals[1].TypeCode != (int)LispDataType.Text)
            {
                return false;
            }

            bool isQuerySuccess = false;

            try
            {
                string connContext = tVals[0].Value.ToString();
                string catalogCmd = tVals[1].Value.ToString();

                ICatalogStore catStore = GetDataStore( connContext );
                if (catStore != null && catStore.DbStore.connect())
                {
                    isQuerySuccess = catStore.execCatalogNonQueryCmd(catalogCmd);
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception ex)
            {
                if (ex is AceDbSqlAuthenticationException ||
                    ex is AceDbSqlConnectionException ||
                    ex is AceDbSqlDbInaccessibleException ||
                    ex is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(ex);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(ex);
                }
            }
            return isQuerySuccess;
        }

        /// <summary>
        ///    Lisp interface to add record to the catalog
        /// </summary>
        /// <returns>[OUT] true if the insert command succeeded </returns>
        /// 
        [LispFunction("AECatAddRecords")]
        public static bool CatAddRecords(ResultBuffer args)
        {
            if (args == null)
            {
                return(false);
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 3)
            {
                return(false);
            }

            bool isQuerySuccess = false;
            try
            {
                string connContext = tVals[0].Value.ToString();
                string category = tVals[1].Value.ToString();
                if ( String.IsNullOrEmpty(category))
                {
                    return isQuerySuccess;
                }

                int newEntryStartIdx = 2;
                List<Tuple<string, string>> colValuePairs;
                if (!LispUtil.GetFieldDataList(args, newEntryStartIdx, out colValuePairs))
                {
                    return isQuerySuccess;
                }

                string colNames = string.Empty;
                string colValues = string.Empty;

                // now traverse all the LISP (listof fieldname fieldvalue)
                for (int idx = 0; idx < colValuePairs.Count; idx++)
                {
                    Tuple<string, string> kvPair = colValuePairs[idx];
                    colNames += kvPair.Item1;
                    colValues += queryBuilder.GetQuotedValue(kvPair.Item2);
                    if (idx != colValuePairs.Count - 1)
                    {
                        colNames += ",";
                        colValues += ",";
                    }
                }

                // convert this pair to a query command string of the form " NAME,REFERENCE1, ...
                string query = queryBuilder.BuildInsertQuery(category, colNames, colValues);

                ICatalogStore catStore = GetDataStore(connContext);
                if ( catStore != null && catStore.DbStore.connect())
                {
                    isQuerySuccess = catStore.execCatalogNonQueryCmd(query);
                    ReleaseDbConnection(catStore);
                }               
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return isQuerySuccess;
        }

        /// <summary>
        /// API command for performing search in the catalog using raw SQL-querie
        /// </summary>
        /// <param name="args">[0] connection Context, [ 1 ] is raw SQL-query 
        /// <returns> A resultbuffer holding the resulting table </returns>
        /// 
        [LispFunction("AECatSelect")]
        public static ResultBuffer CatSqlSelect(ResultBuffer args)
        {
            ResultBuffer rbRes = null;
   
            if (args == null)
            {
                return rbRes;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 2 || tVals[0].TypeCode != (int)LispDataType.Text || tVals[1].TypeCode != (int)LispDataType.Text)
            {
                return rbRes;
            }
           
            try
            {
                string connContext = string.Empty;
                if (tVals[0].TypeCode == (int)LispDataType.Text)
                {
                    connContext = tVals[0].Value.ToString();
                }

                string sqlCmd = tVals[1].Value.ToString();
                if (String.IsNullOrEmpty(sqlCmd))
                {
                    return rbRes;
                }

                ICatalogStore catStore = GetDataStore(connContext);
                // Connect to the db store 
                if ( catStore != null && catStore.DbStore.connect())
                {
                    DataTable resTable = catStore.queryCatalogEntries(sqlCmd);
                    if ( resTable != null )
                    {
                        rbRes = LispUtil.createTableReturnBuf(resTable);
                    }
                    // disconnect from Alternate Db - only if its not the Primary Db
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }         
            return rbRes ;
        }

        /// <summary>
        ///  API to create new table  on the db
        /// </summary>
        /// <param name="args">[0] connection Context, [ 1 ] newCategory name 
        ///<returns> error status - true if successful</returns>
        ///
        [LispFunction("AECatCreateNewTable")]
        public static bool CatCreateNewTable(ResultBuffer args)
        {
            if (args == null)
            {
                return false;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 2 )
            {
                return false;
            }

            bool retval = false;
            try
            {
                string connContext = string.Empty;
                if (tVals[0].TypeCode == (int)LispDataType.Text)
                {
                    connContext = tVals[0].Value.ToString();
                }

                string newCategory = tVals[1].Value.ToString();
                if (String.IsNullOrEmpty(newCategory))
                {
                    return retval;
                }

                ICatalogStore catStore = GetDataStore(connContext);
                if (catStore != null && catStore.DbStore.connect())
                {
                    // Create a new table and write to database
                    retval = catStore.createNewCatTable(newCategory);
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retval;
        }

        /// <summary>
        ///  API to delete a table
        /// </summary>
        /// <param name="args">[0] connection Context, [ 1 ] category name - delete
        /// <returns> Boolean - error status - true = Category was deleted successfully. </returns>
        /// 
        [LispFunction("AECatDeleteCat")]
        public static bool CatDeleteCategory(ResultBuffer args)
        {
            bool retVal = false;
            if (args == null)
            {
                return retVal;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 2)
            {
                return retVal;
            }

            try
            {
                string connContext = string.Empty;
                if (tVals[0].TypeCode == (int)LispDataType.Text)
                {
                    connContext = tVals[0].Value.ToString();
                }
                string newCategory = tVals[1].Value.ToString();
                if ( String.IsNullOrEmpty(newCategory) )
                {
                    return retVal;
                }

                ICatalogStore catStore = GetDataStore(connContext);
                if ( catStore != null && catStore.DbStore.connect())
                {
                    retVal = catStore.deleteCategory(newCategory);
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retVal;
        }


        /// <summary>
        /// Close connection to the catalog backup. This function is usually called when closing ACE
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [LispFunction("AECatClearCache")]
        public static bool CatClearCache(ResultBuffer args)
        {
            bool retVal = false;
            if (args == null)
            {
                return retVal;
            }

            TypedValue[] tVals = args.AsArray();
            if (tVals.Length < 1)
            {
                return retVal;
            }

            try
            {
                string connContext = string.Empty;
                if (tVals[0].TypeCode == (int)LispDataType.Text)
                {
                    connContext = tVals[0].Value.ToString();
                }

                ICatalogStore catStore = GetDataStore(connContext);
                if (catStore != null)
                {
                    // Disconnect the default Provider.
                    catStore.disconnectDataStore();
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }

            return retVal;
        }

        [LispFunction("AECatOpenDb")]
        public static bool CatOpenDb(ResultBuffer args)
        {
            bool retVal = false;
            if (args == null)
            {
                return retVal;
            }

            TypedValue[] tVals = args.AsArray();
            if ( tVals.Length < 1)
            {
                return retVal;
            }
            try
            {
                string connContext = string.Empty;
                if (tVals[0].TypeCode == (int)LispDataType.Text)
                {
                    connContext = tVals[0].Value.ToString();
                }
                ICatalogStore catStore = GetDataStore( connContext);
                if ( catStore != null && catStore.DbStore.connect() )
                {
                    retVal = true;
                    // disconnect from Alternate Db - only if its not the Primary Db
                    ReleaseDbConnection(catStore);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                    e is AceDbSqlConnectionException ||
                    e is AceDbSqlDbInaccessibleException ||
                    e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retVal; 
        }

        /// <summary>
        ///  query to find out if the user wants to use SQL or regular Access Mdb
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [LispFunction("AECatSqlServerMode")]
        public static bool AECatSqlServerMode(ResultBuffer args)
        {
            bool retVal = false;
            if (CatalogStoreFactory.Instance.DbMode == DbStoreMode.kSqlDB)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        ///  query the configured SQL Server path when in SQL Server mode
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        [LispFunction("AECatSqlServerPath")]
        public static ResultBuffer AECatSqlServerPath(ResultBuffer args)
        {
            ResultBuffer retval = null;
            try
            {
                if (CatalogStoreFactory.Instance.DbMode == DbStoreMode.kSqlDB)
                {
                    CatalogGridViewModel model = CatalogGridViewModel.GetInstance(true);
                    List<string> res = new List<string>(){ model.GenConfig.DbConfig.SQLServerConfig.ServerPath };
                    retval = LispUtil.createStringListReturnBuf(res);
                }
            }
            catch (Exception e)
            {
                if (e is AceDbSqlAuthenticationException ||
                   e is AceDbSqlConnectionException ||
                   e is AceDbSqlDbInaccessibleException ||
                   e is AceDbSqlTimeoutException)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(e);
                }
                else
                {
                    LispUtil.LogExceptionToDebugWindow(e);
                }
            }
            return retval; 
        }

        /// <summary>
        /// Configures the catalog browser from the command line.
        /// </summary>
        /// <param name="args">[in] args[ 0 ] current layout mode ( Model / Layout ). 
        /// <param name="args">[in] args[ 1 ] current db selection ( "Manufacturer" ) 
        /// <param name="args">[in] args[ 2 ] current category ( "Contactor" ) 
        /// <param name="args">[in] args[ 3 ] active filter string  
        ///                       "{ ( 0 DB SAFE COLUMN NAME ) ( "string" "=" ) ( "value1" "value2" .. "valueN" ) }"
        ///</param>
        [LispFunction("AECatConfig")]
        public static bool AECatalogConfig(ResultBuffer args)
        {
            bool retVal = false;
            if (args == null)
            {
                return retVal;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals != null && tVals.Length >= 4)
            {
                string mode = tVals[0].Value as string;
                string manufacturer = tVals[1].Value as string;
                string category = tVals[2].Value as string;
                string activeFilterList = tVals[3].Value as string;
                
                retVal = PaletteHost.CatalogBrowserConfigCommandLine(mode, manufacturer, category, activeFilterList);
            }
            return retVal;
        }

        // The following 4 Lisp commands are used to support Ampacity Table 
        [LispFunction("AECatGetPinListTableName")]
        public static string AEGetPintListCategoryName(ResultBuffer args)
        {
            if (args == null)
            {
                return null;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length == 0 || tVals[0].TypeCode != (int)LispDataType.Text)
            {
                return null;
            }
            string manufacturer = tVals[0].Value.ToString();
            CatalogItemID itemId = new CatalogItemID() { Manufacturer = manufacturer};
            return DbCatalogStoreUtility.getPinListCategoryName( itemId );
        }
        [LispFunction("AECatGetTermPropTableName")]
        public static string AEGetTermPropsCategoryName(ResultBuffer args)
        {
            if (args == null)
            {
                return null;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length == 0 || tVals[0].TypeCode != (int)LispDataType.Text)
            {
                return null;
            }
            string manufacturer = tVals[0].Value.ToString();
            CatalogItemID itemId = new CatalogItemID() { Manufacturer = manufacturer};
            return DbCatalogStoreUtility.getTermPropsCategoryName( itemId );
        }
        [LispFunction("AECatGetQuotedValue")]
        public static string AEGetQuotedString(ResultBuffer args)
        {
            if (args == null)
            {
                return null;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length == 0 || tVals[0].TypeCode != (int)LispDataType.Text)
            {
                return null;
            }
            return queryBuilder.GetQuotedValue(tVals[0].Value.ToString());
        }
        [LispFunction("AECatGetDBSafeName")]
        public static string AEGetDBSafeName(ResultBuffer args)
        {
            if (args == null)
            {
                return null;
            }
            TypedValue[] tVals = args.AsArray();
            if (tVals.Length == 0 || tVals[0].TypeCode != (int)LispDataType.Text)
            {
                return null;
            }
            return queryBuilder.GetDbSafeName(tVals[0].Value.ToString());
        }


        [LispFunction("AEGetConditionString")]
        public static string AEGetConditionString(ResultBuffer args)
        {
            string retval = null;
            if (args != null)
            {
                TypedValue[] tVals = args.AsArray();
                if (tVals.Length == 4 && tVals[0].TypeCode == (int)LispDataType.Text && tVals[1].TypeCode == (int)LispDataType.Text)
                {
                    string columnName = tVals[0].Value.ToString();
                    string condVal = tVals[1].Value.ToString();
                    bool isCountVariable = false;
                    bool isAutoCount = false;
                    if (tVals[2].TypeCode == (int)LispDataType.T_atom)
                    {
                        isCountVariable = true;
                    }
                    if (tVals[3].TypeCode == (int)LispDataType.T_atom)
                    {
                        isAutoCount = true;
                    }
                    retval = queryBuilder.GetConditionString( columnName, condVal, isCountVariable, isAutoCount );
                }
            }
            if (!String.IsNullOrEmpty(retval))
            {
                return retval;
            }
            return String.Empty;
        }


        /// <summary>
        /// Lisp method to get SQL timout threshold value for SQL Server mode.
        /// </summary>
        /// <param name="args"></param>
        /// <returns>SQL Timout Threshold in seconds ,-1 in case of invalid mode , 0 in case of unreachable database</returns>
        [LispFunction("AEGetSqlServerTimeout")]
        public static int AEGetSqlServerTimeout(ResultBuffer args)
        {
            //We are returning -1 because user can not have -ve timeout value 
            //by setting this value -1 will inform lisp that invalid mode or there is some issue while getting the value
            if (CatalogStoreFactory.Instance.DbMode != DbStoreMode.kSqlDB)
            {
                return -1;
            }
            return CatalogGridViewModel.GetInstance(true).GetCommandTimeout();
        }

        /// <summary>
        /// Lisp method to set timeout threshold value of SQL Server
        /// </summary>
        /// <param name="args">resultbuffer containing the SQL timeout</param>
        /// <returns></returns>
        [LispFunction("AESetSqlServerTimeout")]
        public static bool AESetSqlServerTimeout(ResultBuffer args)
        {
            if (CatalogStoreFactory.Instance.DbMode != DbStoreMode.kSqlDB)
            {
                return false;
            }
            
            if (null == args)
            {
                return false;
            }

            TypedValue[] typedVal = args.AsArray();

            if (1 != typedVal.Length)
            {
                return false;
            }
            
            if (typedVal[0].TypeCode != (int)LispDataType.Int16 && typedVal[0].TypeCode != (int)LispDataType.Int32)
            {
                return false;
            }

            int timeout = Convert.ToInt32(typedVal[0].Value);
            
            if (!CatalogGridViewModel.GetInstance(true).CheckIfCommandTimeoutWithinRange(timeout))
            {
                return false;
            }

            if (!CatalogGridViewModel.GetInstance(true).SetCommandTimeout(timeout, true))
            {
                return false;
            }

            return true;
        }
    }
}
