/*
 * Builds SQL Server DDL text for tables, columns, primary keys, foreign keys and indexes, and runs
 * it through the driver held by the base class. Most operations come in pairs: a Get...Script
 * method returns the statement text, and an execute method passes that same text to
 * _dbDriver.ExecuteNonQuery and returns the driver's result. Object names spliced into DDL go
 * through DelimitIdentifier part by part. Names passed to sp_rename or OBJECT_ID are instead
 * quoted string literals, with single quotes doubled by EscapeLiteral. Key and index column lists
 * arrive as JSON string arrays and are joined with commas.
 */
using System;
using Pribemex.DB.Base;
using System.Text.Json;

namespace Pribemex.DB.SQLServer
{
    /// <summary>
    /// Relies on inherited members for the driver, the SQL helper, identifier delimiting, data type
    /// and nullability text, query execution and table-script lookup; only the SQL Server statement
    /// shapes live here.
    /// </summary>
    internal class TableManager : TableManagerBase, ITableManager
    {
        /// <summary>
        /// sp_rename takes its arguments as quoted strings, so these templates expect values
        /// already passed through EscapeLiteral rather than delimited identifiers.
        /// </summary>
        private readonly string _renameTableSql = "EXEC dbo.sp_rename '{0}', '{1}'";
        private readonly string _dropTableSql = "DROP TABLE {0}";

        /// <summary>
        /// Placeholders are table, column, full data type, the identity keyword or empty, and NULL
        /// or NOT NULL; an empty identity slot only leaves extra spaces.
        /// </summary>
        private readonly string _addColumSql = "ALTER TABLE {0} ADD {1} {2} {3} {4}";
        /// <summary>
        /// The default is attached as a separate named constraint after the column exists, which is
        /// why adding a column with a default takes two statements.
        /// </summary>
        private readonly string _addColumnDefSql = "ALTER TABLE {0} ADD CONSTRAINT {1} DEFAULT({2}) FOR {3}";
        private readonly string _renameColumnSql = "EXEC dbo.sp_rename @objname='{0}', @newname='{1}', @objtype='COLUMN'";
        private readonly string _alterColumnSql = "ALTER TABLE {0} ALTER COLUMN {1} {2} {3} {4}";
        private readonly string _dropColumnSql = "ALTER TABLE {0} DROP COLUMN {1}";

        private readonly string _createClusteredPrimaryKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY CLUSTERED ({2})";
        private readonly string _createNonClusteredPrimaryKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY NONCLUSTERED ({2})";
        /// <summary>
        /// Shared by primary key and index renames, since both are renamed with the 'INDEX' object
        /// type.
        /// </summary>
        private readonly string _renameIndex = "EXEC sp_rename '{0}', '{1}', 'INDEX'";
        private readonly string _dropConstraintSql = "ALTER TABLE {0} DROP CONSTRAINT {1}";

        private readonly string _createForeignKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3}";
        private readonly string _renameForeignKeySql = "exec sp_rename '{0}', '{1}', 'OBJECT'";

        private readonly string _createClusteredIndexSql = "CREATE CLUSTERED INDEX {0} ON {1} ({2})";
        private readonly string _createNonClusteredIndexSql = "CREATE NONCLUSTERED INDEX {0} ON {1} ({2})";
        private readonly string _createUniqueClusteredIndexSql = "CREATE UNIQUE CLUSTERED INDEX {0} ON {1} ({2})";
        private readonly string _createUniqueNonClusteredIndexSql = "CREATE UNIQUE NONCLUSTERED INDEX {0} ON {1} ({2})";
        private readonly string _dropIndexSql = "DROP INDEX {0} ON {1}";

        /// <summary>
        /// OBJECT_ID yields NULL for an unknown name, so the query returns no row when the table is
        /// absent and a single row when it exists.
        /// </summary>
        private string _checkTablSql = "select 1 from sys.objects where object_id = OBJECT_ID('{0}')";

        /// <summary>
        /// The driver is stored by the base class and used for every statement this class executes.
        /// </summary>
        public TableManager(IDBDriver dbDriver) : base(dbDriver)
        {            
        }

        /// <summary>
        /// The TableInfo gets this class's delimiter and the SQL helper; CreateTable later executes
        /// whatever its ToString produces.
        /// </summary>
        public override ITableInfo NewTableInfo()
        {
            return new TableInfo(this.DelimitIdentifier, _sqlHelper);
        }

        #region Public methods

