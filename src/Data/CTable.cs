/*
 * Holds a query result as an array of CHash rows plus parallel column name and type arrays, and
 * builds a pager for it. ToPagesList turns PageId, PageSize and RecordCount into a list of page
 * numbers and markers. Both ToPagesHTML overloads walk that list to fill PagesHTML, as links from
 * Current.FilterUrl or as javascript: calls formatted from Param. ToPagesList writes its defaulted
 * values back into the fields, so PageId and PageCount read afterwards show them. ToDataTable and
 * ToArrayList copy the rows out.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Sollevex.Data
{
    public class CTable : IDisposable
    {
        /// <summary>
        /// Link and Ajax render every listed page and gap marker. The Simple modes skip gap markers
        /// and pages other than the current one, leaving previous, current and next. Link modes
        /// build URLs, Ajax modes javascript: calls.
        /// </summary>
        public enum PageMode
        {
            Link = 0,
            Ajax = 1,
            LinkSimple = 2,
            AjaxSimple = 3
        }

        private int _PageId;
        private int _PageSize;
        private int _PageCount;
        private int _RecordCount;
        
        /// <summary>
        /// Set only by the ToPagesHTML overloads; null until one of them runs.
        /// </summary>
        private string _PagesHTML;

        /// <summary>
        /// Parallel arrays: _Types[i] is the type of column _Columns[i]. Both stay null until set
        /// through Columns and Types, which AddColumn and ToDataTable need first.
        /// </summary>
        private string[] _Columns;
        private Type[] _Types;
        /// <summary>
        /// Starts empty rather than null, so Count and the indexer work before any row is added.
        /// </summary>
        private CHash[] _Rows;

        public CTable()
        {
            this._Rows = new CHash[0];
        }

        public string[] Columns
        {
            get
            {
                return this._Columns;
            }
            set
            {
                this._Columns = value;
            }
        }
        public Type[] Types
        {
            get
            {
                return this._Types;
            }
            set
            {
                this._Types = value;
            }
        }
        public CHash[] Rows
        {
            get
            {
                return this._Rows;
            }
        }
        /// <summary>
        /// Reading past the end gives a fresh empty CHash that is not stored, and writing past the
        /// end is dropped; a negative index still throws.
        /// </summary>
        public CHash this[int Index]
        {
            get
            {
                return this._Rows.Length > Index ? this._Rows[Index] : new CHash();
            }
            set
            {
                if (this._Rows.Length > Index) this._Rows[Index] = value;
            }
        }
        
        public int Count
        {
            get
            {
                return this._Rows.Length;
            }
        }
        public int PageId
        {
            get
            {
                return this._PageId;
            }
            set
            {
                this._PageId = value;
            }
        }
        public int PageSize
        {
            get
            {
                return this._PageSize;
            }
            set
            {
                // Zero or a negative size falls back to 12.
                this._PageSize = value > 0 ? value : 12;
            }
        }
        public int PageCount
        {
            get
            {
                // Once ToPagesList has stored _PageCount, that value wins and later RecordCount
                // changes no longer apply. Otherwise 25 records at size 12 give 3 pages, and a
                // size never set counts as 12, as ToPagesList takes it.
                return this._PageCount > 0 ? this._PageCount : (int)Math.Ceiling((double)this._RecordCount / (double)(this._PageSize > 0 ? this._PageSize : 12));
            }
        }
        public int RecordCount
        {
            get
            {
                return this._RecordCount;
            }
            set
            {
                this._RecordCount = value;
            }
        }
        public string PagesHTML
        {
            get
            {
                return this._PagesHTML;
            }
        }
        
        /// <summary>
        /// Grows the array by one slot per call and stores Record by reference, so later changes to
        /// that CHash show in the table.
        /// </summary>
        public void AddRow(CHash Record)
        {
            int s = this._Rows.Length;
            Array.Resize(ref this._Rows, this._Rows.Length + 1);
            if (this._Rows.Length > s)
            {
                this._Rows[s] = Record;
            }
        }
        /// <summary>
        /// Copies both arrays into ones a slot longer, so the new name and type share the same
        /// index.
        /// </summary>
        public void AddColumn(string FieldName, Type FieldType)
        {
            string[] c = new string[this._Columns.Length + 1];
            for (int i = 0; i < this._Columns.Length; i++)
            {
                c[i] = this._Columns[i];
            }
            c[this._Columns.Length] = FieldName;

            Type[] t = new Type[this.Types.Length + 1];
            for (int i = 0; i < this._Types.Length; i++)
            {
                t[i] = this._Types[i];
            }
            t[this._Types.Length] = FieldType;

            this._Columns = c;
            this._Types = t;
        }

        /// <summary>
        /// In Link modes Param is the query name handed to Current.FilterUrl. In Ajax modes it is a
        /// format string, so "load({0})" for page 5 gives href "javascript:load(5)". An entry of -1
        /// renders a disabled previous or next link with no href.
        /// </summary>
        public void ToPagesHTML(PageMode Mode,string Param)
        {
            int[] Pages = this.ToPagesList();
            StringBuilder Sb = new StringBuilder();
            for (int i = 0; i < Pages.Length; i++)
            {
                if (i == 0)
                {
                    if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
                    {
                        Sb.AppendLine("<a class=\"previous\" " + (Pages[i] == -1 ? " disabled" : " href=\"" + Current.FilterUrl(Param, Pages[i].ToString()) + "\"") + ">上一页</a>");
                    }
                    else
                    {
                        Sb.AppendLine("<a class=\"previous\" " + (Pages[i] == -1 ? " disabled" : " href=\"javascript:" + string.Format(Param, Pages[i]) + "\"") + ">上一页</a>");
                    }
                }
                else if (i == Pages.Length - 1)
                {
                    if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
                    {
                        Sb.AppendLine("<a class=\"next\" " + (Pages[i] == -1 ? " disabled" : " href=\"" + Current.FilterUrl(Param, Pages[i].ToString()) + "\"") + ">下一页</a>");
                    }
                    else
                    {
                        Sb.AppendLine("<a class=\"next\" " + (Pages[i] == -1 ? " disabled" : " href=\"javascript:" + string.Format(Param, Pages[i]) + "\"") + ">下一页</a>");
                    }
                }
                else
                {
                    if (Pages[i] == -2)
                    {
                        if (Mode == PageMode.Link || Mode == PageMode.Ajax)
                        {
                            Sb.AppendLine("<a class=\"block\">..</a>");
                        }
                    }
                    else
                    {
                        if (Pages[i] == this._PageId)
                        {
                            if (Mode == PageMode.Link || Mode == PageMode.Ajax)
                            {
                                Sb.AppendLine("<a class=\"selected\" disabled><b>" + Pages[i].ToString() + "</b></a>");
                            }
                            else
                            {
                                // _PageId and _PageCount were normalised by the ToPagesList call
                                // above, so this label reads like "3 / 10".
                                Sb.AppendLine("<a class=\"selected\"><b>" + Pages[i] + " / " + this._PageCount.ToString() + "</b></a>");
                            }
                        }
                        else
                        {
                            if (Mode == PageMode.Link)
                            {
                                Sb.AppendLine("<a class=\"item\" href=\"" + Current.FilterUrl(Param, Pages[i].ToString()) + "\">" + Pages[i] + "</a>");
                            }
                            if (Mode == PageMode.Ajax)
                            {
                                Sb.AppendLine("<a class=\"item\" href=\"javascript:" + string.Format(Param, Pages[i]) + "\">" + Pages[i] + "</a>");
                            }
                        }
                    }
                }
            }
            this._PagesHTML = Sb.ToString();
        }
        /// <summary>
        /// Walks the same ToPagesList output, but each piece comes from a template whose {PageId},
        /// {State}, {Url} and {PageCount} placeholders are replaced ignoring case. When Base.IsNull
        /// holds for Param, Link modes use the query name "PageId", while Ajax modes still format
        /// Param itself.
        /// </summary>
        public void ToPagesHTML(PageMode Mode, string Param, string Previous, string Next, string Block, string Item, string Selected)
        {
            int[] Pages = this.ToPagesList();
            string QueryName = !Base.IsNull(Param) ? Param : "PageId";
            StringBuilder Sb = new StringBuilder();
            for (int i = 0; i < Pages.Length; i++)
            {
                if (i == 0)
                {
                    string P = !Base.IsNull(Previous) ? Previous : "上一页";
                    // For a disabled previous link, {PageId} becomes 1, {State} becomes disabled
                    // and an href attribute around {Url} is cut out, so one template serves both
                    // states.
                    if (Pages[i] == -1)
                    {
                        P = Regex.Replace(P, "{PageId}", "1",RegexOptions.IgnoreCase);
                        P = Regex.Replace(P, "{State}", "disabled", RegexOptions.IgnoreCase);
                        P = Regex.Replace(P, "\\s*href=[\"|'|\\s]{Url}[\"|'|\\s]", "", RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        P = Regex.Replace(P, "{PageId}", Pages[i].ToString(), RegexOptions.IgnoreCase);
                        P = Regex.Replace(P, "{State}", "", RegexOptions.IgnoreCase);
                        if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
                        {
                            P = Regex.Replace(P, "{Url}", Current.FilterUrl(QueryName, Pages[i].ToString()), RegexOptions.IgnoreCase);
                        }
                        else
                        {
                            P = Regex.Replace(P, "{Url}", "javascript:" + string.Format(Param, Pages[i]), RegexOptions.IgnoreCase);
                        }
                    }
                    Sb.AppendLine(P);
                }
                else if (i == Pages.Length - 1)
                {
                    string N = !Base.IsNull(Next) ? Next : "下一页";
                    // A disabled next link sets its {PageId} to the last page, _PageCount.
                    if (Pages[i] == -1)
                    {
                        N = Regex.Replace(N, "{PageId}", _PageCount.ToString(), RegexOptions.IgnoreCase);
                        N = Regex.Replace(N, "{State}", "disabled", RegexOptions.IgnoreCase);
                        N = Regex.Replace(N, "\\s*href=[\"|'|\\s]{Url}[\"|'|\\s]", "", RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        N = Regex.Replace(N, "{PageId}", Pages[i].ToString(), RegexOptions.IgnoreCase);
                        N = Regex.Replace(N, "{State}", "", RegexOptions.IgnoreCase);
                        if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
                        {
                            N = Regex.Replace(N, "{Url}", Current.FilterUrl(QueryName, Pages[i].ToString()), RegexOptions.IgnoreCase);
                        }
                        else
                        {
                            N = Regex.Replace(N, "{Url}", "javascript:" + string.Format(Param, Pages[i]), RegexOptions.IgnoreCase);
                        }
                    }
                    Sb.AppendLine(N);
                }
                else
                {
                    if (Pages[i] == -2)
                    {
                        if (Mode == PageMode.Link || Mode == PageMode.Ajax)
                        {
                            // Block, with ".." passed to Base.ToString as the fallback, is emitted
                            // without placeholder replacement.
                            Sb.AppendLine(Base.ToString(Block, "..",true));
                        }
                    }
                    else
                    {
                        if (Pages[i] == this._PageId)
                        {
                            // The current page is rendered in every mode; the default template
                            // gives just the number.
                            string S = !Base.IsNull(Selected) ? Selected : "{PageId}";
                            S = Regex.Replace(S, "{PageId}", Pages[i].ToString(),RegexOptions.IgnoreCase);
                            S = Regex.Replace(S, "{PageCount}", _PageCount.ToString(), RegexOptions.IgnoreCase);
                            if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
                            {
                                S = Regex.Replace(S, "{Url}", Current.FilterUrl(QueryName, Pages[i].ToString()), RegexOptions.IgnoreCase);
                            }
                            else
                            {
                                S = Regex.Replace(S, "{Url}", "javascript:" + string.Format(Param, Pages[i]), RegexOptions.IgnoreCase);
                            }
                            Sb.AppendLine(S);
                        }
                        else
                        {
                            if (Mode == PageMode.Link || Mode == PageMode.Ajax)
                            {
                                // Reached only in Link and Ajax, so the inner test picks FilterUrl
                                // for Link and the javascript: form for Ajax.
                                string I = !Base.IsNull(Item) ? Item : "{PageId}";
                                I = Regex.Replace(I, "{PageId}", Pages[i].ToString(), RegexOptions.IgnoreCase);
                                if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
                                {
                                    I = Regex.Replace(I, "{Url}", Current.FilterUrl(QueryName, Pages[i].ToString()), RegexOptions.IgnoreCase);
                                }
                                else
                                {
                                    I = Regex.Replace(I, "{Url}", "javascript:" + string.Format(Param, Pages[i]), RegexOptions.IgnoreCase);
                                }
                                Sb.AppendLine(I);
                            }
                        }
                    }
                }
            }
            _PagesHTML = Sb.ToString();
        }
        /// <summary>
        /// The first and last entries are the previous and next page, -1 when disabled; inner
        /// entries are page numbers or -2 for a gap. PageId and PageSize are stored defaulted to 1
        /// and 12, and the page count is stored unless one is already set.
        /// </summary>
        public int[] ToPagesList()
        {
            ArrayList Pages = new ArrayList();

            _PageId = PageId>0 ? PageId : 1;
            _PageSize = PageSize>0 ? PageSize : 12;
            _PageCount = this._PageCount > 0 ? this._PageCount : (int)Math.Ceiling((double)this._RecordCount / (double)this._PageSize);

            // Previous is -1 on page 1 and Next is -1 on or past the last page; with no records
            // the count is 0 and the list is just [-1, -1].
            int Previous = _PageId - 1 < 1 ? -1 : (_PageId - 1 > _PageCount ? _PageCount : _PageId - 1);
            int Next = _PageId + 1 > _PageCount ? -1 : (_PageId + 1 < 1 ? 1 : _PageId + 1);
            // The window is the current page plus or minus 4. Within 6 pages of the end it becomes
            // the last 11 pages, and below page 7 it is pages 1 to 11. For page 10 of 30 the list
            // reads 9, 1, -2, 6..14, -2, 30, 11; for page 28 it reads 27, 1, -2, 20..30, -1.
            int S = _PageId - 4, E = _PageId + 4;
            if (_PageCount - _PageId < 7)
            {
                S = _PageId - (10 - (_PageCount - _PageId));
                E = _PageCount;
            }
            if (_PageId < 7)
            {
                S = 1;
                E = _PageId + (10 - (_PageId - 1));
            }

            Pages.Add(Previous);
            // Page 1 and the last page are added whenever the window leaves them out. With 12 or
            // fewer pages the window reaches within one page of each end, so no -2 marker is added
            // there.
            if (S > 1)
            {
                Pages.Add(1);
                if (_PageCount > 12)
                {
                    Pages.Add(-2);
                }
            }
            // Indexes outside 1 to _PageCount are skipped, which trims a window that runs past
            // either end.
            for (int i = S; i <= E; i++)
            {
                if (i <= _PageCount && i > 0)
                {
                    Pages.Add(i);
                }
            }
            if (E < _PageCount)
            {
                if (_PageCount > 12)
                {
                    Pages.Add(-2);
                }
                Pages.Add(_PageCount);
            }
            Pages.Add(Next);

            return (int[])Pages.ToArray(typeof(int));
        }

        /// <summary>
        /// Columns and Types must be set first. Row values are matched to columns ignoring case,
        /// through CHash.ContainsKey.
        /// </summary>
        public DataTable ToDataTable(string TableName)
        {
            DataTable NewTable = new DataTable();
            NewTable.BeginInit();
            NewTable.TableName = Base.ToString(TableName, "TABLE", true);
            for (int i = 0; i < _Columns.Length; i++)
            {
                NewTable.Columns.Add(_Columns[i], _Types[i]);
            }
            foreach (CHash Hash in this._Rows)
            {
                DataRow NewRow = NewTable.NewRow();
                foreach (string Key in this._Columns)
                {
                    NewRow[Key] = Hash[Hash.ContainsKey(Key, true)];
                }
                NewTable.Rows.Add(NewRow);
            }
            NewTable.EndInit();
            return NewTable;
        }
        /// <summary>
        /// Does per row what CHash.Transform does: ArrayType needs a parameterless constructor, and
        /// only public int, long, string, DateTime and bool fields are set, from the entry with the
        /// field's exact-case name.
        /// </summary>
        public ArrayList ToArrayList(Type ArrayType)
        {
            ArrayList NewTable = new ArrayList();
            foreach (CHash Hash in this._Rows)
            {
                object NewData = ArrayType.InvokeMember(null, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, null, null, null);
                foreach (FieldInfo Field in ArrayType.GetFields())
                {
                    switch (Field.FieldType.FullName)
                    {
                        case "System.Int32":
                            Field.SetValue(NewData, Base.ToInt(Hash[Field.Name]));
                            break;
                        case "System.Int64":
                            Field.SetValue(NewData, Base.ToLong(Hash[Field.Name]));
                            break;
                        case "System.String":
                            Field.SetValue(NewData, Base.ToString(Hash[Field.Name]));
                            break;
                        case "System.DateTime":
                            Field.SetValue(NewData, Base.ToDateTime(Hash[Field.Name]));
                            break;
                        case "System.Boolean":
                            Field.SetValue(NewData, Base.ToBool(Hash[Field.Name]));
                            break;
                    }
                }
                NewTable.Add(NewData);
            }
            return NewTable;
        }
        /// <summary>
        /// Rows are held by reference, so this clears the CHash objects callers passed to AddRow; a
        /// null row stored through the indexer makes it throw.
        /// </summary>
        public void Dispose()
        {
            for (int i = 0; i < this._Rows.Length; i++)
            {
                this._Rows[i].Dispose();
            }
        }
    }
}
