/*
 * Builds DDL statements for tables, columns, keys and indexes as text and runs them through the
 * shared database driver. Each public operation has a Get…Script method that only formats SQL,
 * plus a method that formats the same script and passes it to ExecuteNonQuery, returning the
 * driver's result. Identifiers go through DelimitIdentifier. Values passed to sp_rename or
 * object_id are quoted literals, so their single quotes are doubled instead. Column lists arrive
 * as JSON string arrays and PaseColumns turns them into delimited, comma-joined lists. Renaming
 * keys or indexes is answered locally with a failure result.
 */
using Pribemex.DB.Base;
using System;
using System.Text.Json;

namespace Pribemex.DB.Odbc.ASE
{
    internal class TableManager : TableManagerBase, ITableManager
    {
        /// <summary>
        /// sp_rename takes its names as quoted string literals, so callers double any single quotes
        /// rather than delimiting the names.
        /// </summary>
        private readonly string _renameTableSql = "sp_rename '{0}', '{1}'";

        private readonly string _dropTableSql = "DROP TABLE {0}";

        /// <summary>
        /// Slots are table, column, full type, identity keyword, nullability and default clause.
        /// Empty slots leave extra spaces in the statement.
        /// </summary>
        private readonly string _addColumSql = "ALTER TABLE {0} ADD {1} {2} {3} {4} {5}";

        private readonly string _renameColumnSql = "sp_rename '{0}', '{1}'";

        private readonly string _dropColumnSql = "ALTER TABLE {0} DROP {1}";

        /// <summary>
        /// Slots are table, column, full type, identity keyword and nullability. Defaults are set
        /// by a separate REPLACE statement.
        /// </summary>
        private readonly string _alterColumnSql = "ALTER TABLE {0} MODIFY {1} {2} {3} {4}";

        /// <summary>
        /// The default value fills slot {2} verbatim, so the caller must pass it in SQL literal
        /// form, e.g. 0 or 'abc' with its own quotes.
        /// </summary>
        private readonly string _alterCOlumnDefvalueSql = "ALTER TABLE {0} REPLACE {1} DEFAULT {2}";

        private readonly string _createClusteredPrimaryKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY CLUSTERED ({2})";

        private readonly string _createNonClusteredPrimaryKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY NONCLUSTERED ({2})";

        private readonly string _dropPrimaryKeySql = "ALTER TABLE {0} DROP CONSTRAINT {1}";

        private readonly string _createForeignKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3}";

        private readonly string _dropForeignKeySql = "ALTER TABLE {0} DROP CONSTRAINT {1}";

        private readonly string _createClusteredIndexSql = "CREATE CLUSTERED INDEX {0} ON {1} ({2})";

        private readonly string _createNonClusteredIndexSql = "CREATE NONCLUSTERED INDEX {0} ON {1} ({2})";

        private readonly string _createUniqueClusteredIndexSql = "CREATE UNIQUE CLUSTERED INDEX {0} ON {1} ({2})";

        private readonly string _createUniqueNonClusteredIndexSql = "CREATE UNIQUE NONCLUSTERED INDEX {0} ON {1} ({2})";

        /// <summary>
        /// Takes a single table.index name rather than an ON clause.
        /// </summary>
        private readonly string _dropIndexSql = "DROP INDEX {0}";

        /// <summary>
        /// Returns a row only when object_id resolves the quoted name to an object.
        /// </summary>
        private string _checkTablSql = "select 1 from dbo.sysobjects where id = object_id('{0}')";
                             

        public TableManager(IDBDriver dbDriver) : base(dbDriver)
        {
                
        }

        public override ITableInfo NewTableInfo()
        {
            // The table info object gets the same identifier delimiter and SQL helper, so the
            // script it later renders uses the same quoting as this class.
            return new TableInfo(DelimitIdentifier, _sqlHelper);
        }

