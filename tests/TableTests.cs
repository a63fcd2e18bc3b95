/*
 * Checks CTable and ITable: building columns and rows, converting to DataTable and object lists,
 * and paging. ToPagesList returns the previous page, the page numbers with -2 marking a gap, and
 * the next page, with -1 where no previous or next page exists. ToPagesHTML renders the same list
 * as HTML in four modes, optionally from templates, and takes link URLs from the request set by
 * Web.Request.
 */
using System;
using System.Data;
using Sollevex.Data;
using Xunit;

namespace Sollevex.Tests
{
    public class TableTests
    {
        public class Item
        {
            public int Id;
            public string Name;
        }

        /// <summary>
        /// Only the paging numbers are set, with 10 rows per page. The table holds no rows.
        /// </summary>
        private static CTable Pages(int RecordCount, int PageId)
        {
            CTable Table = new CTable();
            Table.RecordCount = RecordCount;
            Table.PageSize = 10;
            Table.PageId = PageId;
            return Table;
        }

        [Fact]
        public void CTableRowsAndColumnsBecomeDataTableAndObjects()
        {
            CTable Table = new CTable();
            Table.Columns = new[] { "Id" };
            Table.Types = new[] { typeof(int) };
            Table.AddColumn("Name", typeof(string));
            // The keys differ in case from the columns. ToDataTable still matches them, but
            // ToArrayList below does not, so the first Item keeps Id 0.
            Table.AddRow(new CHash("id", 1, "NAME", "a"));
            Table.AddRow(new CHash("Id", 2, "Name", "b"));
            Assert.Equal(new[] { "Id", "Name" }, Table.Columns);
            Assert.Equal(typeof(string), Table.Types[1]);
            // An index past the end returns an empty row instead of throwing.
            Assert.Empty(Table[5]);

            // An empty name becomes TABLE.
            DataTable Data = Table.ToDataTable("");
            Assert.Equal("TABLE", Data.TableName);
            Assert.Equal(typeof(int), Data.Columns["Id"].DataType);
            Assert.Equal(1, Data.Rows[0]["Id"]);
            Assert.Equal("a", Data.Rows[0]["Name"]);

            var Items = Table.ToArrayList(typeof(Item));
            Assert.Equal(0, ((Item)Items[0]).Id);
            Assert.Equal(2, ((Item)Items[1]).Id);
            Assert.Equal("b", ((Item)Items[1]).Name);
        }

        [Fact]
        public void CTablePagesListKeepsAWindowAroundThePage()
        {
            // Page 15 of 30 gives previous 14, page 1, a gap, the window 11 to 19, a gap, page 30,
            // then next 16.
            Assert.Equal(new[] { 14, 1, -2, 11, 12, 13, 14, 15, 16, 17, 18, 19, -2, 30, 16 }, Pages(300, 15).ToPagesList());
            // Near the start the window runs from 1 to 11 with no leading gap.
            Assert.Equal(new[] { 2, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, -2, 30, 4 }, Pages(300, 3).ToPagesList());
            // Near the end the window runs from 20 to 30, and next is 29, one past the current
            // page 28.
            Assert.Equal(new[] { 27, 1, -2, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 29 }, Pages(300, 28).ToPagesList());
            // With only 12 pages all are listed, and on the last page next is -1.
            Assert.Equal(new[] { 11, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, -1 }, Pages(120, 12).ToPagesList());
            // No records give just the two -1 markers.
            Assert.Equal(new[] { -1, -1 }, Pages(0, 0).ToPagesList());
        }

        [Fact]
        public void CTablePagesHtmlInEachMode()
        {
            Web.Request("PageId=1&q=x");
            CTable Table = Pages(300, 1);
            Table.ToPagesHTML(CTable.PageMode.Link, "PageId");
            // On page 1 the previous link is disabled. The other links replace PageId and keep
            // q=x.
            Assert.Contains("<a class=\"previous\"  disabled>", Table.PagesHTML);
            Assert.Contains("<a class=\"item\" href=\"/list.aspx?PageId=2&q=x\">2</a>", Table.PagesHTML);
            Assert.Contains("<a class=\"block\">..</a>", Table.PagesHTML);
            Assert.Contains("<a class=\"next\"  href=\"/list.aspx?PageId=2&q=x\">", Table.PagesHTML);

            // In Ajax modes the second argument is a format whose {0} takes the page number inside
            // a javascript: href.
            Table.ToPagesHTML(CTable.PageMode.Ajax, "go({0})");
            Assert.Contains("<a class=\"item\" href=\"javascript:go(30)\">30</a>", Table.PagesHTML);
            Assert.Contains("<a class=\"selected\" disabled><b>1</b></a>", Table.PagesHTML);

            // Simple modes render only previous, the current page over the page count, and next.
            Table.ToPagesHTML(CTable.PageMode.LinkSimple, "PageId");
            Assert.Equal(3, Table.PagesHTML.Trim().Split('\n').Length);
            Assert.Contains("<a class=\"selected\"><b>1 / 30</b></a>", Table.PagesHTML);

            Table.ToPagesHTML(CTable.PageMode.AjaxSimple, "go({0})");
            Assert.Contains("href=\"javascript:go(2)\">下一页", Table.PagesHTML);
            Assert.DoesNotContain("item", Table.PagesHTML);
        }

