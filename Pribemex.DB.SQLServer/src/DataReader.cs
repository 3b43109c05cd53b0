using Pribemex.DB.Base;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;

namespace Pribemex.DB.SQLServer
{
    internal class DataReader : DataReaderBase, Pribemex.DB.Base.IDataReader
    {
        public DataReader(IDbCommand command, System.Data.IDataReader reader, ISQLHelper sqlHelper) : base(command, reader, sqlHelper)
        {
        }

        // <summary>
        // Positions reader to the next result set.
        // </summary>
        // <param name="hasNextResult">Whether has next result set or not</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int NextResult(out bool hasNextResult)
        {
            return base.DoNextResult(out hasNextResult);
        }

        // <summary>
        // Positions reader to the next record in a result set.
        // </summary>
        // <param name="canRead">Whether can read next record or not</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int Read(out bool canRead)
        {
            return base.DoRead(out canRead);
        }

        // <summary>
        // Indicates whether the specified column is null.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="isDBNull">The column whether null actually</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int IsDBNull(int iIndex, out bool isDBNull)
        {
            return base.DoIsDBNull(iIndex, out isDBNull);
        }

        // <summary>
        // Returns the number of rows affected by the execution of the reader.
        // </summary>
        // <param name="recordsAffected">The output parameter returns the number of rows affected</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int RecordsAffected(out int recordsAffected)
        {
            return base.DoRecordsAffected(out recordsAffected);
        }

        // <summary>
        // Gets a Boolean value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="boolValue">The value for specified column.</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetBool(int iIndex, out bool boolValue)
        {
            return base.DoGetBool(iIndex, out boolValue);
        }

        // <summary>
        // Gets a byte value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="byteValue">The value for specified column.</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetByte(int iIndex, out byte byteValue)
        {
            return base.DoGetByte(iIndex, out byteValue);
        }

        // <summary>
        // Gets a char value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="charValue">The value for specified column.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetChar(int iIndex, out char charValue)
        {
            return base.DoGetChar(iIndex, out charValue);
        }

        // <summary>
        // Returns number of columns for the current result set.
        // </summary>
        // <param name="columnCount">Number of columns in result set</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetColumnCount(out int columnCount)
        {
            // Only a SqlDataReader has VisibleFieldCount; any other reader type goes straight to
            // the base count.
            SqlDataReader reader = _reader as SqlDataReader;
            if (reader != null)
            {
                try
                {
                    // VisibleFieldCount leaves out hidden columns, which keeps the count in line
                    // with GetColumnSchema below, which also skips hidden columns.
                    columnCount = reader.VisibleFieldCount;
                    return DBDriverConstants.SUCCESS;
                }
                catch
                {
                    // Fall back to the base implementation
                }
            }

            // Reached when the reader is not a SqlDataReader or VisibleFieldCount threw; the base
            // count may then include hidden columns.
            return base.DoGetColumnCount(out columnCount);
        }

        public int GetColumnSchema(int columnIndex, out IColumnSchema columnSchema)
        {
            return base.DoGetColumnSchema(columnIndex, out columnSchema);
        }

        // <summary>
        // Gets the DataTypeName for the provded column number
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="dateTypeName">The output value which is the data type name.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetDataTypeName(int iIndex, out string dateTypeName)
        {
            return base.DoGetDataTypeName(iIndex, out dateTypeName);
        }

        // <summary>
        // Gets a DateTime value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="dateTime">The value for specified column.</param>
        //  <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetDateTime(int iIndex, out DateTime dateTime)
        {
            return base.DoGetDateTime(iIndex, out dateTime);
        }

        // <summary>
        // Gets a decimal value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="decimalValue">The value for specified column.</param>
        //  <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetDecimal(int iIndex, out decimal decimalValue)
        {
            return base.DoGetDecimal(iIndex, out decimalValue);
        }

        // <summary>
        // Gets a double value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="doubleValue">The value for specified column.</param>
        //  <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetDouble(int iIndex, out double doubleValue)
        {
            return base.DoGetDouble(iIndex, out doubleValue);
        }

        public int GetFieldType(int iIndex, out int fileType)
        {
            return base.DoGetFieldType(iIndex, out fileType);
        }

        public int GetFieldType(int iIndex, out Type fileType)
        {
            return base.DoGetFieldType(iIndex, out fileType);
        }

        // <summary>
        // Gets a float value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="floatValue">The value for specified column.</param>
        //  <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetFloat(int iIndex, out float floatValue)
        {
            return base.DoGetFloat(iIndex, out floatValue);
        }

        // <summary>
        // Gets an integer value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="intValue">The value for specified column.</param>
        //  <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetInt(int iIndex, out int intValue)
        {
            return base.DoGetInt(iIndex, out intValue);
        }

        // <summary>
        // Gets a long value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="longValue">The value for specified column.</param>
        //  <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetLong(int iIndex, out long longValue)
        {
            return base.DoGetLong(iIndex, out longValue);
        }

        // <summary>
        // The name for the provided column number
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetName(int iIndex, out string name)
        {
            return base.DoGetName(iIndex, out name);
        }

        // <summary>
        // Gets the column ordinal, given the name of the column.
        // </summary>
        // <param name="name">Name of Column</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetOrdinal(String name, out int ordinal)
        {
            return base.DoGetOrdinal(name, out ordinal);
        }

