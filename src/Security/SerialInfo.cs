using System;
using Sollevex.Data;
using Reflection = System.Reflection;
using System.Management;
using System.Web;
using System.Web.UI;

namespace Sollevex.Security
{
	/// <summary>
	/// 序列号的验证信息
	/// </summary>
	public class SerialInfo
	{
		/// <summary>
		/// A plain holder for the version and expiry date of a serial-number check; the spelling
		/// "Verison" is part of the public property name and must match where it is used.
		/// </summary>
		private string _Verison;
		private DateTime _Expiration;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="Verison">版本</param>
		/// <param name="Expiration">过期日期</param>
		public SerialInfo(string Verison, DateTime Expiration)
		{
			_Verison = Verison;
			_Expiration = Expiration;
		}

		/// <summary>
		/// 版本
		/// </summary>
		public string Verison
		{
			set { _Verison = value; }
			get { return _Verison; }
		}

		/// <summary>
		/// 过期日期
		/// </summary>
		public DateTime Expiration
		{
			set { _Expiration = value; }
			get { return _Expiration; }
		}
	}
}
