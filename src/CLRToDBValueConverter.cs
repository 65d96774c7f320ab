/*
 * Turns CLR values into values ready for database columns or parameters: a bool is mapped to a
 * form the target type can hold, and blank strings become DBNull. The two ConvertBool overloads
 * apply the same mapping, one keyed on a DataColumn's DataType and one on a DbType.
 */
using System;

using System.Data;

namespace DBRestore
{
    public static class CLRToDBValueConverter
    {
        /// <summary>
        /// Mapping: bool gives true/false, int gives 1/0, decimal gives 1m/0m, and string gives
        /// 'Y'/'N'. Any other type, such as Int64, throws InvalidCastException. The 'Y'/'N' form is
        /// read back as true/false by DBValueToCLRConverter.ToBoolean.
        /// </summary>
        public static object ConvertBool(bool value, DataColumn targetColumn)
        {
            if (targetColumn.DataType == typeof(bool))
            {
                if (value) return true;
                else return false;
            }
            else if (targetColumn.DataType == typeof(int))
            {
                if (value) return 1;
                else return 0;
            }
            else if (targetColumn.DataType == typeof(decimal))
            {
                if (value) return 1m;
                else return 0m;
            }
            else if (targetColumn.DataType == typeof(string))
            {
                if (value) return "Y";
                else return "N";
            }
            else
                throw new InvalidCastException("The supplied value is not convertible to the target DataType (" +
                            targetColumn.DataType.ToString() + ")");
        }

        public static object ConvertBool(bool value, DbType targetType)
        {
            if (targetType == DbType.Boolean)
            {
                if (value) return true;
                else return false;
            }
            else if (targetType == DbType.Int32)
            {
                if (value) return 1;
                else return 0;
            }
            else if (targetType == DbType.Decimal)
            {
                if (value) return 1m;
                else return 0m;
            }
            else if (targetType == DbType.String)
            {
                if (value) return "Y";
                else return "N";
            }
            else
                throw new InvalidCastException("The supplied value is not convertible to the target DataType (" +
                            targetType.ToString() + ")");
        }

        /// <summary>
        /// Null, empty and whitespace-only strings all become DBNull.Value. Any other string is
        /// returned untrimmed, so '  a ' keeps its spaces.
        /// </summary>
        public static object ConvertString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return DBNull.Value;
            else if (value.Trim().Length == 0)
                return DBNull.Value;
            else
                return value;
        }
    }
}
