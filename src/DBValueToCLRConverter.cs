/*
 * Reads values coming back from the database into CLR types. Each method tests for DBNull.Value
 * first and returns either the supplied default or, for the nullable variants, null. Any other
 * value goes to the matching System.Convert call, so a value of the wrong form throws from
 * Convert.
 */
using System;
using System.Globalization;

namespace DBRestore
{
    public static class DBValueToCLRConverter
    {
        public static string ToString(Object value, String defaultValue)
        {
            if (value == DBNull.Value)
            {
                return defaultValue;
            }
            return Convert.ToString(value);
        }

        /// <summary>
        /// Checked in this order: 'true' or 'false' in any case, then any '1', 'y' or 'Y' anywhere
        /// gives true, then any '0', 'n' or 'N' gives false. So '10' is true because '1' is tested
        /// first, 'no' is false, and '2' throws InvalidCastException. DBNull gives false.
        /// </summary>
        public static bool ToBoolean(Object value)
        {
            if (value == DBNull.Value) return false;

            string strValue = value.ToString();
            if (strValue.ToUpperInvariant() == "TRUE") return true;
            else if (strValue.ToUpperInvariant() == "FALSE") return false;
            else if (strValue.IndexOfAny(new char[] { '1', 'y', 'Y' }) >= 0) return true;
            else if (strValue.IndexOfAny(new char[] { '0', 'n', 'N' }) >= 0) return false;

            throw new InvalidCastException("The supplied value is not convertible to a Boolean value.");
        }

        public static int ToInt(Object value, int defaultValue)
        {
            if (value == DBNull.Value)
            {
                return defaultValue;
            }
            return Convert.ToInt32(value);
        }

        public static int? ToNullableInt(Object value)
        {
            if (value == DBNull.Value)
            {
                return null;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// A byte array is read as a big-endian hex number, so {0x01,0x02} becomes '0102' and then
        /// 258. More than eight bytes overflows. An empty array gives an empty string that fails to
        /// parse. An eight-byte value whose first byte is 0x80 or more comes out negative.
        /// </summary>
        public static Int64 ToInt64(Object value, Int64 defaultValue)
        {
            if (value == DBNull.Value)
            {
                return defaultValue;
            }
            else
            {
                Int64 retval;
                if (value.GetType() == typeof(byte[]))
                {
                    string hexString = BitConverter.ToString((byte[])value);
                    hexString = hexString.Replace("-", "");
                    retval = Int64.Parse(hexString, NumberStyles.AllowHexSpecifier);
                }
                else
                {
                    retval = Convert.ToInt64(value);
                }
                return retval;
            }
        }

        /// <summary>
        /// Unlike ToInt64, a byte array is not unpacked here; it goes straight to Convert.ToInt64.
        /// </summary>
        public static Int64? ToNullableBigInt64(Object value)
        {
            if (value == DBNull.Value)
            {
                return null;
            }
            return Convert.ToInt64(value);
        }

        public static double ToDouble(Object value, double defaultValue)
        {
            if (value == DBNull.Value)
            {
                return defaultValue;
            }
            return Convert.ToDouble(value);
        }

        public static double? ToNullableDouble(Object value)
        {
            if (value == DBNull.Value)
            {
                return null;
            }
            return Convert.ToDouble(value);
        }

        public static decimal ToDecimal(Object value, decimal defaultValue)
        {
            if (value == DBNull.Value)
            {
                return defaultValue;
            }
            return Convert.ToDecimal(value);
        }

        public static decimal? ToNullableDecimal(Object value)
        {
            if (value == DBNull.Value)
            {
                return null;
            }
            return Convert.ToDecimal(value);
        }

        public static DateTime ToDateTime(Object value, DateTime defaultValue)
        {
            if (value == DBNull.Value)
            {
                return defaultValue;
            }
            // A string value is parsed with the current culture's date format.
            return Convert.ToDateTime(value);
        }

        public static DateTime? ToNullableDateTime(Object value)
        {
            if (value == DBNull.Value)
            {
                return null;
            }
            return Convert.ToDateTime(value);
        }
    }
}