        public ISQLResult CreateTable(ITableInfo tableInfo)
        {
            string strSql = tableInfo.ToString();

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult RenameTable(string strOwner, string strName, string strNewName)
        {
            string strSql = GetRenameTableScript(strOwner, strName, strNewName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropTable(string strOwner, string strName)
        {
            string strSql = GetDropTableScript(strOwner, strName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public string GetDropTableScript(string strOwner, string strName)
        {
            // Owner and table are delimited separately and joined with a dot, so each part is
            // quoted on its own rather than as one dotted name.
            return string.Format(_dropTableSql, DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strName));
        }

        public string GetRenameTableScript(string strOwner, string strName, string strNewName)
        {
            // The old name is owner.table inside one literal, while the new name is bare; a quote
            // in a name is doubled, so O'Brien becomes O''Brien inside the literal.
            return string.Format(_renameTableSql, EscapeLiteral(strOwner + "." + strName), EscapeLiteral(strNewName));
        }

        public ISQLResult AddColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue)
        {
            // The column is created first, because the default constraint below refers to a column
            // that must already exist.
            string strSql = InternalGetAddColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable);                      
            var result = _dbDriver.ExecuteNonQuery(strSql);
            // The default is added only when the first statement succeeds and defValue is not
            // blank; the returned result is from the last statement run, so a failed default is
            // reported even though the column was added.
            if (result.GetDBCode() == DBDriverConstants.SUCCESS && !string.IsNullOrWhiteSpace(defValue))
            {
                string strCmd = InternalGetAddColumnDefValueScript(strOwner, strTable, strName, defValue);
                result = _dbDriver.ExecuteNonQuery(strCmd);
            }
            
            return result;
        }
        public ISQLResult RenameColumn(string strOwner, string strTable, string strName, string strNewName)
        {
            string strSql = GetRenameColumnScript(strOwner, strTable, strName, strNewName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropColumn(string strOwner, string strTable, string strName)
        {
            string strSql = GetDropColumnScript(strOwner, strTable, strName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }
        public ISQLResult AlterColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue)
        {
            // Delegates to the script builder and runs the single ALTER COLUMN statement it
            // returns.
            string strSql = GetAlterColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public string GetAlterColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue)
        {
            // Nullability arrives here as a string and is turned into its SQL text by the
            // inherited GetNullableLiteral.
            string strNullable = GetNullableLiteral(nullable);

            string strSql = string.Format(_alterColumnSql,
                DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable),
                DelimitIdentifier(strName),
                GetFullDatatypeName(strDataType, length, scale),                
                identity ? "IDENTITY": string.Empty,
                strNullable);

            return strSql;
        }
        public string GetRenameColumnScript(string strOwner, string strTable, string strName, string strNewName)
        {
            // Columns are addressed by a three-part literal owner.table.column, e.g.
            // 'dbo.Orders.Status', with the 'COLUMN' object type.
            return string.Format(_renameColumnSql, EscapeLiteral($"{strOwner}.{strTable}.{strName}"), EscapeLiteral(strNewName));
        }

        /// <summary>
        /// Produces the same statements as AddColumn, one per line, but without the success check
        /// between them, since nothing is executed here.
        /// </summary>
        public string GetAddColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.AppendLine(InternalGetAddColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable));
            if(!string.IsNullOrWhiteSpace(defValue))
            {
                builder.AppendLine(InternalGetAddColumnDefValueScript(strOwner, strTable, strName, defValue));
            }
            
            return builder.ToString();
        }

        public string GetDropColumnScript(string strOwner, string strTable, string strName)
        {
            return string.Format(_dropColumnSql, DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable), DelimitIdentifier(strName));
        }