        public ISQLResult CreateTable(ITableInfo tableInfo)
        {
            // The table info's string form is the complete CREATE statement, so whatever ToString
            // renders is executed as is.
            var script = tableInfo.ToString();
            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult RenameTable(string strOwner, string strName, string strNewName)
        {
            var script = GetRenameTableScript(strOwner, strName, strNewName);

            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult DropTable(string strOwner, string strName)
        {
            var script = GetDropTableScript(strOwner, strName);
            return _dbDriver.ExecuteNonQuery(script);
        }

        public string GetRenameTableScript(string strOwner, string strName, string strNewName)
        {
            // Quotes are doubled so a name such as O'Brien stays inside its literal as 'O''Brien'.
            return string.Format(_renameTableSql, strName?.Replace("'", "''"), strNewName?.Replace("'", "''"));
        }

        public string GetDropTableScript(string strOwner, string strName)
        {
            // Produces DROP TABLE owner.name with both parts delimited separately.
            return string.Format(_dropTableSql,$@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strName)}");
        }

        public ISQLResult AddColumn(string strOwner, string strTable, string strName, string strDataType, int length, 
                                    int scale, bool identity, bool nullable, string defValue)
        {
            var script = GetAddColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue);
            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult RenameColumn(string strOwner, string strTable, string strName, string strNewName)
        {
            var script = GetRenameColumnScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult DropColumn(string strOwner, string strTable, string strName)
        {
            var script = GetDropColumnScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult AlterColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, 
                                      bool identity, string nullable, string defValue)
        {
            var script = GetAlterColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue );
            var  result = _dbDriver.ExecuteNonQuery(script);
            // The default is only replaced after the MODIFY succeeded. A failed MODIFY returns its
            // own result and skips the second statement. With a blank defValue the first result is
            // returned unchanged.
            if(result.GetDBCode() == DBDriverConstants.SUCCESS && !string.IsNullOrWhiteSpace(defValue))
            {
                // Runs as a second statement because the MODIFY template has no default slot.
                script = string.Format(_alterCOlumnDefvalueSql, $@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}", DelimitIdentifier(strName), defValue);
                result = _dbDriver.ExecuteNonQuery(script);
            }

            return result;
        }

        public string GetAlterColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, 
                                           bool identity, string nullable, string defValue)
        {
            // nullable is a string here, unlike AddColumn's bool, and GetNullableLiteral maps it
            // to the text placed in the last slot.
            var nul = GetNullableLiteral(nullable);
            // defValue is not used in this script. AlterColumn adds the default with its own
            // statement.
            string script = string.Format(_alterColumnSql, $@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}",
                                           DelimitIdentifier(strName), GetFullDatatypeName(strDataType, length, scale), identity ? "IDENTITY" : string.Empty,  nul);

