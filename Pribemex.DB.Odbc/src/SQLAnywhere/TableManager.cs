/*
 * Builds DDL text for tables, columns, keys and indexes by filling fixed format templates, and
 * runs it through the inherited driver. Each public action method calls its matching Get...Script
 * method and passes the text to ExecuteNonQuery, so the script methods can also be called alone to
 * get the SQL without running it. Object names go through DelimitIdentifier, and owner and table
 * are joined with a dot. Column lists arrive as JSON string arrays and are flattened by
 * PaseColumns. Renaming keys and indexes returns a failure result or an empty script and sends
 * nothing to the database.
 */
using Pribemex.DB.Base;
using System;
using System.Text.Json;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class TableManager : TableManagerBase, ITableManager
{
    #region field
    /// <summary>
    /// In every table and column template, {0} receives the already delimited and dot-joined
    /// owner.table pair, not a bare table name.
    /// </summary>
    private readonly string _renameTableSql = "ALTER TABLE {0} RENAME {1}";
    private readonly string _dropTableSql = "DROP TABLE {0}";
    /// <summary>
    /// The six slots are table, column, full type, identity keyword, null literal and default
    /// clause. Unused slots become empty strings, so the result can carry doubled or trailing
    /// spaces.
    /// </summary>
    private readonly string _addColumSql = "ALTER TABLE {0} ADD {1} {2} {3} {4} {5}";
    private readonly string _renameColumnSql = "ALTER TABLE {0} RENAME {1} to {2}";
    private readonly string _dropColumnSql = "ALTER TABLE {0} DELETE {1}";
    private readonly string _alterColumnSql = "ALTER TABLE {0} ALTER {1} {2} {3} {4} {5}";

    /// <summary>
    /// {2} is inserted as the comma-joined column list that PaseColumns returns; the columns are
    /// not delimited here.
    /// </summary>
    private readonly string _createClusteredPrimaryKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY CLUSTERED ({2})";
    private readonly string _createNonClusteredPrimaryKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} PRIMARY KEY NONCLUSTERED ({2})";
    private readonly string _dropPrimaryKeySql = "ALTER TABLE {0} DELETE PRIMARY KEY";

    private readonly string _createForeignKeySql = "ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3}";
    private readonly string _dropForeignKeySql = "ALTER TABLE {0} DELETE FOREIGN KEY {1}"; //here last {1} must be constraint_name

    /// <summary>
    /// The index templates put the index name in {0} and the table in {1}, the reverse of the
    /// constraint templates.
    /// </summary>
    private readonly string _createClusteredIndexSql = "CREATE CLUSTERED INDEX {0} ON {1} ({2})";
    private readonly string _createNonClusteredIndexSql = "CREATE NONCLUSTERED INDEX {0} ON {1} ({2})";
    private readonly string _createUniqueClusteredIndexSql = "CREATE UNIQUE CLUSTERED INDEX {0} ON {1} ({2})";
    private readonly string _createUniqueNonClusteredIndexSql = "CREATE UNIQUE NONCLUSTERED INDEX {0} ON {1} ({2})";
    private readonly string _dropIndexSql = "DROP INDEX {0}";

    /// <summary>
    /// Not readonly, unlike the other templates. {0} lands inside a quoted string literal, so
    /// DoGetCheckTableScript escapes quotes before filling it.
    /// </summary>
    private string _checkTablSql = "select 1 from sys.sysobject where object_id = object_id('{0}')";
    #endregion

    /// <summary>
    /// The driver is handed to the base class, which supplies the _dbDriver and _sqlHelper used by
    /// the methods below.
    /// </summary>
    public TableManager(IDBDriver dbDriver) : base(dbDriver)
    {

    }

    #region create/alter/drop table
    /// <summary>
    /// The table info gets this class's DelimitIdentifier as a delegate, so names it quotes follow
    /// the same rules as the scripts built here.
    /// </summary>
    public override ITableInfo NewTableInfo()
    {
        return new TableInfo(this.DelimitIdentifier, _sqlHelper);
    }

    public ISQLResult CreateTable(ITableInfo tableInfo)
    {
        // The whole CREATE statement comes from the table info's ToString, so this method adds no
        // SQL of its own.
        string sql = tableInfo.ToString();
        return _dbDriver.ExecuteNonQuery(sql);
    }

    public ISQLResult RenameTable(string strOwner, string strName, string strNewName)
    {
        string createSql = GetRenameTableScript(strOwner, strName, strNewName);
        return _dbDriver.ExecuteNonQuery(createSql);
    }

    public ISQLResult DropTable(string strOwner, string strName)
    {
        string createSql = GetDropTableScript(strOwner, strName);
        return _dbDriver.ExecuteNonQuery(createSql);
    }

    public string GetDropTableScript(string strOwner, string strName)
    {
        //make the object name safe from reserve key
        return string.Format(_dropTableSql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strName));
    }

    public string GetRenameTableScript(string strOwner, string strName, string strNewName)
    {
        //make the object name safe from reserve key
        return string.Format(_renameTableSql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strName), this.DelimitIdentifier(strNewName));
    }

    #endregion

    #region add/alter/rename/delete column
    public ISQLResult AddColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue)
    {
        string createSql = GetAddColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue);
        return _dbDriver.ExecuteNonQuery(createSql);
    }

    public ISQLResult RenameColumn(string strOwner, string strTable, string strName, string strNewName)
    {
        string createSql = GetRenameColumnScript(strOwner, strTable, strName, strNewName);
        return _dbDriver.ExecuteNonQuery(createSql);
    }

    public ISQLResult DropColumn(string strOwner, string strTable, string strName)
    {
        string createSql = GetDropColumnScript(strOwner, strTable, strName);
        return _dbDriver.ExecuteNonQuery(createSql);
    }

    public ISQLResult AlterColumn(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue)
    {
        string strCreateSql = GetAlterColumnScript(strOwner, strTable, strName, strDataType, length, scale, identity, nullable, defValue);
        return _dbDriver.ExecuteNonQuery(strCreateSql);
    }

    /// <summary>
    /// Unlike GetAddColumnScript, nullable is a string here and is turned into SQL by the inherited
    /// GetNullableLiteral.
    /// </summary>
    public string GetAlterColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, string nullable, string defValue)
    {
        //make the object name safe from reserve key
        string strNullable = this.GetNullableLiteral(nullable);
        // A null, empty or whitespace default leaves the last slot empty; otherwise the value is
        // appended unquoted, so a text default must already carry its quotes, e.g. "'x'" gives
        // DEFAULT 'x'.
        string strDefValue = string.IsNullOrWhiteSpace(defValue) ? string.Empty : "DEFAULT " + defValue;

        return string.Format(_alterColumnSql, new object[]
        {
            this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
            this.DelimitIdentifier(strName),
            this.GetFullDatatypeName(strDataType, length, scale),
            identity ? "IDENTITY" : string.Empty,
            strNullable,
            strDefValue
        });
    }

    public string GetRenameColumnScript(string strOwner, string strTable, string strName, string strNewName)
    {
        //make the object name safe from reserve key
        return string.Format(_renameColumnSql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable), this.DelimitIdentifier(strName), this.DelimitIdentifier(strNewName));
    }

    /// <summary>
    /// Example: owner o, table t, column c, identity false, nullable false, no default fills the
    /// template as ALTER TABLE o.t ADD c plus the type, two spaces, NOT NULL and a trailing space,
    /// with names in their delimited form.
    /// </summary>
    public string GetAddColumnScript(string strOwner, string strTable, string strName, string strDataType, int length, int scale, bool identity, bool nullable, string defValue)
    {
        //make the object name safe from reserve key
        return string.Format(_addColumSql, new object[]
        {
            this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable),
            this.DelimitIdentifier(strName),
            this.GetFullDatatypeName(strDataType, length, scale),
            identity ? "IDENTITY" : string.Empty,
            nullable ? "NULL" : "NOT NULL",
            !string.IsNullOrWhiteSpace(defValue) ? "default " + defValue : string.Empty
        });
    }

    public string GetDropColumnScript(string strOwner, string strTable, string strName)
    {
        //make the object name safe from reserve key
        return string.Format(_dropColumnSql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable), this.DelimitIdentifier(strName));
    }
    #endregion

    #region add/rename/delete constraint
    public ISQLResult CreatePrimaryKey(string strOwner, string strTable, string strName, string columns, bool bClustered)
    {
        string createSql = GetCreatePrimaryKeyScript(strOwner, strTable, strName, columns, bClustered);

        var result = _dbDriver.ExecuteNonQuery(createSql);
        return result;
    }

    /// <summary>
    /// Returns a failure result built locally; no SQL is sent and the key keeps its name.
    /// </summary>
    public ISQLResult RenamePrimaryKey(string strOwner, string strTable, string strName, string strNewName)
    {
        return new SQLResultBase(DBDriverConstants.FAILURE, 0, string.Empty, string.Empty);
    }

    public ISQLResult DropPrimaryKey(string strOwner, string strTable, string strName)
    {
        string dropSql = GetDropPrimaryKeyScript(strOwner, strTable, strName);

        var result = _dbDriver.ExecuteNonQuery(dropSql);
        return result;
    }

    public string GetRenamePrimaryKeyScript(string strOwner, string strTable, string strName, string strNewName)
    {
        return string.Empty;
    }

    /// <summary>
    /// Primary key columns are parsed with a null direction, so no ASC or DESC is appended to them.
    /// </summary>
    public string GetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
    {
        string converterdColumns = this.PaseColumns(columns, null);
        return DoGetCreatePrimaryKeyScript(strOwner, strTable, strName, converterdColumns, bClustered);
    }

    public string GetDropPrimaryKeyScript(string strOwner, string strTable, string strName)
    {
        // The template deletes the table's primary key without naming it, so strName is not used.
        return string.Format(_dropPrimaryKeySql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable));
    }

    public ISQLResult CreateForeignKey(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
    {
        string createSql = GetCreateForeignKeyScript(strOwner, strTable, strName, columns, strPrimaryTableOwner, strPrimaryTableName, primaryTableColumns);

        var result = _dbDriver.ExecuteNonQuery(createSql);
        return result;
    }

    public ISQLResult RenameForeignKey(string strOwner, string strTable, string strName, string strNewName)
    {
        return new SQLResultBase(DBDriverConstants.FAILURE, 0, string.Empty, string.Empty);
    }

    public ISQLResult DropForeignKey(string strOwner, string strTable, string strName)
    {
        string dropSql = GetDropForeignKeyScript(strOwner, strTable, strName);

        var result = _dbDriver.ExecuteNonQuery(dropSql);
        return result;
    }

    public string GetRenameForeignKeyScript(string strOwner, string strTable, string strName, string strNewName)
    {
        return string.Empty;
    }

    /// <summary>
    /// Both column lists are parsed with a null direction. Their order must match position by
    /// position, because the referencing and referenced columns are paired that way.
    /// </summary>
    public string GetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns)
    {
        string converterdColumns = PaseColumns(columns, null);
        string converterdPrimaryColumns = PaseColumns(primaryTableColumns, null);
        return DoGetCreateForeignKeyScript(strOwner, strTable, strName, converterdColumns, strPrimaryTableOwner, strPrimaryTableName, converterdPrimaryColumns);
    }

    public string GetDropForeignKeyScript(string strOwner, string strTable, string strName)
    {
        // The constraint name is delimited and placed after DELETE FOREIGN KEY.
        return string.Format(_dropForeignKeySql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable), this.DelimitIdentifier(strName));
    }


    public ISQLResult CreateIndex(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
    {
        string createSql = GetCreateIndexScript(strOwner, strTable, strName, columns, unique, ascending, bClustered);

        var result = _dbDriver.ExecuteNonQuery(createSql);
        return result;
    }

    public ISQLResult RenameIndex(string strOwner, string strTable, string strName, string strNewName)
    {
        return new SQLResultBase(DBDriverConstants.FAILURE, 0, string.Empty, string.Empty);
    }

    public ISQLResult DropIndex(string strOwner, string strTable, string strName)
    {
        string dropSql = GetDropIndexScript(strOwner, strTable, strName);

        var result = _dbDriver.ExecuteNonQuery(dropSql);
        return result;
    }

    public string GetRenameIndexScript(string strOwner, string strTable, string strName, string strNewName)
    {
        return string.Empty;
    }

    public string GetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
    {
        // The single ascending flag is applied to every column. For example ["a","b"] with
        // ascending false becomes "a DESC,b DESC".
        string converterColumns = PaseColumns(columns, ascending);
        return DoGetCreateIndexScript(strOwner, strTable, strName, converterColumns, unique, ascending, bClustered);
    }

    /// <summary>
    /// strOwner and strTable are not used, and strName is inserted as given, without
    /// DelimitIdentifier.
    /// </summary>
    public string GetDropIndexScript(string strOwner, string strTable, string strName)
    {
        //Because the format of index name after this plugin convered is strOwner.strTableName.strIndeName
        //so use the name directly, not use "ON" phrase
        return string.Format(_dropIndexSql, strName);
    }
    #endregion

    public string GetTableScript(string strOwner, string strName)
    {
        return this.DoGetTableScript(strOwner, strName);
    }

    public ISQLResult ExistTable(string strOwner, string strTable, out bool bExists)
    {
        return DoExistTable(strOwner, strTable, out bExists);
    }

    public ISQLResult GetIdentityValue(out object objValue)
    {
        return DoGetIdentityValue(out objValue);
    }

    /// <summary>
    /// The owner, table and column arguments are not used; this overload returns the same value as
    /// the parameterless one.
    /// </summary>
    public ISQLResult GetIdentityValue(string strOwner, string strTable, string strColumn, out object objValue)
    {
        return DoGetIdentityValue(out objValue);
    }

    #region protected methods

    protected override string DoGetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered)
    {
        // The constraint name is delimited, but the columns string is inserted as it arrived from
        // PaseColumns.
        return string.Format(bClustered ? _createClusteredPrimaryKeySql : _createNonClusteredPrimaryKeySql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable), this.DelimitIdentifier(strName), columns);  //columns here like: [fld_integer DESC][,..][...]
    }

    protected override string DoGetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns, string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableCols)
    {
        string strPrimaryTable = this.DelimitIdentifier(strPrimaryTableOwner) + "." + this.DelimitIdentifier(strPrimaryTableName);
        // A null, empty or whitespace referenced-column list leaves REFERENCES with only
        // owner.table and no parenthesised columns.
        if (!string.IsNullOrWhiteSpace(primaryTableCols))
        {
            strPrimaryTable += "(" + primaryTableCols + ")";
        }
        return string.Format(_createForeignKeySql, this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable), this.DelimitIdentifier(strName), columns, strPrimaryTable);
    }

    protected override string DoGetCreateIndexScript(string strOwner, string strTable, string strName, string columns, bool unique, bool ascending, bool bClustered)
    {
        string formatString = string.Empty;
        // Uniqueness and clustering together pick one of four templates; the ascending flag is not
        // used here because it has already been applied to columns.
        if (unique)
        {
            formatString = bClustered ? _createUniqueClusteredIndexSql : _createUniqueNonClusteredIndexSql;
        }
        else
        {
            formatString = bClustered ? _createClusteredIndexSql : _createNonClusteredIndexSql;
        }
        return string.Format(formatString, this.DelimitIdentifier(strName), this.DelimitIdentifier(strOwner) + "." + this.DelimitIdentifier(strTable), columns);
    }

    protected override string DoGetCheckTableScript(string strOwner, string strTable)
    {
        string strObject = strTable;
        // A null, empty or whitespace owner leaves the bare table name, so object_id resolves it
        // without an owner prefix.
        if (!string.IsNullOrWhiteSpace(strOwner))
        {
            strObject = strOwner + "." + strTable;
        }

        // Backslashes are doubled and single quotes are doubled so that the name stays inside the
        // string literal. For example owner o'x and table t produce object_id('o''x.t').
        return string.Format(_checkTablSql, strObject?.Replace("\\", "\\\\").Replace("'", "''"));
    }

    private string PaseColumns(string columns, bool? ascending)
    {
        // columns must be a JSON array of strings, e.g. ["id","name"]. Each entry is used as
        // written, with no delimiting.
        var columnArray = JsonSerializer.Deserialize<string[]>(columns);
        for (int i = 0; i < columnArray.Length; i++)
        {
            // A null direction leaves the names unchanged; true appends " ASC" and false appends "
            // DESC" to each one.
            if (ascending != null)
            {
                columnArray[i] = ascending.Value ? columnArray[i] + " ASC" : columnArray[i] + " DESC";
            }
        }
        // Entries are joined with a bare comma and no space, e.g. "id ASC,name ASC".
        return string.Join(',', columnArray);
    }
    #endregion
}
