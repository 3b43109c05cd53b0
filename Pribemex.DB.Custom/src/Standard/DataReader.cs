using System;
using System.Collections.Generic;
using System.Data;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
    /// <summary>
    /// Each wrapper returns the int status from its Do* counterpart and passes the value through
    /// the out parameter.
    /// </summary>
    internal class DataReader : DataReaderBase, Pribemex.DB.Base.IDataReader
    {
        public DataReader(IDbCommand command, System.Data.IDataReader reader, ISQLHelper sqlHelper) : base(command,
            reader, sqlHelper)
        {
        }

        #region IDataReader

        /// <summary>
        /// Moves to the next result.
        /// </summary>
        /// <param name="hasNextResult">Indicates if the next result can be retrieved.</param>
        public int NextResult(out bool hasNextResult)
        {
            return DoNextResult(out hasNextResult);
        }

        /// <summary>
        /// Moves to next record.
        /// </summary>
        /// <param name="canRead">Indicates if the next record exists and can be retrived.</param>
        public int Read(out bool canRead)
        {
            return DoRead(out canRead);
        }

        /// <summary>
        /// Indicates whether the specific column value is DBNull.
        /// </summary>
        public int IsDBNull(int iIndex, out bool isDBNull)
        {
            return DoIsDBNull(iIndex, out isDBNull);
        }

        /// <summary>
        /// Gets the number of affected records.
        /// </summary>
        public int RecordsAffected(out int recordsAffected)
        {
            return DoRecordsAffected(out recordsAffected);
        }

        /// <summary>
        /// Gets the bool value of the specific column in current row
        /// </summary>
        public int GetBool(int iIndex, out bool boolValue)
        {
            return DoGetBool(iIndex, out boolValue);
        }

        /// <summary>
        /// Gets the byte value of the specific column in current row
        /// </summary>
        public int GetByte(int iIndex, out byte byteValue)
        {
            return DoGetByte(iIndex, out byteValue);
        }

        /// <summary>
        /// Gets the char value of the specific column in current row
        /// </summary>
        public int GetChar(int iIndex, out char charValue)
        {
            return DoGetChar(iIndex, out charValue);
        }

        /// <summary>
        /// Gets the number of columns in the result
        /// </summary>
        public int GetColumnCount(out int columnCount)
        {
            return DoGetColumnCount(out columnCount);
        }

        /// <summary>
        /// Gets the schema name of the specificed column.
        /// </summary>
        /// <param name="columnIndex">Index of the specificed column.</param>
        public int GetColumnSchema(int columnIndex, out IColumnSchema columnSchema)
        {
            return DoGetColumnSchema(columnIndex, out columnSchema);
        }

        /// <summary>
        /// Gets the database type name of the specificed column.
        /// </summary>
        /// <param name="iIndex">Index of the specificed column.</param>
        public int GetDataTypeName(int iIndex, out string dateTypeName)
        {
            return DoGetDataTypeName(iIndex, out dateTypeName);
        }

        /// <summary>
        /// Gets the DateTime value of the specific column in current row
        /// </summary>
        public int GetDateTime(int iIndex, out System.DateTime dateTime)
        {
            return DoGetDateTime(iIndex, out dateTime);
        }

        /// <summary>
        /// Gets the decimal value of the specific column in current row
        /// </summary>
        public int GetDecimal(int iIndex, out decimal decimalValue)
        {
            return DoGetDecimal(iIndex, out decimalValue);
        }

        /// <summary>
        /// Gets the double value of the specific column in current row
        /// </summary>
        public int GetDouble(int iIndex, out double doubleValue)
        {
            return DoGetDouble(iIndex, out doubleValue);
        }

        /// <summary>
        /// Gets the PowerBuilder data type of the specific column in current row
        /// </summary>
        public int GetFieldType(int iIndex, out int fileType)
        {
            return DoGetFieldType(iIndex, out fileType);
        }

        /// <summary>
        /// Gets the .NET data type of the specific column in current row
        /// </summary>
        public int GetFieldType(int iIndex, out System.Type fileType)
        {
            return DoGetFieldType(iIndex, out fileType);
        }

        /// <summary>
        /// Gets the float value of the specific column in current row
        /// </summary>
        public int GetFloat(int iIndex, out float floatValue)
        {
            return DoGetFloat(iIndex, out floatValue);
        }

        /// <summary>
        /// Gets the Int value of the specific column in current row
        /// </summary>
        public int GetInt(int iIndex, out int intValue)
        {
            return DoGetInt(iIndex, out intValue);
        }

        /// <summary>
        /// Gets the Long value of the specific column in current row
        /// </summary>
        public int GetLong(int iIndex, out long longValue)
        {
            return DoGetLong(iIndex, out longValue);
        }

        /// <summary>
        /// Gets the column name value of the specific column in current row.
        /// </summary>
        public int GetName(int iIndex, out string name)
        {
            return DoGetName(iIndex, out name);
        }

        /// <summary>
        /// Gets the ordinal (zero-based) of the column specified by column name.
        /// </summary>
        /// <param name="name">Column name.</param>
        public int GetOrdinal(string name, out int ordinal)
        {
            return DoGetOrdinal(name, out ordinal);
        }

        /// <summary>
        /// Gets the short value of the specific column in current row.
        /// </summary>
        public int GetShort(int iIndex, out short shortValue)
        {
            return DoGetShort(iIndex, out shortValue);
        }

        /// <summary>
        /// Gets the string value of the specific column in current row.
        /// </summary>
        public int GetString(int iIndex, out string stringValue)
        {
            return DoGetString(iIndex, out stringValue);
        }

        /// <summary>
        /// Gets the value of the specific column in current row.
        /// </summary>
        public int GetValue(int iIndex, out object objectValue)
        {
            return DoGetValue(iIndex, out objectValue);
        }

        /// <summary>
        /// Gets the byte array value of the specific column in current row.
        /// </summary>
        public int GetBytes(int iIndex, out byte[] byts)
        {
            return DoGetBytes(iIndex, out byts);
        }

        /// <summary>
        /// Gets the Guid value of the specific column in current row.
        /// </summary>
        public int GetGuid(int iIndex, out System.Guid guidValue)
        {
            return DoGetGuid(iIndex, out guidValue);
        }

        /// <summary>
        /// Indicates whether the reader is closed.
        /// </summary>
        public int IsClosed(out bool isClosed)
        {
            return DoIsClosed(out isClosed);
        }

        /// <summary>
        /// Gets the last error state.
        /// </summary>
        public int GetLastState(ref string strErrorText)
        {
            return DoGetLastState(ref strErrorText);
        }

        /// <summary>
        /// Closes the reader.
        /// </summary>
        public int Close()
        {
            return DoClose();
        }

        /// <summary>
        /// Builds one column description per row of the schema table. If the reader returns no
        /// schema table, the loop does not run and the list is empty.
        /// </summary>
        protected override IList<IColumnSchema> GetColumnSchema(System.Data.IDataReader reader)
        {
            List<IColumnSchema> columnSchemas = new List<IColumnSchema>();
            var dataTable = reader.GetSchemaTable();

            // A null dataTable makes the comparison false, so the loop ends at once.
            for (int i = 0; i < dataTable?.Rows.Count; i++)
            {
                // An indexer on a missing schema column returns null, and .Ordinal then throws.
                // Every column named here must exist in the provider's schema table. Null or
                // DBNull cells become default values.
                var name = ConvertTo<string>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.NAME].Ordinal]);
                var ordinal = ConvertTo<int>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.ORDINAL].Ordinal]);
                var size = ConvertTo<int>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.SIZE].Ordinal]);
                var allowDBNull = ConvertTo<bool>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.ALLOWDBNULL].Ordinal]);
                var table = ConvertTo<string>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.TABLE].Ordinal]);
                // The type name comes from the reader at row index i, not from the schema row's
                // ordinal. This assumes schema rows are in column order.
                var typeName = reader.GetDataTypeName(i);
                var precision = ConvertTo<int>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.PRECISION].Ordinal]);
                var scale = ConvertTo<int>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.SCALE].Ordinal]);
                var identity = ConvertTo<bool>(dataTable.Rows[i].ItemArray[dataTable.Columns[SchemaTableColumn.ISIDENTITY].Ordinal]);
                // The full name is derived from size, precision and scale, which are 0 when the
                // schema cell is null.
                string fullTypeName = _sqlHelper.GetFullDataTypeName(typeName, size, precision, scale);
                columnSchemas.Add(new ColumnSchema(ordinal, name, table, typeName, size, allowDBNull, string.Empty, null, precision, scale, identity, fullTypeName));
            }

            return columnSchemas;
        }

        /// <summary>
        /// Null and DBNull both become default(TValue), such as 0, false or null, instead of
        /// reaching the converter.
        /// </summary>
        private TValue ConvertTo<TValue>(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return default;
            }

            return ValueConvert.Convert<TValue>(value);
        }
        /// <summary>
        /// Schema table column names.
        /// </summary>
        private class SchemaTableColumn
        {
            public const string SIZE = "columnsize";
            public const string NAME = "columnname";
            public const string TABLE = "basetablename";
            public const string ORDINAL = "columnordinal";
            public const string ISHIDDEN = "ishidden";
            public const string TYPENAME = "datatypename";
            public const string ALLOWDBNULL = "allowdbnull";
            public const string PRECISION = "numericprecision";
            public const string SCALE = "numericscale";
            public const string ISIDENTITY = "isautoincrement";
        }


        #endregion
    }
}
