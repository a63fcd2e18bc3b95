/*
 * Holds a list of records, each an IHash of column values, together with paging state. It turns
 * these into page-link HTML, a DataTable or a list of typed objects. ToPagesList normalises the
 * page number, size and count and returns the page sequence that both ToPagesHTML overloads walk
 * to build markup, which they store for PagesHTML. Once a positive page count has been computed it
 * is kept, so later RecordCount changes do not alter it.
 */
using System;
using System.Data;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Text.RegularExpressions;

namespace Sollevex.Data
{
	/// <summary>
	/// 数据表
	/// </summary>
	public class ITable : IDisposable
	{
		/// <summary>
		/// 数据记录分页模式
		/// </summary>
		public enum PageMode { Link, Ajax, LinkSimple, AjaxSimple }
		/// <summary>
		/// Page number starting at 1; ToPagesList raises zero or negative values to 1.
		/// </summary>
		private int _PageId;
		private int _PageSize;
		/// <summary>
		/// Has no setter; ToPagesList fills it in, and it stays fixed afterwards.
		/// </summary>
		private int _PageCount;
		private int _RecordCount;
		private string _PagesHTML;
		private string[] _Columns;
		private IHash[] _Rows;

		#region 公共属性
		/// <summary>
		/// 构造函数
		/// </summary>
		public ITable()
		{
			// Starting with an empty array lets Count, the indexer and Add work before any row
			// exists.
			_Rows = new IHash[] {};
		}

		/// <summary>
		/// 数据列集
		/// </summary>
		public string[] Columns
		{
			set { _Columns = value; }
			get { return _Columns; }
		}

		/// <summary>
		/// 数据行集
		/// </summary>
		public IHash[] Rows
		{
			get { return _Rows; }
		}

		/// <summary>
		/// 指定索引的一行属性
		/// </summary>
		public IHash this[int Index]
		{
			set
			{
				// Writes past the end are ignored rather than growing the table; Add is the way to
				// append.
				if (_Rows.Length > Index) _Rows[Index] = value;
			}
			get
			{
				// A read past the end returns a fresh empty IHash, so the getters on a missing row
				// give their defaults instead of throwing.
				return _Rows.Length > Index ? _Rows[Index] : new IHash();
			}
		}

		/// <summary>
		/// 记录数
		/// </summary>
		public int Count
		{
			get { return _Rows.Length; }
		}

		/// <summary>
		/// 当前页序数
		/// </summary>
		public int PageId
		{
			set { _PageId = value; }
			get { return _PageId; }
		}

		/// <summary>
		/// 每页记录数
		/// </summary>
		public int PageSize
		{
			// A zero or negative size falls back to 12 records per page.
			set { _PageSize = value > 0 ? value : 12; }
			get { return _PageSize; }
		}

		/// <summary>
		/// 总页数
		/// </summary>
		public int PageCount
		{
			get
			{
				// Until set or computed, the count is the rounded-up record count over page size,
				// e.g. 25 records at 12 per page gives 3 pages; a page size never set counts as 12.
				return _PageCount > 0 ? _PageCount : (int)Math.Ceiling((double)_RecordCount / (double)(_PageSize > 0 ? _PageSize : 12));
			}
		}

		/// <summary>
		/// 总记录数
		/// </summary>
		public int RecordCount
		{
			set { _RecordCount = value; }
			get { return _RecordCount; }
		}

		/// <summary>
		/// 分页列表HTML代码
		/// </summary>
		public string PagesHTML
		{
			get { return _PagesHTML; }
		}
		#endregion

		#region 公共方法
		/// <summary>
		/// 添加一条记录
		/// </summary>
		/// <param name="Record">属性包</param>
		public void Add(IHash Record)
		{
			int ird = _Rows.Length;
			// Each call grows the array by exactly one and copies the existing rows into it.
			Array.Resize(ref _Rows, _Rows.Length + 1);
			if (_Rows.Length > ird)
			{
				_Rows[ird] = Record;
			}
		}

