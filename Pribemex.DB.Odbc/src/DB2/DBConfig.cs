using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.DB2;

/// <summary>
/// ODBC DB2 database configuration.
/// </summary>
internal class DBConfig : DBConfigBase, IDBConfig
{
    /// <summary>
    /// Every capability here is either a fixed constant or derived from the SQL helper, which is
    /// the only dependency. IsClusteredIndex and IsClusteredPrimaryKey search the helper's
    /// create-index and alter-primary-key templates for a "&amp;Clustered" token, so changing those
    /// templates changes the answer. IsReturnValue follows IsProcedure: if procedures are turned
    /// off, return values are reported as unsupported too. The limits are fixed numbers: 128 bytes
    /// for names, owners and short or long character lengths, 256 for concatenation results, scale
    /// up to 18, and 28 native types. RPC arguments and indicator arrays are capped at 32767 bytes,
    /// the largest value a short can hold, with 2 bytes for each indicator or length element, so
    /// one array holds at most 16383 elements. Because IsCheckBlobLength and IsCheckArrayLength
    /// return false, these caps are reported but not enforced. UseSpecificalName, IsLocalizeDate
    /// and GetOuterJoinSyntax come from the base class.
    /// </summary>
    public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper) { }
    #region Section of methods that get database parameter values, which implements the IDBConfig interface.
    /// <summary>
    /// Whether or not to bind stored procedure input parameters.
    /// </summary>
    public short GetBindSPInput() => 2;

    /// <summary>
    /// Whether the RDBMS server compares strings in a case-sensitive or insensitive manner.
    /// </summary>
    public short GetCaseSensitive() => 2;

    /// <summary>
    /// How qualifier and owner names are used in data manipulation statements
    /// (SELECT, INSERT, UPDATE, DELETE, DECLARE CURSOR, LOCK TABLE).
    /// </summary>
    public short GetQualifiers() => 0;

    /// <summary>
    /// Maximum number of bytes of the result of concatenating two character strings.
    /// </summary>
    public int GetMaxConcat() => 256;

    /// <summary>
    /// Maximum number of characters required by a character LONG VARCHAR in a base table.
    /// </summary>
    public int GetMaxLongLength() => 128;

    /// <summary>
    /// Maximum number of bytes for an identifier name, such as a column name, cursor name, index name, 
    /// procedure name, schema name, table name, view name, correlation name, label, savepoint name, 
    /// Or Savepoint identifier.
    /// </summary>
    public int GetMaxNameLength() => 128;

    /// <summary>
    /// Maximum number of bytes for a schema name.
    /// </summary>
    public int GetMaxOwnerLength() => 128;

    /// <summary>
    /// Maximum decimal digits of scale, for DECIMAL or NUMERIC column.
    /// </summary>
    public int GetMaxScale() => 18;

    /// <summary>
    /// Maximum number of characters required by a character column in base table.
    /// </summary>
    public int GetMaxShortLength() => 128;

    /// <summary>
    /// Native number of data types in database.
    /// </summary>
    public int GetNumOfDataTypes() => 28;

    /// <summary>
    /// Whether the RDBMS server escapes multiple-insert SQL for force columns when upgrading a DW.
    /// </summary>
    public bool IsAddColumn() => false;

    /// <summary>
    /// Whether keyword OUTER should be followed "FROM".
    /// </summary>
    public bool IsAddOuterKeyworkBeforeTableName() => false;

    /// <summary>
    /// Whether database supports alter statement to alter foreign key definition. 
    /// </summary>
    public bool IsAlterForeignKey() => false;

    /// <summary>
    /// Whether database supports alter statement to alter primary key definition.
    /// </summary>
    public bool IsAlterPrimaryKey() => false;

    /// <summary>
    /// Whether database supports using batched SQL statements.
    /// </summary>
    public bool IsBatch() => false;

    /// <summary>
    /// IsFormatArgsAsExp is used to change the database parameter to expression's argument.
    /// </summary>
    public bool IsFormatArgsAsExp() => false;

    /// <summary>
    /// whether database supports bind float as string.
    /// </summary>
    public bool IsBindFloatAsString() => false;

    /// <summary>
    /// Whether database supports binding input parameters or not, default value is true.
    /// </summary>
    public bool IsBindInputParm() => true;

    /// <summary>
    /// Whether the database utility can change database or not.
    /// </summary>
    public bool IsChangeDatabase() => false;

    /// <summary>
    /// Whether the DBMS supports the ChangeDB Transact-SQL statement.
    /// </summary>
    public bool IsChangeDB() => false;

    /// <summary>
    /// Whether the DBMS supports the Sp_dbmsChangeNulls Transact-SQL statement.
    /// </summary>
    public bool IsChangeNull() => false;

    /// <summary>
    /// Whether the DBMS supports the Sp_dbmsPassword Transact-SQL statement.
    /// </summary>
    public bool IsChangePassword() => false;
    /// <summary>
    /// Whether or not the DBMS supports clustered indexes.
    /// </summary>
    public bool IsClusteredIndex() => _sqlHelper.GetCreateIndexSegment().Contains("&Clustered");

    /// <summary>
    /// Whether or not the DBMS supports clustered primary keys.
    /// </summary>
    public bool IsClusteredPrimaryKey() => _sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered");

    /// <summary>
    /// Whether or not index may be on a concatenation of columns.
    /// </summary>
    public bool IsConCatIndex() => true;

    /// <summary>
    /// Whether or not database supports creating foreign keys
    /// </summary>
    public bool IsCreateForeignKey() => false;

    /// <summary>
    /// Whether or not database supports creating primary keys.
    /// </summary>
    public bool IsCreatePrimaryKey() => false;

    /// <summary>
    /// Whether database supports creating view.
    /// </summary>
    public bool IsCreateView() => true;

    /// <summary>
    /// Whether the DBMS supports cursor library for cursor service.
    /// </summary>
    public bool IsCurrentCursor() => false;

    /// <summary>
    /// whether or not DBMS treats date or datetime value as string will go into criteria when in Build Search.
    /// </summary>
    public bool IsDateTimeInvalidInSearch() => false;

    /// <summary>
    /// Whether the database supports altering a column definition to decrease its defined maximum length.
    /// </summary>
    public bool IsDecreaseColLen() => false;

    /// <summary>
    /// Whether database supports altering default definition.
    /// </summary>
    public bool IsDefaultAlter() => false;

    /// <summary>
    /// Whether database supports creating default definition.
    /// </summary>
    public bool IsDefaultCreate() => true;

    /// <summary>
    /// Whether database supports default clause in column element.
    /// </summary>
    public bool IsDefaultExpressions() => true;

    /// <summary>
    /// Whether the database supports deleting column.
    /// </summary>
    public bool IsDeleteColumn() => false;

    /// <summary>
    /// Whether database identifiers can contain embedded blanks.
    /// </summary>
    public bool IsDelimitIdentifier() => true;

    /// <summary>
    /// Whether database supports isql.driver-handled objects; Trigger and procedure.
    /// </summary>
    public bool IsDriverObjects() => false;

    /// <summary>
    /// Whether database supports drop foreign key statement.
    /// </summary>
    public bool isDropForeignKey() => false;

    /// <summary>
    /// Whether database supports drop primary key statement.
    /// </summary>
    public bool IsDropPrimaryKey() => true;

    /// <summary>
    /// Whether driver has external files for exporting, importing, or comparing.
    /// </summary>
    public bool IsFileManager() => false;

    /// <summary>
    /// Whether the database supports the NUMERIC data type.
    /// </summary>
    public bool IsFormatNumeric() => false;

    /// <summary>
    /// Whether the DBMS supports parameter binding.
    /// </summary>
    public bool IsFuncBind() => true;

    /// <summary>
    /// Whether database supports groups and GUI object with groups.
    /// </summary>
    public bool IsGroup() => false;

    /// <summary>
    /// whether or not database supports identity system procedure.
    /// </summary>
    public bool IsIdentitySystemProcedure() => false;

    /// <summary>
    /// Whether or not database execute all SQL in a transaction.
    /// </summary>
    public bool IsIncludeDDLInDMLTrans() => false;

    /// <summary>
    /// Whether the database supports altering a column definition to increase its defined maximum length.
    /// </summary>
    public bool IsIncreaseColLen() => false;

    /// <summary>
    /// Whether the database supports increasing column's decimal.
    /// </summary>
    public bool IsIncreaseDecLen() => false;

    /// <summary>
    /// Whether the database supports indexing in descending order.
    /// </summary>
    public bool IsIndexDescend() => false;

    /// <summary>
    /// Whether the database supports retrieving the text of a view if database login without appropriate permissions.
    /// </summary>
    public bool IsKeepViewText() => false;

    /// <summary>
    /// Whether database supports key information.
    /// </summary>
    public bool IsKeyInfo() => false;

    /// <summary>
    /// Whether or not this database supports logins.
    /// </summary>
    public bool IsLogins() => false;

    /// <summary>
    /// Whether or not database supports No Catagory.
    /// </summary>
    public bool IsNoCatalog() => false;

    /// <summary>
    /// Whether database requires fileds when creating column and index.
    /// </summary>
    public bool IsNoRequiredFields() => false;

    /// <summary>
    /// Whether database supports object ids.
    /// </summary>
    public bool IsObjectIds() => false;

    /// <summary>
    /// Whether the DBMS systems use the concept of object ownership by users.
    /// </summary>
    public bool IsObjectOwner() => true;

    /// <summary>
    /// IsOData is used to check whether or not odbc driver fully supports ODBC3.x functions.
    /// </summary>
    public bool IsOData() => false;

    /// <summary>
    /// Whether database supports outer join, it decides the SQL statement to specify the outer join.
    /// </summary>
    public bool IsOuterJoin() => false;

    /// <summary>
    /// Whether database supports package.
    /// </summary>
    public bool IsPackage() => false;

    /// <summary>
    /// Whether database supports parse special characters.
    /// </summary>
    public bool IsParseSpecialChar() => false;

    /// <summary>
    /// Whether database supports primary key name.
    /// </summary>
    public bool IsPrimaryKeyName() => true;

    /// <summary>
    /// Whether database supports procedures.
    /// </summary>
    public bool IsProcedure() => true;

    /// <summary>
    /// Whether database supports retrieving events from system tables.
    /// </summary>
    public bool IsReadEvent() => false;

    /// <summary>
    /// Whether database supports retrieving ODBC mapped triggers from system tables.
    /// </summary>
    public bool IsReadTrigger() => false;

    /// <summary>
    /// Whether the database supports renaming column name.
    /// </summary>
    public bool IsRenameColumn() => false;

    /// <summary>
    /// Whether the database supports renaming table name.
    /// </summary>
    public bool IsRenameTable() => false;

    /// <summary>
    /// Whether the DBMS can rollback DDL process if the DDL or DML error occur.
    /// </summary>
    public bool IsRollbackDDL() => false;

    /// <summary>
    /// Whether database supports security commands.
    /// </summary>
    public bool IsSecurityCommand() => false;

    /// <summary>
    /// Whether or not the DBMS supports servers.
    /// </summary>
    public bool IsServer() => false;

    /// <summary>
    /// Whether the DBMS supports SQL Preserve Space option.
    /// </summary>
    public bool IsSqlPreserveSpace() => false;

    /// <summary>
    /// Whether database supports Synonym or GUI object with synonym.
    /// </summary>
    public bool IsSynonym() => false;

    /// <summary>
    /// Whether database supports table security.
    /// </summary>
    public bool IsTableSecurity() => false;
    /// <summary>
    /// Whether database supports temporary tables.
    /// </summary>
    public bool IsTempTable() => false;

    /// <summary>
    /// whether or not DBMS treats time or datetime value as string will go into criteria when in Build Search.
    /// </summary>
    public bool IsTimeInvalidInSearch() => false;

    /// <summary>
    /// Whether database supports DDL in transaction procedures.
    /// </summary>
    public bool IsTransaction() => true;

    /// <summary>
    /// Whether database supports retrieving events from system tables.
    /// </summary>
    public bool IsTriggerInfo() => false;

    /// <summary>
    /// Whether or not database supports users.
    /// </summary>
    public bool IsUser() => false;

    /// <summary>
    /// Whether database supports WebService Proxy table.
    /// </summary>
    public bool IsWebServiceProxyTable() => false;
    /// <summary>
    /// Whether database supports detecting unspecific column datatype in Select statement in DataWindow update to determine
    ///  whether null value will be sent as binding parameter.
    /// </summary>
    public bool IsCheckNullBind() => false;
    /// <summary>
    /// Whether the DBMS supports use static cursor.
    /// </summary>
    public bool IsStaticBind() => true;
    /// <summary>
    /// Whether DBMS supports blob data type in column list part of SQL Select Statement.
    /// </summary>
    public bool IsBlobInColList() => true;
    /// <summary>
    /// Whether DBMS supports text data type in plain Select Statement.
    /// </summary>
    public bool IsTextInColList() => true;
    /// <summary>
    /// Whether DBMS updates record with hex data correctly.
    /// </summary>
    public bool IsBinaryHexUpdate() => false;
    /// <summary>
    /// Whether DBMS supports Time Stamp.
    /// </summary>
    public bool IsTSEqual() => false;
    /// <summary>
    /// Whether the DBMS supports cursor library for dynamic cursor service.
    /// </summary>
    public bool IsSupportDWCursor() => true;

    /// <summary>
    /// Whether driver support using the fetch with Relative 0 for the Dynamic cursor.
    /// </summary>
    public bool IsSupportDWDynamicCursor() => true;

    /// <summary>
    /// Whether the dataWindow can use specificalname  for INSERT, UPDATE, SELECT and DELETE statement.
    /// </summary>
    public bool UseSpecificalName() => DoUseSpecificalName();

    /// <summary>
    /// whether the DBMS supports localized dates properly.
    /// </summary>
    public bool IsLocalizeDate() => DoIsLocalizeDate();

    /// <summary>
    /// When we want to execute a stored procedure, how to use the RPC type.
    /// </summary>
    public bool IsRPC() => true;

    /// <summary>
    /// Whether or not database support returning the value from stored procedure.
    /// </summary>
    public bool IsReturnValue() => IsProcedure();

    /// <summary>
    /// Whether or not dataWindow can execute the stored procedure with arrays arguments.
    /// </summary>
    public bool IsArrays() => true;

    /// <summary>
    /// Whether or not dataWindow can execute the stored procedure with arrays of indicators.
    /// </summary>
    public bool IsIndicatorArray() => true;

    /// <summary>
    /// whether or not dataWindow can execute the stored procedure with arrays of string lengths.
    /// </summary>
    public bool IsLengthArray() => true;

    /// <summary>
    /// whether or not dataWindow can execute the stored procedure with output argument.
    /// </summary>
    public bool IsOutputArgs() => true;

    /// <summary>
    /// whether or not dataWindow can execute the stored procedure with blob arguments.
    /// </summary>
    public bool IsBlobArgs() => true;

    /// <summary>
    /// Is check blob argument with maxBytesPerArg.
    /// </summary>
    public bool IsCheckBlobLength() => false;

    /// <summary>
    /// Is check array argument with maxBytesPerArray.
    /// </summary>
    public bool IsCheckArrayLength() => false;

    /// <summary>
    /// The DBMS limit for the number of bytes in one argument that can be passed in an RPC.
    /// </summary>
    public short GetMaxBytesPerArg() => 32767;

    /// <summary>
    /// The DBMS limit for the number of bytes in one indicator array that can be passed in an RPC.
    /// </summary>
    public short GetMaxBytesPerArray() => 32767;

    /// <summary>
    /// The number of bytes required for one element of an indicator array.
    /// </summary>
    public short GetBytesPerIndicator() => 2;

    /// <summary>
    /// The number of bytes required for one element of a length array.
    /// </summary>
    public short GetBytesPerLength() => 2;

    /// <summary>
    /// Number of outer join left sides.
    /// </summary>
    public short GetOuterJoinSyntax() => DoGetOuterJoinSyntax();
    #endregion
}
