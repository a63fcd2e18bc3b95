/*
 * Runs single-table selects, counts, inserts, updates and deletes, building the SQL text at call
 * time. It works through either SqlProvider with SqlClient parameters or OleProvider with OLE DB
 * parameters. Each data method creates a provider from the connection string, and all but the
 * string-condition Delete read the table's schema from it. The method then passes its arguments
 * and that schema to a private builder, runs the text through the provider's RunText and disposes
 * the provider. Schema rows (ColumnName, DataType, AllowDBNull, IsKey, IsAutoIncrement) decide
 * which CHash keys become columns, how values are typed, and which columns go to SET or WHERE.
 * String filters go into the text as written, while CHash filters become [column]=@column terms
 * with typed parameters.
 */
using System;

namespace Sollevex.Data
{
	public class CShortcut
	{
		/// <summary>
		/// 数据库连接类型
		/// </summary>
		public enum ProviderType { Ole, Sql }

		/// <summary>
		/// 获取数据库连接串
		/// </summary>
		/// <param name="Name">数据库连接串名称或连接字符串</param>
		/// <returns>数据库连接串</returns>
		public static string ConnectionString(string Name)
		{
			// Looks in the connectionStrings section first, and falls back to the appSettings
			// entry of the same name only when no connection string has that name.
			if (System.Configuration.ConfigurationManager.ConnectionStrings[Name] != null)
			{
				return System.Configuration.ConfigurationManager.ConnectionStrings[Name].ConnectionString;
			}
			else
			{
				// The AppSettings indexer yields null for a missing key, so a name found in
				// neither section gives null.
				return System.Configuration.ConfigurationManager.AppSettings[Name];
			}
		}

		#region static object Scalar(1)
		/// <summary>
		/// 查询（返回单个值）
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="FieldName">字段名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="ParameterStrings">过滤参数集</param>
		/// <returns>Object</returns>
		public static object Scalar(string ConnectionString, ProviderType DataType, string TableName, string FieldName, bool IsAnd, params string[] ParameterStrings)
		{
			string QuerySql = string.Empty;
			object Value = null;
			System.Data.DataTable Columns;
			// Only ProviderType.Sql selects SqlProvider; every other value, Ole included, takes
			// the default branch and uses OleProvider.
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// FieldName goes into the text untouched here, unlike Record and List, which
					// use * for a blank name. ParameterStrings are copied into the Where and Order
					// By text as written, so each must be a complete condition or ordering term in
					// the target database's dialect.
					QuerySql = GetSelectSql(DataType, TableName, Columns, FieldName, IsAnd, ParameterStrings);
					Sql.RunText(QuerySql, out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, FieldName, IsAnd, ParameterStrings);
					Ole.RunText(QuerySql, out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static object Scalar(2)
		/// <summary>
		/// 查询（返回单个值）
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="FieldName">字段名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="QueryHash">过滤字段集</param>
		/// <returns>Object</returns>
		public static object Scalar(string ConnectionString, ProviderType DataType, string TableName, string FieldName, bool IsAnd, CHash QueryHash)
		{
			string QuerySql = string.Empty;
			object Value = null;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// The query set becomes [column]=@column terms with typed parameters. A new
					// CHash is passed as the ordering set, so no caller ordering applies. Keys
					// that name no column of TableName are dropped by the builder, not reported.
					QuerySql = GetSelectSql(DataType, TableName, Columns, FieldName, IsAnd, QueryHash, new CHash(), out SqlParameters);
					// The builder fills an untyped ArrayList with provider-specific parameter
					// objects. ToArray with the element type produces the typed array RunText
					// takes, and the types match because the same DataType chose both the builder
					// branch and this branch.
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, FieldName, IsAnd, QueryHash, new CHash(), out SqlParameters);
					// Same steps as the Sql branch, but with OleDbParameter objects, so the cast
					// matches what the builder put in the list for this type.
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static CHash Record(1)
		/// <summary>
		/// 查询（返回唯一记录）
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="FieldName">字段名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="ParameterStrings">查询条件</param>
		/// <returns>CHash 记录集</returns>
		public static CHash Record(string ConnectionString, ProviderType DataType, string TableName, string FieldName, bool IsAnd, params string[] ParameterStrings)
		{
			string QuerySql = string.Empty;
			CHash ReturnHash = null;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// A blank FieldName selects every column with *; otherwise the trimmed text is
					// the column list, so " Id, Name " becomes "Id, Name".
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					Sql.RunText(QuerySql, out ReturnHash);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					Ole.RunText(QuerySql, out ReturnHash);
					Ole.Dispose();
					break;
			}
			return ReturnHash;
		}
		#endregion