		/// <summary>
		/// 生成分页列表HTML
		/// </summary>
		/// <param name="Mode">分页模式</param>
		/// <param name="Param">参数，链接浏览模式此值为参数名，脚本模式此为函数名</param>
		/// <remarks>此重载使用默认模板</remarks>
		public void ToPagesHTML(PageMode Mode, string Param)
		{
			// The first entry is always the previous-page target and the last is the next-page
			// target, with -1 rendered as disabled. In between, -2 becomes an ellipsis and other
			// numbers become page links. Link modes build the href with Current.FilterUrl from the
			// parameter name. Ajax modes use Param as a format string, so "go({0})" with page 3
			// gives javascript:go(3).
			int[] ipListPages = ToPagesList();
			StringBuilder isbHtml = new StringBuilder();
			for (int i = 0; i < ipListPages.Length; i++)
			{
				if (i == 0)
				{
					if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
					{
						isbHtml.AppendLine("<a class=\"previous\" " + (ipListPages[i] == -1 ? " disabled" : " href=\"" + Current.FilterUrl(Param, ipListPages[i].ToString()) + "\"") + ">上一页</a>");
					}
					else
					{
						isbHtml.AppendLine("<a class=\"previous\" " + (ipListPages[i] == -1 ? " disabled" : " href=\"javascript:" + String.Format(Param, ipListPages[i]) + "\"") + ">上一页</a>");
					}
				}
				else if (i == ipListPages.Length - 1)
				{
					if (Mode == PageMode.LinkSimple || Mode == PageMode.Link)
					{
						isbHtml.AppendLine("<a class=\"next\" " + (ipListPages[i] == -1 ? " disabled" : " href=\"" + Current.FilterUrl(Param, ipListPages[i].ToString()) + "\"") + ">下一页</a>");
					}
					else
					{
						isbHtml.AppendLine("<a class=\"next\" " + (ipListPages[i] == -1 ? " disabled" : " href=\"javascript:" + String.Format(Param, ipListPages[i]) + "\"") + ">下一页</a>");
					}
				}
				else
				{
					if (ipListPages[i] == -2)
					{
						if (Mode == PageMode.Link || Mode == PageMode.Ajax)
						{
							isbHtml.AppendLine("<a class=\"block\">..</a>");
						}
					}
					else if (ipListPages[i] == _PageId)
					{
						// The simple modes show only the current page as "n / total", e.g. "4 /
						// 9", and write no ellipses or other page numbers.
						if (Mode == PageMode.Link || Mode == PageMode.Ajax)
						{
							isbHtml.AppendLine("<a class=\"selected\" disabled><b>" + ipListPages[i].ToString() + "</b></a>");
						}
						else
						{
							isbHtml.AppendLine("<a class=\"selected\"><b>" + ipListPages[i] + " / " + _PageCount.ToString() + "</b></a>");
						}
					}
					else
					{
						if (Mode == PageMode.Link)
						{
							isbHtml.AppendLine("<a class=\"item\" href=\"" + Current.FilterUrl(Param, ipListPages[i].ToString()) + "\">" + ipListPages[i] + "</a>");
						}
						if (Mode == PageMode.Ajax)
						{
							isbHtml.AppendLine("<a class=\"item\" href=\"javascript:" + String.Format(Param, ipListPages[i]) + "\">" + ipListPages[i] + "</a>");
						}
					}
				}
			}
			_PagesHTML = isbHtml.ToString();
		}

