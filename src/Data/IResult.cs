namespace Sollevex.Data
{
	/// <summary>
	/// 进行SQL语句操作，如添加、删除或更新等操作的返回结果集
	/// </summary>
	public class IResult
	{
		/// <summary>
		/// Holds the outcome code of an add, delete or update operation and a message describing
		/// it; the code's meaning is up to the caller.
		/// </summary>
		private int _Result;
		private string _Message;
		
		/// <summary>
		/// 构造函数
		/// </summary>
		public IResult()
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="Result">结果集</param>
		/// <param name="Message">操作结果描述信息</param>
		public IResult(int Result, string Message)
		{
			_Result = Result;
			_Message = Message;
		}

		/// <summary>
		/// 结果集
		/// </summary>
		public int Result
		{
			set { _Result = value; }
			get { return _Result; }
		}

		/// <summary>
		/// 操作结果描述信息
		/// </summary>
		public string Message
		{
			set { _Message = value; }
			get { return _Message; }
		}
	}
}