        [Fact]
        public void CTablePagesHtmlFromTemplates()
        {
            Web.Request("q=x");
            CTable Table = Pages(300, 30);
            // The templates are, in order: previous, next, gap text, item and current page. With
            // an empty name the link still gets PageId, appended after q=x, and {url} is filled
            // even in lower case. {State} is empty for a live link. For a dead link the href is
            // dropped and only disabled remains, as on the last page's next link.
            Table.ToPagesHTML(CTable.PageMode.Link, "", "<a href=\"{Url}\" {State}>P{PageId}</a>", "<a href=\"{Url}\" {State}>N{PageId}</a>", "~", "<a href='{url}'>{PageId}</a>", "[{PageId}/{PageCount}]");
            string[] Lines = Table.PagesHTML.Trim().Replace("\r", "").Split('\n');
            Assert.Equal("<a href=\"/list.aspx?q=x&PageId=29\" >P29</a>", Lines[0]);
            Assert.Equal("~", Lines[2]);
            Assert.Equal("<a href='/list.aspx?q=x&PageId=20'>20</a>", Lines[3]);
            Assert.Equal("[30/30]", Lines[Lines.Length - 2]);
            Assert.Equal("<a disabled>N30</a>", Lines[Lines.Length - 1]);

            // Null templates give bare text lines: the two labels around the page number.
            Table.ToPagesHTML(CTable.PageMode.AjaxSimple, "go({0})", null, null, null, null, null);
            Assert.Equal("上一页" + Environment.NewLine + "30" + Environment.NewLine + "下一页" + Environment.NewLine, Table.PagesHTML);
            Table.ToPagesHTML(CTable.PageMode.Ajax, "go({0})", null, null, null, null, null);
            Assert.Contains(Environment.NewLine + "29" + Environment.NewLine + "30" + Environment.NewLine, Table.PagesHTML);
        }

        [Fact]
        public void ITableRowsPagesAndConversions()
        {
            Web.Request("PageId=2");
            ITable Table = new ITable();
            Table.Columns = new[] { "Id", "Name" };
            IHash Row = new IHash();
            Row["Id"] = 4;
            Row["Name"] = "d";
            Table.Add(Row);
            Table.Add(new IHash());
            Assert.Equal(2, Table.Count);
            Assert.Empty(Table[9]);

            DataTable Data = Table.ToDataTable("Items");
            // Id comes out as the string "4", and the empty row gives DBNull for Name.
            Assert.Equal("4", Data.Rows[0]["Id"]);
            Assert.Equal(DBNull.Value, Data.Rows[1]["Name"]);
            Item First = (Item)Table.ToArrayList(typeof(Item))[0];
            Assert.Equal(4, First.Id);
            Assert.Equal("d", First.Name);

            Table.RecordCount = 120;
            Table.PageSize = 10;
            Table.PageId = 12;
            Assert.Equal(new[] { 11, 1, -2, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, -1 }, Table.ToPagesList());
            Table.ToPagesHTML(ITable.PageMode.Link, "PageId");
            Assert.Contains("<a class=\"previous\"  href=\"/list.aspx?PageId=11\">", Table.PagesHTML);
            Assert.Contains("<a class=\"selected\" disabled><b>12</b></a>", Table.PagesHTML);
            // Ajax mode with templates and an empty name fills {Url} with a request link, not a
            // script call.
            Table.ToPagesHTML(ITable.PageMode.Ajax, "", "<a href=\"{Url}\">{PageId}</a>", "<a href=\"{Url}\" {State}>N</a>", "..", "{PageId}", "[{PageId}]");
            Assert.Contains("<a href=\"/list.aspx?PageId=11\">11</a>", Table.PagesHTML);
            Assert.Contains("[12]", Table.PagesHTML);
            Assert.Contains("<a disabled>N</a>", Table.PagesHTML);
            // Null templates again give bare page numbers, one per line.
            Table.ToPagesHTML(ITable.PageMode.Link, "PageId", null, null, null, null, null);
            Assert.Contains(Environment.NewLine + "11" + Environment.NewLine + "12" + Environment.NewLine, Table.PagesHTML);
        }
    }
}
