/*
 * Checks the shared base rules with no database. These are the SQL tokenizer, text conversion by
 * ValueConvert, the case-insensitive DBParamBase and how DBValue reports type and array shape.
 */
using System.Collections;
using Pribemex.DB.Base;

namespace Pribemex.DB.Tests;

public class BaseRulesTests
{
    [Fact]
    public void SqlTokenizer_SplitsProcedureCallAndJoinsBack()
    {
        const string sql = "exec @ret = dbo.[my proc] N'a b', 'x,y', -12.5, 0x10 /* c */ -- d\n";
        var tokens = new SqlTokenizer(sql, false).GetTokens();
        // Without word mode the tokens keep every character, whitespace included, so joining them
        // rebuilds the input exactly.
        Assert.Equal(sql, string.Concat(tokens));
        var words = new SqlTokenizer(sql, true).GetTokens();
        // Word mode drops whitespace. Bracketed names, N'' strings, signed numbers, hex literals
        // and both comment forms each stay one token, and the comma inside 'x,y' is not a split
        // point.
        Assert.Equal(new[] { "exec", "@ret", "=", "dbo", ".", "[my proc]", "N'a b'", ",", "'x,y'", ",", "-12.5", ",", "0x10", "/* c */", "-- d\n" }, words);
    }

    [Fact]
    public void ValueConvert_ParsesTextByItsRules()
    {
        // Group separators are accepted, "2.5" gives 2, parentheses mean negative, "2" is true,
        // and enum names ignore case.
        Assert.Equal(1000, ValueConvert.Convert<int>("1,000.00"));
        Assert.Equal(2, ValueConvert.Convert<int>("2.5"));
        Assert.Equal(-1.5m, ValueConvert.Convert<decimal>("(1.5)"));
        Assert.True(ValueConvert.Convert<bool>("2"));
        Assert.False(ValueConvert.Convert<bool>("FALSE"));
        Assert.Equal(new[] { true, false, true }, ValueConvert.Convert<BitArray>("101").Cast<bool>());
        Assert.Equal(DayOfWeek.Tuesday, ValueConvert.Convert<DayOfWeek>("tuesday"));
        // A failed conversion returns false and leaves the default, 0.
        Assert.False(ValueConvert.TryConvert<int>("abc", out var failed));
        Assert.Equal(0, failed);
        Assert.Equal("1.5", ValueConvert.ToString(1.5m));
    }

    [Fact]
    public void DBParam_TryGetValueConvertsAndKeysIgnoreCase()
    {
        var dbParam = new DBParamBase();
        dbParam.SetValue("Pooling", "Yes");
        dbParam.SetValue("Timeout", "30");
        dbParam.SetValue("Blank", " ");
        // Keys ignore case, so this replaces the "Timeout" entry and 45 is read back.
        dbParam.SetValue("TIMEOUT", "45");
        Assert.True(dbParam.TryGetValue<bool>("pooling", out var pooling) && pooling);
        Assert.True(dbParam.TryGetValue<int>("timeout", out var timeout));
        Assert.Equal(45, timeout);
        // A blank value still converts, giving 0 with success.
        Assert.True(dbParam.TryGetValue<int>("Blank", out var blank));
        Assert.Equal(0, blank);
        Assert.False(dbParam.TryGetValue<string>("Missing", out _));
        // The same key read as bool gives false for "on", though "Yes" gave true.
        dbParam.SetValue("Pooling", "on");
        Assert.True(dbParam.TryGetValue<bool>("Pooling", out pooling) && !pooling);
    }

    [Fact]
    public void DBValue_KeepsPBTypeAndShape()
    {
        var scalar = new DBValue();
        scalar.InitWithInt((short)7, true);
        object got = null;
        Assert.True(scalar.GetInt(ref got));
        Assert.Equal((short)7, got);
        // A value holding a short answers GetInt but not GetString.
        Assert.False(scalar.GetString(ref got));
        Assert.False(scalar.IsArray());
        Assert.Equal(EnumArrayDimensional.eNONE_DIMENSIONAL_ARRAY, scalar.GetArrayDimensional());

        var derived = new DBValue();
        // From a 2×3 int? array the type is derived as long. The rows, columns and count are 2, 3
        // and 6, and the label is "long-ar2".
        derived.SetValue(new int?[,] { { 1, 2, 3 }, { 4, 5, 6 } });
        Assert.Equal(EnumPBValueType.eLONG_TYPE, derived.GetPBType());
        Assert.True(derived.IsTwoDimensionalArray());
        Assert.Equal((2u, 3u, 6), (derived.GetArrayRows(), derived.GetArrayCols(), derived.GetArrayCount()));
        string label = null;
        derived.GetPBTypeString(ref label);
        Assert.Equal("long-ar2", label);

        var blobs = new DBValue();
        blobs.SetValue(new[] { new byte[] { 1 }, new byte[] { 2 } });
        Assert.Equal(EnumPBValueType.eBINARY_TYPE, blobs.GetPBType());
        // Setting DBNull.Value makes the value null even after it held an array.
        blobs.SetValue(DBNull.Value);
        Assert.True(blobs.IsNull());
    }
}
