using Pribemex.DB.Base;

namespace Pribemex.DB.SQLServer
{
    /// <summary>
    /// Column metadata for one result column; every getter returns the value fixed at construction
    /// through the base class, so the object does not change after it is built.
    /// </summary>
    internal class ColumnSchema : ColumnSchemaBase, IColumnSchema
    {
        /// <summary>
        /// The number is the ordinal read from the schema table, so it is 0-based there even though
        /// GetNumber documents a 1-based value; callers that index by it must keep that in mind.
        /// </summary>
        public ColumnSchema(int iNumber, string strName, string strTable, string strDataType, int iLength, bool bNullable, string strComments, object objDefaultValue, int precision, int scale, bool isIdentity, string fullDataTypeName) : base(iNumber, strName, strTable, strDataType, iLength, bNullable, strComments, objDefaultValue, precision, scale, isIdentity, fullDataTypeName)
        {
        }

        // <summary>
        // Returns the comments on the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns comments on the last column retrieved, as set
        // by the datastore default retrieval criteria for columns.
        // </remarks>
        public string GetComments()
        {
            return base.DoGetComments();
        }

        // <summary>
        // Returns the datatype of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the (short) datatype of the last column retrieved,
        // as set by the datastore default retrieval criteria for columns.
        // </remarks>
        public string GetDataType()
        {
            return base.DoGetDataType();
        }

        // <summary>
        // Returns the user defined default value for this column.
        // </summary>
        // <remarks>
        // This function returns the default value set in by the user in the database for an
        // individual column. The default values are automatically inserted by the database
        // engine on an insert when a value is not provided.
        // </remarks>        
        public object GetDefaultValue()
        {
            return base.DoGetDefaultValue();
        }

        // <summary>
        // Returns the full datatype of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the full datatype of the last column retrieved,
        // as set by the datastore default retrieval criteria for columns.
        // </remarks>
        public string GetFullDataTypeName()
        {
            return base.DoGetFullDataTypeName();
        }

        // <summary>
        // Returns the length of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the column length (size) of the 
        // last column retrieved, as set by the datastore
        // default retrieval criteria for columns.
        // </remarks>
        public int GetLength()
        {
            return base.DoGetLength();
        }

        // <summary>
        // Returns the name of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the name of the last column retrieved,
        // as set by the datastore default retrieval criteria for columns.
        // </remarks>
        public string GetName()
        {
            return base.DoGetName();
        }

        // <summary>
        // Returns whether the last column retrieved (might be) nullable.
        // </summary>
        // <remarks>
        // This function returns whether the last column retrieved 
        // is nullable, as set by the datastore default retrieval 
        // criteria for columns.
        // </remarks>
        public bool GetNullable()
        {
            return base.DoGetNullable();
        }

        // <summary>
        // Returns the number of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the 1 based number of the last column retrieved.
        // </remarks>
        public int GetNumber()
        {
            return base.DoGetNumber();
        }

        // <summary>
        // Returns the precision of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the precision of the column
        // as set by the datastore default retrieval criteria for columns.
        // </remarks>
        public int GetPrecision()
        {
            return base.DoGetPrecision();
        }

        // <summary>
        // Returns the scale of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the scale of the column
        // as set by the datastore default retrieval criteria for columns.
        // </remarks>
        public int GetScale()
        {
            return base.DoGetScale();
        }

        // <summary>
        // Returns the table name of the last column retrieved.
        // </summary>
        // <remarks>
        // This function returns the name of the table where the last column
        // retrieved came from, as set by the datastore default retrieval
        // criteria for columns.
        // </remarks>        
        public string GetTable()
        {
            return base.DoGetTable();
        }

        // <summary>
        // Returns whether the last column retrieved is an IDENTITY column.
        // </summary>
        // <remarks>
        // This function returns whether the last column retrieved is
        // an IDENTITY column, as set by the datastore default retrieval
        // criteria for columns.
        // </remarks>      
        public bool IsIdentity()
        {
            return base.DoIsIdentity();
        }

        /// <summary>
        /// Decides from the short data type name alone, so two columns with the same type name
        /// always get the same answer whatever their length or precision.
        /// </summary>
        public bool IsNotInWhere() => MSDBTypeEntityCollection.IsNotInWhere(GetDataType());
    }
}
