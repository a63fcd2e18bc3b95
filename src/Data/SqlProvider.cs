namespace Sollevex.Data
{
	/// <summary>
	/// SQL Server 连接（System.Data.SqlClient）
	/// </summary>
	public class SqlProvider : DbProvider
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		public SqlProvider(string ConnectionString) : base(System.Data.SqlClient.SqlClientFactory.Instance, ConnectionString)
		{
		}
	}
}
