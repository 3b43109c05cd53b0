/*
 * Builds SQL Server DDL text from string templates and, in the execute-style methods, hands that
 * text to the database driver held by the base class. Most operations pair a Get...Script method
 * that only formats SQL with a method that calls it and runs the result through
 * _dbDriver.ExecuteNonQuery. Column lists arrive as JSON string arrays and are turned into
 * comma-separated identifier lists by PaseColumns before they reach the Do... overrides. Names go
 * through the inherited DelimitIdentifier, and owner-qualified names are joined as owner.name.
 * Rename scripts come back as empty strings, and identity lookups report success with a null
 * value.
 */
using Pribemex.DB.Base;
using System;
using System.Text;
using System.Text.Json;

namespace Pribemex.DB.Custom.Standard
{
    /// <summary>
    /// Holds no state of its own beyond the format templates below; the driver and the helper both
    /// come from TableManagerBase.
    /// </summary>
    internal class TableManager : TableManagerBase, ITableManager
    {
        /// <summary>
        /// Each template is filled by string.Format, which inserts values verbatim, so identifiers
        /// must already be delimited or escaped before formatting.
        /// </summary>
        private readonly string _dropTableSql = "DROP TABLE {0}";

        /// <summary>
        /// Slots are: qualified table, column, full data type, optional IDENTITY keyword, and the
        /// nullability literal; an empty IDENTITY slot only leaves extra spaces in the statement.
        /// </summary>
        private readonly string _addColumSql = "ALTER TABLE {0} ADD {1} {2} {3} {4}";
        /// <summary>
        /// The default is added as a separate named constraint after the column exists; {2} goes
        /// inside DEFAULT( ) unchanged, so the caller passes a ready SQL literal such as 0 or 'x'.
        /// </summary>
        private readonly string _addColumnDefSql = "ALTER TABLE {0} ADD CONSTRAINT {1} DEFAULT({2}) FOR {3}";
        /// <summary>
        /// Same slot layout as the ADD template, but the last slot takes whatever
        /// GetNullableLiteral returns.
        /// </summary>
        private readonly string _alterColumnSql = "ALTER TABLE {0} ALTER COLUMN {1} {2} {3} {4}";
        private readonly string _dropColumnSql = "ALTER TABLE {0} DROP COLUMN {1}";

        /// <summary>
        /// DoGetCreatePrimaryKeyScript chooses between this and the NONCLUSTERED form below through
        /// bClustered.
        /// </summary>
        private readonly string _createClusteredPrimaryKeySql =
            "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY CLUSTERED ({2})";

        private readonly string _createNonClusteredPrimaryKeySql =
            "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY NONCLUSTERED ({2})";

        /// <summary>
        /// Shared by the primary-key and foreign-key drops, since both are removed as named
        /// constraints.
        /// </summary>
        private readonly string _dropConstraintSql = "ALTER TABLE {0} DROP CONSTRAINT {1}";

        /// <summary>
        /// Slot {3} carries the referenced table plus an optional parenthesised column list built
        /// in DoGetCreateForeignKeyScript.
        /// </summary>
        private readonly string _createForeignKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3}";

        /// <summary>
        /// The four index templates cover every unique/clustered combination and are picked in
        /// DoGetCreateIndexScript.
        /// </summary>
        private readonly string _createClusteredIndexSql = "CREATE CLUSTERED INDEX {0} ON {1} ({2})";
        private readonly string _createNonClusteredIndexSql = "CREATE NONCLUSTERED INDEX {0} ON {1} ({2})";
        private readonly string _createUniqueClusteredIndexSql = "CREATE UNIQUE CLUSTERED INDEX {0} ON {1} ({2})";
        private readonly string _createUniqueNonClusteredIndexSql = "CREATE UNIQUE NONCLUSTERED INDEX {0} ON {1} ({2})";
        /// <summary>
        /// The index name comes first and the table second, the reverse of the constraint
        /// templates.
        /// </summary>
        private readonly string _dropIndexSql = "DROP INDEX {0} ON {1}";

        /// <summary>
        /// The name lands inside a single-quoted literal passed to OBJECT_ID, which is why
        /// DoGetCheckTableScript doubles quotes instead of delimiting; a row comes back only when
        /// the object exists.
        /// </summary>
        private string _checkTablSql = "select 1 from sys.objects where object_id = OBJECT_ID('{0}')";

        public TableManager(IDBDriver dbDriver)
            : base(dbDriver)
        {
        }

        public override ITableInfo NewTableInfo()
        {
            // Hands the same delimiting function and SQL helper to TableInfo so its generated
            // statements qualify names the same way as this class.
            return new TableInfo(this.DelimitIdentifier, this._sqlHelper);
        }

