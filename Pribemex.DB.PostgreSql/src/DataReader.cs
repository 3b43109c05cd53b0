/*
 * Copies every result set of a database IDataReader into memory during construction, then serves
 * the driver's status-code API from that copy. CreateEnumerator runs ReadData on each result;
 * ReadData builds a filtered column-schema list through GetColumnSchema and a DataTable of rows,
 * and the source reader is closed afterwards. NextResult advances the table list and the schema
 * list in lockstep. Read moves a row cursor within the current table, and the typed getters unbox
 * cells from CurrentRow through GetValue<TValue>. Errors come back as DBDriverConstants codes,
 * with messages passed to Failed, and a cell that failed to read keeps its error on the row until
 * that cell is requested.
 */
using Pribemex.DB.Base;
using System.Data;
using System.Text;

namespace Pribemex.DB.PostgreSql
{
    internal class DataReader : DataReaderBase, Pribemex.DB.Base.IDataReader
    {
        /// <summary>
        /// There is one DataTable and one schema list per result set, in the same order. Both
        /// enumerators are always moved together, so their Current values describe the same result.
        /// </summary>
        private readonly IEnumerator<DataTable> _tableEnumerator;
        private readonly IEnumerator<IList<IColumnSchema>> _columnSchemaEnumerator;

        public DataReader(IDbCommand command, System.Data.IDataReader reader, ISQLHelper sqlHelper)
            : base(command, reader, sqlHelper)
        {
            (_tableEnumerator, _columnSchemaEnumerator) = CreateEnumerator(reader);
            // Positions both enumerators on the first result so Read works immediately. The first
            // NextResult a caller makes therefore moves to the second result; the out flag is
            // ignored here.
            NextResult(out var hasNextResult);
        }

        /// <summary>
        /// CurrentRowIndex is -1 before the first Read of a result. CurrentRow is null until Read
        /// finds a row, and again once Read passes the last row.
        /// </summary>
        private int CurrentRowIndex { get; set; }
        private DataRow? CurrentRow { get; set; }

