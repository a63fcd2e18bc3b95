/*
 * Keeps one open ADO.NET connection, made by the provider factory a subclass passes in, and runs
 * SQL text on it in the form chosen by the out parameter's type: a scalar, an affected-row count,
 * the first row as a CHash, a DataSet, or all rows or one page of rows in a CTable. Every command
 * comes from CreateCommand on that same connection. The CHash and CTable forms go through Fill,
 * which sets the column names and types and then copies a window of rows. The constructor opens
 * the connection, and only Dispose closes it.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Sollevex.Data
{
	/// <summary>
	/// 数据库连接，CShortcut 经由它执行 SQL；SqlProvider 与 OleProvider 只选定各自的工厂
	/// </summary>
	public abstract class DbProvider : IDisposable
	{
		private DbProviderFactory _Factory;
		private DbConnection _Connection;

		#region 构造函数
		/// <summary>
		/// 打开连接
		/// </summary>
		/// <param name="Factory">数据提供程序工厂</param>
		/// <param name="ConnectionString">数据库连接字串</param>
		protected DbProvider(DbProviderFactory Factory, string ConnectionString)
		{
			_Factory = Factory;
			_Connection = Factory.CreateConnection();
			_Connection.ConnectionString = ConnectionString;
			_Connection.Open();
		}
		#endregion

		#region 公共方法
		/// <summary>
		/// 取得表的列架构（ColumnName、DataType、AllowDBNull、IsKey、IsAutoIncrement、IsUnique 等）
		/// </summary>
		/// <param name="TableName">表名</param>
		/// <returns>架构表</returns>
		public DataTable GetSchemaTable(string TableName)
		{
			// KeyInfo together with SchemaOnly returns the column metadata without reading any
			// rows. TableName is joined into the SQL exactly as written, so it must already be a
			// valid table expression for the database.
			using (DbDataReader Reader = CreateCommand("Select * From " + TableName, null).ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
			{
				return Reader.GetSchemaTable();
			}
		}

		/// <summary>
		/// 执行查询，返回第一行第一列
		/// </summary>
		public void RunText(string Sql, out object Value)
		{
			RunText(Sql, null, out Value);
		}

		/// <summary>
		/// 执行带参数的查询，返回第一行第一列
		/// </summary>
		public void RunText(string Sql, DbParameter[] Parameters, out object Value)
		{
			Value = CreateCommand(Sql, Parameters).ExecuteScalar();
		}

		/// <summary>
		/// 执行语句，返回受影响的行数
		/// </summary>
		public void RunText(string Sql, out int Value)
		{
			RunText(Sql, null, out Value);
		}

		/// <summary>
		/// 执行带参数的语句，返回受影响的行数
		/// </summary>
		public void RunText(string Sql, DbParameter[] Parameters, out int Value)
		{
			Value = CreateCommand(Sql, Parameters).ExecuteNonQuery();
		}

		/// <summary>
		/// 执行查询，返回第一行（以列名为键），无记录时为 null
		/// </summary>
		public void RunText(string Sql, out CHash Value)
		{
			RunText(Sql, null, out Value);
		}

		/// <summary>
		/// 执行带参数的查询，返回第一行（以列名为键），无记录时为 null
		/// </summary>
		public void RunText(string Sql, DbParameter[] Parameters, out CHash Value)
		{
			CTable Table = new CTable();
			Fill(CreateCommand(Sql, Parameters), Table, 0, 1);
			Value = Table.Count > 0 ? Table[0] : null;
		}

		/// <summary>
		/// 执行查询，填充 DataSet
		/// </summary>
		public void RunText(string Sql, out DataSet Value)
		{
			DbDataAdapter Adapter = _Factory.CreateDataAdapter();
			Adapter.SelectCommand = CreateCommand(Sql, null);
			Value = new DataSet();
			Adapter.Fill(Value);
		}

		/// <summary>
		/// 执行查询，返回全部记录
		/// </summary>
		public void RunText(string Sql, out CTable Value)
		{
			Value = new CTable();
			Fill(CreateCommand(Sql, null), Value, 0, int.MaxValue);
		}

		/// <summary>
		/// 执行分页查询，返回指定页的记录，并设置 RecordCount、PageId 与 PageSize
		/// </summary>
		/// <param name="Sql">查询语句</param>
		/// <param name="CountSql">总记录数语句</param>
		/// <param name="PageId">页码</param>
		/// <param name="PageSize">页容量</param>
		/// <param name="Value">输出数据集</param>
		public void RunText(string Sql, string CountSql, int PageId, int PageSize, out CTable Value)
		{
			object Count;
			// The total comes from a separate statement that runs before the page query, so
			// CountSql and Sql must use the same filter for RecordCount to match the rows paged
			// through.
			RunText(CountSql, out Count);
			Value = new CTable();
			Value.RecordCount = Base.ToInt(Count);
			Value.PageId = PageId;
			Value.PageSize = PageSize;
			// Pages start at 1, and a PageId below 1 reads the first page while still being stored
			// as given. For example, PageId 2 with PageSize 3 skips 3 rows and keeps rows 4 to 6.
			// A PageSize of 0 keeps no rows.
			Fill(CreateCommand(Sql, null), Value, (Math.Max(PageId, 1) - 1) * Value.PageSize, Value.PageSize);
		}

		/// <summary>
		/// 关闭连接
		/// </summary>
		public void Dispose()
		{
			_Connection.Dispose();
		}
		#endregion

		#region 私有方法
		private DbCommand CreateCommand(string Sql, DbParameter[] Parameters)
		{
			DbCommand Command = _Connection.CreateCommand();
			Command.CommandText = Sql;
			if (Parameters != null)
			{
				Command.Parameters.AddRange(Parameters);
			}
			return Command;
		}

		/// <summary>
		/// 设置 Columns 与 Types，跳过 Skip 行后最多读取 Take 行
		/// </summary>
		private static void Fill(DbCommand Command, CTable Table, int Skip, int Take)
		{
			using (DbDataReader Reader = Command.ExecuteReader())
			{
				Table.Columns = new string[Reader.FieldCount];
				Table.Types = new Type[Reader.FieldCount];
				for (int i = 0; i < Reader.FieldCount; i++)
				{
					Table.Columns[i] = Reader.GetName(i);
					Table.Types[i] = Reader.GetFieldType(i);
				}
				// Rows before Skip are still read from the reader and thrown away, so a late page
				// reads every row before it. Reading stops as soon as Take rows are kept, and with
				// Take 0 no row is read.
				for (int Row = 0; Table.Count < Take && Reader.Read(); Row++)
				{
					if (Row >= Skip)
					{
						CHash Record = new CHash();
						for (int i = 0; i < Reader.FieldCount; i++)
						{
							Record[Reader.GetName(i)] = Reader.GetValue(i);
						}
						Table.AddRow(Record);
					}
				}
			}
		}
		#endregion
	}
}