        public ISQLResult CreateTable(ITableInfo tableInfo)
        {
            // The whole statement is whatever tableInfo.ToString() yields; nothing is added here.
            var strSql = tableInfo.ToString();
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult RenameTable(string strOwner, string strName, string strNewName)
        {
            // GetRenameTableScript returns an empty string, and that string is what gets passed to
            // the driver.
            var strSql = this.GetRenameTableScript(strOwner, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropTable(string strOwner, string strName)
        {
            var strSql = this.GetDropTableScript(strOwner, strName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        //MSSql不支持改表名
        public string GetRenameTableScript(string strOwner, string strName, string strNewName)
        {
            return string.Empty;
        }

        public string GetDropTableScript(string strOwner, string strName)
        {
            var strSql = this._dropTableSql;
            // This is the only builder that accepts a blank owner: it then emits just the
            // delimited table name, with a null from DelimitIdentifier turned into "". With owner
            // "dbo" and name "T" the result is DROP TABLE followed by the delimited dbo, a dot and
            // the delimited T.
            var strTable = string.IsNullOrWhiteSpace(strOwner) ? this.DelimitIdentifier(strName) ?? "" : this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strName);
            strSql = string.Format(strSql, strTable);
            return strSql;
        }

        public ISQLResult AddColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable,string defValue)
        {
            var strSql = this.InternalGetAddColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable);
            var res = _dbDriver.ExecuteNonQuery(strSql);
            // The default constraint is attempted only when the column was created and defValue is
            // not blank; if that second statement fails, res carries its failure even though the
            // column already exists.
            if (res.GetDBCode() == DBDriverConstants.SUCCESS && !string.IsNullOrWhiteSpace(defValue))
            {
                var strDefSql = this.InternalGetAddColumnDefValueScript(strOwner, strTable, strName, defValue);
                res = _dbDriver.ExecuteNonQuery(strDefSql);
            }

            return res;
        }

        //MSSql不支持改列名
        public ISQLResult RenameColumn(string strOwner, string strTable, string strName, string strNewName)
        {
            var strSql = this.GetRenameColumnScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropColumn(string strOwner, string strTable, string strName)
        {
            var strSql = this.GetDropColumnScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult AlterColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity,string nullable,string defValue)
        {
            // defValue is passed along, but GetAlterColumnScript builds a single ALTER COLUMN
            // statement without any default clause.
            var strSql = this.GetAlterColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable,defValue);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public string GetAlterColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue)
        {
            // Nullability arrives as a string here, unlike the bool in AddColumn, and is turned
            // into SQL text by GetNullableLiteral.
            var strNullable = this.GetNullableLiteral(nullable);
            var strSql = this._alterColumnSql;
            // Unlike GetDropTableScript, the owner is always joined with a dot here, whether or
            // not it is blank.
            strSql = string.Format(strSql,
              this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
              this.DelimitIdentifier(strName),
              this.GetFullDatatypeName(strDataType, length, scale),
              identity ? "IDENTITY" : string.Empty,
              strNullable);

            return strSql;
        }

        //MSSql不支持改列名
        public string GetRenameColumnScript(string strOwner, string strTable, string strName, string strNewName)
        {
            return string.Empty;
        }

        public string GetAddColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale,bool identity,bool nullable, string defValue)
        {
            var sb = new StringBuilder();
            // Unlike AddColumn, nothing runs here, so the default statement is included whenever
            // defValue is non-blank, each statement on its own line.
            sb.AppendLine(this.InternalGetAddColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable));
            if (!string.IsNullOrWhiteSpace(defValue))
            {
                sb.AppendLine(this.InternalGetAddColumnDefValueScript(strOwner, strTable, strName, defValue));
            }
            return sb.ToString();
        }

        public string GetDropColumnScript(string strOwner, string strTable, string strName)
        {
            // Slot order matches _dropColumnSql: qualified table first, then the delimited column.
            var strSql = string.Format(_dropColumnSql,
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                this.DelimitIdentifier(strName));
            return strSql;
        }

        public ISQLResult CreatePrimaryKey(string strOwner, string strTable, string strName, string columns,
            bool bClustered)
        {
            var strSql = this.GetCreatePrimaryKeyScript(strOwner, strTable, strName, columns, bClustered);
            return _dbDriver.ExecuteNonQuery(strSql);
        }