        // <summary>
        // Gets a short value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="shortValue">The value for specified column.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetShort(int iIndex, out short shortValue)
        {
            return base.DoGetShort(iIndex, out shortValue);
        }

        // <summary>
        // Gets a string value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="stringValue">The value for specified column.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetString(int iIndex, out string stringValue)
        {
            return base.DoGetString(iIndex, out stringValue);
        }

        // <summary>
        // Gets the object value from a reader.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="objectValue">The value for specified column.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetValue(int iIndex, out object objectValue)
        {
            return base.DoGetValue(iIndex, out objectValue);
        }

        // <summary>
        // Gets a byte array value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="byts">The value for specified column.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE </summary>
        public int GetBytes(int iIndex, out byte[] byts)
        {
            return base.DoGetBytes(iIndex, out byts);
        }

        // <summary>
        // Gets a guid value.
        // </summary>
        // <param name="iIndex">A 0-based index to data.</param>
        // <param name="guidValue">The value for specified column.</param>
        //  <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetGuid(int iIndex, out Guid guidValue)
        {
            return base.DoGetGuid(iIndex, out guidValue);
        }

        // <summary>
        // Indicates whether the reader is closed.
        // </summary>
        // <param name="isClosed">Whether closed or not.</param>
        // <returns>
        // 0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int IsClosed(out bool isClosed)
        {
            return base.DoIsClosed(out isClosed);
        }

        // <summary>
        // Gets the last failure state.
        // </summary>
        // <param name="strErrorText">Error Text for last failure.</param>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int GetLastState(ref String strErrorText)
        {
            return base.DoGetLastState(ref strErrorText);
        }

        // <summary>
        // Closes reader.
        // </summary>
        // <returns>
        //  0 - succeeded
        // -1 - if unable to process
        // </returns>
        // <remarks>NOT THREAD SAFE</summary>
        public int Close()
        {
            return base.DoClose();
        }

        /// <summary>
        /// Builds one ColumnSchema per visible column, in schema table order; a reader that returns
        /// no schema table yields an empty list rather than null.
        /// </summary>
        protected override IList<IColumnSchema> GetColumnSchema(System.Data.IDataReader reader)
        {
            var columnSchemaCollection = new List<IColumnSchema>();
            var columnSchemaTable = reader.GetSchemaTable();
            // The null check sits in the loop condition so a missing schema table simply ends the
            // loop before any row is read.
            for (int i = 0; (columnSchemaTable != null) && (i < columnSchemaTable.Rows.Count); i++)
            {
                // Ignore columns which hide. Ex: ResultSet Table: Hide. They would cause a write control issue.
                DataColumn column = columnSchemaTable.Columns[SchemaTableColumn.ISHIDDEN];
                // A DBNull in the hidden flag converts to false, so that column is kept rather
                // than skipped.
                if (ConvertTo<bool>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal])) continue;

                //Get column's name
                column = columnSchemaTable.Columns[SchemaTableColumn.NAME];
                // Missing name or table values become null strings through ConvertTo, not empty
                // strings.
                string name = ConvertTo<string>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column's ordinal
                column = columnSchemaTable.Columns[SchemaTableColumn.ORDINAL];
                int number = ConvertTo<int>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column's size
                column = columnSchemaTable.Columns[SchemaTableColumn.SIZE];
                // A DBNull size converts to 0, which is then passed on as the length and into the
                // full type name.
                int size = ConvertTo<int>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column whether allowed for null
                column = columnSchemaTable.Columns[SchemaTableColumn.ALLOWDBNULL];
                bool allowNull = ConvertTo<bool>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column's tableName
                column = columnSchemaTable.Columns[SchemaTableColumn.TABLE];
                string table = ConvertTo<string>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column's dataType name
                column = columnSchemaTable.Columns[SchemaTableColumn.TYPENAME];
                string dataTypeName = ConvertTo<string>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column's precision
                column = columnSchemaTable.Columns[SchemaTableColumn.PRECISION];
                // Precision and scale are DBNull for non-numeric types and so become 0.
                int precision = ConvertTo<int>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column's scale
                column = columnSchemaTable.Columns[SchemaTableColumn.SCALE];
                int scale = ConvertTo<int>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column whether identity
                column = columnSchemaTable.Columns[SchemaTableColumn.ISIDENTITY];
                bool isIdentity = ConvertTo<bool>(columnSchemaTable.Rows[i].ItemArray[column.Ordinal]);

                //Get column's full datatype name
                string fullDataTypeName = _sqlHelper.GetFullDataTypeName(dataTypeName, size, precision, scale);

                // Comments are always empty and the default value is always null here, because the
                // schema table gives neither.
                columnSchemaCollection.Add(new ColumnSchema(number, name, table, dataTypeName, size, allowNull, string.Empty, null, precision, scale, isIdentity, fullDataTypeName));
            }

            return columnSchemaCollection;
        }

        /// <summary>
        /// Maps both null and DBNull to default(TValue), so the result is false, 0 or null
        /// depending on TValue, and ValueConvert never sees either.
        /// </summary>
        private TValue ConvertTo<TValue>(object value)
        {
            if (value == null || value == DBNull.Value) return default;

            return ValueConvert.Convert<TValue>(value);
        }

        /// <summary>
        /// Keys into the schema table columns; DataTable column lookup by name ignores case, so
        /// these lower-case names match the reader's own column names.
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
            public const string ISIDENTITY = "isidentity";
        }
    }
}
