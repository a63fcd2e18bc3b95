namespace Sollevex.Data
{
	/// <summary>
	/// OLE DB 连接（System.Data.OleDb）
	/// </summary>
	public class OleProvider : DbProvider
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="ConnectionString">数据库连接字串</param>
		public OleProvider(string ConnectionString) : base(System.Data.OleDb.OleDbFactory.Instance, ConnectionString)
		{
		}
	}
}
