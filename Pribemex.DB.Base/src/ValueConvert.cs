/*
 * Converts loosely typed values into a requested .NET type. Convert is the hub: it passes through
 * null and values already of the exact type, unwraps Nullable<T>, dispatches by target type to a
 * private To* helper, and otherwise falls back to System.Convert.ChangeType with the invariant
 * culture. Each helper returns input already of its type directly, tries one or more parses when
 * given text, and otherwise hands the value to the matching System.Convert method, so unsupported
 * input surfaces as that method's exception. TryConvert wraps Convert and turns any exception into
 * false, while Convert<TValue> lets exceptions escape.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// 值转换
    /// </summary>
    public static class ValueConvert
    {
        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="value"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryConvert<TValue>(object value, out TValue result)
        {
            // result stays at its default on every failure path, for example 0 for int.
            result = default;
            var flag = TryConvert(value, typeof(TValue), out var r);
            // Convert returns null for null input, which suits reference and Nullable targets but
            // not a plain value type: TryConvert<int>(null, out _) returns false here, while
            // TryConvert<int?> and TryConvert<string> return true with a null result. Blank text
            // converted to TimeOnly also ends here, because that helper yields null.
            if (flag && r is null && default(TValue) != null)
            {
                return false;
            }

            if (flag)
            {
                // The cast cannot fail for a non-nullable value type here, because Convert returns
                // the boxed target type and a null result for such a type was rejected above.
                result = (TValue)r;
            }

            return flag;
        }

        /// <summary>
        /// 尝试转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryConvert(object value, Type type, out object result)
        {
            // The bare catch takes every exception type (format, overflow, invalid cast,
            // argument), so a false return does not say which check failed, and result is null.
            try
            {
                result = Convert(value, type);
                return true;
            }
            catch
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static TValue Convert<TValue>(object value)
        {
            // Exceptions from Convert propagate; for null input and a non-nullable value type
            // TValue, unboxing the null result throws NullReferenceException instead of returning
            // default.
            return (TValue)Convert(value, typeof(TValue));
        }

        /// <summary>
        /// 转换为目标类型。
        /// 转换不是.NET框架直接支持的类型时，仅支持string -> 目标类型的转换，如string -> Enum， string -> bool
        /// </summary>
        /// <param name="value"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object Convert(object value, Type type)
        {
            // An exact runtime-type match returns the same object with no parsing; a subclass of
            // the target, or an int against an int? target, does not match here and goes on to the
            // helpers.
            if (value == null || value.GetType() == type)
            {
                return value;
            }

            // 可空类型
            var underlyingType = Nullable.GetUnderlyingType(type);
            // A Nullable<T> target is converted as T, so int? goes through ToInt; the boxed result
            // unboxes as either T or T?.
            if (underlyingType != null)
            {
                type = underlyingType;
            }

            // Each branch compares the target type exactly and returns the helper's result boxed
            // as object, so a type matched here never reaches ChangeType.
            if (type == typeof(bool))
            {
                return ToBoolean(value);
            }

            if (type == typeof(byte))
            {
                return ToByte(value);
            }

            if (type == typeof(short))
            {
                return ToShort(value);
            }

            if (type == typeof(ushort))
            {
                return ToUShort(value);
            }

            if (type == typeof(int))
            {
                return ToInt(value);
            }

            if (type == typeof(uint))
            {
                return ToUInt(value);
            }

            if (type == typeof(long))
            {
                return ToLong(value);
            }

            if (type == typeof(ulong))
            {
                return ToULong(value);
            }

            if (type == typeof(float))
            {
                return ToFloat(value);
            }

            if (type == typeof(double))
            {
                return ToDouble(value);
            }

            if (type == typeof(decimal))
            {
                return ToDecimal(value);
            }

            if (type == typeof(DateTime))
            {
                return ToDateTime(value);
            }

            if (type == typeof(TimeSpan))
            {
                return ToTimeSpan(value);
            }

            // Only non-string input reaches this branch, because a string value already returned
            // at the identity check.
            if (type == typeof(string))
            {
                return ToString(value);
            }

            // Any enum type, including a nullable enum after unwrapping, is parsed from the
            // value's text.
            if (type.IsEnum)
            {
                return ToEnum(value, type);
            }

            // 扩展部分，将特殊的类型的转换单独处理
            if (type == typeof(DateTimeOffset))
            {
                return ToDateTimeOffset(value);
            }

            if (type == typeof(Guid))
            {
                return ToGuid(value);
            }

            // A byte[] value has already returned unchanged, so ToBytes only sees other inputs,
            // chiefly Base64 text.
            if (type == typeof(byte[]))
            {
                return ToBytes(value);
            }

            if (type == typeof(BitArray))
            {
                return ToBitArray(value);
            }

            if (type == typeof(DateOnly))
            {
                return ToDateOnly(value);
            }

            if (type == typeof(TimeOnly))
            {
                return ToTimeOnly(value);
            }

            // Types without a branch, such as char or sbyte, go through ChangeType, which needs
            // the value to implement IConvertible and throws InvalidCastException otherwise.
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ToString(object value)
        {
            // Null gives null rather than the empty string that Convert.ToString returns for a
            // null object.
            if (value is null)
            {
                return null;
            }

            if (value is string str)
            {
                return str;
            }

            // Formatting uses the invariant culture, so 1.5 becomes "1.5" and not "1,5" whatever
            // the thread culture is.
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为BitArray
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static BitArray ToBitArray(object value)
        {
            // Text is read as one bit per character: "1010" gives four bits true, false, true,
            // false, and an empty string gives an empty BitArray.
            if (value is string s)
            {
                // byte.Parse throws FormatException for any character that is not a digit, so text
                // such as "10a" fails before the 0/1 check.
                var bytes = s.ToArray().Select(c => byte.Parse(c.ToString() ?? "")).ToArray();
                // Digits other than 0 and 1, as in "102", skip the BitArray constructor and fall
                // through to ChangeType.
                if (!bytes.Any(b => b != 1 && b != 0))
                {
                    return new BitArray(bytes.Select(b => System.Convert.ToBoolean(b)).ToArray());
                }
            }

            return (BitArray)System.Convert.ChangeType(value, typeof(BitArray));
        }

        /// <summary>
        /// 转换为bool
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool ToBoolean(object value)
        {
            if (value is bool b)
            {
                return b;
            }

            if (value is string s)
            {
                // Word forms match bool.TrueString and FalseString ignoring case, so "TRUE" and
                // "false" both work; other words such as "yes" end in System.Convert.ToBoolean,
                // which throws FormatException.
                if (bool.TrueString.Equals(s, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (bool.FalseString.Equals(s, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                // 类似Excel的bool值处理，1表示true，0表示false
                if (int.TryParse(s, out var v))
                {
                    // Any nonzero integer counts as true: "0" gives false, while "2" and "-1" give
                    // true.
                    return (bool)System.Convert.ChangeType(v, typeof(bool));
                }

                // Fractional text follows the same rule, so "0.0" is false and "0.5" is true; both
                // parses here use the current culture.
                if (decimal.TryParse(s, out var d))
                {
                    return (bool)System.Convert.ChangeType(d, typeof(bool));
                }
            }

            // Non-string numbers map to true when nonzero.
            return System.Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为byte
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static byte ToByte(object value)
        {
            if (value is byte b)
            {
                return b;
            }

            if (value is string s)
            {
                if (byte.TryParse(s, out var v))
                {
                    return v;
                }

                // Fractional text goes through decimal and is rounded to the nearest integer with
                // ties to even, so "3.7" gives 4 and "2.5" gives 2, while "300" passes the parse
                // and then throws OverflowException.
                if (decimal.TryParse(s, out var d))
                {
                    return System.Convert.ToByte(d, CultureInfo.InvariantCulture);
                }
            }

            return System.Convert.ToByte(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为short
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static short ToShort(object value)
        {
            if (value is short d)
            {
                return d;
            }

            if (value is string s)
            {
                if (short.TryParse(s, out var v))
                {
                    return v;
                }

                // Same layered parsing as ToByte: fractional text is rounded to even and
                // out-of-range values throw OverflowException.
                if (decimal.TryParse(s, out var dec))
                {
                    return System.Convert.ToInt16(dec, CultureInfo.InvariantCulture);
                }
            }

            return System.Convert.ToInt16(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为ushort
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static ushort ToUShort(object value)
        {
            if (value is ushort us)
            {
                return us;
            }

            if (value is string s)
            {
                if (ushort.TryParse(s, out var v))
                {
                    return v;
                }

                // Negative text such as "-1" fails ushort.TryParse, parses as decimal and then
                // overflows in ToUInt16.
                if (decimal.TryParse(s, out var dec))
                {
                    return System.Convert.ToUInt16(dec, CultureInfo.InvariantCulture);
                }
            }

            return System.Convert.ToUInt16(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为int
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static int ToInt(object value)
        {
            if (value is int i)
            {
                return i;
            }

            if (value is string strInt)
            {
                // The first attempt uses the current culture and accepts only whole-number text.
                if (int.TryParse(strInt, out var v))
                {
                    return v;
                }

                // The second attempt uses the invariant culture and permits separators, an
                // exponent and a trailing sign; a decimal point is accepted only when the fraction
                // is zero, so "1,000.00" gives 1000, "1e3" gives 1000 and "5-" gives -5, while
                // "3.5" fails here.
                if (int.TryParse(strInt, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var uv))
                {
                    return uv;
                }

                // Text with a real fraction lands here and ToInt32 rounds it to even: "3.5" gives
                // 4 and "2.5" gives 2.
                if (decimal.TryParse(strInt, out var d))
                {
                    return System.Convert.ToInt32(d, CultureInfo.InvariantCulture);
                }
            }

            return System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为uint
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static uint ToUInt(object value)
        {
            if (value is uint u)
            {
                return u;
            }

            if (value is string s)
            {
                if (uint.TryParse(s, out var v))
                {
                    return v;
                }

                // Same layering as ToInt; negative text such as "-5" fails both uint parses,
                // parses as decimal and then overflows in ToUInt32.
                if (uint.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var uv))
                {
                    return uv;
                }

                if (decimal.TryParse(s, out var d))
                {
                    return System.Convert.ToUInt32(d, CultureInfo.InvariantCulture);
                }
            }

            return System.Convert.ToUInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为long
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static long ToLong(object value)
        {
            if (value is long d)
            {
                return d;
            }

            if (value is string s)
            {
                if (long.TryParse(s, out var v))
                {
                    return v;
                }

                if (long.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var uv))
                {
                    return uv;
                }

                // Unlike the narrower types, the last text fallback parses as double, so
                // fractional text is rounded through a double: "2.5" gives 2, and values beyond
                // about 2^53 may not keep every digit.
                if (double.TryParse(s, out var dec))
                {
                    return System.Convert.ToInt64(dec, CultureInfo.InvariantCulture);
                }
            }

            return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为ulong
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static ulong ToULong(object value)
        {
            if (value is ulong ul)
            {
                return ul;
            }

            if (value is string s)
            {
                if (ulong.TryParse(s, out var v))
                {
                    return v;
                }

                if (ulong.TryParse(s, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var uv))
                {
                    return uv;
                }

                // Also goes through double; negative text such as "-1" overflows in ToUInt64.
                if (double.TryParse(s, out var dec))
                {
                    return System.Convert.ToUInt64(dec, CultureInfo.InvariantCulture);
                }
            }

            return System.Convert.ToUInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为float
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static float ToFloat(object value)
        {
            if (value is float f)
            {
                return f;
            }

            // 不包含货币符号（0-14）
            var style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign
                                       | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            // Only the invariant culture is tried, and the style omits currency symbols,
            // parentheses and trailing signs; "1,234.5" gives 1234.5, and because the comma counts
            // as a thousands separator, "1,5" is read as 15.
            if (value is string s && float.TryParse(s, style, CultureInfo.InvariantCulture, out var v))
            {
                return v;
            }


            // Non-string numbers and text rejected above go to ToSingle, which parses text with
            // the same invariant culture.
            return System.Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static double ToDouble(object value)
        {
            if (value is double d)
            {
                return d;
            }

            // 不包含货币符号（0-14）
            var style = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign
                                       | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent;
            // Same invariant style as ToFloat, so the same texts succeed or fail.
            if (value is string s && double.TryParse(s, style, CultureInfo.InvariantCulture, out var v))
            {
                return v;
            }


            return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为decimal
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static decimal ToDecimal(object value)
        {
            if (value is decimal d)
            {
                return d;
            }

            // NumberStyles.Any adds currency symbol, parentheses and trailing sign to the float
            // style, so "(12.5)" gives -12.5; the currency symbol accepted is the invariant
            // culture's, not a local one.
            if (value is string s && decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out var v))
            {
                return v;
            }

            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为DateTime
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static DateTime ToDateTime(object value)
        {
            if (value is DateTime dt)
            {
                return dt;
            }

            // Invariant-culture parse; text without an offset is taken as local time.
            if (value is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var v))
            {
                return v;
            }

            // A long is read as ticks counted from DateTime.MinValue, so 0 gives DateTime.MinValue
            // and TimeSpan.TicksPerDay gives one day later; out-of-range values throw
            // ArgumentOutOfRangeException. An int is not a long and does not take this path.
            if (value is long l)
            {
                return new DateTime(l);
            }

            // Other types are tried through their ToString text; value cannot be null here,
            // because Convert returns early for null.
            if (DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out v))
            {
                return v;
            }

            return System.Convert.ToDateTime(value, CultureInfo.InvariantCulture);
        }

        private static object ToEnum(object value, Type type)
        {
            var str = ToString(value);
            // Matching ignores case, and Enum.Parse also accepts numeric text and comma-separated
            // names, so an int 2 becomes the value 2 even if no member has that value, and "A, B"
            // combines two flag members.
            return Enum.Parse(type, str, true);
        }

        /// <summary>
        /// 转换为DateTimeOffset
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static DateTimeOffset ToDateTimeOffset(object value)
        {
            if (value is DateTimeOffset dt)
            {
                return dt;
            }

            // Parsing uses the current culture (null provider), and text without an offset is
            // taken as UTC, giving offset +00:00.
            if (DateTimeOffset.TryParse(ToString(value), null, DateTimeStyles.AssumeUniversal, out var v))
            {
                return v;
            }

            return (DateTimeOffset)System.Convert.ChangeType(value, typeof(DateTimeOffset), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为TimeSpan
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static TimeSpan ToTimeSpan(object value)
        {
            if (value is TimeSpan ts)
            {
                return ts;
            }

            // Text is parsed with the current culture; a non-string value goes through its
            // invariant text, so an int 5 becomes "5", which TimeSpan reads as five days.
            if (TimeSpan.TryParse(ToString(value), out var v))
            {
                return v;
            }

            return (TimeSpan)System.Convert.ChangeType(value, typeof(TimeSpan), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为Guid
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static Guid ToGuid(object value)
        {
            if (value is Guid uli)
            {
                return uli;
            }

            // Accepts the text formats Guid.TryParse knows, such as with or without hyphens and
            // braces.
            if (Guid.TryParse(ToString(value), out var v))
            {
                return v;
            }

            return (Guid)System.Convert.ChangeType(value, typeof(Guid), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为byte[]类型
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static byte[] ToBytes(object value)
        {
            if (value is string s)
            {
                // Text is treated only as Base64: "AQID" gives {1, 2, 3}; hex is not recognised as
                // hex, and text that is not valid Base64 throws FormatException instead of falling
                // through.
                return System.Convert.FromBase64String(s);
            }

            return (byte[])System.Convert.ChangeType(value, typeof(byte[]), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 转换为DateOnly
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static DateOnly ToDateOnly(object value)
        {
            if (value is DateOnly d)
            {
                return d;
            }

            if (value is string s)
            {
                // Tried in order: a date-only parse, a full date-time parse keeping just the date,
                // the colon-separated fraction format, then a repaired retry; each uses the
                // invariant culture.
                if (DateOnly.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d1))
                {
                    return d1;
                }

                if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d2))
                {
                    return DateOnly.FromDateTime(d2);
                }

                // 兼容 2024/09/01 00:00:00:0000000 这种格式
                if (DateTime.TryParseExact(s, "yyyy/MM/dd HH:mm:ss:FFFFFFF", CultureInfo.InvariantCulture, DateTimeStyles.None,
                        out var d3))
                {
                    return DateOnly.FromDateTime(d3);
                }

                // Replaces the third colon with a dot, so a time written as 12:30:45:123 becomes
                // 12:30:45.123, which the general parser accepts; with fewer than three colons the
                // text is unchanged and the retry fails the same way.
                var index = 0;
                var chars = s.ToCharArray();
                for (var i = 0; i < chars.Length; i++)
                {
                    if (chars[i] != ':')
                    {
                        continue;
                    }

                    index++;
                    if (index == 3)
                    {
                        chars[i] = '.';
                        break;
                    }
                }

                if (DateTime.TryParse(chars.AsSpan(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var d5))
                {
                    return DateOnly.FromDateTime(d5);
                }
            }
            // A long is read as ticks, as in ToDateTime, and only its date part is kept.
            if (value is long l)
            {
                return DateOnly.FromDateTime(new DateTime(l));
            }

            // Any other value, including text every parse rejected, goes to Convert.ToDateTime,
            // which throws when it cannot convert; the time of day is dropped.
            return DateOnly.FromDateTime(System.Convert.ToDateTime(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns a nullable so blank text can yield null; Convert boxes that null, which makes
        /// TryConvert&lt;TimeOnly&gt; return false and Convert&lt;TimeOnly&gt; throw, while a
        /// TimeOnly? target receives null.
        /// </summary>
        private static TimeOnly? ToTimeOnly(object value)
        {
            if (value is TimeOnly dt)
            {
                return dt;
            }

            var val = ToString(value);
            if (TimeOnly.TryParse(val, CultureInfo.InvariantCulture, DateTimeStyles.None, out var v))
            {
                return v;
            }

            // Fallback for TimeSpan text; FromTimeSpan accepts only non-negative spans under one
            // day, so "1.02:00:00" throws ArgumentOutOfRangeException.
            if (TimeSpan.TryParse(val, CultureInfo.InvariantCulture, out var ts))
            {
                return TimeOnly.FromTimeSpan(ts);
            }

            // Blank or empty text gives null; any other text that failed to parse goes to
            // ChangeType, which throws.
            return string.IsNullOrWhiteSpace(val) ? null : (TimeOnly)System.Convert.ChangeType(value, typeof(TimeOnly), CultureInfo.InvariantCulture);
        }

        private static bool IsUnsignedType(TypeCode typeCode)
        {
            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }
    }
}
