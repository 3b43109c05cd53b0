/*
 * Exposes one column's metadata through IColumnSchema. Each public getter forwards to the matching
 * protected Do-method of ColumnSchemaBase, and this class keeps no state of its own.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class ColumnSchema : ColumnSchemaBase, IColumnSchema
    {
        /// <summary>
        /// Passes all twelve arguments to the base constructor unchanged and in the same order, so
        /// any validation or defaulting happens only in ColumnSchemaBase.
        /// </summary>
        public ColumnSchema(int iNumber, string strName, string strTable, string strDataType, int iLength,
            bool bNullable, string strComments, object objDefaultValue, int precision, int scale, bool isIdentity,
            string fullDataTypeName)
            : base(iNumber, strName, strTable, strDataType, iLength, bNullable, strComments, objDefaultValue,
                  precision, scale, isIdentity, fullDataTypeName)
        {
        }

        public string GetComments()
        {
            return DoGetComments();
        }

        public string GetDataType()
        {
            return DoGetDataType();
        }

        public object GetDefaultValue()
        {
            return DoGetDefaultValue();
        }

        public string GetFullDataTypeName()
        {
            return DoGetFullDataTypeName();
        }

        public int GetLength()
        {
            return DoGetLength();
        }

        public string GetName()
        {
            return DoGetName();
        }

        public bool GetNullable()
        {
            return DoGetNullable();
        }

        public int GetNumber()
        {
            return DoGetNumber();
        }

        public int GetPrecision()
        {
            return DoGetPrecision();
        }

        public int GetScale()
        {
            return DoGetScale();
        }

        public string GetTable()
        {
            return DoGetTable();
        }

        public bool IsIdentity()
        {
            return DoIsIdentity();
        }

        /// <summary>
        /// Unlike the other getters, no constructor argument corresponds to this value, so the base
        /// class alone decides what it returns.
        /// </summary>
        public bool IsNotInWhere()
        {
            return DoIsNotInWhere();
        }
    }
}
