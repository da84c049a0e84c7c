/*
 * Checks the SQL text that CatalogStoreFactory.ActiveQueryBuilder writes in the Access and SQL
 * Server dialects: bracketing of table and column names, TOP, WHERE clauses left out when empty,
 * value quoting and LIKE conditions. The builder is chosen by DbMode on the shared factory, so
 * these tests sit in the same collection as CatalogStoreTests.
 */
using Autodesk.Electrical.Database;
using Xunit;

namespace Tests.DataLayer
{
    /// <summary>The SQL the LISP functions get from CatalogStoreFactory.ActiveQueryBuilder, in both dialects.</summary>
    [Collection("CatalogStoreFactory")]
    public class QueryBuilderTests
    {
        private static IQueryBuilder Builder(DbStoreMode mode)
        {
            // The builder is read while the mode is set, and Access is put back afterwards so
            // later tests that expect it still find it.
            CatalogStoreFactory.Instance.DbMode = mode;
            IQueryBuilder builder = CatalogStoreFactory.Instance.ActiveQueryBuilder;
            CatalogStoreFactory.Instance.DbMode = DbStoreMode.Access;
            return builder;
        }

        [Fact]
        public void AccessDialectWritesEachQuery()
        {
            // MDB gives the Access dialect: TOP n without parentheses, names in brackets and
            // values in single quotes.
            IQueryBuilder qb = Builder(DbStoreMode.MDB);
            Assert.Equal("SELECT TOP 10 * FROM [PB] ORDER BY CATALOG", qb.BuildSelectTopNQuery("PB", 10, "*", null, "CATALOG"));
            Assert.Equal("SELECT CATALOG FROM [PB] WHERE TYPE = 'X'", qb.BuildSelectQuery("PB", "CATALOG", "TYPE = 'X'"));
            Assert.Equal("DELETE FROM [PB] WHERE RECNUM = 1", qb.BuildDeleteQuery("PB", "RECNUM = 1"));
            Assert.Equal("UPDATE [PB] SET [TYPE] = 'A' WHERE RECNUM = 1", qb.BuildUpdateQuery("PB", qb.GetDbSafeAssignment("TYPE", "A"), "RECNUM = 1"));
            Assert.Equal("INSERT INTO [PB] (CATALOG,TYPE) VALUES ('1','A')", qb.BuildInsertQuery("PB", "CATALOG,TYPE", "'1','A'"));
            Assert.Equal("DROP TABLE [PB]", qb.BuildDropTableQuery("PB"));
            // A dot in a table name is unsupported, while letters, digits and underscores pass.
            Assert.True(qb.hasTableNameUnsupportedCharacter("A.B"));
            Assert.False(qb.hasTableNameUnsupportedCharacter("AB_1"));
        }

        [Fact]
        public void SqlServerDialectWritesEachQuery()
        {
            IQueryBuilder qb = Builder(DbStoreMode.kSqlDB);
            // SQL Server writes TOP (n) with parentheses, doubles a ']' inside a bracketed name,
            // and gives assignments an N prefix for Unicode. GetQuotedValue leaves the prefix off
            // when told false.
            Assert.Equal("SELECT TOP (5) CATALOG FROM [PB] WHERE A = 1", qb.BuildSelectTopNQuery("PB", 5, "CATALOG", "A = 1", null));
            Assert.Equal("SELECT * FROM [A]]B] WHERE X", qb.BuildSelectQuery("A]B", null, "X"));
            // An empty or null condition leaves out WHERE.
            Assert.Equal("UPDATE [PB] SET [TYPE] = N'A'", qb.BuildUpdateQuery("PB", qb.GetDbSafeAssignment("TYPE", "A"), ""));
            Assert.Equal("'A'", qb.GetQuotedValue("A", false));
            Assert.Equal("DELETE FROM [PB]", qb.BuildDeleteQuery("PB", null));
        }

        [Fact]
        public void ANullValueIsWrittenAsNull()
        {
            IQueryBuilder qb = Builder(DbStoreMode.Access);
            // Null becomes the bare keyword NULL, with no quotes.
            Assert.Equal("NULL", qb.GetQuotedValue(null));
        }

        [Fact]
        public void ConditionStringBranches()
        {
            IQueryBuilder qb = Builder(DbStoreMode.Access);
            // An empty value gives no condition at all, and * and ? become LIKE's % and _. With
            // the third flag true the value is compared with =, and its quote is doubled.
            Assert.Equal("", qb.GetConditionString("CONTACTS", "", false, false));
            Assert.Equal("[CATALOG] LIKE 'PB-1%_'", qb.GetConditionString("CATALOG", "PB-1*?", false, false));
            Assert.Equal("[TYPE] = 'it''s'", qb.GetConditionString("TYPE", "it's", true, false));
        }
    }
}
