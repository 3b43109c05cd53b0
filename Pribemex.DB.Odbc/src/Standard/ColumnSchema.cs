/*
 * Exposes a column's metadata through IColumnSchema. Every constructor value is handed to
 * ColumnSchemaBase, and each getter answers through the matching protected Do method. The class
 * keeps no state of its own, so any defaulting or conversion of these values lives in the base
 * class.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal class ColumnSchema : ColumnSchemaBase, IColumnSchema
    {
        /// <summary>
        /// Arguments are passed to the base in exactly the received order. Reordering either list
        /// would silently swap values of the same type, such as precision and scale.
        /// </summary>
        public ColumnSchema(int iNumber, string strName, string strTable, string strDataType, int iLength, bool bNullable, string strComments, object? objDefaultValue, int precision, int scale, bool isIdentity, string fullDataTypeName)
            : base(iNumber, strName, strTable, strDataType, iLength, bNullable, strComments, objDefaultValue, precision, scale, isIdentity, fullDataTypeName)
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

        public object? GetDefaultValue()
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
        /// This flag has no constructor argument; its value comes entirely from the base class.
        /// </summary>
        public bool IsNotInWhere()
        {
            return DoIsNotInWhere();
        }
    }
}
