/*
 * Builds a DDL script for one table from schema metadata and runs simple queries through the
 * database driver. The constructor pulls an SQL helper, a table schema and a metadata type schema
 * from the driver. DoGetTableScript asks the table schema for columns, primary keys, foreign keys
 * and indexes. It hands each piece to an abstract Do...Script method that a subclass writes for
 * its own SQL dialect. Column lists are delimited through the SQL helper and joined with commas
 * before they reach those methods, and each key or index statement is followed by the helper's
 * statement terminator. The query helpers open a reader, drain it row by row and close it in a
 * finally block.
 */
using System.Collections.Generic;
using System.Text;

namespace Pribemex.DB.Base
{
    public abstract class TableManagerBase
    {
        protected readonly IDBDriver _dbDriver;
        /// <summary>
        /// These are filled through out parameters in the constructor, so they are readonly yet
        /// supplied by the driver rather than created here.
        /// </summary>
        protected readonly ISQLHelper _sqlHelper;
        protected readonly ITableSchema _tableSchema;
        private readonly IMetadataTypeSchema _metadataType;

        /// <summary>
        /// The driver must be non-null because it is dereferenced at once; the three lookups run
        /// only here, so every later method reuses the same helper and schema objects.
        /// </summary>
        public TableManagerBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _dbDriver.GetSQLHelper(out _sqlHelper);
            _dbDriver.GetTableSchema(out _tableSchema);
            _dbDriver.GetMetadataTypeSchema(out _metadataType);
        }

