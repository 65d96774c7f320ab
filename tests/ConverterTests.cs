/*
 * Checks the two value converters. CLRToDBValueConverter turns a bool or a string into what a
 * column or a DbType stores. DBValueToCLRConverter reads database values back and gives the
 * caller's default, or null, for DBNull.
 */
using System;
using System.Data;
using Xunit;

namespace DBRestore.Tests
{
    public class ConverterTests
    {
        [Fact]
        public void ConvertBoolStoresTheFlagInTheColumnsTypeAndRefusesOthers()
        {
            // Keyed by the column's DataType, a flag becomes a bool, an int 0 or 1, a decimal 1m
            // or 0m, or the text "Y" or "N". A DateTime column is refused with
            // InvalidCastException.
            Assert.Equal(true, CLRToDBValueConverter.ConvertBool(true, new DataColumn("F", typeof(bool))));
            Assert.Equal(0, CLRToDBValueConverter.ConvertBool(false, new DataColumn("F", typeof(int))));
            Assert.Equal(1m, CLRToDBValueConverter.ConvertBool(true, new DataColumn("F", typeof(decimal))));
            Assert.Equal("N", CLRToDBValueConverter.ConvertBool(false, new DataColumn("F", typeof(string))));
            Assert.Throws<InvalidCastException>(() => CLRToDBValueConverter.ConvertBool(true, new DataColumn("F", typeof(DateTime))));

            // The DbType overload maps the same way, and Int64 is refused even though Int32 is
            // accepted.
            Assert.Equal(false, CLRToDBValueConverter.ConvertBool(false, DbType.Boolean));
            Assert.Equal(1, CLRToDBValueConverter.ConvertBool(true, DbType.Int32));
            Assert.Equal(0m, CLRToDBValueConverter.ConvertBool(false, DbType.Decimal));
            Assert.Equal("Y", CLRToDBValueConverter.ConvertBool(true, DbType.String));
            Assert.Throws<InvalidCastException>(() => CLRToDBValueConverter.ConvertBool(true, DbType.Int64));
        }

        [Fact]
        public void ConvertStringStoresBlankTextAsNull()
        {
            // Null and whitespace-only text are both stored as DBNull. Other text is kept as
            // given, spaces included.
            Assert.Equal(DBNull.Value, CLRToDBValueConverter.ConvertString(null));
            Assert.Equal(DBNull.Value, CLRToDBValueConverter.ConvertString("  "));
            Assert.Equal(" a ", CLRToDBValueConverter.ConvertString(" a "));
        }

        [Fact]
        public void ToBooleanReadsWordsThenMarksAndThrowsOnOtherText()
        {
            // Words are read without regard to case, "10" reads as true, "n" as false and DBNull
            // as false, while unrecognised text such as "abc" throws.
            Assert.True(DBValueToCLRConverter.ToBoolean("true"));
            Assert.False(DBValueToCLRConverter.ToBoolean("FALSE"));
            Assert.True(DBValueToCLRConverter.ToBoolean("10"));
            Assert.False(DBValueToCLRConverter.ToBoolean("n"));
            Assert.False(DBValueToCLRConverter.ToBoolean(DBNull.Value));
            Assert.Throws<InvalidCastException>(() => DBValueToCLRConverter.ToBoolean("abc"));
        }

        [Fact]
        public void ToInt64ReadsAByteArrayAsOneBigEndianNumber()
        {
            // The eight bytes are read most significant first: 1 × 256 + 0x0A gives 266.
            Assert.Equal(266L, DBValueToCLRConverter.ToInt64(new byte[] { 0, 0, 0, 0, 0, 0, 1, 0x0A }, 0));
            // A plain number comes back unchanged; the second argument is only the default.
            Assert.Equal(7L, DBValueToCLRConverter.ToInt64(7, 0));
        }

        [Fact]
        public void DBNullGivesTheDefaultOrNull()
        {
            DateTime day = new DateTime(2020, 1, 2);
            // Each typed reader returns its second argument for DBNull, and each nullable reader
            // returns null.
            Assert.Equal("none", DBValueToCLRConverter.ToString(DBNull.Value, "none"));
            Assert.Equal(-1, DBValueToCLRConverter.ToInt(DBNull.Value, -1));
            Assert.Equal(-1L, DBValueToCLRConverter.ToInt64(DBNull.Value, -1));
            Assert.Equal(1.5, DBValueToCLRConverter.ToDouble(DBNull.Value, 1.5));
            Assert.Equal(2.5m, DBValueToCLRConverter.ToDecimal(DBNull.Value, 2.5m));
            Assert.Equal(day, DBValueToCLRConverter.ToDateTime(DBNull.Value, day));
            Assert.Null(DBValueToCLRConverter.ToNullableInt(DBNull.Value));
            Assert.Null(DBValueToCLRConverter.ToNullableBigInt64(DBNull.Value));
            Assert.Null(DBValueToCLRConverter.ToNullableDouble(DBNull.Value));
            Assert.Null(DBValueToCLRConverter.ToNullableDecimal(DBNull.Value));
            Assert.Null(DBValueToCLRConverter.ToNullableDateTime(DBNull.Value));
        }
    }
}
