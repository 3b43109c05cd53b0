/*
 * Wraps a data reader so that every operation returns an int status and hands its value back
 * through an out parameter. All public methods except the column-schema builder forward to the
 * matching Do method inherited from DataReaderBase. GetColumnSchema overrides a base hook: it
 * walks the rows of the reader's schema table and turns each into a ColumnSchema. The full type
 * name comes from the helper, and null or DBNull cells become default values through ConvertTo.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using Pribemex.DB.Base;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.Odbc.Standard
{
    /// <summary>
    /// Generic-driver reader. The typed getters return a status code and put the value in the out
    /// parameter.
    /// </summary>
    internal class DataReader : DataReaderBase, IDataReader
    {
        /// <summary>
        /// These are the lowercase names of the GetSchemaTable columns, looked up through
        /// DataColumnCollection, which matches names without regard to case.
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
            /// <summary>
            /// This key reads the auto-increment flag of the schema table, and its value becomes
            /// the identity argument of each ColumnSchema.
            /// </summary>
            public const string ISIDENTITY = "isautoincrement";
        }

        /// <summary>
        /// All three arguments go to the base class, and this class declares no fields of its own.
        /// </summary>
        public DataReader(IDbCommand command, System.Data.IDataReader reader, ISQLHelper sqlHelper)
            : base(command, reader, sqlHelper)
        {
        }

        /// <summary>
        /// Like every getter below, this only forwards, so the status code and the out value are
        /// whatever DoNextResult produces.
        /// </summary>
        public int NextResult(out bool hasNextResult)
        {
            return DoNextResult(out hasNextResult);
        }

        public int Read(out bool canRead)
        {
            return DoRead(out canRead);
        }

        public int IsDBNull(int iIndex, out bool isDBNull)
        {
            return DoIsDBNull(iIndex, out isDBNull);
        }

        public int RecordsAffected(out int recordsAffected)
        {
            return DoRecordsAffected(out recordsAffected);
        }

        public int GetBool(int iIndex, out bool boolValue)
        {
            return DoGetBool(iIndex, out boolValue);
        }

        public int GetByte(int iIndex, out byte byteValue)
        {
            return DoGetByte(iIndex, out byteValue);
        }

        public int GetChar(int iIndex, out char charValue)
        {
            return DoGetChar(iIndex, out charValue);
        }

        public int GetColumnCount(out int columnCount)
        {
            return DoGetColumnCount(out columnCount);
        }

        public int GetColumnSchema(int columnIndex, out IColumnSchema columnSchema)
        {
            return DoGetColumnSchema(columnIndex, out columnSchema);
        }

        public int GetDataTypeName(int iIndex, out string dateTypeName)
        {
            return DoGetDataTypeName(iIndex, out dateTypeName);
        }

        public int GetDateTime(int iIndex, out DateTime dateTime)
        {
            return DoGetDateTime(iIndex, out dateTime);
        }

        public int GetDecimal(int iIndex, out decimal decimalValue)
        {
            return DoGetDecimal(iIndex, out decimalValue);
        }

        public int GetDouble(int iIndex, out double doubleValue)
        {
            return DoGetDouble(iIndex, out doubleValue);
        }

        /// <summary>
        /// This overload reports the field type as an int and the next one as a Type. The out
        /// parameter's type picks which DoGetFieldType overload runs.
        /// </summary>
        public int GetFieldType(int iIndex, out int fileType)
        {
            return DoGetFieldType(iIndex, out fileType);
        }

        public int GetFieldType(int iIndex, out Type fileType)
        {
            return DoGetFieldType(iIndex, out fileType);
        }

        public int GetFloat(int iIndex, out float floatValue)
        {
            return DoGetFloat(iIndex, out floatValue);
        }

        public int GetInt(int iIndex, out int intValue)
        {
            return DoGetInt(iIndex, out intValue);
        }

        public int GetLong(int iIndex, out long longValue)
        {
            return DoGetLong(iIndex, out longValue);
        }

        public int GetName(int iIndex, out string name)
        {
            return DoGetName(iIndex, out name);
        }

        public int GetOrdinal(string name, out int ordinal)
        {
            return DoGetOrdinal(name, out ordinal);
        }

        public int GetShort(int iIndex, out short shortValue)
        {
            return DoGetShort(iIndex, out shortValue);
        }

        public int GetString(int iIndex, out string stringValue)
        {
            return DoGetString(iIndex, out stringValue);
        }

        public int GetValue(int iIndex, out object objectValue)
        {
            return DoGetValue(iIndex, out objectValue);
        }

        public int GetBytes(int iIndex, out byte[] byts)
        {
            return DoGetBytes(iIndex, out byts);
        }

        public int GetGuid(int iIndex, out Guid guidValue)
        {
            return DoGetGuid(iIndex, out guidValue);
        }

        public int IsClosed(out bool isClosed)
        {
            return DoIsClosed(out isClosed);
        }

        /// <summary>
        /// The text is passed by ref rather than out, so the caller must assign the string before
        /// calling.
        /// </summary>
        public int GetLastState(ref string strErrorText)
        {
            return DoGetLastState(ref strErrorText);
        }

        public int Close()
        {
            return DoClose();
        }

        /// <summary>
        /// This builds one ColumnSchema per schema-table row. If the reader has no schema table,
        /// the list is empty. If one of the named columns is missing, the null-forgiving access
        /// throws.
        /// </summary>
        protected override IList<IColumnSchema> GetColumnSchema(System.Data.IDataReader reader)
        {
            // The list starts empty, so a reader without a schema table yields an empty list
            // rather than null.
            List<IColumnSchema> list = new List<IColumnSchema>();
            #region Get column information from the schema table
            // GetSchemaTable may return null. The loop condition then compares i with a null int?,
            // which is false, so the body never runs.
            var schemaTable = reader.GetSchemaTable();
            for (var i = 0; i < schemaTable?.Rows.Count; i++)
            {
                // The column lookup is repeated for every row, even though its result is the same
                // each time.
                var column = schemaTable.Columns[SchemaTableColumn.NAME];
                string strName = this.ConvertTo<string>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                column = schemaTable.Columns[SchemaTableColumn.ORDINAL];
                // This ordinal becomes the column number in ColumnSchema. A null or DBNull cell
                // gives 0 through ConvertTo.
                int iNumber = this.ConvertTo<int>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                column = schemaTable.Columns[SchemaTableColumn.SIZE];
                // The size serves both as the column length and as an input to
                // GetFullDataTypeName.
                int iLength = this.ConvertTo<int>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                column = schemaTable.Columns[SchemaTableColumn.ALLOWDBNULL];
                bool bNullable = this.ConvertTo<bool>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                column = schemaTable.Columns[SchemaTableColumn.TABLE];
                string strTable = this.ConvertTo<string>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                // The type name is taken from the reader by row index, which assumes that schema
                // rows follow column order.
                string strDataType = reader.GetDataTypeName(i);

                // Precision and scale fall back to 0 when the cell is null or DBNull, and that 0
                // is what reaches GetFullDataTypeName.
                column = schemaTable.Columns[SchemaTableColumn.PRECISION];
                int precision = this.ConvertTo<int>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                column = schemaTable.Columns[SchemaTableColumn.SCALE];
                int scale = this.ConvertTo<int>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                column = schemaTable.Columns[SchemaTableColumn.ISIDENTITY];
                bool isIdentity = this.ConvertTo<bool>(schemaTable.Rows[i].ItemArray[column!.Ordinal]);

                // The helper combines the type name from the reader with the length, precision and
                // scale read from this row.
                var fullDataTypeName = _sqlHelper.GetFullDataTypeName(strDataType, iLength, precision, scale);
                // The generic driver has no column comments or defaults, so they are passed as
                // empty and null.
                list.Add(new ColumnSchema(iNumber, strName, strTable, strDataType, iLength, bNullable, string.Empty, null, precision, scale, isIdentity, fullDataTypeName));
            }
            #endregion
            // Entries keep the order of the schema-table rows.
            return list;
        }

        /// <summary>
        /// Null or DBNull becomes default(TValue), for example 0 for int or false for bool.
        /// </summary>
        private TValue? ConvertTo<TValue>(object value)
        {
            // DBNull.Value is a single shared instance, so a reference comparison finds it. Both
            // cases return default, for example null for string.
            if (value == null || value == DBNull.Value)
            {
                return default;
            }

            // Every other value is passed as is to ValueConvert.Convert for TValue.
            return ValueConvert.Convert<TValue>(value);
        }
    }
}