            return script;
        }

        public string GetRenameColumnScript(string strOwner, string strTable, string strName, string strNewName)
        {
            // sp_rename receives 'table.column' as one literal, with quotes doubled across the
            // whole combined name.
            return string.Format(_renameColumnSql, (strTable + "." + strName).Replace("'", "''"), strNewName?.Replace("'", "''"));
        }

        public string GetAddColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, 
                                         bool identity, bool nullable, string defValue)
        {
            //Append NOT NULL by default
            var nul = nullable?"NULL":"NOT NULL";
            //Must not append NOT NULL if there is a default value
            string defCls=string.Empty;
            // Example: nullable false, defValue "0" gives an empty nullability slot and "Default
            // 0", so the column is added as ADD <col> <type> Default 0.
            if( !string.IsNullOrWhiteSpace(defValue) )
            {
               nul = string.Empty;
               // The default text is appended verbatim, so string defaults must already carry
               // their quotes.
               defCls = "Default " + defValue;
            }

            //Sample script: ALTER TABLE "dbo"."Employee" ADD Salary decimal(10,2)  NOT NULL 
            var script = string.Format(_addColumSql, $@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}",
                                       DelimitIdentifier(strName), GetFullDatatypeName(strDataType, length, scale), identity ? " IDENTITY" : string.Empty, 
                                       nul, defCls);
            return script;
        }

        public string GetDropColumnScript(string strOwner, string strTable, string strName)
        {
            return string.Format(_dropColumnSql,$@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}",
                                 DelimitIdentifier(strName));
        }

        public ISQLResult CreatePrimaryKey(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {

            var script = GetCreatePrimaryKeyScript(strOwner, strTable, strName, columns, bClustered);

            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult RenamePrimaryKey(string strOwner, string strTable, string strName, string strNewName)
        {
            //Alter pk can not be supoort
            return new SQLResultBase(DBDriverConstants.FAILURE, 0, string.Empty, string.Empty);
        }

        public ISQLResult DropPrimaryKey(string strOwner, string strTable, string strName)
        {
            var script = GetDropPrimaryKeyScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(script);
        }

        public string GetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            // PaseColumns is called without a direction, so key columns get no ASC/DESC suffix.
            string cols = PaseColumns(columns);
            return DoGetCreatePrimaryKeyScript(strOwner, strTable, strName, cols, bClustered);
        }

        public string GetRenamePrimaryKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            // Empty string signals that no rename script exists, matching RenamePrimaryKey's
            // failure result.
            return string.Empty;
        }

        public string GetDropPrimaryKeyScript(string strOwner, string strTable, string strName)
        {
            // Drops the key by constraint name, so the same template shape serves foreign keys.
            return string.Format(_dropPrimaryKeySql, $@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}", 
                                 DelimitIdentifier(strName));
        }

        public ISQLResult CreateForeignKey(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner,
                                           string strPrimaryTableName, string primaryTableColumns)
        {
            
            string script = GetCreateForeignKeyScript(strOwner, strTable, strName, columns, strPrimaryTableOwner, strPrimaryTableName,
                                                      primaryTableColumns);

            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult RenameForeignKey(string strOwner, string strTable, string strName, string strNewName)
        {
            //Alter fk can not be supoort
            return new SQLResultBase(DBDriverConstants.FAILURE, 0, string.Empty, string.Empty);
        }

        public ISQLResult DropForeignKey(string strOwner, string strTable, string strName)
        {
            var  script = GetDropForeignKeyScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(script);
        }

        public string GetRenameForeignKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            return string.Empty;
        }

        public string GetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
        {
            // Both column lists must be JSON string arrays, because PaseColumns deserializes each
            // one.
            string cols = PaseColumns(columns);
            string pCols = PaseColumns(primaryTableColumns);

            return DoGetCreateForeignKeyScript(strOwner, strTable, strName, cols, strPrimaryTableOwner, strPrimaryTableName, pCols);
        }

        public string GetDropForeignKeyScript(string strOwner, string strTable, string strName)
        {
            return string.Format(_dropForeignKeySql, $@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}", 
                                 DelimitIdentifier(strName));

        }

        //Warring: if the [ASE]index is ascendiong, must specify ascending.
        //Note: only support basic create script
        public ISQLResult CreateIndex(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            string script = GetCreateIndexScript(strOwner, strTable, strName, columns, unique, ascending, bClustered);

            return _dbDriver.ExecuteNonQuery(script);
        }

        public ISQLResult RenameIndex(string strOwner, string strTable, string strName, string strNewName)
        {
            //Alter index can not be supoort
            return new SQLResultBase(DBDriverConstants.FAILURE, 0, string.Empty, string.Empty);
        }

        public ISQLResult DropIndex(string strOwner, string strTable, string strName)
        {
            string script = GetDropIndexScript(strOwner, strTable, strName);

            return _dbDriver.ExecuteNonQuery(script);
        }

        public string GetRenameIndexScript(string strOwner, string strTable, string strName, string strNewName)
        {
            return string.Empty;
        }

        public string GetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            // The direction is applied to every column alike. Passing the bool makes PaseColumns
            // add ASC or DESC to each entry.
            string cols = PaseColumns(columns, ascending);

            return DoGetCreateIndexScript(strOwner, strTable, strName, cols, unique, ascending, bClustered);
        }

        public string GetDropIndexScript(string strOwner, string strTable, string strName)
        {
            // The owner is not part of the name. The index is addressed as table.index.
            return string.Format(_dropIndexSql, $@"{DelimitIdentifier(strTable)}.{DelimitIdentifier(strName)}");
        }

        public string GetTableScript(string strOwner, string strName)
        {
            return DoGetTableScript(strOwner, strName);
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
            // Calls the same parameterless identity lookup as the overload above.
            return DoGetIdentityValue(out objValue);
        }

        protected override string DoGetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            // bClustered picks the template; columns is the already delimited, comma-joined list
            // from PaseColumns.
            return string.Format(bClustered ? _createClusteredPrimaryKeySql : _createNonClusteredPrimaryKeySql,  $@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}", 
                                 DelimitIdentifier(strName),columns);
        }

        protected override string DoGetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableCols)
        {
            string primaryKeyScript = $"{DelimitIdentifier(strPrimaryTableOwner)}.{DelimitIdentifier(strPrimaryTableName)}";
            // The referenced column list is added only when it is non-blank. Without it the clause
            // is REFERENCES owner.table alone. Example: owner dbo, table Dept, columns <id> gives
            // <dbo>.<Dept>(<id>).
            if(!string.IsNullOrWhiteSpace(primaryTableCols))
            {
                primaryKeyScript = primaryKeyScript + $"({primaryTableCols})" ;
            }

            var script = string.Format(_createForeignKeySql,$"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}", 
                                       DelimitIdentifier(strName), columns, primaryKeyScript);
            
            return script;
        }

        protected override string DoGetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            string script = string.Empty;
            // The two flags select one of four templates. Uniqueness and clustering each change
            // the CREATE keyword.
            if (unique)
            {
                script = bClustered ? _createUniqueClusteredIndexSql : _createUniqueNonClusteredIndexSql;
            }
            else
            {
                script = bClustered ? _createClusteredIndexSql : _createNonClusteredIndexSql;
            }

            // Template order is index name, table, columns, so the name comes before the qualified
            // table here.
            return string.Format(script, DelimitIdentifier(strName), $@"{DelimitIdentifier(strOwner)}.{DelimitIdentifier(strTable)}", columns);
        }

        

        protected override string DoGetCheckTableScript(string strOwner, string strTable)
        {
            // With a blank owner the bare table name is used. Otherwise owner.table is passed to
            // object_id, e.g. 'dbo.Employee'.
            string table = strTable;
            if (!string.IsNullOrWhiteSpace(strOwner))
            {
                table = strOwner + "." + strTable;
            }

            // The name is not delimited here because object_id takes a string literal. Only its
            // single quotes are doubled.
            return string.Format(_checkTablSql, table?.Replace("'", "''"));
        }

        //columns: ["col1", "col2", ...]
      
        private string PaseColumns(string columns, bool? ascending = null)
        {
            // Expects JSON such as ["col1","col2"], and each element is one column name.
            var colList = JsonSerializer.Deserialize<string[]>(columns);

            for (var i = 0; i < colList.Length; i++)
            {
                // Each name is delimited in place, and the direction is added after delimiting so
                // the suffix stays outside the delimiters.
                colList[i] = DelimitIdentifier(colList[i]);
                if (ascending.HasValue)
                {
                    // ascending null leaves names bare, which is what the key scripts need.
                    colList[i] = ascending.Value ? $"{colList[i]} ASC" : $"{colList[i]} DESC";
                }
            }

            // Joins with a comma and no space, e.g. <a>,<b> DESC when directions differ only by
            // caller input.
            return string.Join(',',colList);
        }
    }
}