        /// <summary>
        /// Columns arrives as delimited names joined by a bare comma, and the caller appends the
        /// helper's statement terminator and a line break after the returned text.
        /// </summary>
        protected abstract string DoGetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered);

        /// <summary>
        /// Columns lists the referencing columns, delimited and joined with commas; the referenced
        /// table comes as a separate owner and name.
        /// </summary>
        protected abstract string DoGetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableCols);

        /// <summary>
        /// Each entry in columns already carries an " ASC" or " DESC" suffix, and ascending repeats
        /// the index-level direction that chose those suffixes.
        /// </summary>
        protected abstract string DoGetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered);

        /// <summary>
        /// DoExistTable treats any returned first row as proof that the table exists and no row as
        /// its absence.
        /// </summary>
        protected abstract string DoGetCheckTableScript(string strOwner, string strTable);

        /// <summary>
        /// Sections go in the order table, primary keys, foreign keys, indexes, so keys and indexes
        /// follow the table they refer to; each section is added with AppendLine, so an empty
        /// section still leaves a blank line.
        /// </summary>
        public string DoGetTableScript(string strOwner, string strTable)
        {
            var scripts = new StringBuilder();
            scripts.AppendLine(GetCreateTableScript(strOwner, strTable));
            scripts.AppendLine(GetCreatePrimaryKeyScript(strOwner, strTable));
            scripts.AppendLine(GetCreateForeignKeyScript(strOwner, strTable));
            scripts.AppendLine(GetCreateIndexScript(strOwner, strTable));
            return scripts.ToString();
        }

        /// <summary>
        /// bExists stays false unless the query succeeds and its first Read returns SUCCESS with
        /// data. The driver result is returned unchanged, so a failed query and a missing table
        /// both give false but differ in the result's DB code.
        /// </summary>
        public ISQLResult DoExistTable(string strOwner, string strTable, out bool bExists)
        {
            bExists = false;
            string scriptText = DoGetCheckTableScript(strOwner, strTable);
            var ret = _dbDriver.ExecuteQuery(scriptText, DBDriverCommandBehavior.DEFAULT, null, out var dataReader);
            if (ret.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    // Only the first row is examined; any further rows are never read.
                    int retCode = dataReader.Read(out var hasData);
                    bExists = retCode == DBDriverConstants.SUCCESS && hasData;
                }
                finally
                {
                    // Runs even if Read throws, so once the query has succeeded the reader is
                    // closed on every path.
                    dataReader.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// If the SQL helper has no identity query (null, empty or whitespace), this returns a
        /// SUCCESS result with zero and that script without touching the database, and value stays
        /// null. Otherwise value takes column 0 of each row read; a database null leaves the
        /// previous value, so with several rows the last non-null one wins.
        /// </summary>
        public ISQLResult DoGetIdentityValue(out object value)
        {
            value = null;
            string getScript = _sqlHelper.GetIdentitySegment();
            if (string.IsNullOrWhiteSpace(getScript))
            {
                return new SQLResultBase(DBDriverConstants.SUCCESS, 0, getScript, string.Empty);
            }

            // A lambda cannot capture an out parameter, so the row value goes through this local
            // and is copied to value afterwards.
            object tmpValue = null;
            var ret = ExecuteSql(getScript, reader =>
            {
                reader.IsDBNull(0, out var isNull);
                if (!isNull)
                {
                    reader.GetValue(0, out tmpValue);
                }
            });

            value = tmpValue;
            return ret;
        }

        /// <summary>
        /// The callback runs once per row while Read returns SUCCESS with data, and not at all when
        /// the query fails. The reader is closed in finally, and the driver result is returned so
        /// callers can check its code.
        /// </summary>
        protected ISQLResult ExecuteSql(string sqlText, System.Action<IDataReader> readData)
        {
            var ret = _dbDriver.ExecuteQuery(sqlText, DBDriverCommandBehavior.DEFAULT, null, out var dataReader);
            if (ret.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    while (dataReader.Read(out var hasData) == DBDriverConstants.SUCCESS && hasData)
                    {
                        readData(dataReader);
                    }
                }
                finally
                {
                    dataReader.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Factory for the dialect's table description used by GetCreateTableScript; its ToString
        /// output becomes the CREATE TABLE text.
        /// </summary>
        public abstract ITableInfo NewTableInfo();

        protected string DelimitIdentifier(string strName)
        {
            return _sqlHelper.DelimitIdentifierAccordingDBParam(strName);
        }

        /// <summary>
        /// Maps the schema's nullable flag: "Y" or "y" gives NULL, "N" or "n" gives NOT NULL, and
        /// null, blank or any other text gives an empty string, so a caller can append the result
        /// and get no clause at all.
        /// </summary>
        protected string GetNullableLiteral(string nullable)
        {
            if (string.IsNullOrWhiteSpace(nullable))
            {
                return string.Empty;
            }

            if ("Y".Equals(nullable, System.StringComparison.OrdinalIgnoreCase))
            {
                return "NULL";
            }
            else if ("N".Equals(nullable, System.StringComparison.OrdinalIgnoreCase))
            {
                return "NOT NULL";
            }
            else
            {
                return string.Empty;
            }
        }

        protected string GetFullDatatypeName(string dataType, int length, int scale)
        {
            return _sqlHelper.GetFullDataTypeName(dataType, length, length, scale);
        }

        /// <summary>
        /// Columns are added in schema order from 0 to count minus one, so the generated column
        /// order matches the table schema. A table with zero columns still yields whatever ToString
        /// gives for an empty table info.
        /// </summary>
        private string GetCreateTableScript(string strOwner, string strTable)
        {
            int columnCount = _tableSchema.GetColumnCount(strOwner, strTable);
            var tableInfo = NewTableInfo();
            tableInfo.SetOwner(strOwner);
            tableInfo.SetName(strTable);
            for (int index = 0; index < columnCount; index++)
            {
                var columnInfo = _tableSchema.GetColumnInfo(strOwner, strTable, index);
                tableInfo.AddColumn(columnInfo);
            }

            return tableInfo.ToString();
        }

        /// <summary>
        /// Emits one statement per primary key entry. For a key over columns id and code, the
        /// columns argument is the two delimited names joined by a comma, and each statement gets
        /// the helper's terminator and a line break.
        /// </summary>
        private string GetCreatePrimaryKeyScript(string strOwner, string strTable)
        {
            var primaryKeyScripts = new StringBuilder();
            int key = _tableSchema.GetPrimaryKeyCount(strOwner, strTable);
            for (int keyIndex = 0; keyIndex < key; keyIndex++)
            {
                var pkInfo = _tableSchema.GetPrimaryKeyInfo(strOwner, strTable, keyIndex);
                int iColumnCount = pkInfo.GetColumnCount();
                var columns = new List<string>();
                for (int i = 0; i < iColumnCount; i++)
                {
                    columns.Add(DelimitIdentifier(pkInfo.GetColumnName(i)));
                }

                string script = DoGetCreatePrimaryKeyScript(strOwner, strTable, pkInfo.GetName(), string.Join( ',' ,columns), pkInfo.GetClustered());
                primaryKeyScripts.Append(script);
                primaryKeyScripts.AppendLine(_sqlHelper.GetStatementTerminator());
            }

            return primaryKeyScripts.ToString();
        }

        /// <summary>
        /// Follows the same pattern as the primary keys, one statement per foreign key, passing the
        /// referenced table's owner and name from the key info.
        /// </summary>
        private string GetCreateForeignKeyScript(string strOwner, string strTable)
        {
            var foreignKeyScripts = new StringBuilder();
            int key = _tableSchema.GetForeignKeyCount(strOwner, strTable);
            for (int keyIndex = 0; keyIndex < key; keyIndex++)
            {
                var fkInfo = _tableSchema.GetForeignKeyInfo(strOwner, strTable, keyIndex);
                int iColumnCount = fkInfo.GetColumnCount();
                var columns = new List<string>();
                for (int i = 0; i < iColumnCount; i++)
                {
                    columns.Add(DelimitIdentifier(fkInfo.GetColumnName(i)));
                }
               
                string script = DoGetCreateForeignKeyScript(strOwner, strTable, fkInfo.GetName(), string.Join( ',', columns), fkInfo.GetPkTableOwner(), fkInfo.GetPkTableName(), string.Empty);
                foreignKeyScripts.Append(script);
                foreignKeyScripts.AppendLine(_sqlHelper.GetStatementTerminator());
            }

            return foreignKeyScripts.ToString();
        }

        private string GetCreateIndexScript(string strOwner, string strTable)
        {
            var indexScripts = new StringBuilder();
            int index = _tableSchema.GetIndexCount(strOwner, strTable);
            for (int indexIndex = 0; indexIndex < index; indexIndex++)
            {
                var indexInfo = _tableSchema.GetIndexInfo(strOwner, strTable, indexIndex);
                int iColumnCount = indexInfo.GetColumnCount();
                // Entries that back the primary key are skipped because the primary key section
                // already creates them; entries with no columns are skipped because they would
                // give an empty column list.
                if (!indexInfo.IsPrimaryKeyEntry() && iColumnCount >= 1)
                {
                    var columns = new List<string>();
                    for (int i = 0; i < iColumnCount; i++)
                    {
                        // The direction comes from the index as a whole, so every column of one
                        // index gets the same suffix; a descending index on a and b yields both
                        // delimited names, each followed by " DESC".
                        columns.Add(DelimitIdentifier(indexInfo.GetColumnName(i)) + (indexInfo.GetAscending() ? " ASC" : " DESC"));
                    }
        
                    string script = DoGetCreateIndexScript(strOwner, strTable, indexInfo.GetName(), string.Join( ',', columns), indexInfo.GetUnique(), indexInfo.GetAscending(), indexInfo.GetClustered());
                    indexScripts.Append(script);
                    indexScripts.AppendLine(_sqlHelper.GetStatementTerminator());
                }
            }

            return indexScripts.ToString();
        }
    }
}
