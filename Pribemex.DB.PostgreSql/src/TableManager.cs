/*
 * Builds PostgreSQL DDL text by filling the positional templates below, and runs it through
 * _dbDriver.ExecuteNonQuery. Each action method gets its statement from the matching Get*Script
 * method, so a previewed script and an executed one are the same text. Identifiers go through
 * DelimitIdentifier. Names placed inside catalog queries are escaped by doubling single quotes.
 * Column lists arrive as JSON string arrays and are turned into quoted, comma-separated lists by
 * PaseColumns. Identity values take two queries: an information_schema check, then a max() on the
 * column.
 */
using Pribemex.DB.Base;
using System;
using System.Text.Json;

namespace Pribemex.DB.PostgreSql
{
    internal class TableManager : TableManagerBase, ITableManager
    {
        /// <summary>
        /// In most templates {0} is the schema and {1} the table, and both are filled with already
        /// quoted identifiers.
        /// </summary>
        private readonly string _renameTableSql = "alter table {0}.{1} rename to {2}";
        private readonly string _dropTableSql = "DROP TABLE {0}.{1}";
        private readonly string _addColumSql = "ALTER TABLE {0}.{1} ADD COLUMN {2} {3} {4}";
        private readonly string _addIdentityColumnSql = "ALTER TABLE {0}.{1} ADD COLUMN {2} {3} {4} GENERATED ALWAYS AS IDENTITY";
        private readonly string _addColumnDefSql = "ALTER TABLE {0}.{1} ADD COLUMN {2} {3} {4} DEFAULT {5}";
        private readonly string _renameColumnSql = "ALTER TABLE {0}.{1} RENAME COLUMN {2} TO {3}";
        /// <summary>
        /// The ALTER COLUMN templates end in a semicolon because GetAlterColumnScript can put
        /// several of them into one multi-line script.
        /// </summary>
        private readonly string _alterColumnTypeSql = "ALTER TABLE {0}.{1} ALTER COLUMN {2} TYPE {3};";
        private readonly string _alterColumnDefaultSql = "ALTER TABLE {0}.{1} ALTER COLUMN {2} SET DEFAULT {3};";
        private readonly string _alterColumnDropDefaultSql = "ALTER TABLE {0}.{1} ALTER COLUMN {2} DROP DEFAULT;";
        private readonly string _alterColumnNotNullSql = "ALTER TABLE {0}.{1} ALTER COLUMN {2} SET NOT NULL;";
        private readonly string _alterColumnDropNotNullSql = "ALTER TABLE {0}.{1} ALTER COLUMN {2} DROP NOT NULL;";
        private readonly string _alterColumnIdentitySql = "ALTER TABLE {0}.{1} ALTER COLUMN {2} ADD GENERATED ALWAYS AS IDENTITY;";
        private readonly string _alterColumnDropIdentitySql = "ALTER TABLE {0}.{1} ALTER COLUMN {2} DROP IDENTITY IF EXISTS";
        private readonly string _dropColumnSql = "ALTER TABLE {0}.{1} DROP COLUMN {2}";
        private readonly string _createPrimaryKeySql = "ALTER TABLE {0}.{1} ADD CONSTRAINT {2} PRIMARY KEY ({3})";
        /// <summary>
        /// Index statements qualify the index only by schema, because PostgreSQL indexes live in
        /// the schema and not under the table.
        /// </summary>
        private readonly string _renameIndex = "ALTER INDEX {0}.{1} RENAME TO {2}";
        private readonly string _dropConstraintSql = "ALTER TABLE {0}.{1} DROP CONSTRAINT {2}";
        /// <summary>
        /// Unlike the others, {0} here takes the full schema.table text and {3} the referenced
        /// table with its optional column list.
        /// </summary>
        private readonly string _createForeignKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3}";
        private readonly string _renameConstraintSql = "ALTER TABLE {0}.{1} RENAME CONSTRAINT {2} TO {3}";
        /// <summary>
        /// {0} is the index name, {1}.{2} the schema and table, and {3} a column list already built
        /// by PaseColumns.
        /// </summary>
        private readonly string _createIndexSql = "CREATE INDEX {0} ON {1}.{2} ({3})";
        private readonly string _createUniqueIndexSql = "CREATE UNIQUE INDEX {0} ON {1}.{2} ({3})";
        private readonly string _dropIndexSql = "DROP INDEX {0}.{1}";
        /// <summary>
        /// {0} receives a whole WHERE condition built by DoGetCheckTableScript.
        /// </summary>
        private string _checkTablSql = "select 1 from pg_tables where {0}";

