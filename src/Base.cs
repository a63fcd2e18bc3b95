using System;

namespace Sollevex
{
    /// <summary>
    /// Null tests and conversions shared by the records and tables. null, DBNull and the empty
    /// string count as null, and converting a null gives the type's default instead of throwing.
    /// </summary>
    public static class Base
    {
        public static bool IsNull(object Value)
        {
            return Value == null || Value == DBNull.Value || (Value is string && ((string)Value).Length == 0);
        }
        public static string ToString(object Value)
        {
            return IsNull(Value) ? string.Empty : Value.ToString();
        }
        /// <summary>
        /// Gives Default for null or DBNull, and also for the empty string when IgnoreEmpty is set.
        /// </summary>
        public static string ToString(object Value, string Default, bool IgnoreEmpty)
        {
            if (IgnoreEmpty ? IsNull(Value) : Value == null || Value == DBNull.Value)
            {
                return Default;
            }
            return Value.ToString();
        }
        public static int ToInt(object Value)
        {
            return IsNull(Value) ? 0 : Convert.ToInt32(Value);
        }
        public static long ToLong(object Value)
        {
            return IsNull(Value) ? 0 : Convert.ToInt64(Value);
        }
        public static double ToDouble(object Value)
        {
            return IsNull(Value) ? 0 : Convert.ToDouble(Value);
        }
        public static bool ToBool(object Value)
        {
            return IsNull(Value) ? false : Convert.ToBoolean(Value);
        }
        public static DateTime ToDateTime(object Value)
        {
            return IsNull(Value) ? DateTime.MinValue : Convert.ToDateTime(Value);
        }
    }
}