		/// <summary>
		/// 生成分页列表HTML
		/// </summary>
		/// <param name="Mode">分页模式</param>
		/// <param name="Param">参数，链接浏览模式此值为参数名，脚本模式此为函数名</param>
		/// <param name="Previous">上一页模板</param>
		/// <param name="Next">下一页模板</param>
		/// <param name="Selected">页码选中时的模板</param>
		/// <param name="Item">页码</param>
		/// <param name="Block">页码块</param>
		public void ToPagesHTML(PageMode Mode, string Param, string Previous, string Next,
			string Block, string Item, string Selected)
		{
			int[] ipListPages = ToPagesList();
			string isParam = !Base.IsNull(Param) ? Param : "PageId";
			StringBuilder isbHtml = new StringBuilder();
			for (int i = 0; i < ipListPages.Length; i++)
			{
				if ((i == 0))
				{
					string isPrevious = !Base.IsNull(Previous) ? Previous : "上一页";
					// With no previous page, the template gets page 1, the disabled state and any
					// href wrapping {Url} removed, so <a href="{Url}" {State}> becomes <a
					// disabled>.
					if (ipListPages[i] == -1)
					{
						isPrevious = Regex.Replace(isPrevious, "{PageId}", "1", RegexOptions.IgnoreCase);
						isPrevious = Regex.Replace(isPrevious, "{State}", "disabled", RegexOptions.IgnoreCase);
						isPrevious = Regex.Replace(isPrevious, "\\s*href=[\"|\\s]{Url}[\"|\\s]", "", RegexOptions.IgnoreCase);
					}
					else
					{
						isPrevious = Regex.Replace(isPrevious, "{PageId}", ipListPages[i].ToString(), RegexOptions.IgnoreCase);
						isPrevious = Regex.Replace(isPrevious, "{State}", "", RegexOptions.IgnoreCase);
						// {Url} is always filled through Current.FilterUrl, even in the Ajax
						// modes; Mode here decides only which middle entries are written.
						isPrevious = Regex.Replace(isPrevious, "{Url}", Current.FilterUrl(isParam,ipListPages[i].ToString()), RegexOptions.IgnoreCase);
					}
					isbHtml.AppendLine(isPrevious);
				}
				else if ((i == ipListPages.Length - 1))
				{
					string isNext = !Base.IsNull(Next) ? Next : "下一页";
					if (ipListPages[i] == -1)
					{
						// A disabled next link takes the last page as its {PageId}, mirroring the
						// 1 used for a disabled previous link.
						isNext = Regex.Replace(isNext, "{PageId}", _PageCount.ToString(), RegexOptions.IgnoreCase);
						isNext = Regex.Replace(isNext, "{State}", "disabled", RegexOptions.IgnoreCase);
						isNext = Regex.Replace(isNext, "\\s*href=[\"|\\s]{Url}[\"|\\s]", "", RegexOptions.IgnoreCase);
					}
					else
					{
						isNext = Regex.Replace(isNext, "{PageId}", ipListPages[i].ToString(), RegexOptions.IgnoreCase);
						isNext = Regex.Replace(isNext, "{State}", "", RegexOptions.IgnoreCase);
						isNext = Regex.Replace(isNext, "{Url}", Current.FilterUrl(isParam,ipListPages[i].ToString()), RegexOptions.IgnoreCase);
					}
					isbHtml.AppendLine(isNext);
				}
				else
				{
					// In the simple modes an ellipsis entry falls through both later branches and
					// writes nothing, since -2 never equals the page number.
					if ((ipListPages[i] == -2) && (Mode == PageMode.Link || Mode == PageMode.Ajax))
					{
						isbHtml.AppendLine(Base.ToString(Block, "..", true));
					}
					else if (ipListPages[i] == _PageId)
					{
						string isSelected = !Base.IsNull(Selected) ? Selected : "{PageId}";
						isSelected = Regex.Replace(isSelected, "{PageId}", ipListPages[i].ToString(), RegexOptions.IgnoreCase);
						isSelected = Regex.Replace(isSelected, "{PageCount}", _PageCount.ToString(), RegexOptions.IgnoreCase);
						isSelected = Regex.Replace(isSelected, "{Url}", Current.FilterUrl(isParam,ipListPages[i].ToString()), RegexOptions.IgnoreCase);
						isbHtml.AppendLine(isSelected);
					}
					else
					{
						if (Mode == PageMode.Link || Mode == PageMode.Ajax)
						{
							string isItem = !Base.IsNull(Item) ? Item : "{PageId}";
							isItem = Regex.Replace(isItem, "{PageId}", ipListPages[i].ToString(), RegexOptions.IgnoreCase);
							isItem = Regex.Replace(isItem, "{Url}", Current.FilterUrl(isParam,ipListPages[i].ToString()), RegexOptions.IgnoreCase);
							isbHtml.AppendLine(isItem);
						}
					}
				}
			}
			_PagesHTML = isbHtml.ToString();
		}