        //MSSql不支持改主键
        public ISQLResult RenamePrimaryKey(string strOwner, string strTable, string strName, string strNewName)
        {
            // The script for this is always empty, so the driver receives an empty statement.
            var strSql = this.GetRenamePrimaryKeyScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropPrimaryKey(string strOwner, string strTable, string strName)
        {
            var strSql = this.GetDropPrimaryKeyScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public string GetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns,
            bool bClustered)
        {
            // null direction means the key columns get no ASC/DESC suffix; ["Id"] becomes just the
            // delimited Id.
            var strIndexColumns = this.PaseColumns(columns, null);
            return this.DoGetCreatePrimaryKeyScript(strOwner, strTable, strName, strIndexColumns, bClustered);
        }

        //MSSql不支持改主键
        public string GetRenamePrimaryKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            return string.Empty;
        }

        public string GetDropPrimaryKeyScript(string strOwner, string strTable, string strName)
        {
            // Primary keys are dropped by constraint name through the shared template.
            var strSql = string.Format(_dropConstraintSql,
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                this.DelimitIdentifier(strName));
            return strSql;
        }

        public ISQLResult CreateForeignKey(string strOwner, string strTable, string strName, string columns,
            string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
        {
            var strSql = this.GetCreateForeignKeyScript(strOwner, strTable, strName, columns, strPrimaryTableOwner,
                strPrimaryTableName, primaryTableColumns);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        //MSSql不支持改外键
        public ISQLResult RenameForeignKey(string strOwner, string strTable, string strName, string strNewName)
        {
            var strSql = this.GetRenameForeignKeyScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropForeignKey(string strOwner, string strTable, string strName)
        {
            var strSql = this.GetDropForeignKeyScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        //MSSql不支持改外键
        public string GetRenameForeignKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            return string.Empty;
        }

        public string GetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns,
            string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
        {
            // The two lists are parsed separately; nothing here checks that they have the same
            // number of columns.
            var strCols = this.PaseColumns(columns, null);
            var strPriCols = this.PaseColumns(primaryTableColumns, null);
            return this.DoGetCreateForeignKeyScript(strOwner, strTable, strName, strCols,
                strPrimaryTableOwner,
                strPrimaryTableName, strPriCols);
        }

        public string GetDropForeignKeyScript(string strOwner, string strTable, string strName)
        {
            // Same statement shape as GetDropPrimaryKeyScript, because a foreign key is also
            // dropped as a named constraint.
            return string.Format(_dropConstraintSql,
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                this.DelimitIdentifier(strName));
        }

        public ISQLResult CreateIndex(string strOwner, string strTable, string strName, string columns, bool unique,
            bool ascending, bool bClustered)
        {
            var strSql = this.GetCreateIndexScript(strOwner, strTable, strName, columns, unique, ascending,
                bClustered);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        //MSSql不支持改索引
        public ISQLResult RenameIndex(string strOwner, string strTable, string strName, string strNewName)
        {
            var strSql = this.GetRenameIndexScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        public ISQLResult DropIndex(string strOwner, string strTable, string strName)
        {
            var strSql = this.GetDropIndexScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(strSql);
        }

        //MSSql不支持改索引
        public string GetRenameIndexScript(string strOwner, string strTable, string strName, string strNewName)
        {
            return string.Empty;
        }

        public string GetCreateIndexScript(string strOwner, string strTable, string strName, string columns,
            bool unique, bool ascending, bool bClustered)
        {
            // One ascending flag applies to every column: ["a","b"] with ascending false gives the
            // delimited a with DESC, then b with DESC, joined by a comma.
            var strCols = this.PaseColumns(columns, ascending);
            return this.DoGetCreateIndexScript(strOwner, strTable, strName, strCols, unique, ascending, bClustered);
        }

        public string GetDropIndexScript(string strOwner, string strTable, string strName)
        {
            //DROP INDEX indexName ON tableName
            var strSql = string.Format(this._dropIndexSql,
                this.DelimitIdentifier(strName),
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable));
            return strSql;
        }

        public string GetTableScript(string strOwner, string strTable)
        {
            return this.DoGetTableScript(strOwner, strTable);
        }

        public ISQLResult ExistTable(string strOwner, string strTable, out bool bExists)
        {
            // Both the existence check and its result handling live in the base class, which
            // presumably uses DoGetCheckTableScript below.
            return this.DoExistTable(strOwner, strTable, out bExists);
        }

        public ISQLResult GetIdentityValue(out object objValue)
        {
            // Nothing is queried: the result is SUCCESS with zero and empty strings, and objValue
            // is always null.
            objValue = null;
            return new SQLResultBase(DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty);
        }

        public ISQLResult GetIdentityValue(string strOwner, string strTable, string strColumn, out object objValue)
        {
            // Owner, table and column are ignored; this returns the same fixed result as the
            // parameterless overload.
            return this.GetIdentityValue(out objValue);
        }

        protected override string DoGetCreatePrimaryKeyScript(string strOwner, string strTable, string strName,
            string columns, bool bClustered)
        {
            // columns is already a delimited, comma-joined list from PaseColumns, so it is
            // inserted without further processing.
            return string.Format(bClustered ? _createClusteredPrimaryKeySql : _createNonClusteredPrimaryKeySql,
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                this.DelimitIdentifier(strName), columns);
        }

        protected override string DoGetCreateForeignKeyScript(string strOwner, string strTable, string strName,
            string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableCols)
        {
            var primaryTable = this.DelimitIdentifier(strPrimaryTableOwner) + "." + this.DelimitIdentifier(strPrimaryTableName);
            // An empty list leaves REFERENCES with the table only; PaseColumns turns the JSON "[]"
            // into "", so that input takes this path.
            if (!string.IsNullOrWhiteSpace(primaryTableCols))
            {
                primaryTable += "(" + primaryTableCols + ")";
            }

            return string.Format(_createForeignKeySql,
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                this.DelimitIdentifier(strName), columns, primaryTable);
        }

        protected override string DoGetCreateIndexScript(string strOwner, string strTable, string strName,
            string columns, bool unique, bool ascending, bool bClustered)
        {
            var template = "";
            // unique picks the template family first, then bClustered picks the variant inside it.
            if (unique)
            {
                template = bClustered ? _createUniqueClusteredIndexSql : _createUniqueNonClusteredIndexSql;
            }
            else
            {
                template = bClustered ? _createClusteredIndexSql : _createNonClusteredIndexSql;
            }

            // ascending is not used here; sort direction is already attached to each column by
            // PaseColumns.
            return string.Format(template,
                this.DelimitIdentifier(strName),
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                columns);
        }

        protected override string DoGetCheckTableScript(string strOwner, string strTable)
        {
            // Owner and table are joined raw, not delimited, because they end up in a string
            // literal rather than as identifiers.
            var strTab = strTable;
            if (!string.IsNullOrWhiteSpace(strOwner))
            {
                strTab = strOwner + "." + strTable;
            }

            // Doubling single quotes keeps the name inside the literal: a'b becomes a''b. A null
            // table with a blank owner passes null to Format, which inserts an empty string.
            var strSql = string.Format(this._checkTablSql, strTab?.Replace("'", "''"));
            return strSql;
        }

        /// <summary>
        /// 将依次处理多个元素的 JSON 数组型字符串转换成字符串。
        /// 例如：
        /// in  : ["c1","c2"]
        /// out : c1,c2
        /// </summary>
        private string PaseColumns(string columns, bool? ascending)
        {
            // A null argument makes the deserializer throw ArgumentNullException, and text that is
            // not a JSON string array raises JsonException.
            string[] arrayColums = JsonSerializer.Deserialize<string[]>(columns);
            for (int i = 0; i < arrayColums.Length; i++)
            {
               // Each array slot is overwritten in place with its delimited form, so the list
               // keeps its input order.
               arrayColums[i] = this.DelimitIdentifier(arrayColums[i]);
               if (ascending != null)
                {
                    // The direction is appended after delimiting so that ASC or DESC stays outside
                    // the delimiters.
                    arrayColums[i] = ascending.Value ? arrayColums[i] + " ASC" : arrayColums[i] + " DESC";
                }
            }

            // Items are joined with a bare comma; an empty array gives an empty string.
            return string.Join(',',arrayColums);
        }

        private string InternalGetAddColumnScript(string strOwner, string strTable, string strName, string strDataType,
            int length, int scale, bool identity, bool nullable)
        {
            // Owner and table are always joined with a dot, as in the other ALTER builders.
            var strSql = this._addColumSql;
            strSql = string.Format(strSql,
                this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                this.DelimitIdentifier(strName),
                this.GetFullDatatypeName(strDataType, length, scale),
                identity ? "IDENTITY" : string.Empty,
                nullable ? "NULL" : "NOT NULL");
            return strSql;
        }

        //创建默认值的键用的表名和字段名，不用中括号包裹。
        private string InternalGetAddColumnDefValueScript(
            string strOwner,
            string strTable,
            string strName,
            string defValue)
        {
            // The constraint name is built from the raw names and delimited once as a whole: table
            // Orders and column Status give DF_Orders_Status. The owner is not part of the name.
            var strConstraint = "DF_" + strTable + "_" + strName;
            var strSql = this._addColumnDefSql;
            strSql = string.Format(strSql,
                        this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
                        this.DelimitIdentifier(strConstraint), defValue, this.DelimitIdentifier(strName)
                    );
            return strSql;
        }
    }
}
