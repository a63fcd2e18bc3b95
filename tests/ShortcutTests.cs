/*
 * Runs CShortcut's query, insert, update and delete shortcuts against a server that Database
 * starts on a local port. xUnit builds one Database for the whole class, so each test creates a
 * table under its own name and no test sees another's rows. Conditions come either as a CHash of
 * column values or as SQL text, joined with AND when the boolean argument is true and OR when it
 * is false.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Sollevex.Data;
using SqlServer;
using Xunit;

namespace Sollevex.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free port of 127.0.0.1 with a fresh database file.
    /// </summary>
    public sealed class Database : IDisposable
    {
        /// <summary>
        /// The temporary file is handed to the server as its database file, and Dispose deletes it.
        /// </summary>
        private readonly string File = Path.GetTempFileName();
        private readonly TdsServer Server;
        public readonly string ConnectionString;

        public Database()
        {
            // Port 0 lets the server pick a free port, which is read back from Server.Port for the
            // connection string.
            Server = new TdsServer(0, File);
            ConnectionString = "Data Source=127.0.0.1," + Server.Port + ";User ID=sa;Password=x;Encrypt=false";
        }

        /// <summary>
        /// Creates a table of people with an identity key and fills it with the given rows.
        /// </summary>
        public string People(string Name, params string[] Rows)
        {
            int Affected;
            using (SqlProvider Provider = new SqlProvider(ConnectionString))
            {
                // Each row string is the values text for Name and Age, for example "'a', 30". The
                // other columns stay NULL.
                Provider.RunText("Create Table " + Name + " ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] NVARCHAR(50) NOT NULL, [Age] INT, [Score] FLOAT, [Active] BIT, [Born] DATETIME)", out Affected);
                foreach (string Row in Rows)
                {
                    Provider.RunText("Insert Into " + Name + " ([Name], [Age]) values (" + Row + ")", out Affected);
                }
            }
            return Name;
        }

        public void Dispose()
        {
            Server.Dispose();
            System.IO.File.Delete(File);
        }
    }

    public class ShortcutTests : IClassFixture<Database>
    {
        private const CShortcut.ProviderType Sql = CShortcut.ProviderType.Sql;
        private readonly Database Db;

        public ShortcutTests(Database Db)
        {
            this.Db = Db;
        }

        [Fact]
        public void ConnectionStringComesFromConnectionStringsThenAppSettings()
        {
            // Under Mono, once System.Web is loaded the configuration is read from Web.config, so
            // this assembly's App.config is read in a domain of its own.
            AppDomain Domain = AppDomain.CreateDomain("Configuration", null, AppDomain.CurrentDomain.SetupInformation);
            // ReadConnectionStrings runs inside the new domain, so its result comes back through
            // SetData and GetData.
            Domain.DoCallBack(ReadConnectionStrings);
            // The named entry and the setting are both found, and the missing name yields an empty
            // string.
            Assert.Equal("Data Source=named|Data Source=setting|", Domain.GetData("Read"));
            AppDomain.Unload(Domain);
        }

        private static void ReadConnectionStrings()
        {
            AppDomain.CurrentDomain.SetData("Read", CShortcut.ConnectionString("Named") + "|" + CShortcut.ConnectionString("Setting") + "|" + CShortcut.ConnectionString("Missing"));
        }

        [Fact]
        public void QueriesWithStringConditionsAndOrders()
        {
            string Table = Db.People("Queried", "'a', 30", "'b', 20", "'c', 10");
            Assert.Equal(20, Convert.ToInt32(CShortcut.Scalar(Db.ConnectionString, Sql, Table, "Age", true, "[Name]='b'")));
            // For Record, List and FillDataSet the last string is the sort order. Here the rows
            // under 25 are b and c, and ascending Age puts c first.
            Assert.Equal("c", CShortcut.Record(Db.ConnectionString, Sql, Table, "", true, "[Age]<25", "[Age] asc").GetString("Name"));

            CTable List;
            // false joins the two conditions with OR, matching a (30) and c (10), which Age desc
            // orders a then c.
            CShortcut.List(Db.ConnectionString, Sql, Table, out List, "Name, Age", false, "[Name]='a'", "[Age]=10", "Age desc");
            Assert.Equal(new[] { "Name", "Age" }, List.Columns);
            Assert.Equal(typeof(int), List.Types[1]);
            Assert.Equal("a", List[0].GetString("Name"));
            Assert.Equal(10, List[1].GetInt("Age"));

            DataSet Data;
            // null columns select all. Rows a (30) and b (20) pass, and Name desc puts b first.
            CShortcut.FillDataSet(Db.ConnectionString, Sql, Table, out Data, null, true, "[Age]>15", "[Name] desc");
            Assert.Equal(2, Data.Tables[0].Rows.Count);
            Assert.Equal("b", Data.Tables[0].Rows[0]["Name"]);
        }

        [Fact]
        public void QueriesWithAHashOfConditions()
        {
            string Table = Db.People("Hashed", "'a', 30", "'b', 20", "'a', 10");
            // Keys are matched to columns without case, so name finds Name. Unknown is no column
            // and does not stop the query. The remaining values select row 3.
            CHash Query = new CHash("name", "a", "Age", "10", "Unknown", "x");
            // Id is returned as a long, while Age below comes back as an int.
            Assert.Equal(3L, CShortcut.Scalar(Db.ConnectionString, Sql, Table, "Id", true, Query));
            CHash Record = CShortcut.Record(Db.ConnectionString, Sql, Table, "*", true, Query);
            Assert.Equal(3L, Record["Id"]);
            Assert.Equal(10, Record["Age"]);
            Assert.Null(CShortcut.Record(Db.ConnectionString, Sql, Table, "*", true, new CHash("Name", "z")));
        }

        [Fact]
        public void PagedListGivesOnePageAndItsLinks()
        {
            string Table = Db.People("Paged", "'a', 1", "'b', 2", "'c', 3", "'d', 4", "'e', 5");
            Web.Request("PageId=2");
            CTable Page;
            // Page 2 of size 2 over ascending ages 1 to 5 holds rows 3 and 4, c and d. PageCount
            // is 5 rows over 2 per page rounded up, 3.
            CShortcut.List(Db.ConnectionString, Sql, Table, 2, 2, out Page, "*", true, "[Age]>0", "[Age] asc");
            Assert.Equal(5, Page.RecordCount);
            Assert.Equal(2, Page.PageId);
            Assert.Equal(2, Page.PageSize);
            Assert.Equal(3, Page.PageCount);
            Assert.Equal(2, Page.Count);
            Assert.Equal("c", Page[0].GetString("Name"));
            Assert.Equal("d", Page[1].GetString("Name"));
            Page.ToPagesHTML(CTable.PageMode.Link, "PageId");
            Assert.Contains("<a class=\"previous\"  href=\"/list.aspx?PageId=1\">", Page.PagesHTML);
            Assert.Contains("<a class=\"item\" href=\"/list.aspx?PageId=3\">3</a>", Page.PagesHTML);
        }

        [Fact]
        public void InsertLeavesOutTheIdentityAndConvertsValues()
        {
            string Table = Db.People("Inserted");
            // The text form is parsed like CHash text. The given Id 9 is left out, so the identity
            // gives 1. Other is no column and is dropped, and "7" and "1.5" become INT and FLOAT.
            Assert.Equal(1, CShortcut.Insert(Db.ConnectionString, Sql, Table, "Id=9,Name=a,Age=7,Score=1.5,Other=x"));
            Assert.Equal(1, CShortcut.Insert(Db.ConnectionString, Sql, Table, new CHash("Name", "b", "Active", "True", "Born", "2020-05-06 07:08:09")));
            CHash First = CShortcut.Record(Db.ConnectionString, Sql, Table, "*", true, "[Name]='a'");
            Assert.Equal(1L, First["Id"]);
            Assert.Equal(7, First["Age"]);
            Assert.Equal(1.5, First["Score"]);
            CHash Second = CShortcut.Record(Db.ConnectionString, Sql, Table, "*", true, "[Id]=2");
            Assert.Equal(true, Second["Active"]);
            Assert.Equal(new DateTime(2020, 5, 6, 7, 8, 9), Second["Born"]);
            // Age was not given, so it reads back as DBNull.
            Assert.Equal(DBNull.Value, Second["Age"]);
        }

        [Fact]
        public void UpdateByKeyAndByConditions()
        {
            string Table = Db.People("Updated", "'a', 1", "'b', 2", "'c', 3");
            // The Id key, matched without case, picks the row to update. The other keys supply the
            // new values.
            Assert.Equal(1, CShortcut.Update(Db.ConnectionString, Sql, Table, new CHash("id", "2", "Name", "B", "Age", "20")));
            // With conditions given, every key of the hash is set on each matching row: a and c.
            Assert.Equal(2, CShortcut.Update(Db.ConnectionString, Sql, Table, new CHash("Age", 0), true, "[Age]<>20"));
            // "x" cannot become an INT, so a FormatException is thrown. The final check shows row
            // 1 keeping the Age 0 set just before.
            Assert.Throws<FormatException>(() => CShortcut.Update(Db.ConnectionString, Sql, Table, new CHash("Id", "1", "Age", "x")));
            CTable List;
            CShortcut.List(Db.ConnectionString, Sql, Table, out List, "Name, Age", true, "Id asc");
            Assert.Equal("a0B20c0", List[0].GetString("Name") + List[0].GetInt("Age") + List[1].GetString("Name") + List[1].GetInt("Age") + List[2].GetString("Name") + List[2].GetInt("Age"));
        }

        [Fact]
        public void DeleteByTextHashAndConditions()
        {
            string Table = Db.People("Deleted", "'a', 1", "'b', 2", "'c', 3", "'d', 4");
            // The text and hash forms build equality conditions from their pairs, each removing
            // one row here.
            Assert.Equal(1, CShortcut.Delete(Db.ConnectionString, Sql, Table, "Name=a"));
            Assert.Equal(1, CShortcut.Delete(Db.ConnectionString, Sql, Table, new CHash("Age", 2)));
            // false joins with OR: Age 3 matches c, and Name 'z' matches nothing.
            Assert.Equal(1, CShortcut.Delete(Db.ConnectionString, Sql, Table, false, "[Age]=3", "[Name]='z'"));
            // The column text is passed through, so the aggregate returns the names left, only d.
            Assert.Equal("d", CShortcut.Scalar(Db.ConnectionString, Sql, Table, "Group_Concat(Name)", true));
        }

        [Fact]
        public void RefusedStatementRaisesSqlException()
        {
            // A statement the server refuses surfaces as a SqlException carrying the server's
            // message.
            SqlException Error = Assert.Throws<SqlException>(() => CShortcut.Scalar(Db.ConnectionString, Sql, "Missing", "Id", true));
            Assert.Contains("no such table", Error.Message);
        }
    }
}