        public ISQLResult CreatePrimaryKey(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            string strSql = GetCreatePrimaryKeyScript(strOwner, strTable, strName, columns, bClustered);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult RenamePrimaryKey(string strOwner, string strTable, string strName, string strNewName)
        {
            string strSql = GetRenamePrimaryKeyScript(strOwner, strTable, strName, strNewName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropPrimaryKey(string strOwner, string strTable, string strName)
        {
            string strSql = GetDropPrimaryKeyScript(strOwner, strTable, strName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public string GetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            // Passing null for direction keeps primary key columns free of ASC or DESC; e.g.
            // ["Id","Code"] becomes Id,Code.
            string strColumns = PaseColumns(columns, null);
            return DoGetCreatePrimaryKeyScript(strOwner, strTable, strName, strColumns, bClustered);
        }

        public string GetRenamePrimaryKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            // Uses the index rename template, addressing the key as owner.table.keyname.
            return string.Format(_renameIndex, EscapeLiteral($"{strOwner}.{strTable}.{strName}"), EscapeLiteral(strNewName));
        }

        public string GetDropPrimaryKeyScript(string strOwner, string strTable, string strName)
        {
            // Primary and foreign keys are both removed with DROP CONSTRAINT, so this and
            // GetDropForeignKeyScript build identical text.
            return string.Format(_dropConstraintSql, DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable), DelimitIdentifier(strName));
        }

        public ISQLResult CreateForeignKey(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
        {
            string strSql = GetCreateForeignKeyScript(strOwner, strTable, strName, columns, strPrimaryTableOwner, strPrimaryTableName, primaryTableColumns);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult RenameForeignKey(string strOwner, string strTable, string strName, string strNewName)
        {
            string strSql = GetRenameForeignKeyScript(strOwner, strTable, strName, strNewName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropForeignKey(string strOwner, string strTable, string strName)
        {
            string strSql = GetDropForeignKeyScript(strOwner, strTable, strName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public string GetRenameForeignKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            // The constraint is addressed as owner.name with the 'OBJECT' type.
            return string.Format(_renameForeignKeySql, EscapeLiteral(strOwner + "." + strName), EscapeLiteral(strNewName));
        }

        public string GetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
        {
            // Both the referencing and the referenced column lists are parsed without direction
            // suffixes.
            string strColumns = PaseColumns(columns, null);
            string strPrimaryCols = PaseColumns(primaryTableColumns, null);

            return DoGetCreateForeignKeyScript(strOwner, strTable, strName, strColumns, strPrimaryTableOwner, strPrimaryTableName, strPrimaryCols);
        }

        public string GetDropForeignKeyScript(string strOwner, string strTable, string strName)
        {
            return string.Format(_dropConstraintSql, DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable), DelimitIdentifier(strName));
        }

        public ISQLResult CreateIndex(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            string strSql = GetCreateIndexScript(strOwner, strTable, strName, columns, unique, ascending, bClustered);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult RenameIndex(string strOwner, string strTable, string strName, string strNewName)
        {
            string strSql = GetRenameIndexScript(strOwner, strTable, strName, strNewName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropIndex(string strOwner, string strTable, string strName)
        {
            string strSql = GetDropIndexScript(strOwner, strTable, strName);

            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public string GetRenameIndexScript(string strOwner, string strTable, string strName, string strNewName)
        {
            return string.Format(_renameIndex, EscapeLiteral($"{strOwner}.{strTable}.{strName}"), EscapeLiteral(strNewName));            
        }

        public string GetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            // The single ascending flag is applied to every column, so mixed directions cannot be
            // expressed; e.g. ["A","B"] with false becomes A DESC,B DESC.
            string strColumns = PaseColumns(columns, ascending);
            return DoGetCreateIndexScript(strOwner, strTable, strName, strColumns, unique, ascending, bClustered);
        }

        public string GetDropIndexScript(string strOwner, string strTable, string strName)
        {
            // DROP INDEX names the index first and the table after ON, matching the template's
            // placeholder order.
            return string.Format(_dropIndexSql, DelimitIdentifier(strName), DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable));
        }

        public string GetTableScript(string strOwner, string strTable)
        {
            return DoGetTableScript(strOwner, strTable);
        }

        public ISQLResult ExistTable(string strOwner, string strTable, out bool bExists)
        {
            return DoExistTable(strOwner, strTable, out bExists);
        }

        public ISQLResult GetIdentityValue(out object objValue)
        {
            return DoGetIdentityValue(out objValue);
        }

        public ISQLResult GetIdentityValue(string strOwner, string strTable, string strColumn, out object objValue)
        {
            // Assigned up front so every return path leaves the out parameter set.
            objValue = null;

            // A blank owner leaves the table name unqualified; neither part is delimited before
            // going to the helper.
            string strTableName = (String.IsNullOrWhiteSpace(strOwner)) ? strTable : strOwner + "." + strTable;
            string strSql = _sqlHelper.GetIdentitySegment(strColumn, strTableName);

            // When the helper returns no statement, success is reported and objValue stays null
            // without querying the database.
            if (String.IsNullOrWhiteSpace(strSql))
            {
                return new SQLResultBase(DBDriverConstants.SUCCESS, 0, strSql, string.Empty);
            }
            else 
            { 
                object tmpValue = null;
                // The reader callback takes column 0 of the row, and a database NULL leaves
                // tmpValue null.
                Action<IDataReader> callback = (reader) =>
                {
                    reader.IsDBNull(0, out bool isNull);
                    if (!isNull)
                    {
                        reader.GetValue(0, out tmpValue);
                    }
                };
                // The value goes through the local tmpValue because a lambda cannot capture an out
                // parameter; it is copied to objValue only after ExecuteSql returns.
                var result = ExecuteSql(strSql, callback);

                objValue = tmpValue;

                return result;
            }
        }

        #endregion

        #region Protected methods

        protected override string DoGetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            // columns is already the comma-joined list from PaseColumns, so it is inserted as is
            // without further delimiting.
            string strSql = string.Format(
                bClustered ? _createClusteredPrimaryKeySql : _createNonClusteredPrimaryKeySql,
                DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable),
                DelimitIdentifier(strName),
                columns);

            return strSql;
        }

        protected override string DoGetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableCols)
        {
            string strPrimaryTable = DelimitIdentifier(strPrimaryTableOwner) + "." + DelimitIdentifier(strPrimaryTableName);
            // The referenced column list is optional; when blank, REFERENCES names only the table,
            // and SQL Server then uses that table's primary key.
            if (!string.IsNullOrWhiteSpace(primaryTableCols))
            {
                strPrimaryTable = strPrimaryTable + "(" + primaryTableCols + ")";
            }

            string strSql = string.Format(_createForeignKeySql,
                DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable),
                DelimitIdentifier(strName),
                columns,
                strPrimaryTable);

            return strSql;
        }

        protected override string DoGetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            // Picks one of four templates from the unique and clustered flags; e.g. unique true
            // and clustered false gives CREATE UNIQUE NONCLUSTERED INDEX.
            var template = unique ? (bClustered ? _createUniqueClusteredIndexSql : _createUniqueNonClusteredIndexSql) :
                (bClustered ? _createClusteredIndexSql : _createNonClusteredIndexSql);
            string strSql = string.Format(template,
                DelimitIdentifier(strName),
                DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable),
                columns);

            return strSql;
        }

        protected override string DoGetCheckTableScript(string strOwner, string strTable)
        {
            // The owner is prefixed only when present, so OBJECT_ID resolves an unqualified name
            // against the session's default schema.
            if (!string.IsNullOrWhiteSpace(strOwner))
            {
                strTable = strOwner + "." + strTable;
            }

            // The name is embedded as an escaped string literal inside OBJECT_ID rather than as a
            // delimited identifier.
            return string.Format(_checkTablSql, EscapeLiteral(strTable));
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Expects a JSON array of strings; other JSON makes the deserializer throw. With no
        /// direction the names are joined as given, e.g. ["Id","Name"] becomes Id,Name; true gives
        /// Id ASC,Name ASC. Column names are not delimited here.
        /// </summary>
        private string PaseColumns(string columns, bool? ascending)
        {
            string[] cols = JsonSerializer.Deserialize<string[]>(columns);
            for (int i = 0; i < cols.Length; i++)
            {
                if (ascending.HasValue)
                {
                    cols[i] = ascending.Value ? cols[i] + " ASC" : cols[i] + " DESC";
                }
            }

            return string.Join(',', cols);
        }

        private string InternalGetAddColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable)
        {
            // Unlike AlterColumn, nullability is a bool here and maps directly to NULL or NOT
            // NULL.
            string strSql = string.Format(_addColumSql,
                DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable),
                DelimitIdentifier(strName),
                GetFullDatatypeName(strDataType, length, scale),                
                identity ? "IDENTITY" : string.Empty,
                nullable ? "NULL" : "NOT NULL");

            return strSql;
        }

        private string InternalGetAddColumnDefValueScript(string strOwner, string strTable, string strName, string defValue)
        {
            // The constraint name is built as DF_ plus table plus column, e.g. DF_Orders_Status,
            // so it is predictable for later drops. defValue goes inside DEFAULT() verbatim, so
            // callers must pass a SQL expression such as a quoted literal.
            string strCmd = string.Format(_addColumnDefSql,
                DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable),
                DelimitIdentifier("DF_" + strTable + "_" + strName),
                defValue,
                DelimitIdentifier(strName));

            return strCmd;
        }

        private static string EscapeLiteral(string value)
        {
            // Doubling single quotes keeps a value inside its surrounding literal; a null value
            // passes through as null, which string.Format renders as empty text.
            return value?.Replace("'", "''");
        }

        #endregion
    }
}
