/*
 * Static string helpers for PostgreSQL type names, plus an immutable DataTypeInfo holding a parsed
 * name, precision and scale. ParseArrayType is the only member that builds a DataTypeInfo.
 */
namespace Pribemex.DB.PostgreSql
{
    internal static class DataTypeHelper
    {
        /// <summary>
        /// True only for the bare name "array", compared case-insensitively. A name such as
        /// "integer[]" gives false.
        /// </summary>
        public static bool IsArray(string typeName)
        {
            return "array".Equals(typeName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the name unchanged.
        /// </summary>
        public static string TrimEscapeCharacter(string typeName)
        {
            return typeName;
        }

        /// <summary>
        /// Handles two forms. "_int4" becomes "int4[]" with 0 and 0. "numeric(10,2)[]" becomes
        /// "numeric[]" with 10 and 2. An argument that fails int.TryParse becomes 0.
        /// </summary>
        public static DataTypeInfo ParseArrayType(string typeName)
        {
            if(typeName.StartsWith("_"))
            {
                return new DataTypeInfo(typeName.Substring(1) + "[]", 0, 0);
            }

            int precision = 0, scale = 0;
            int s = typeName.IndexOf('(');
            int e = typeName.IndexOf(')');
            if(s > 0 && e > s && typeName.Length > e)
            {
                var newTypeName = typeName.Substring(0, s) + typeName.Substring(e+1);
                var args = typeName.Substring(s + 1, e - s - 1).Split(',');
                if(args.Length > 1)
                {
                    int.TryParse(args[0], out precision);
                    int.TryParse(args[1], out scale);
                }
                else
                {
                    int.TryParse(args[0], out precision);
                }

                typeName = newTypeName;
            }

            return new DataTypeInfo(typeName, precision, scale);
        }

        /// <summary>
        /// Matches any name ending in "serial" regardless of case, such as "bigserial". Null or
        /// blank input gives false.
        /// </summary>
        public static bool IsSerialType(string typeName)
        {
            return !string.IsNullOrWhiteSpace(typeName) &&  typeName.EndsWith("serial", StringComparison.OrdinalIgnoreCase);
        }
    }

    internal class DataTypeInfo
    {
        public DataTypeInfo(string typeName, int precision, int scale)
        {
            Scale = scale;
            Precision = precision;
            TypeName = typeName;
        }

        public int Scale { get; }

        public int Precision { get; }

        public string TypeName { get; }
    }
}