        /// <summary>
        /// List enumerators give null as Current after their end, which is how exhaustion is
        /// detected. Example: with two results, the constructor lands on the first, the next call
        /// on the second, and a third call returns FAILURE with hasNextResult false. The row cursor
        /// is reset in every case.
        /// </summary>
        public int NextResult(out bool hasNextResult)
        {
            CurrentRow = null;
            CurrentRowIndex = -1;
            _tableEnumerator.MoveNext();
            _columnSchemaEnumerator.MoveNext();

            if (_columnSchemaEnumerator.Current != null && _tableEnumerator.Current != null)
            {
                hasNextResult = true;
                return DBDriverConstants.SUCCESS;
            }

            hasNextResult = false;
            return DBDriverConstants.FAILURE;
        }
        /// <summary>
        /// Always returns SUCCESS; only canRead signals the end of the rows. Example: a 2-row table
        /// yields canRead true at index 0 and index 1, then false with CurrentRow null at index 2.
        /// </summary>
        public int Read(out bool canRead)
        {
            canRead = false;
            CurrentRow = null;
            if (_tableEnumerator.Current != null)
            {
                CurrentRowIndex++;
                if (_tableEnumerator.Current.Rows.Count > CurrentRowIndex)
                {
                    canRead = true;
                    CurrentRow = _tableEnumerator.Current.Rows[CurrentRowIndex];
                }
            }

            return DBDriverConstants.SUCCESS;
        }
        /// <summary>
        /// A row with a recorded read error reports not-null, so the caller goes on to a getter,
        /// and GetValue&lt;TValue&gt; then surfaces the stored error. Calling this before a
        /// successful Read hits a null CurrentRow; the exception is reported through Failed and
        /// FAILURE is returned.
        /// </summary>
        public int IsDBNull(int iIndex, out bool isDBNull)
        {
            try
            {
                isDBNull = CurrentRow!.HasErrors == false && CurrentRow.IsNull(iIndex);
                return DBDriverConstants.SUCCESS;
            }
            catch (Exception e)
            {
                Failed(e.Message);
            }

            isDBNull = false;
            return DBDriverConstants.FAILURE;
        }
        /// <summary>
        /// Reports 0 regardless of the command, since nothing about affected rows is kept from the
        /// source reader.
        /// </summary>
        public int RecordsAffected(out int recordsAffected)
        {
            recordsAffected = 0;
            return DBDriverConstants.SUCCESS;
        }
        /// <summary>
        /// Every typed getter delegates to GetValue&lt;TValue&gt;, which unboxes the stored cell
        /// with a plain cast and no conversion.
        /// </summary>
        public int GetBool(int iIndex, out bool boolValue)
        {
            return GetValue(iIndex, out boolValue);
        }
        public int GetByte(int iIndex, out byte byteValue)
        {
            return GetValue(iIndex, out byteValue);
        }
        public int GetChar(int iIndex, out char charValue)
        {
            return GetValue(iIndex, out charValue);
        }
        public int GetDateTime(int iIndex, out DateTime dateTime)
        {
            return GetValue(iIndex, out dateTime);
        }
        public int GetDecimal(int iIndex, out decimal decimalValue)
        {
            return GetValue(iIndex, out decimalValue);
        }
        public int GetDouble(int iIndex, out double doubleValue)
        {
            return GetValue(iIndex, out doubleValue);
        }
        public int GetFloat(int iIndex, out float floatValue)
        {
            return GetValue(iIndex, out floatValue);
        }
        public int GetInt(int iIndex, out int intValue)
        {
            return GetValue(iIndex, out intValue);
        }
        public int GetLong(int iIndex, out long longValue)
        {
            return GetValue(iIndex, out longValue);
        }
        public int GetShort(int iIndex, out short shortValue)
        {
            return GetValue(iIndex, out shortValue);
        }
        public int GetString(int iIndex, out string stringValue)
        {
            return GetValue(iIndex, out stringValue);
        }
        /// <summary>
        /// A null cell comes back as DBNull.Value here, because the cast to object accepts it.
        /// </summary>
        public int GetValue(int iIndex, out object objectValue)
        {
            return GetValue<object>(iIndex, out objectValue);
        }
        public int GetBytes(int iIndex, out byte[] byts)
        {
            return GetValue(iIndex, out byts);
        }
        public int GetGuid(int iIndex, out Guid guidValue)
        {
            return GetValue(iIndex, out guidValue);
        }
        /// <summary>
        /// Counts the schema list rather than the DataTable, so hidden columns and void-typed
        /// columns dropped by GetColumnSchema are left out. A current result set is expected.
        /// </summary>
        public int GetColumnCount(out int columnCount)
        {
            columnCount = _columnSchemaEnumerator.Current!.Count;
            return DBDriverConstants.SUCCESS;
        }
        /// <summary>
        /// columnIndex indexes the filtered schema list. Past the last result the out value stays
        /// null, yet SUCCESS is still returned.
        /// </summary>
        public int GetColumnSchema(int columnIndex, out IColumnSchema columnSchema)
        {
            columnSchema = null!;
            if (_columnSchemaEnumerator.Current != null)
            {
                columnSchema = _columnSchemaEnumerator.Current[columnIndex];
            }

            return DBDriverConstants.SUCCESS;
        }
        public int GetDataTypeName(int iIndex, out string dateTypeName)
        {
            dateTypeName = null!;
            if (_columnSchemaEnumerator.Current != null)
            {
                IColumnSchema schema = _columnSchemaEnumerator.Current[iIndex];
                dateTypeName = schema.GetDataType();
            }

            return DBDriverConstants.SUCCESS;
        }
        /// <summary>
        /// Returns the Caption, which keeps the original name even when CreateDataTable had to give
        /// the column a suffixed ColumnName.
        /// </summary>
        public int GetName(int iIndex, out string name)
        {
            if (_tableEnumerator.Current != null && _tableEnumerator.Current.Columns.Count > iIndex)
            {
                name = _tableEnumerator.Current.Columns[iIndex].Caption;
                return DBDriverConstants.SUCCESS;
            }

            name = null!;
            return DBDriverConstants.FAILURE;
        }
        /// <summary>
        /// byte[] columns map to the base class's _bytesType. Every other type maps to its
        /// TypeCode, so bit and interval columns, stored as string, give TypeCode.String.
        /// </summary>
        public int GetFieldType(int iIndex, out int fieldType)
        {
            if (_tableEnumerator.Current != null && _tableEnumerator.Current.Columns.Count > iIndex)
            {
                Type type = _tableEnumerator.Current.Columns[iIndex].DataType;
                if (type != null)
                {
                    fieldType = type == typeof(byte[]) ? (int)_bytesType : (int)Type.GetTypeCode(type);
                    return DBDriverConstants.SUCCESS;
                }
            }

            fieldType = 0;
            return DBDriverConstants.FAILURE;
        }
        /// <summary>
        /// Returns the DataTable column's type, which is string for bit and interval columns
        /// because CreateDataTable overrides it.
        /// </summary>
        public int GetFieldType(int iIndex, out Type fileType)
        {
            if (_tableEnumerator.Current != null && _tableEnumerator.Current.Columns.Count > iIndex)
            {
                fileType = _tableEnumerator.Current.Columns[iIndex].DataType;
                return DBDriverConstants.SUCCESS;
            }

            fileType = null!;
            return DBDriverConstants.FAILURE;
        }
        /// <summary>
        /// Looks up by the unique ColumnName. With two columns named "id", "id" finds the first and
        /// "id1" the second.
        /// </summary>
        public int GetOrdinal(string name, out int ordinal)
        {
            if (_tableEnumerator.Current != null && _tableEnumerator.Current.Columns.Contains(name))
            {
                ordinal = _tableEnumerator.Current.Columns[name]!.Ordinal;
                return DBDriverConstants.SUCCESS;
            }

            ordinal = 0;
            return DBDriverConstants.FAILURE;
        }
        /// <summary>
        /// Always reports closed, because CreateEnumerator closed the source reader before
        /// construction finished.
        /// </summary>
        public int IsClosed(out bool isClosed)
        {
            isClosed = true;
            return DBDriverConstants.SUCCESS;
        }
        public int GetLastState(ref string strErrorText)
        {
            return DoGetLastState(ref strErrorText);
        }
        /// <summary>
        /// Releases the enumerators and resets the row cursor. The source reader needs no closing
        /// here because it was closed during construction.
        /// </summary>
        public int Close()
        {
            _tableEnumerator.Dispose();
            _columnSchemaEnumerator.Dispose();
            CurrentRow = null;
            CurrentRowIndex = -1;
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Keys that GetColumnSchema uses to find columns in the schema table returned by
        /// GetSchemaTable.
        /// </summary>
        class SchemaTableColumn
        {
            /// <summary>
            /// The size of the column (-1 when not supported).
            /// </summary>
            public const string SIZE = "columnsize";
            /// <summary>
            /// The name of the column.
            /// </summary>
            public const string NAME = "columnname";
            /// <summary>
            /// The name of DB table containing the column.
            /// </summary>
            public const string TABLE = "basetablename";
            /// <summary>
            /// The ordinal of the column in the result set.
            /// </summary>
            public const string ORDINAL = "columnordinal";
            /// <summary>
            /// Value indicating whether the column is hidden. 
            /// </summary>
            public const string ISHIDDEN = "ishidden";
            /// <summary>
            /// The name of the column's data type.
            /// </summary>
            public const string TYPENAME = "datatypename";
            /// <summary>
            /// Value indicating whether null values are allowed in this column.
            /// </summary>
            public const string ALLOWDBNULL = "allowdbnull";
            /// <summary>
            /// The precision (when applicable) of a numeric column, null if unknown.
            /// </summary>
            public const string PRECISION = "numericprecision";
            /// <summary>
            /// The scale (when applicable) of a numeric column, -1 if unknown.
            /// </summary>
            public const string SCALE = "numericscale";
            /// <summary>
            /// Value indicating whether the column is an identity column.
            /// </summary>
            public const string ISIDENTITY = "isidentity";           
            /// <summary>
            /// .NET framework type of the data in the column.
            /// </summary>
            public const string DATATYPE = "datatype";
        }

        /// <summary>
        /// Turns each schema-table row into an IColumnSchema. Hidden columns and columns of the
        /// void type are skipped, so the list can be shorter than the row's field count. A null
        /// schema table gives an empty list.
        /// </summary>
        protected override IList<IColumnSchema> GetColumnSchema(System.Data.IDataReader reader)
        {
            List<IColumnSchema> result = new();
            DataTable? schemaTable = reader.GetSchemaTable();
            for (int i = 0; schemaTable != null && i < schemaTable.Rows.Count; i++)
            {
                DataColumn columnIsHidden = schemaTable.Columns[SchemaTableColumn.ISHIDDEN];
                if (ConvertTo<bool>(schemaTable.Rows[i].ItemArray[columnIsHidden.Ordinal]) == false)
                {
                    DataColumn columnName = schemaTable.Columns[SchemaTableColumn.NAME];
                    string name = ConvertTo<string>(schemaTable.Rows[i].ItemArray[columnName.Ordinal]);

                    DataColumn columnIndex = schemaTable.Columns[SchemaTableColumn.ORDINAL];
                    int index = ConvertTo<int>(schemaTable.Rows[i].ItemArray[columnIndex.Ordinal])!;

                    DataColumn columnAllowNull = schemaTable.Columns[SchemaTableColumn.ALLOWDBNULL];
                    bool allowNull = ConvertTo<bool>(schemaTable.Rows[i].ItemArray[columnAllowNull.Ordinal])!;

                    DataColumn columnTable = schemaTable.Columns[SchemaTableColumn.TABLE];
                    string tableName = ConvertTo<string>(schemaTable.Rows[i].ItemArray[columnTable.Ordinal]);

                    // The type name is taken from the reader by position i, with any parenthesised
                    // arguments removed. For example, "character varying(20)" becomes "character
                    // varying", so the checks below compare base names.
                    string typeName = RebuildDataTypeName(reader.GetDataTypeName(i))!;

                    DataColumn columnPrecision = schemaTable.Columns[SchemaTableColumn.PRECISION];
                    // A null precision or scale converts to 0. For numeric, GetPrecision turns 0
                    // and 0 into 29 and 6.
                    int precision0 = ConvertTo<int>(schemaTable.Rows[i].ItemArray[columnPrecision.Ordinal])!;

                    DataColumn columnScale = schemaTable.Columns[SchemaTableColumn.SCALE];
                    int scale0 = ConvertTo<int>(schemaTable.Rows[i].ItemArray[columnScale.Ordinal])!;

                    (int precision, int scale) = GetPrecision(typeName, precision0, scale0);

                    DataColumn columnSize = schemaTable.Columns[SchemaTableColumn.SIZE];
                    var size0 = ConvertTo<int>(schemaTable.Rows[i].ItemArray[columnSize.Ordinal])!;
                    // Sizes of 0 or less for character, xml and bit types become 32766.
                    var size = GetSize(typeName, size0);

                    DataColumn columnIdentity = schemaTable.Columns[SchemaTableColumn.ISIDENTITY];
                    bool columnIsIdentity = ConvertTo<bool>(schemaTable.Rows[i].ItemArray[columnIdentity.Ordinal])!;

                    DataColumn columnDataType = schemaTable.Columns[SchemaTableColumn.DATATYPE];

                    // A char column with unknown size (-1) whose .NET type is char is given size
                    // 1.
                    if ("char".Equals(typeName) && size == -1)
                    {
                        if (schemaTable.Rows[i].ItemArray[columnDataType.Ordinal] is Type t0 && t0 == typeof(char))
                            size = 1;
                    }

                    if (PGSqlDBTypeEntityCollection.VoidTypeName.Equals(typeName, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    // The full type name is built by the SQL helper from the adjusted size,
                    // precision and scale, not from the raw schema values.
                    string fullDataTypeName = _sqlHelper.GetFullDataTypeName(typeName, size, precision, scale);
                    result.Add(ColumnSchema.Create(index, name, tableName, typeName, size, 
                        allowNull, string.Empty, null


                        , precision, scale, columnIsIdentity, fullDataTypeName));
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the first result unconditionally, then one more each time NextResult is true, so
        /// there is always at least one table, possibly empty. The finally closes the source reader
        /// even if a read throws; the exception then propagates out of the constructor.
        /// </summary>
        private (IEnumerator<DataTable> tableEnumerator, IEnumerator<IList<IColumnSchema>> schemaEnumerator)
            CreateEnumerator(System.Data.IDataReader reader)
        {
            List<DataTable> tables = new();
            List<IList<IColumnSchema>> schemas = new();
            try
            {
                var result = ReadData(reader);
                tables.Add(result.DataTable);
                schemas.Add(result.ColumnSchema);

                while (reader.NextResult())
                {
                    var result2 = ReadData(reader);
                    tables.Add(result2.DataTable);
                    schemas.Add(result2.ColumnSchema);
                }
            }
            finally
            {
                reader.Close();
            }

            return (tables.GetEnumerator(), schemas.GetEnumerator());
        }

        /// <summary>
        /// Builds the schema and an empty table for the reader's current result, then copies every
        /// row into that table.
        /// </summary>
        private ReadResult ReadData(System.Data.IDataReader reader)
        {
            IList<IColumnSchema> columnSchema = GetColumnSchema(reader);
            DataTable table = CreateDataTable(reader);
            while (reader.Read())
            {
                DataRow row = table.NewRow();
                // The row is added before its cells are filled, so a row with failing cells still
                // appears in the table.
                table.Rows.Add(row);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    try
                    {
                        string typeName = reader.GetDataTypeName(i);
                        if (!string.IsNullOrWhiteSpace(typeName))
                        {
                            // Types whose name starts with "bit" are stored as 0/1 text and
                            // interval as formatted text, matching the string columns
                            // CreateDataTable made for them.
                            if (typeName.StartsWith("bit"))
                            {
                                row[i] = GetBitValue(i);
                            }
                            else if("interval".Equals(typeName, StringComparison.OrdinalIgnoreCase))
                            {
                                row[i] = GetIntervalValue(i);
                            }
                            else
                            {
                                row[i] = reader.GetValue(i);
                            }
                        }
                        else
                        {
                            row[i] = reader.GetValue(i);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing cell does not stop the read. Its message, with the column name
                        // in parentheses, is stored on the row and on that column, and
                        // GetValue<TValue> later rethrows it for that cell.
                        string columnName = reader.GetName(i);
                        string errMessage = e.Message + "(" + columnName + ")";
                        row.RowError = errMessage;
                        row.SetColumnError(i, errMessage);
                    }
                }
            }

            // Succeed is always true and the message empty, because failures are kept per row
            // instead.
            return new ReadResult(true, string.Empty, columnSchema, table);
        }

        private DataTable CreateDataTable(System.Data.IDataReader reader)
        {
            DataTable result = new();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string originalColumnName = reader.GetName(i);

                // Repeated result names need distinct ColumnNames in a DataTable. The Caption
                // keeps the original name for GetName.
                string columnName = GenerateColumnName(result, originalColumnName);

                var column = result.Columns.Add();
                column.Caption = originalColumnName;
                column.ColumnName = columnName;
                column.DataType = reader.GetFieldType(i);

                var typeName = reader.GetDataTypeName(i);

                if(!string.IsNullOrWhiteSpace(typeName))
                {
                    // These columns hold the strings produced by GetBitValue and GetIntervalValue,
                    // so their declared type must be string.
                    if (typeName.StartsWith("bit") || "interval".Equals(typeName, StringComparison.OrdinalIgnoreCase))
                    {
                        column.DataType = typeof(string);
                    }
                    else if(column.DataType == typeof(DateTime) && typeName.EndsWith("with time zone"))
                    {
                        // Timestamps with time zone are marked Utc, so the DataTable stores their
                        // DateTime values as UTC.
                        column.DateTimeMode = DataSetDateTime.Utc;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Appends a counter until the name is free. Example: a third "id" tries "id1", which is
        /// taken, and ends as "id2".
        /// </summary>
        private string GenerateColumnName(DataTable dataTable,  string columnName)
        {
            int i = 1;
            var result = columnName;
            while(dataTable.Columns.Contains(result))
            {
                result = $"{columnName}{i}";
                i++;
            }

            return result;
        }

        /// <summary>
        /// Null and DBNull become default(TValue); for example, a missing precision becomes 0,
        /// which GetPrecision treats as unknown.
        /// </summary>
        private TValue? ConvertTo<TValue>(object? value)
        {
            if (value == null || value == DBNull.Value)
            {
                return default;
            }

            return ValueConvert.Convert<TValue>(value);
        }

        /// <summary>
        /// A recorded column error is rethrown so it reaches Failed. Example: a cell holding a
        /// boxed long read through GetInt fails the unboxing cast and returns FAILURE.
        /// </summary>
        private int GetValue<TValue>(int index, out TValue? value)
        {
            try
            {
                if (CurrentRow!.HasErrors)
                {
                    string error = CurrentRow.GetColumnError(index);
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        throw new Exception(error);
                    }
                }

                value = (TValue)CurrentRow[index];
                return DBDriverConstants.SUCCESS;
            }
            catch (Exception e)
            {
                Failed(e.Message);
            }
            
            value = default;
            return DBDriverConstants.FAILURE;
        }

        private string GetBitValue(int index)
        {
            // Reads from the base class's _reader field, not from a reader parameter.
            return ToBitString(_reader.GetValue(index))!;
        }

        /// <summary>
        /// Only an NpgsqlDataReader is handled; any other reader gives null. The result is text
        /// built from months, days and Time, where Time is in microseconds.
        /// </summary>
        private string GetIntervalValue(int index)
        {
            var npgSqlReader = _reader as Npgsql.NpgsqlDataReader;
            if (npgSqlReader != null)
            {
                if (npgSqlReader.IsDBNull(index))
                {
                    return null!;
                }
                var interval = npgSqlReader.GetFieldValue<NpgsqlTypes.NpgsqlInterval>(index);

                int years = 0, months = 0;
                // Months are split into years and months. Example: 14 gives 1 year and 2 months;
                // -14 gives -1 and -2, since C# division truncates toward zero.
                if(interval.Months != 0)
                {
                    years = interval.Months / 12;
                    months = interval.Months % 12;
                }
                var s = new StringBuilder();
                if(years != 0)
                {
                    var s0 = years > 1 || years < -1 ? "years" : "year";
                    s.Append($"{years} {s0} ");
                }
                if(months != 0)
                {
                    var s0 = months > 1 || months < -1 ? "mons" : "mon";
                    s.Append($"{months} {s0} ");
                }
                if (interval.Days != 0)
                {
                    var s0 = interval.Days > 1 || interval.Days < -1 ? "days" : "day";
                    s.Append($"{interval.Days} {s0} ");
                }
                // Example: Months 14, Days 3 and Time 5,400,000,000 give "1 year 2 mons 3 days
                // 01:30:00". When Time is 0, a trailing space remains, and an all-zero interval
                // gives an empty string.
                if(interval.Time != 0)
                {
                    s.Append(TimeSpan.FromMicroseconds(interval.Time).ToString());
                }

                return s.ToString();
            }

            return null!;
        }

        /// <summary>
        /// Only character, xml and bit type names with a size of 0 or less are replaced by 32766.
        /// Example: "text" with size -1 stays -1.
        /// </summary>
        private int GetSize(string typeName, int originalSize)
        {
            if (!string.IsNullOrWhiteSpace(typeName))
            {
                int maxSize = 32766;
                if (originalSize <= 0 && typeName.StartsWith("character", StringComparison.OrdinalIgnoreCase))
                {
                    return maxSize;
                }
                else if (originalSize <= 0 && typeName.Equals("xml", StringComparison.OrdinalIgnoreCase))
                {
                    return maxSize;
                }
                else if (originalSize <= 0 && typeName.StartsWith("bit", StringComparison.OrdinalIgnoreCase))
                {
                    return maxSize;
                }
            }

            return originalSize;
        }

        /// <summary>
        /// A numeric column with neither precision nor scale is given 29 and 6; any numeric with a
        /// positive precision or scale keeps its values.
        /// </summary>
        private (int precision, int scale) GetPrecision(string typeName, int precision, int scale)
        {
            if("numeric".Equals(typeName, StringComparison.OrdinalIgnoreCase) && (precision <= 0 && scale <= 0))
            {
                return (29, 6);
            }

            return (precision, scale);
        }

        /// <summary>
        /// Removes the first "(" through the last ")". Example: "timestamp(3) with time zone"
        /// becomes "timestamp with time zone". A name that starts with "(" is left as is because s
        /// must be above 0.
        /// </summary>
        private string? RebuildDataTypeName(string typeName)
        {
            if(string.IsNullOrWhiteSpace(typeName))
            {
                return typeName;
            }

            int s = typeName.IndexOf('(');
            int e = typeName.LastIndexOf(')');
            if(s > 0 && e > s)
            {
                if(e == typeName.Length-1)
                {
                    return typeName.Substring(0, s);
                }
                else
                {
                    return typeName.Remove(s, e - s + 1);
                }
            }

            return typeName;
        }

        /// <summary>
        /// A bool becomes "1" or "0". A BitArray becomes one digit per bit starting at index 0; for
        /// example, true, false, true gives "101". Any other value uses ToString.
        /// </summary>
        internal static string? ToBitString(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            if (value is bool v)
            {
                return v ? "1" : "0";
            }
            else if (value is System.Collections.BitArray array)
            {
                var sb = new StringBuilder();
                for (int i = 0; i < array.Count; i++)
                {
                    _ = sb.Append(array[i] ? "1" : 0);
                }
                return sb.ToString();
            }

            return value.ToString();
        }

        /// <summary>
        /// Holds the schema list and table that ReadData built for one result set.
        /// </summary>
        class ReadResult
        {
            public ReadResult(bool succeed, string message,
                IList<IColumnSchema> columnSchema, DataTable dataTable)
            {
                Succeed = succeed;
                Message = message;
                DataTable = dataTable;
                ColumnSchema = columnSchema;
            }

            public bool Succeed { get; }

            public string Message { get; }

            public DataTable DataTable { get; }

            public IList<IColumnSchema> ColumnSchema { get; }
        }
    }
}