		/// <summary>
		/// 获取分页列表数组
		/// </summary>
		/// <returns>返回分页列表整数数组，-1表示上一页，-2表示省略页码</returns>
		public int[] ToPagesList()
		{
			ArrayList ilPages = new ArrayList();
			// These steps write back to the fields, so after one call PageId and PageSize are at
			// least 1 and the page count is fixed.
			_PageId = PageId > 0 ? PageId : 1;
			_PageSize = PageSize > 0 ? PageSize : 12;
			_PageCount = _PageCount > 0 ? _PageCount : (int)Math.Ceiling((double)_RecordCount / (double)_PageSize);

			// Previous is clamped to the last page when the current page lies beyond it, e.g. page
			// 50 of 30 gives 30; on page 1 it is -1.
			int Previous = (_PageId - 1 >= 1) ? (_PageId - 1 > _PageCount ? _PageCount : _PageId - 1) : -1;
			int Next = (_PageId + 1 <= _PageCount) ? (_PageId + 1 < 1 ? 1 : _PageId + 1) : -1;
			// By default four pages are shown on either side. Page 10 of 30 gives [9, 1, -2,
			// 6..14, -2, 30, 11]. Near the end the window shifts back, so page 28 of 30 gives [27,
			// 1, -2, 20..30, 29].
			int Start = _PageId - 4;
			int End = _PageId + 4;

			if (_PageCount - _PageId < 7)
			{
				Start = _PageId - (10 - (_PageCount - _PageId));
				End = _PageCount;
			}
			// This test comes second, so it wins when both apply and the window becomes pages 1 to
			// 11. Page 3 of 30 gives [2, 1..11, -2, 30, 4], and page 2 of 5 is trimmed by the loop
			// to 1..5.
			if (_PageId < 7)
			{
				Start = 1;
				End = _PageId + (10 - (_PageId - 1));
			}

			ilPages.Add(Previous);
			if (Start > 1)
			{
				ilPages.Add(1);
				ilPages.Add(-2);
			}
			// Window bounds can fall outside 1..PageCount, so only real pages are added. With no
			// records the result is just [-1, -1].
			for (int i = Start; i <= End; i++)
			{
				if (i <= _PageCount && i > 0)
				{
					ilPages.Add(i);
				}
			}
			if (End < _PageCount)
			{
				ilPages.Add(-2);
				ilPages.Add(_PageCount);
			}
			ilPages.Add(Next);
			return (int[])ilPages.ToArray(typeof(int));
		}

		/// <summary>
		/// 将数据集转换为DataTable
		/// </summary>
		/// <param name="TableName">数据表名</param>
		/// <returns>返回生成的DataTable</returns>
		public DataTable ToDataTable(string TableName)
		{
			DataTable iDataTable = new DataTable();
			iDataTable.BeginInit();
			// "TABLE" is passed to Base.ToString as the fallback name.
			iDataTable.TableName = Base.ToString(TableName, "TABLE", true);
			// Columns must be set before this call. Each column gets DataTable's default string
			// type, and each row is filled column by column from its IHash.
			foreach (string Column in _Columns)
			{
				iDataTable.Columns.Add(Column);
			}
			foreach (IHash iHash in _Rows)
			{
				DataRow iRow = iDataTable.NewRow();
				foreach (string Column in _Columns)
				{
					iRow[Column] = iHash[Column];
				}
				iDataTable.Rows.Add(iRow);
			}
			iDataTable.EndInit();
			return iDataTable;
		}

		/// <summary>
		/// 将数据集转换为ArrayList
		/// </summary>
		/// <param name="ArrayType">ArrayList类型</param>
		/// <returns>返回生成的ArrayList</returns>
		public ArrayList ToArrayList(Type ArrayType)
		{
			ArrayList iArray = new ArrayList();
			// Each row becomes one new object built as in IHash.Transform, but values come only
			// from the row, with no fallback to the Current tables.
			foreach (IHash iHash in _Rows)
			{
				object iObject = ArrayType.InvokeMember(null, BindingFlags.DeclaredOnly |
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
					BindingFlags.CreateInstance, null, null, null);
				foreach (FieldInfo iField in ArrayType.GetFields())
				{
					switch (iField.FieldType.FullName)
					{
						case "System.Int32":
							iField.SetValue(iObject, Base.ToInt(iHash[iField.Name]));
							break;
						case "System.Int64":
							iField.SetValue(iObject, Base.ToLong(iHash[iField.Name]));
							break;
						case "System.String":
							iField.SetValue(iObject, Base.ToString(iHash[iField.Name]));
							break;
						case "System.DateTime":
							iField.SetValue(iObject, Base.ToDateTime(iHash[iField.Name]));
							break;
						case "System.Boolean":
							iField.SetValue(iObject, Base.ToBool(iHash[iField.Name]));
							break;
						default:
							break;
					}
				}
				iArray.Add(iObject);
			}
			return iArray;
		}

		/// <summary>
		/// 实现IDisposable接口，释放非托管资源
		/// </summary>
		public void Dispose()
		{
			// Each row is cleared through its own Dispose, but the rows stay in the array, so
			// Count is unchanged.
			for (int i = 0; i < _Rows.Length; i++)
			{
				_Rows[i].Dispose();
			}
		}
		#endregion
	}
}