        /// <summary>
        /// The names sit inside single-quoted literals, so callers pass them through EscapeLiteral.
        /// They are matched as stored in the catalog and not as quoted identifiers.
        /// </summary>
        private string _identityColumnSql = "select is_identity from information_schema.columns where table_schema='{0}' and table_name = '{1}' and column_name='{2}'";
        private string _identityColumnSqlWithoutSchema = "select is_identity from information_schema.columns where table_name = '{0}' and column_name='{1}'";
        /// <summary>
        /// Reads the largest value currently in the column, which is not the sequence's next value.
        /// </summary>
        private string _identityColumnValueSql = "select max({0}) from {1}";

        public TableManager(IDBDriver dbDriver) : base(dbDriver)
        {
        }

        public override ITableInfo NewTableInfo()
        {
            // Passes this manager's DelimitIdentifier so that the table definition quotes names
            // the same way as the ALTER statements built here.
            return new TableInfo(DelimitIdentifier, _sqlHelper);
        }

        public ISQLResult CreateTable(ITableInfo tableInfo)
        {
            // The whole CREATE statement is the table definition's ToString output, and it is sent
            // without parameters.
            string sSQL = tableInfo.ToString()!;
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult RenameTable(string strOwner, string strName, string strNewName)
        {
            string sSQL = GetRenameTableScript(strOwner, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult DropTable(string strOwner, string strName)
        {
            string sSQL = GetDropTableScript(strOwner, strName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public string GetDropTableScript(string strOwner, string strName)
        {
            string sSQL;
            sSQL = string.Format(_dropTableSql, DelimitIdentifier(strOwner), DelimitIdentifier(strName));
            return sSQL;
        }

        public string GetRenameTableScript(string strOwner, string strName, string strNewName)
        {
            string sSQL;
            sSQL = string.Format(_renameTableSql, DelimitIdentifier(strOwner), DelimitIdentifier(strName), DelimitIdentifier(strNewName));
            return sSQL;
        }

        public ISQLResult AddColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue)
        {
            string sSQL = GetAddColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }
        
        public ISQLResult RenameColumn(string strOwner, string strTable, string strName, string strNewName)
        {
            string sSQL = GetRenameColumnScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult DropColumn(string strOwner, string strTable, string strName)
        {
            string sSQL = GetDropColumnScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult AlterColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue)
        {
            string sSQL = GetAlterColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        /// <summary>
        /// Emits at most two statements, each on its own line. A non-blank strDataType adds a TYPE
        /// change using the text from GetFullDatatypeName. nullable "Y" or "y" drops NOT NULL, "N"
        /// or "n" sets it, and any other value, including null, leaves nullability unchanged. For
        /// example, type "int" with nullable "n" gives a TYPE line followed by a SET NOT NULL line.
        /// A blank type with nullable "x" gives an empty string.
        /// </summary>
        public string GetAlterColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue)
        {
            string sSQL;
            var sb = new System.Text.StringBuilder();
            string quotedOwner = DelimitIdentifier(strOwner);
            string quotedTable = DelimitIdentifier(strTable);
            string quotedName = DelimitIdentifier(strName);

            if (!string.IsNullOrWhiteSpace(strDataType))
            {
                string fullDatatype = GetFullDatatypeName(strDataType, length, scale);
                sb.AppendLine(string.Format(_alterColumnTypeSql, quotedOwner, quotedTable, quotedName, fullDatatype));
            }

            if ("Y".Equals(nullable, StringComparison.OrdinalIgnoreCase))
            {
                sb.AppendLine(string.Format(_alterColumnDropNotNullSql, quotedOwner, quotedTable, quotedName));
            }
            else if ("N".Equals(nullable, StringComparison.OrdinalIgnoreCase))
            {
                sb.AppendLine(string.Format(_alterColumnNotNullSql, quotedOwner, quotedTable, quotedName));
            }

            sSQL = sb.ToString();
            return sSQL;
        }

        public string GetRenameColumnScript(string strOwner, string strTable, string strName, string strNewName)
        {
            string sSQL;
            sSQL = string.Format(_renameColumnSql, DelimitIdentifier(strOwner), DelimitIdentifier(strTable), DelimitIdentifier(strName), DelimitIdentifier(strNewName));
            return sSQL;
        }

        public string GetAddColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue)
        {
            string quotedOwner = DelimitIdentifier(strOwner);
            string quotedTable = DelimitIdentifier(strTable);
            string quotedName = DelimitIdentifier(strName);
            string fullDatatype = GetFullDatatypeName(strDataType, length, scale);
            // Identity columns and serial types get no nullability word. That keeps text like
            // "serial NOT NULL" out of the statement.
            string nullfy = nullable ? "NULL" : "NOT NULL";
            // Avoid "serial NOT NULL"
            if (identity || DataTypeHelper.IsSerialType(fullDatatype))
            {
                nullfy = string.Empty;
            }

            // Identity takes priority over a default: when identity is set, defValue is not placed
            // in the statement. Because nullfy is empty here, the text has two spaces before
            // GENERATED.
            if (identity)
            {
                return string.Format(_addIdentityColumnSql, quotedOwner, quotedTable, quotedName, fullDatatype, nullfy);
            }
            // The default text is inserted as given, so string defaults must already include their
            // quotes, for example 'abc'.
            if (!string.IsNullOrWhiteSpace(defValue))
            {
                return string.Format(_addColumnDefSql, quotedOwner, quotedTable, quotedName, fullDatatype, nullfy, defValue);
            }
            // This template has no {5}, so the extra defValue argument does not appear in the
            // output.
            return string.Format(_addColumSql, quotedOwner, quotedTable, quotedName, fullDatatype, nullfy, defValue);
        }

        public string GetDropColumnScript(string strOwner, string strTable, string strName)
        {
            string sSQL;
            sSQL = string.Format(_dropColumnSql, DelimitIdentifier(strOwner), DelimitIdentifier(strTable), DelimitIdentifier(strName));

            return sSQL;
        }

        public ISQLResult CreatePrimaryKey(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            string sSQL = GetCreatePrimaryKeyScript(strOwner, strTable, strName, columns, bClustered);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult RenamePrimaryKey(string strOwner, string strTable, string strName, string strNewName)
        {
            string sSQL = GetRenamePrimaryKeyScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult DropPrimaryKey(string strOwner, string strTable, string strName)
        {
            string sSQL = GetDropPrimaryKeyScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public string GetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            // columns is JSON text such as ["id","code"]. It is turned into
            // DelimitIdentifier(id),DelimitIdentifier(code) before the base-class hook fills the
            // template.
            string cols = PaseColumns(columns);
            return DoGetCreatePrimaryKeyScript(strOwner, strTable, strName, cols, bClustered);
        }

        public string GetRenamePrimaryKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            string sSQL;
            // Primary and foreign keys are both table constraints in PostgreSQL, so renaming and
            // dropping them share the same RENAME CONSTRAINT and DROP CONSTRAINT templates.
            sSQL = string.Format(_renameConstraintSql, DelimitIdentifier(strOwner), DelimitIdentifier(strTable), DelimitIdentifier(strName), DelimitIdentifier(strNewName));
            return sSQL;
        }

        public string GetDropPrimaryKeyScript(string strOwner, string strTable, string strName)
        {
            string sSQL;
            sSQL = string.Format(_dropConstraintSql, DelimitIdentifier(strOwner), DelimitIdentifier(strTable), DelimitIdentifier(strName));

            return sSQL;
        }

        public ISQLResult CreateForeignKey(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
        {
            string sSQL = GetCreateForeignKeyScript(strOwner, strTable, strName, columns, strPrimaryTableOwner, strPrimaryTableName, primaryTableColumns);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult RenameForeignKey(string strOwner, string strTable, string strName, string strNewName)
        {
            string sSQL = GetRenameForeignKeyScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult DropForeignKey(string strOwner, string strTable, string strName)
        {
            string sSQL = GetDropForeignKeyScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public string GetRenameForeignKeyScript(string strOwner, string strTable, string strName, string strNewName)
        {
            string sSQL;
            sSQL = string.Format(_renameConstraintSql, DelimitIdentifier(strOwner), DelimitIdentifier(strTable), DelimitIdentifier(strName), DelimitIdentifier(strNewName));
            return sSQL;
        }

        public string GetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
        {
            // Both lists are JSON arrays. An empty array for primaryTableColumns becomes an empty
            // string, which DoGetCreateForeignKeyScript treats as no referenced column list.
            string cols = PaseColumns(columns);
            string pks = PaseColumns(primaryTableColumns);

            return DoGetCreateForeignKeyScript(strOwner, strTable, strName, cols, strPrimaryTableOwner, strPrimaryTableName, pks);
        }

        public string GetDropForeignKeyScript(string strOwner, string strTable, string strName)
        {
            string sSQL;
            sSQL = string.Format(_dropConstraintSql, DelimitIdentifier(strOwner), DelimitIdentifier(strTable), DelimitIdentifier(strName));
            return sSQL;
        }

        public ISQLResult CreateIndex(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            string sSQL = GetCreateIndexScript(strOwner, strTable, strName, columns, unique, ascending, bClustered);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult RenameIndex(string strOwner, string strTable, string strName, string strNewName)
        {
            string sSQL = GetRenameIndexScript(strOwner, strTable, strName, strNewName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public ISQLResult DropIndex(string strOwner, string strTable, string strName)
        {
            string sSQL = GetDropIndexScript(strOwner, strTable, strName);
            return _dbDriver.ExecuteNonQuery(sSQL, null);
        }

        public string GetRenameIndexScript(string strOwner, string strTable, string strName, string strNewName)
        {
            // strTable is not part of the statement, since the index is addressed as schema.index.
            return string.Format(_renameIndex, DelimitIdentifier(strOwner), DelimitIdentifier(strName), DelimitIdentifier(strNewName));
        }

        public string GetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            // The same direction is applied to every column. For example, ["a","b"] with ascending
            // false becomes DelimitIdentifier(a) DESC,DelimitIdentifier(b) DESC.
            string cols = PaseColumns(columns, ascending);
            return DoGetCreateIndexScript(strOwner, strTable, strName, cols, unique, ascending, bClustered);
        }

        public string GetDropIndexScript(string strOwner, string strTable, string strName)
        {
            // As with rename, the index is dropped by schema.index and strTable plays no part.
            return string.Format(_dropIndexSql, DelimitIdentifier(strOwner), DelimitIdentifier(strName));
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
            objValue = null;

            // The max() query runs only for columns that information_schema reports as identity.
            // For other columns objValue stays null and a success result is returned.
            if (IsIdentityColumn(strOwner, strTable, strColumn))
            {
                object? tmpValue = null;
                // The reader callback writes into the captured local, which is copied to objValue
                // only after ExecuteSql returns, because out parameters cannot be captured by a
                // lambda.
                Action<IDataReader> readAction = (reader) =>
                {
                    reader.GetValue(0, out tmpValue);
                };

                // With a blank owner the table name is left unqualified, so PostgreSQL resolves it
                // through the session's search_path.
                string fullTableName = !string.IsNullOrWhiteSpace(strOwner) ?
                    DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable) :
                    DelimitIdentifier(strTable);
                string sql = string.Format(_identityColumnValueSql, DelimitIdentifier(strColumn), fullTableName);
                var result = ExecuteSql(sql, readAction);
                objValue = tmpValue;
                return result;
            }

            // The success result for a non-identity column carries 0 and empty strings.
            return new SQLResultBase(DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty);
        }

        /// <summary>
        /// Returns true only when the catalog query yields is_identity equal to YES, compared
        /// case-insensitively. The ExecuteSql result is not checked, so a missing column or a
        /// failed query leaves identity empty and gives false.
        /// </summary>
        private bool IsIdentityColumn(string strOwner, string strTable, string strColumn)
        {
            string identity = string.Empty;
            Action<IDataReader> readAction = (reader) =>
            {
                reader.GetString(0, out identity);
            };
            // Without an owner the lookup matches the table name in any schema.
            string checkSql = string.IsNullOrWhiteSpace(strOwner) ? string.Format(_identityColumnSqlWithoutSchema, EscapeLiteral(strTable), EscapeLiteral(strColumn)) :
                string.Format(_identityColumnSql, EscapeLiteral(strOwner), EscapeLiteral(strTable), EscapeLiteral(strColumn));
            ExecuteSql(checkSql, readAction);
            return "YES".Equals(identity, StringComparison.OrdinalIgnoreCase);
        }

        protected override string DoGetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
        {
            string sSQL = string.Format(_createPrimaryKeySql, DelimitIdentifier(strOwner), DelimitIdentifier(strTable), DelimitIdentifier(strName), columns);
            return sSQL;
        }

        protected override string DoGetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableCols)
        {
            // The referenced table is always schema-qualified here. The parenthesised column list
            // is added only when it is not blank; otherwise PostgreSQL references that table's
            // primary key.
            string pks = DelimitIdentifier(strPrimaryTableOwner) + "." + DelimitIdentifier(strPrimaryTableName);
            if (!string.IsNullOrWhiteSpace(primaryTableCols))
            {
                pks += "(" + primaryTableCols + ")";
            }

            string sSQL = string.Format(_createForeignKeySql, DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strTable), DelimitIdentifier(strName), columns, pks);
            return sSQL;
        }

        protected override string DoGetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
        {
            // Uniqueness only picks the template. The columns already carry their ASC or DESC from
            // PaseColumns.
            string sql = unique ? _createUniqueIndexSql : _createIndexSql;

            string sSQL = string.Format(sql, DelimitIdentifier(strName), DelimitIdentifier(strOwner), DelimitIdentifier(strTable), columns);
            return sSQL;
        }

        protected override string DoGetCheckTableScript(string strOwner, string strTable)
        {
            // The condition is built as literals for pg_tables. For example, table it's with owner
            // app gives tablename = 'it''s' and schemaname = 'app'. Without an owner, a table of
            // that name in any schema counts.
            string option = "tablename = '" + EscapeLiteral(strTable) + "'";
            if (!string.IsNullOrWhiteSpace(strOwner))
            {
                option += " and schemaname = '" + EscapeLiteral(strOwner) + "'";
            }

            return string.Format(_checkTablSql, option);
        }

        private static string EscapeLiteral(string? value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal. A null value
            // becomes an empty string.
            return value?.Replace("'", "''") ?? string.Empty;
        }

        private string PaseColumns(string columns, bool? ascending = null)
        {
            // The text must be a JSON array of strings. Malformed JSON throws a JsonException from
            // the deserializer.
            string[] cols = JsonSerializer.Deserialize<string[]>(columns)!;

            for (int index = 0; index < cols.Length; index++)
            {
                // A null ascending means no direction suffix, as used for key columns. true or
                // false appends ASC or DESC to every column.
                if (ascending.HasValue)
                {
                    cols[index] = ascending.Value ? DelimitIdentifier(cols[index]) + " ASC" : DelimitIdentifier(cols[index]) + " DESC";
                }
                else
                {
                    cols[index] = DelimitIdentifier(cols[index]);
                }
            }
            // Columns are joined with a bare comma, and an empty array gives an empty string.
            return string.Join(',', cols);
        }
    }
}
