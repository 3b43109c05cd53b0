/*
 * Describes one PostgreSQL column through the shared column-schema interface. Instances are built
 * only through the Create factory, which replaces precision and scale for money columns. Every
 * getter except IsNotInWhere returns the matching base-class accessor's value. IsNotInWhere
 * instead passes the column's data type to the PostgreSQL type collection's check.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class ColumnSchema : ColumnSchemaBase, IColumnSchema
    {
        /// <summary>
        /// Factory used instead of the private constructor. It passes every argument through
        /// unchanged, except precision and scale for money columns.
        /// </summary>
        public static ColumnSchema Create(int iNumber, string strName, string strTable, string strDataType, int iLength, bool bNullable, string strComments, object objDefaultValue, int precision, int scale, bool isIdentity, string fullDataTypeName)
        {
            // The money type name is matched ignoring case, so "MONEY" or "money" reported with
            // precision 0 and scale 0 is stored as 19 and 4. A null data type does not match and
            // keeps the values passed in.
            if (PGSqlDBTypeEntityCollection.MoneyTypeName.Equals(strDataType, System.StringComparison.OrdinalIgnoreCase))
            {
                precision = 19;
                scale = 4;
            }
            return new ColumnSchema(iNumber, strName, strTable, strDataType, iLength, bNullable, strComments, objDefaultValue, precision, scale, isIdentity, fullDataTypeName);
        }

        /// <summary>
        /// Private, so every instance is created through Create and gets its money adjustment.
        /// </summary>
        private ColumnSchema(int iNumber, string strName, string strTable, string strDataType, int iLength, bool bNullable, string strComments, object objDefaultValue, int precision, int scale, bool isIdentity, string fullDataTypeName)
            :base(iNumber,strName,strTable,strDataType,iLength,bNullable,strComments,objDefaultValue,precision,scale,isIdentity,fullDataTypeName)
        {
        }

        public string GetComments()
        {
            return base.DoGetComments();
        }

        public string GetDataType()
        {
            return base.DoGetDataType();
        }

        public object GetDefaultValue()
        {
            return base.DoGetDefaultValue();
        }

        public string GetFullDataTypeName()
        {
            return base.DoGetFullDataTypeName();
        }

        public int GetLength()
        {
            return base.DoGetLength();
        }

        public string GetName()
        {
            return base.DoGetName();
        }

        public bool GetNullable()
        {
            return base.DoGetNullable();
        }

        public int GetNumber()
        {
            return base.DoGetNumber();
        }

        public int GetPrecision()
        {
            return base.DoGetPrecision();
        }

        public int GetScale()
        {
            return base.DoGetScale();
        }

        public string GetTable()
        {
            return base.DoGetTable();
        }

        public bool IsIdentity()
        {
            return base.DoIsIdentity();
        }

        /// <summary>
        /// Worked out on each call from the stored data type rather than kept as a field, so it
        /// always agrees with GetDataType.
        /// </summary>
        public bool IsNotInWhere()
        {
            return PGSqlDBTypeEntityCollection.IsNotInWhere(GetDataType());
        }
    }
}