		#region static CHash Record(2)
		/// <summary>
		/// 查询（返回唯一记录）
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="FieldName">字段名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="QueryHash">过滤字段集</param>
		/// <returns>CHash 记录集</returns>
		public static CHash Record(string ConnectionString, ProviderType DataType, string TableName, string FieldName, bool IsAnd, CHash QueryHash)
		{
			string QuerySql = string.Empty;
			CHash ReturnHash = null;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// Filter keys are matched against the schema without regard to case, so a key
					// "name" still filters the column "Name". Each value is converted to the
					// column's .NET type before it becomes a parameter.
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, QueryHash, new CHash(), out SqlParameters);
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out ReturnHash);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, QueryHash, new CHash(), out SqlParameters);
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out ReturnHash);
					Ole.Dispose();
					break;
			}
			return ReturnHash;
		}
		#endregion

		#region static void FillDataSet
		/// <summary>
		/// 查询指定字段的数据到DataSet
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="ReturnDataSet">输出DataSet</param>
		/// <param name="FieldName">字段名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="ParameterStrings">过滤参数</param>
		public static void FillDataSet(string ConnectionString, ProviderType DataType, string TableName, out System.Data.DataSet ReturnDataSet, string FieldName, bool IsAnd, params string[] ParameterStrings)
		{
			string QuerySql = string.Empty;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					// ReturnDataSet is assigned only by RunText; both branches call it, which
					// satisfies the out-parameter rule on every path.
					Sql.RunText(QuerySql, out ReturnDataSet);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					Ole.RunText(QuerySql, out ReturnDataSet);
					Ole.Dispose();
					break;
			}
		}
		#endregion

		#region static void List
		/// <summary>
		/// 查询指定字段的数据
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="ReturnTable">输出数据集</param>
		/// <param name="FieldName">字段名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="ParameterStrings">过滤参数</param>
		public static void List(string ConnectionString, ProviderType DataType, string TableName, out CTable ReturnTable, string FieldName, bool IsAnd, params string[] ParameterStrings)
		{
			string QuerySql = string.Empty;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					Sql.RunText(QuerySql, out ReturnTable);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					Ole.RunText(QuerySql, out ReturnTable);
					Ole.Dispose();
					break;
			}
		}
		#endregion

		#region static void List
		/// <summary>
		/// 查询指定字段的数据
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="PageId">页码</param>
		/// <param name="PageSize">页容量</param>
		/// <param name="ReturnTable">输出数据集</param>
		/// <param name="FieldName">字段名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="ParameterStrings">过滤参数</param>
		public static void List(string ConnectionString, ProviderType DataType, string TableName, int PageId, int PageSize, out CTable ReturnTable, string FieldName, bool IsAnd, params string[] ParameterStrings)
		{
			string QuerySql = string.Empty, AllCountSql = string.Empty;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// The page query and the count query come from the same ParameterStrings, so
					// the total reflects the same filter. GetCountSql leaves out the asc and desc
					// terms, because a Count query carries no Order By.
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					AllCountSql = GetCountSql(DataType, TableName, Columns, IsAnd, ParameterStrings);
					// RunText receives both statements with PageId and PageSize and fills
					// ReturnTable; the paging itself happens inside the provider.
					Sql.RunText(QuerySql, AllCountSql, PageId, PageSize, out ReturnTable);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetSelectSql(DataType, TableName, Columns, Base.IsNull(FieldName) ? "*" : FieldName.Trim(), IsAnd, ParameterStrings);
					AllCountSql = GetCountSql(DataType, TableName, Columns, IsAnd, ParameterStrings);
					Ole.RunText(QuerySql, AllCountSql, PageId, PageSize, out ReturnTable);
					Ole.Dispose();
					break;
			}
		}
		#endregion

		#region static int Insert(1)
		/// <summary>
		/// 插入记录
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="RecordString">记录</param>
		/// <returns>执行状态</returns>
		public static int Insert(string ConnectionString, ProviderType DataType, string TableName, string RecordString)
		{
			int Value = 0;
			string QuerySql = string.Empty;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			// The record string is turned into a CHash by its constructor, so both Insert
			// overloads share one builder.
			CHash Record = new CHash(RecordString);
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// The builder leaves out three kinds of column: those missing from the schema,
					// identity columns, and columns that reject nulls when their value converts to
					// null or DBNull.
					QuerySql = GetInsertSql(DataType, TableName, Columns, Record, out SqlParameters);
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetInsertSql(DataType, TableName, Columns, Record, out SqlParameters);
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static int Insert(2)
		/// <summary>
		/// 插入记录
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="RecordHash">记录集合</param>
		/// <returns>执行状态</returns>
		public static int Insert(string ConnectionString, ProviderType DataType, string TableName, CHash RecordHash)
		{
			int Value = 0;
			string QuerySql = string.Empty;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// Same as Insert(1), except the record arrives already as a CHash.
					QuerySql = GetInsertSql(DataType, TableName, Columns, RecordHash, out SqlParameters);
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetInsertSql(DataType, TableName, Columns, RecordHash, out SqlParameters);
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static int Update(1)
		/// <summary>
		/// 更新表数据
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="RecordHash">记录集合</param>
		/// <returns>执行状态</returns>
		public static int Update(string ConnectionString, ProviderType DataType, string TableName, CHash RecordHash)
		{
			int Value = 0;
			string QuerySql = string.Empty;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// No filter is passed in; the WHERE clause is built from the key and identity
					// columns present in RecordHash, so the record must carry its key values. With
					// Id as key, {Id=7, Name="x"} changes the row whose Id is 7.
					QuerySql = GetUpdateSql(DataType, TableName, Columns, RecordHash, out SqlParameters);
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetUpdateSql(DataType, TableName, Columns, RecordHash, out SqlParameters);
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static int Update(2)
		/// <summary>
		/// 更新表数据
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="RecordHash">记录集合</param>
		/// <param name="QueryStrings">更新条件</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <returns>执行状态</returns>
		public static int Update(string ConnectionString, ProviderType DataType, string TableName, CHash RecordHash, bool IsAnd, params string[] QueryStrings)
		{
			int Value = 0;
			string QuerySql = string.Empty;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					// Here every non-identity column in RecordHash goes into SET, key columns
					// included, and the rows to change are chosen only by QueryStrings joined with
					// And or Or.
					QuerySql = GetUpdateSql(DataType, TableName, Columns, RecordHash, out SqlParameters, IsAnd, QueryStrings);
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetUpdateSql(DataType, TableName, Columns, RecordHash, out SqlParameters, IsAnd, QueryStrings);
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static int Delete(1)
		/// <summary>
		/// 删除记录
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="QueryString">删除条件</param>
		/// <returns>执行状态</returns>
		public static int Delete(string ConnectionString, ProviderType DataType, string TableName, string QueryString)
		{
			int Value = 0;
			string QuerySql = string.Empty;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			// The condition string becomes a CHash, and each key naming a column turns into an
			// [col]=@col test joined with And.
			CHash Query = new CHash(QueryString);
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					QuerySql = GetDeleteSql(DataType, TableName, Columns, Query, out SqlParameters);
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetDeleteSql(DataType, TableName, Columns, Query, out SqlParameters);
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static int Delete(2)
		/// <summary>
		/// 删除记录
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="QueryHash">删除条件</param>
		/// <returns>执行状态</returns>
		public static int Delete(string ConnectionString, ProviderType DataType, string TableName, CHash QueryHash)
		{
			int Value = 0;
			string QuerySql = string.Empty;
			System.Collections.ArrayList SqlParameters;
			System.Data.DataTable Columns;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					Columns = Sql.GetSchemaTable(TableName);
					QuerySql = GetDeleteSql(DataType, TableName, Columns, QueryHash, out SqlParameters);
					Sql.RunText(QuerySql, (System.Data.SqlClient.SqlParameter[])SqlParameters.ToArray(typeof(System.Data.SqlClient.SqlParameter)), out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					Columns = Ole.GetSchemaTable(TableName);
					QuerySql = GetDeleteSql(DataType, TableName, Columns, QueryHash, out SqlParameters);
					Ole.RunText(QuerySql, (System.Data.OleDb.OleDbParameter[])SqlParameters.ToArray(typeof(System.Data.OleDb.OleDbParameter)), out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static int Delete(3)
		/// <summary>
		/// 删除记录
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		/// <param name="DataType">数据库连接类型</param>
		/// <param name="TableName">表名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="QueryStrings">删除条件</param>
		/// <returns>执行状态</returns>
		public static int Delete(string ConnectionString, ProviderType DataType, string TableName, bool IsAnd, params string[] QueryStrings)
		{
			int Value = 0;
			string QuerySql = string.Empty;
			switch (DataType)
			{
				case ProviderType.Sql:
					SqlProvider Sql = new SqlProvider(ConnectionString);
					// No schema is read on this path. The conditions go into the statement as
					// written, so column names in them are not checked against the table before
					// execution.
					QuerySql = GetDeleteSql(DataType, TableName, IsAnd, QueryStrings);
					Sql.RunText(QuerySql, out Value);
					Sql.Dispose();
					break;
				default:
					OleProvider Ole = new OleProvider(ConnectionString);
					QuerySql = GetDeleteSql(DataType, TableName, IsAnd, QueryStrings);
					Ole.RunText(QuerySql, out Value);
					Ole.Dispose();
					break;
			}
			return Value;
		}
		#endregion

		#region static string GetCountSql(1) 获取Count结果SQL语句
		/// <summary>
		/// 获取Count结果SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Schema">架构</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="Parameters">过滤参数</param>
		/// <returns>SQL语句</returns>
		private static string GetCountSql(ProviderType Type, string Name, System.Data.DataTable Schema, bool IsAnd, params string[] Parameters)
		{
			string Where = string.Empty;
			// Parameters must be non-null, since Length is read with no null check, and each entry
			// must be non-null because Trim runs before the blank test.
			for (int i = 0; i < Parameters.Length; i++)
			{
				string vParam = Parameters[i].Trim();
				if (!Base.IsNull(vParam))
				{
					// Ordering terms are dropped by the same ending test GetSelectSql uses. For
					// {"Age>18", "Id desc"} the count text is "Select Count(*) From T Where
					// Age>18".
					if (vParam.EndsWith("desc", StringComparison.OrdinalIgnoreCase) || vParam.EndsWith("asc", StringComparison.OrdinalIgnoreCase))
					{

					}
					else
					{
						// The first kept term opens with Where, and each later one is joined by
						// And or Or as IsAnd says. There is no bracketing, so a term that itself
						// contains Or follows SQL's own precedence.
						Where += (string.IsNullOrEmpty(Where) ? " Where " : IsAnd ? " And " : " Or ") + vParam;
					}
				}
			}
			return "Select Count(*) From " + Name + Where;
		}
		#endregion

		#region static string GetCountSql(2) 获取Count结果SQL语句
		/// <summary>
		/// 获取Count结果SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Schema">架构</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="Parameters">过滤条件</param>
		/// <returns>SQL语句</returns>
		private static string GetCountSql(ProviderType Type, string Name, System.Data.DataTable Schema, bool IsAnd, CHash Parameters)
		{
			string Where = string.Empty;
			foreach (string vName in Parameters.Keys)
			{
				// Only keys that match a schema column add a term. The values of Parameters are
				// not read, so the @name placeholders have to be bound by whatever runs the
				// statement.
				if (ColumnIndexOf(Schema, vName, true) != string.Empty)
				{
					// Same [key]=@key form as GetSelectSql(2), so count and select text built from
					// one CHash carry the same conditions.
					Where += (string.IsNullOrEmpty(Where) ? " Where " : IsAnd ? " And " : " Or ") + "[" + vName + "]=@" + vName;
				}
			}
			return "Select Count(*) From " + Name + Where;
		}
		#endregion

		#region static string GetSelectSql(1) 获取查询用SQL语句
		/// <summary>
		/// 获取查询用SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Field">字段</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="Parameters">过滤参数</param>
		/// <returns>SQL语句</returns>
		private static string GetSelectSql(ProviderType Type, string Name, System.Data.DataTable Schema, string Field, bool IsAnd, params string[] Parameters)
		{
			string Where = string.Empty, Order = string.Empty;
			int i;
			string vParam;
			// A null array gives a query with neither Where nor Order By, e.g. "Select * From T".
			if (Parameters != null)
			{
				for (i = 0; i < Parameters.Length; i++)
				{
					// Entries are trimmed before the tests, so " Id desc " still counts as
					// ordering. A null entry would fail at Trim.
					vParam = Parameters[i].Trim();
					if (!Base.IsNull(vParam))
					{
						// The test looks only at the ending, ignoring case, so any term ending in
						// asc or desc goes to Order By whatever else it holds. {"Age>18",
						// "Name='a'", "Id desc"} with IsAnd false gives "Select * From T Where
						// Age>18 Or Name='a' Order By Id desc".
						if (vParam.EndsWith("desc", StringComparison.OrdinalIgnoreCase) || vParam.EndsWith("asc", StringComparison.OrdinalIgnoreCase))
						{
							// Several ordering terms are joined by commas in the order given, so
							// earlier terms take sort priority.
							Order += (string.IsNullOrEmpty(Order) ? " Order By " : ",") + vParam;
						}
						else
						{
							Where += (string.IsNullOrEmpty(Where) ? " Where " : IsAnd ? " And " : " Or ") + vParam;
						}
					}
				}
			}
			return "Select " + Field + " From " + Name + Where + Order;
		}
		#endregion

		#region static string GetSelectSql(2) 获取查询用SQL语句
		/// <summary>
		/// 获取查询用SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Field">字段</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="Querys">查询条件集</param>
		/// <param name="Orders">排序条件集</param>
		/// <param name="Parameters">输出参数</param>
		/// <returns>SQL语句</returns>
		private static string GetSelectSql(ProviderType Type, string Name, System.Data.DataTable Schema, string Field, bool IsAnd, CHash Querys, CHash Orders, out System.Collections.ArrayList Parameters)
		{
			// The list is created before anything else, so callers get a list in every case, even
			// one with no entries when Querys is null or none of its keys names a column.
			Parameters = new System.Collections.ArrayList();
			string Where = string.Empty, Order = string.Empty;
			bool vIsBlank;
			if (Querys != null)
			{
				foreach (string vName in Querys.Keys)
				{
					// Keys not found in the schema are skipped with no error, so the filter
					// applied can be narrower than the set passed in.
					if (ColumnIndexOf(Schema, vName, true) != string.Empty)
					{
						vIsBlank = false;
						// Placeholder and parameter both use the caller's key spelling, so names
						// line up. Parameters are added in Querys.Keys order, which is also the
						// order of the @ placeholders in the text; OLE DB binds parameters by
						// position, so the two orders must agree.
						Where += (string.IsNullOrEmpty(Where) ? " Where " : IsAnd ? " And " : " Or ") + "[" + vName + "]=@" + vName;
						switch (Type)
						{
							case ProviderType.Sql:
								// The value is converted to the column's type first. A blank value
								// that cannot convert becomes DBNull, while a non-blank one that
								// cannot convert throws out of this builder.
								Parameters.Add(new System.Data.SqlClient.SqlParameter(vName, ColumnChangeType(Schema, vName, Querys[vName], ref vIsBlank, true)));
								continue;
							default:
								Parameters.Add(new System.Data.OleDb.OleDbParameter(vName, ColumnChangeType(Schema, vName, Querys[vName], ref vIsBlank, true)));
								continue;
						}
					}
				}
			}
			// Ordering works like filtering: only keys naming a column count, and the order of
			// Orders.Keys sets sort priority.
			if (Orders != null)
			{
				foreach (string vName in Orders.Keys)
				{
					if (ColumnIndexOf(Schema, vName, true) != string.Empty)
					{
						// Each value is placed after the bracketed name as written. {Id: "desc"}
						// gives " Order By  [Id] desc ".
						Order += (string.IsNullOrEmpty(Order) ? " Order By " : ",") + " [" + vName + "] " + Orders[vName] + " ";
					}
				}
			}
			return "Select " + Field + " From " + Name + Where + Order;
		}
		#endregion

		#region static string GetInsertSql(1) 获取插入用SQL语句
		/// <summary>
		/// 获取插入用SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Schema">架构</param>
		/// <param name="Record">字段集合</param>
		/// <param name="Parameters">输出参数</param>
		/// <returns>SQL语句</returns>
		private static string GetInsertSql(ProviderType Type, string Name, System.Data.DataTable Schema, CHash Record, out System.Collections.ArrayList Parameters)
		{
			// Value collects the bracketed column list and Param the matching @ names. Both grow
			// together with the parameter list, so the nth column pairs with the nth placeholder
			// and the nth parameter.
			Parameters = new System.Collections.ArrayList();
			string Value = string.Empty, Param = string.Empty;
			bool vIsBlank;
			Object vEntity;
			foreach (string vName in Record.Keys)
			{
				if (ColumnIndexOf(Schema, vName, true) != string.Empty)
				{
					// Identity columns are left out so the database assigns their values.
					if (!ColumnIsAutoIncrement(Schema, vName, true))
					{
						vIsBlank = false;
						vEntity = ColumnChangeType(Schema, vName, Record[vName], ref vIsBlank, true);
						// A column is written when it accepts nulls or its converted value is
						// neither null nor DBNull. Example: an int column Age that rejects nulls,
						// given a blank value, converts to DBNull and is left out; if Age accepts
						// nulls, it is written as DBNull.
						if (ColumnAllowDBNull(Schema, vName, true) || (vEntity != null && vEntity != DBNull.Value))
						{
							Value += (string.IsNullOrEmpty(Value) ? "[" : ",[") + vName + "]";
							Param += (string.IsNullOrEmpty(Param) ? "" : ",") + "@" + vName;
							switch (Type)
							{
								case ProviderType.Sql:
									Parameters.Add(new System.Data.SqlClient.SqlParameter(vName, vEntity));
									continue;
								default:
									Parameters.Add(new System.Data.OleDb.OleDbParameter(vName, vEntity));
									continue;
							}
						}
					}
				}
			}
			// When no key qualifies, both lists stay empty and the text reads "Insert Into T ()
			// values()".
			return "Insert Into " + Name + " (" + Value + ") values(" + Param + ")";
		}
		#endregion

		#region static string GetUpdateSql(1) 获取更新用SQL语句
		/// <summary>
		/// 获取更新用SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Schema">架构</param>
		/// <param name="Record">字段集合</param>
		/// <param name="Parameters">输出参数</param>
		/// <returns>SQL语句</returns>
		private static string GetUpdateSql(ProviderType Type, string Name, System.Data.DataTable Schema, CHash Record, out System.Collections.ArrayList Parameters)
		{
			// SET parameters and WHERE parameters are gathered in two lists and joined at the end,
			// SET first, matching the order of their placeholders in the finished text, which
			// positional OLE DB binding depends on.
			Parameters = new System.Collections.ArrayList();
			string Value = string.Empty, Param = string.Empty;
			System.Collections.ArrayList SqlWhere = new System.Collections.ArrayList();
			System.Collections.ArrayList SqlValue = new System.Collections.ArrayList();
			bool vIsBlank;
			Object vEntity;
			foreach (string vName in Record.Keys)
			{
				if (ColumnIndexOf(Schema, vName, true) != string.Empty)
				{
					vIsBlank = false;
					// Conversion happens before the key test, so key and identity values are typed
					// as well when they go to the WHERE list.
					vEntity = ColumnChangeType(Schema, vName, Record[vName], ref vIsBlank, true);
					// Key and identity columns never appear in SET; they form the row filter
					// instead.
					if (!ColumnIsAutoIncrement(Schema, vName, true) && !ColumnIsKey(Schema, vName, true))
					{
						// A null value for a column that rejects nulls is left out of SET, so that
						// column keeps its stored value.
						if (ColumnAllowDBNull(Schema, vName, true) || !Base.IsNull(vEntity))
						{
							Param += (string.IsNullOrEmpty(Param) ? "[" : ",[") + vName + "]=@" + vName;
							switch (Type)
							{
								case ProviderType.Sql:
									SqlValue.Add(new System.Data.SqlClient.SqlParameter(vName, vEntity));
									break;
								default:
									SqlValue.Add(new System.Data.OleDb.OleDbParameter(vName, vEntity));
									break;
							}
						}
					}
					else
					{
						// Filter terms are always joined with And, so a composite key must match
						// on all its parts. With Id as key, {Id=7, Name="x"} gives "Update T Set
						// [Name]=@Name Where [Id]=@Id", with parameters Name then Id.
						Value += (string.IsNullOrEmpty(Value) ? "" : " And ") + "[" + vName + "]=@" + vName;
						switch (Type)
						{
							case ProviderType.Sql:
								SqlWhere.Add(new System.Data.SqlClient.SqlParameter(vName, vEntity));
								break;
							default:
								SqlWhere.Add(new System.Data.OleDb.OleDbParameter(vName, vEntity));
								break;
						}
					}
				}
			}
			switch (Type)
			{
				case ProviderType.Sql:
					foreach (System.Data.SqlClient.SqlParameter E in SqlValue)
					{
						Parameters.Add(E);
					}
					foreach (System.Data.SqlClient.SqlParameter E in SqlWhere)
					{
						Parameters.Add(E);
					}
					break;
				default:
					foreach (System.Data.OleDb.OleDbParameter E in SqlValue)
					{
						Parameters.Add(E);
					}
					foreach (System.Data.OleDb.OleDbParameter E in SqlWhere)
					{
						Parameters.Add(E);
					}
					break;
			}
			return "Update " + Name + " Set " + Param + " Where " + Value;
		}
		#endregion

		#region static string GetUpdateSql(2) 获取更新用SQL语句
		/// <summary>
		/// 获取更新用SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Schema">架构</param>
		/// <param name="Record">字段集合</param>
		/// <param name="Parameters">输出参数</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="Querys">过滤参数</param>
		/// <returns>SQL语句</returns>
		private static string GetUpdateSql(ProviderType Type, string Name, System.Data.DataTable Schema, CHash Record, out System.Collections.ArrayList Parameters, bool IsAnd, params string[] Querys)
		{
			// Key columns are not set apart here: every non-identity column in Record goes into
			// SET, and the WHERE text comes only from Querys.
			Parameters = new System.Collections.ArrayList();
			string Value = string.Empty, Param = string.Empty;
			bool vIsBlank;
			Object vEntity;
			int j;
			foreach (string vName in Record.Keys)
			{
				if (ColumnIndexOf(Schema, vName, true) != string.Empty)
				{
					vIsBlank = false;
					vEntity = ColumnChangeType(Schema, vName, Record[vName], ref vIsBlank, true);
					if (!ColumnIsAutoIncrement(Schema, vName, true))
					{
						// As in the other update builder, a null value for a column that rejects
						// nulls is dropped, so that column is left as stored.
						if (ColumnAllowDBNull(Schema, vName, true) || !Base.IsNull(vEntity))
						{
							Param += (string.IsNullOrEmpty(Param) ? "[" : ",[") + vName + "]=@" + vName;
							switch (Type)
							{
								case ProviderType.Sql:
									Parameters.Add(new System.Data.SqlClient.SqlParameter(vName, vEntity));
									continue;
								default:
									Parameters.Add(new System.Data.OleDb.OleDbParameter(vName, vEntity));
									continue;
							}
						}
					}
				}
			}
			// Querys are placed as written after a leading space, joined by And or Or as IsAnd
			// says, with blank entries skipped. {"Id=3", "Flag=1"} with IsAnd true gives " Id=3
			// And Flag=1", so the text ends "Where  Id=3 And Flag=1".
			if (Querys != null && Querys.Length > 0)
			{
				for (j = 0; j < Querys.Length; j++)
				{
					if (!Base.IsNull(Querys[j]))
					{
						Value += (string.IsNullOrEmpty(Value) ? " " : IsAnd ? " And " : " Or ") + Querys[j].Trim();
					}
				}
			}
			return "Update " + Name + " Set " + Param + " Where " + Value;
		}
		#endregion

		#region static string GetDeleteSql(1) 获取删除用SQL语句
		/// <summary>
		/// 获取删除用SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="Schema">架构</param>
		/// <param name="Querys">过滤</param>
		/// <param name="Parameters">输出参数</param>
		/// <returns>SQL语句</returns>
		private static string GetDeleteSql(ProviderType Type, string Name, System.Data.DataTable Schema, CHash Querys, out System.Collections.ArrayList Parameters)
		{
			// Each key that names a column adds an [col]=@col test joined with And. Values are
			// converted to the column type, and a non-blank value that fails to convert throws.
			Parameters = new System.Collections.ArrayList();
			string Value = string.Empty;
			bool vIsBlank;
			foreach (string vName in Querys.Keys)
			{
				if (ColumnIndexOf(Schema, vName, true) != string.Empty)
				{
					vIsBlank = false;
					// For {Id="5"} on an int column Id, this yields "Delete From T Where [Id]=@Id"
					// with parameter Id holding the int 5.
					Value += (string.IsNullOrEmpty(Value) ? "" : " And ") + "[" + vName + "]=@" + vName;
					switch (Type)
					{
						case ProviderType.Sql:
							Parameters.Add(new System.Data.SqlClient.SqlParameter(vName, ColumnChangeType(Schema, vName, Querys[vName], ref vIsBlank, true)));
							continue;
						default:
							Parameters.Add(new System.Data.OleDb.OleDbParameter(vName, ColumnChangeType(Schema, vName, Querys[vName], ref vIsBlank, true)));
							continue;
					}
				}
			}
			return "Delete From " + Name + " Where " + Value;
		}
		#endregion

		#region static string GetDeleteSql(2) 获取删除用SQL语句
		/// <summary>
		/// 获取删除用SQL语句
		/// </summary>
		/// <param name="Type">连接类型</param>
		/// <param name="Name">表名</param>
		/// <param name="IsAnd">查询条件（满足所有为And，满足任意一个为Or）</param>
		/// <param name="Querys">过滤参数</param>
		/// <returns>SQL语句</returns>
		private static string GetDeleteSql(ProviderType Type, string Name, bool IsAnd, params string[] Querys)
		{
			// Querys go in as written, trimmed and joined by And or Or, with blank entries
			// skipped. A null or empty array is accepted and leaves the condition text empty.
			string Value = string.Empty;
			if (Querys != null && Querys.Length > 0)
			{
				for (int j = 0; j < Querys.Length; j++)
				{
					if (!Base.IsNull(Querys[j]))
					{
						Value += (string.IsNullOrEmpty(Value) ? " " : IsAnd ? " And " : " Or ") + Querys[j].Trim();
					}
				}
			}
			return "Delete From " + Name + " Where " + Value;
		}
		#endregion

		#region static string ColumnIndexOf(1) 查找指定字段
		/// <summary>
		/// 从表头中获取字段名
		/// </summary>
		/// <param name="Columns">表头</param>
		/// <param name="Name">字段名</param>
		/// <param name="IgnoreCase">是否忽略大小写</param>
		/// <returns>字段名</returns>
		private static string ColumnIndexOf(System.Data.DataTable Columns, string Name, bool IgnoreCase)
		{
			// Scans the schema rows in order, comparing ColumnName with string.Compare, which
			// ignores case when IgnoreCase is true. It returns the schema's own spelling of the
			// first match, or string.Empty when none matches. Callers use the result only as a
			// found or not-found test, and their SQL keeps the caller's key spelling.
			for (int i = 0; i < Columns.Rows.Count; i++)
			{
				if (string.Compare(Columns.Rows[i]["ColumnName"].ToString(), Name, IgnoreCase) == 0)
				{
					return Columns.Rows[i]["ColumnName"].ToString();
				}
			}
			return string.Empty;
		}
		#endregion

		#region static object ColumnChangeType(1) 类型转换
		/// <summary>
		/// 类型转换
		/// </summary>
		/// <param name="Columns">表头</param>
		/// <param name="Name">字段名</param>
		/// <param name="Value">字段值</param>
		/// <param name="ChangeResult">转换状态</param>
		/// <param name="IgnoreCase">是否忽略大小写</param>
		/// <returns></returns>
		private static Object ColumnChangeType(System.Data.DataTable Columns, string Name, Object Value, ref bool ChangeResult, bool IgnoreCase)
		{
			// Finds the column row the same way as ColumnIndexOf and converts with
			// Convert.ChangeType to that row's DataType. "42" for an Int32 column returns 42.
			// "abc" throws FormatException, which is rethrown because the value is not blank.
			for (int i = 0; i < Columns.Rows.Count; i++)
			{
				if (string.Compare(Columns.Rows[i]["ColumnName"].ToString(), Name, IgnoreCase) == 0)
				{
					try
					{
						// ChangeResult is set before the conversion and reset to false in the
						// catch, so it stays true only when ChangeType returns normally.
						ChangeResult = true;
						return Convert.ChangeType(Value, (Type)Columns.Rows[i]["DataType"]);
					}
					catch
					{
						ChangeResult = false;
						// A blank value becomes DBNull; a value that does not convert is an error.
						if (!Base.IsNull(Value)) throw;
						return DBNull.Value;
					}
				}
			}
			// A name with no schema row returns DBNull with ChangeResult true; the builders check
			// that a column exists before calling, so only an unknown name reaches this line.
			ChangeResult = true;
			return DBNull.Value;
		}
		#endregion

		#region static bool ColumnAllowUnique(1) 返回一个值，该值指示该列的值是否必须是唯一的
		/// <summary>
		/// 返回一个值，该值指示该列的值是否必须是唯一的
		/// </summary>
		/// <param name="Columns">表头</param>
		/// <param name="Name">字段名</param>
		/// <param name="IgnoreCase">是否忽略大小写</param>
		/// <returns></returns>
		private static bool ColumnAllowUnique(System.Data.DataTable Columns, string Name, bool IgnoreCase)
		{
			// Returns the IsUnique flag of the first row whose name matches, or false for an
			// unknown name; the cell must hold a bool for the cast.
			for (int i = 0; i < Columns.Rows.Count; i++)
			{
				if (string.Compare(Columns.Rows[i]["ColumnName"].ToString(), Name, IgnoreCase) == 0)
				{
					return (bool)Columns.Rows[i]["IsUnique"];
				}
			}
			return false;
		}
		#endregion

		#region static bool ColumnAllowDBNull(1) 返回一个值，该值指示此列中是否允许空值
		/// <summary>
		/// 返回一个值，该值指示此列中是否允许空值
		/// </summary>
		/// <param name="Columns">表头</param>
		/// <param name="Name">字段名</param>
		/// <param name="IgnoreCase">是否忽略大小写</param>
		/// <returns></returns>
		private static bool ColumnAllowDBNull(System.Data.DataTable Columns, string Name, bool IgnoreCase)
		{
			// Returns the AllowDBNull flag of the first matching row. An unknown name gives false,
			// which the insert and update builders treat as nulls not allowed.
			for (int i = 0; i < Columns.Rows.Count; i++)
			{
				if (string.Compare(Columns.Rows[i]["ColumnName"].ToString(), Name, IgnoreCase) == 0)
				{
					return (bool)Columns.Rows[i]["AllowDBNull"];
				}
			}
			return false;
		}
		#endregion

		#region static bool ColumnIsKey(1) 返回一个值，该值指示该列是否是主键
		/// <summary>
		/// 返回一个值，该值指示该列是否是主键
		/// </summary>
		/// <param name="Columns">表头</param>
		/// <param name="Name">字段名</param>
		/// <param name="IgnoreCase">是否忽略大小写</param>
		/// <returns></returns>
		private static bool ColumnIsKey(System.Data.DataTable Columns, string Name, bool IgnoreCase)
		{
			// Both the name match and the IsKey flag must hold. A matching row with IsKey false
			// does not end the scan, and the result is then false.
			for (int i = 0; i < Columns.Rows.Count; i++)
			{
				if (string.Compare(Columns.Rows[i]["ColumnName"].ToString(), Name, IgnoreCase) == 0 && (bool)Columns.Rows[i]["IsKey"])
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region static bool ColumnIsAutoIncrement(1) 返回一个值，该值指示列值是否暗含一个序列
		/// <summary>
		/// 返回一个值，该值指示列值是否暗含一个序列
		/// </summary>
		/// <param name="Columns">表头</param>
		/// <param name="Name">字段名</param>
		/// <param name="IgnoreCase">是否忽略大小写</param>
		/// <returns></returns>
		private static bool ColumnIsAutoIncrement(System.Data.DataTable Columns, string Name, bool IgnoreCase)
		{
			// True only when a row with the matching name has IsAutoIncrement set. The insert
			// builder leaves such columns out, and both update builders keep them out of SET.
			for (int i = 0; i < Columns.Rows.Count; i++)
			{
				if (string.Compare(Columns.Rows[i]["ColumnName"].ToString(), Name, IgnoreCase) == 0 && (bool)Columns.Rows[i]["IsAutoIncrement"])
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
