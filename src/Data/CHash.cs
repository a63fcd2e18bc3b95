/*
 * A Hashtable keyed by strings, filled from a "key=value" list, from alternating key/value
 * arguments or from an object's public fields. Its typed getters fall back to defaults where
 * Base.IsNull holds. CopyByPrefix, UniteWith and CTable.ToDataTable find keys ignoring case
 * through ContainsKey, while the getters and Transform use the exact-case Hashtable indexer.
 * Transform and CTable.ToArrayList turn entries into objects by setting public fields named like
 * the keys.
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
using System.Reflection;

namespace Sollevex.Data
{
    public class CHash : Hashtable, IDisposable
    {
        public CHash()
        {
        }
        /// <summary>
        /// Splits on commas, then each piece on '='. A piece with no '=' or with more than one,
        /// such as "a=b=c", is skipped, and a repeated key makes Add throw. A lone string argument
        /// picks this overload over the params one.
        /// </summary>
        public CHash(string KeyValues)
        {
            foreach (string item in KeyValues.Split(Convert.ToChar(",")))
            {
                string[] t = item.Split(Convert.ToChar("="));
                if (t.Length == 2 && !Base.IsNull(t[0]))
                {
                    this.Add(t[0], t[1]);
                }
            }
        }
        /// <summary>
        /// Reads the arguments as key, value pairs: new CHash("Id", 5, "Name", null, 7, "x") keeps
        /// only Id. A null value or a non-string key drops its pair, and a trailing key with no
        /// value is ignored.
        /// </summary>
        public CHash(params object[] KeyValues)
        {
            for (int i = 0; i < KeyValues.Length; i += 2)
            {
                if (!Base.IsNull(KeyValues[i]) && KeyValues[i].GetType() == typeof(string) && KeyValues.Length > i + 1 && KeyValues[i + 1] != null)
                {
                    this.Add(KeyValues[i].ToString(), KeyValues[i + 1]);
                }
            }
        }
        /// <summary>
        /// Copies the public fields of FromType read from Object, leaving out values Base.IsNull
        /// rejects.
        /// </summary>
        public CHash(Type FromType, Object Object)
        {
            foreach (FieldInfo Field in FromType.GetFields())
            {
                if (!Base.IsNull(Field.GetValue(Object)))
                {
                    this.Add(Field.Name, Field.GetValue(Object));
                }
            }
        }

        /// <summary>
        /// Returns the stored key that matches rather than a bool, so callers can read or write
        /// under the stored spelling; string.Empty means no match. The scan is linear and casts
        /// every key to string.
        /// </summary>
        public string ContainsKey(string Key, bool IgnoreCase)
        {
            foreach (string EntryKey in this.Keys)
            {
                if (IgnoreCase)
                {
                    if (Base.ToString(EntryKey).ToLower() == Base.ToString(Key).ToLower())
                    {
                        return EntryKey;
                    }
                }
                else
                {
                    if (EntryKey == Key)
                    {
                        return EntryKey;
                    }
                }
            }
            return string.Empty;
        }
        public bool IsNull(string Key)
        {
            return Base.IsNull(this[Key]);
        }
        /// <summary>
        /// Each getter reads through the exact-case indexer, which gives null for a missing key,
        /// and returns 0, false or an empty string where Base.IsNull holds.
        /// </summary>
        public int GetInt(string Key)
        {
            return Base.IsNull(this[Key]) ? 0 : Base.ToInt(this[Key]);
        }
        public long GetLong(string Key)
        {
            return Base.IsNull(this[Key]) ? 0 : Base.ToLong(this[Key]);
        }
        public bool GetBool(string Key)
        {
            return Base.IsNull(this[Key]) ? false : Base.ToBool(this[Key]);
        }
        public double GetDouble(string Key)
        {
            return Base.IsNull(this[Key]) ? 0 : Base.ToDouble(this[Key]);
        }
        public string GetString(string Key)
        {
            return Base.IsNull(this[Key]) ? string.Empty : this[Key].ToString();
        }
        public string GetString(string Key, string Default)
        {
            return Base.IsNull(this[Key]) ? Default : this[Key].ToString();
        }
        /// <summary>
        /// Where Base.IsNull holds this returns the current time rather than a fixed default, so
        /// two calls can differ.
        /// </summary>
        public DateTime GetDateTime(string Key)
        {
            return Base.IsNull(this[Key]) ? DateTime.Now : Base.ToDateTime(this[Key]);
        }
        /// <summary>
        /// Replaces the value of an existing exact-case key or adds a new one, so unlike Add it
        /// never throws on a duplicate.
        /// </summary>
        public void SetKey(string Key,object Value)
        {
            if (this.Contains(Key))
            {
                this[Key] = Value;
            }
            else
            {
                this.Add(Key, Value);
            }
        }
        /// <summary>
        /// ToType needs a parameterless constructor, public or not. Only public int, long, string,
        /// DateTime and bool fields are filled, each from the entry with the field's exact name;
        /// fields of other types keep their defaults.
        /// </summary>
        public object Transform(Type ToType)
        {
            object NewObject = ToType.InvokeMember(null, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.CreateInstance, null, null, null);
            foreach (FieldInfo Field in ToType.GetFields())
            {
                switch (Field.FieldType.FullName)
                {
                    case "System.Int32":
                        Field.SetValue(NewObject, Base.ToInt(this[Field.Name]));
                        break;
                    case "System.Int64":
                        Field.SetValue(NewObject, Base.ToLong(this[Field.Name]));
                        break;
                    case "System.String":
                        Field.SetValue(NewObject, Base.ToString(this[Field.Name]));
                        break;
                    case "System.DateTime":
                        Field.SetValue(NewObject, Base.ToDateTime(this[Field.Name]));
                        break;
                    case "System.Boolean":
                        Field.SetValue(NewObject, Base.ToBool(this[Field.Name]));
                        break;
                }
            }
            return NewObject;
        }
        /// <summary>
        /// Replace strips every occurrence of Prefix, so with "f_" the key "f_a_f_b" lands as
        /// "a_b". An empty Prefix matches every key and makes Replace throw.
        /// </summary>
        public void CopyByPrefix(string Prefix, ref CHash Hash)
        {
            if (Hash != null)
            {
                foreach (string EntryKey in this.Keys)
                {
                    if (EntryKey.StartsWith(Prefix))
                    {
                        // The match ignores case, and the write goes to the key as the target
                        // stores it.
                        string TargetKey = Hash.ContainsKey(EntryKey.Replace(Prefix, ""), true);
                        if (TargetKey == string.Empty)
                        {
                            Hash.Add(EntryKey.Replace(Prefix, ""), this[EntryKey]);
                        }
                        else
                        {
                            Hash[TargetKey] = this[EntryKey];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds only keys this table lacks, compared ignoring case, so existing values win: with
        /// Name present here, an incoming "name" is skipped while "Age" is added.
        /// </summary>
        public void UniteWith(CHash Hash)
        {
            if (Hash != null)
            {
                foreach (string Key in Hash.Keys)
                {
                    if (string.IsNullOrEmpty(this.ContainsKey(Key, true)))
                    {
                        this.Add(Key, Hash[Key]);
                    }
                }
            }
        }

        public void Dispose()
        {
            this.Clear();
        }
    }
}
