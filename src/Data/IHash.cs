/*
 * A Hashtable of named field values that reads entries as typed values with fixed defaults for
 * missing or null entries, copies them into the public fields of a new object, and adds keys from
 * another such table. The typed getters and Transform rely on the Base helpers for null tests and
 * conversion. Transform also reads the shared Current.Querys and Current.Items tables as fallbacks
 * for fields this table lacks. Dispose only empties the table.
 */
using System;
using System.Reflection;
using System.Collections;

namespace Sollevex.Data
{
	/// <summary>
	/// 属性包或数据记录集
	/// </summary>
	public class IHash : Hashtable, IDisposable
	{
		/// <summary>
		/// 取得整数值
		/// </summary>
		/// <param name="Key">属性字段名</param>
		/// <returns>返回指定属性字段的内容</returns>
		public int GetInt(string Key)
		{
			// A missing key reads as null through the Hashtable indexer, so absent fields and
			// null-like fields both take the default branch.
			if (Base.IsNull(this[Key]))
			{
				return 0;
			}
			else
			{
				return Base.ToInt(this[Key]);
			}
		}

		/// <summary>
		/// 取得长整数值
		/// </summary>
		/// <param name="Key">属性字段名</param>
		/// <returns>返回指定属性字段的内容</returns>
		public long GetLong(string Key)
		{
			if (Base.IsNull(this[Key]))
			{
				return 0;
			}
			else
			{
				return Base.ToLong(this[Key]);
			}
		}

		/// <summary>
		/// 取得双精度浮点数
		/// </summary>
		/// <param name="Key">属性字段名</param>
		/// <returns>返回指定属性字段的内容</returns>
		public double GetDouble(string Key)
		{
			if (Base.IsNull(this[Key]))
			{
				return 0;
			}
			else
			{
				return Base.ToDouble(this[Key]);
			}
		}

		/// <summary>
		/// 取得字符串
		/// </summary>
		/// <param name="Key">属性字段名</param>
		/// <returns>返回指定属性字段的内容</returns>
		public string GetString(string Key)
		{
			if (Base.IsNull(this[Key]))
			{
				return String.Empty;
			}
			else
			{
				return this[Key].ToString();
			}
		}

		/// <summary>
		/// 取得日期
		/// </summary>
		/// <param name="Key">属性字段名</param>
		/// <returns>返回指定属性字段的内容</returns>
		public DateTime GetDateTime(string Key)
		{
			if (Base.IsNull(this[Key]))
			{
				// Unlike the numeric getters, which return 0, a null date yields the current local
				// time rather than DateTime.MinValue, so a missing date cannot be told apart from
				// now.
				return DateTime.Now;
			}
			else
			{
				return Base.ToDateTime(this[Key]);
			}
		}

		/// <summary>
		/// 转换为泛型对象
		/// </summary>
		/// <param name="ToType">泛型类名称</param>
		/// <returns>返回转换后的泛型对象</returns>
		public object Transform(Type ToType)
		{
			// Both shared tables are read once, before the loop. Each field is filled from this
			// table under its own name, else from Querys under an underscore-prefixed name, else
			// from Items under that name even when Items lacks it. For a field Age the order is
			// this["Age"], then Querys["_Age"], then Items["_Age"].
			IHash Items = Current.Items;
			IHash Querys = Current.Querys;
			// The instance is built by a parameterless constructor, which may be public or
			// non-public.
			object result = ToType.InvokeMember(null, BindingFlags.DeclaredOnly|
				BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
				BindingFlags.CreateInstance, null, null, null);
			foreach(FieldInfo fi in ToType.GetFields())
			{
				switch (fi.FieldType.FullName)
				{
					case "System.Int32":
						if (this.ContainsKey(fi.Name))
						{
							fi.SetValue(result, Base.ToInt(this[fi.Name]));
						}
						else
						{
							if (Querys.ContainsKey("_" + fi.Name))
							{
								fi.SetValue(result, Base.ToInt(Querys["_" + fi.Name]));
							}
							else
							{
								fi.SetValue(result, Base.ToInt(Items["_" + fi.Name]));
							}
						}
						break;
					case "System.Int64":
						if (this.ContainsKey(fi.Name))
						{
							fi.SetValue(result, Base.ToLong(this[fi.Name]));
						}
						else
						{
							if (Querys.ContainsKey("_" + fi.Name))
							{
								fi.SetValue(result, Base.ToLong(Querys["_" + fi.Name]));
							}
							else
							{
								fi.SetValue(result, Base.ToLong(Items["_" + fi.Name]));
							}
						}
						break;
					case "System.String":
						if (this.ContainsKey(fi.Name))
						{
							fi.SetValue(result, Base.ToString(this[fi.Name]));
						}
						else
						{
							if (Querys.ContainsKey("_" + fi.Name))
							{
								fi.SetValue(result, Base.ToString(Querys["_" + fi.Name]));
							}
							else
							{
								fi.SetValue(result, Base.ToString(Items["_" + fi.Name]));
							}
						}
						break;
					case "System.DateTime":
						if (this.ContainsKey(fi.Name))
						{
							fi.SetValue(result, Base.ToDateTime(this[fi.Name]));
						}
						else
						{
							if (Querys.ContainsKey("_" + fi.Name))
							{
								fi.SetValue(result, Base.ToDateTime(Querys["_" + fi.Name]));
							}
							else
							{
								fi.SetValue(result, Base.ToDateTime(Items["_" + fi.Name]));
							}
						}
						break;
					case "System.Boolean":
						if (this.ContainsKey(fi.Name))
						{
							fi.SetValue(result, Base.ToBool(this[fi.Name]));
						}
						else
						{
							if (Querys.ContainsKey("_" + fi.Name))
							{
								fi.SetValue(result, Base.ToBool(Querys["_" + fi.Name]));
							}
							else
							{
								fi.SetValue(result, Base.ToBool(Items["_" + fi.Name]));
							}
						}
						break;
					// Fields of other types, such as double or decimal, keep whatever value the
					// constructor gave them.
					default:
						break;
				}
			}
			return result;
		}

		/// <summary>
		/// 合并另一属性包至本属性包的未设的属性集
		/// </summary>
		/// <param name="Hash">另一属性包</param>
		public void UniteWith(IHash Hash)
		{
			// Keys already present here win and only new keys are copied, so uniting {a:1} with
			// {a:2, b:3} gives {a:1, b:3}. A null argument changes nothing.
			if (Hash != null)
			{
				foreach (string key in Hash.Keys)
				{
					if (!this.ContainsKey(key))
					{
						this.Add(key, Hash[key]);
					}
				}
			}
		}

		/// <summary>
		/// 实现接口IDisposable
		/// </summary>
		public void Dispose()
		{
			this.Clear();
		}
	}
}
