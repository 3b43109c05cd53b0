/*
 * Supplies the SQL text templates and catalog queries that the Informix ODBC profile uses to build
 * DDL, privilege and metadata statements. Markers starting with & are names or values filled in
 * later, ::Name markers line up with other segments here (::ColumnElement with
 * GetColumnElementSegment, ::ColumnIndex with GetColumnIndexSegment), and "[, x]..." marks a part
 * that may repeat. An empty string is returned for every statement this profile has no template
 * for. The remaining members forward to Do* helpers on SQLHelperBase, which gets the metadata type
 * schema and database parameters from the constructor.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Informix;

/// <summary>
/// ODBC Informix SQL helper.
/// </summary>
internal class SQLHelper : SQLHelperBase, ISQLHelper
{
    /// <summary>
    /// Both dependencies go only to the base class; the Do* members called further down belong to
    /// that base.
    /// </summary>
    public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam) : base(metadataTypeSchema, dbParam) { }
    #region Section of methods that get the SQL segment, which implements the ISQLHelper interface.

    public int GetParameterPlaceHolderType() => 2;
    public string GetAddGroupSegment() => String.Empty;

    public string GetAddMembersSegment() => String.Empty;

    public string GetAddUserSegment() => String.Empty;

    public string GetChangeUserSegment() => String.Empty;

    public string GetDefaultUserAuthoritySegment() => String.Empty;

    public string GetDeleteGroupSegment() => String.Empty;

    public string GetDeleteMembersSegment() => String.Empty;

    public string GetDeleteUserSegment() => String.Empty;

    public string GetSelectGroupsSegment() => String.Empty;

    public string GetSelectMembersSegment() => String.Empty;

    public string GetSelectTableUsersSegment() => String.Empty;

    public string GetSelectUsersSegment() => String.Empty;

    public string GetShowPlanSyntaxSegment() => String.Empty;

    public string GetAddColumnElementSegment() => "&ColumnName &DataType ::Default &NotNull";

    /// <summary>
    /// The column elements sit inside one parenthesised list, so adding two columns repeats the
    /// bracketed part once and yields two ::ColumnElement entries within the same ADD (...).
    /// </summary>
    public string GetAddColumnSegment() => "ALTER TABLE &TableOwner.&TableName ADD (::ColumnElement[, ::ColumnElement ]...)";

    public string GetAggregateFunctions() => String.Empty;

    /// <summary>
    /// Informix puts the CONSTRAINT name after the key definition, so the whole FOREIGN KEY clause,
    /// with the name at its end, is wrapped in the parentheses that follow ADD CONSTRAINT.
    /// </summary>
    public string GetAlterForeignKeySegment() => "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT (FOREIGN KEY (&ColumnName[,&ColumnName]...) " + "REFERENCES &RefTableOwner.&RefTableName CONSTRAINT &KeyName)";

    /// <summary>
    /// The constraint name follows the key columns here as well, and the template has no
    /// &amp;Clustered token.
    /// </summary>
    public string GetAlterPrimaryKeySegment() => "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT(PRIMARY KEY (&ColumnName[, &ColumnName]...)" +
            " CONSTRAINT &KeyName)";

    public string GetCatalogIdentitySegment() => String.Empty;

    public string GetCatalogOwner() => "informix";

    public string GetColumnElementSegment() => "&ColumnName &DataType ::Default &NotNull";

    public string GetColumnIndexSegment() => "&ColumnName &Descending";

    /// <summary>
    /// The text starts with a comma so it can be appended after the last column element inside the
    /// CREATE TABLE list.
    /// </summary>
    public string GetCreateForeignKeySegment() => ", FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES " + "&RefTableOwner.&RefTableName CONSTRAINT &KeyName";

    public string GetCreatePrimaryKeySegment() => ", PRIMARY KEY (&ColumnName[,&ColumnName]...) CONSTRAINT " +
                "&KeyName";

    public string GetCreateTableSegment() => "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";

    public string GetDateFormats() => "yyyy-mm-dd";

    /// <summary>
    /// This is a verbatim string, so the backslash-quote pairs are kept as written, and the
    /// fractional seconds use five digits.
    /// </summary>
    public string GetDateTimeFormat() => @"\'yyyy-mm-dd hh:mm:ss.fffff\'";

    public string GetDefaultKey() => "DEFAULT &default ";

    /// <summary>
    /// These keywords are one comma-separated string, not separate entries.
    /// </summary>
    public string GetDefaultValueKeys() => "CURRENT,DBSERVERNAME,SITENAME,TODAY,USER,NULL";

    public string GetDeleteColumnElementSegment() => "DROP &ColumnName";

    public string GetDeleteColumnSegment() => "ALTER TABLE &TableOwner.&TableName ::DeleteColElement[, ::DeleteColElement ]...";

    public string GetDropForeignKeySegment() => "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";

    public string GetDropIndexSegment() => "DROP INDEX &IndexName";

    public string GetDropPrimaryKeySegment() => "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";

    public string GetDropTableSegment() => "DROP TABLE &TableOwner.&TableName";

    public string GetDropViewSegment() => "DROP VIEW &TableOwner.&TableName";

    /// <summary>
    /// Each option is a display label followed by its SQL rule keyword in parentheses, and commas
    /// separate the options.
    /// </summary>
    public string GetForeignKeyDeleteRuleSegment() => "Disallow if Dependent Rows Exist (NO ACTION),Delete any Dependent Rows (CASCADE)";

    public string GetFunctions() => String.Empty;

    public string GetFunctions1() => String.Empty;

    public string GetGrantTablePrivilegeSegment() => "GRANT &Privilege[,&Privilege]... ON &TableOwner.&TableName TO &UserName[,&UserName]...";

    public string GetIdentitySegments() => String.Empty;

    /// <summary>
    /// dbinfo('sqlca.sqlerrd1') returns the serial value from the session's last insert. Selecting
    /// it from systables with tabid = 1 is meant to return a single row.
    /// </summary>
    public string GetIdentitySegment() => "select dbinfo('sqlca.sqlerrd1') from systables where tabid = 1";

    /// <summary>
    /// Both arguments are ignored, because the Informix identity query does not depend on the
    /// column or the table.
    /// </summary>
    public string GetIdentitySegment(string strIdentityColumn, string strTable) => GetIdentitySegment();

    public string GetModifyColumnElementSegment() => String.Empty;

    public string GetModifyColumnSegment() => String.Empty;

    public string GetOutJoinOperator() => String.Empty;

    public string GetOutJoinSegment() => String.Empty;

    public string GetCreateIndexSegment() => "CREATE &UNIQUE INDEX &IndexName ON &TableOwner.&TableName " +
                "(::ColumnIndex[, ::ColumnIndex]...)";

    public string GetRenameColumnElementSegment() => String.Empty;

    public string GetRenameColumnSegment() => String.Empty;

    public string GetRenameTableSegment() => String.Empty;

    public string GetRevokeTablePrivilegeSegment() => "REVOKE &Privilege[,&Privilege]... ON &TableOwner.&TableName " +
                "FROM &UserName[,&UserName]...";

    public string GetSelectColumnDefaultValueSegment() => String.Empty;

    public string GetSelectPackageSegment() => String.Empty;

    /// <summary>
    /// The procedure text is read from informix.sysprocbody rows with datakey 'T', and the procid
    /// is found by procedure name. The object name is wrapped in doubled single quotes.
    /// </summary>
    public string GetSelectProcedureSyntaxSegment() => "select data from informix.sysprocbody WHERE datakey = " +
                "'T' AND procid = (SELECT procid FROM informix.sysprocedures " +
                "WHERE informix.sysprocedures.procname = ''&ObjectName'')";

    /// <summary>
    /// The view text is found through the tabid that systables holds for the named table.
    /// </summary>
    public string GetSelectViewSyntaxSegment() => "select viewtext from sysviews where tabid = " +
                "(select tabid from systables where tabname = ''&ObjectName'')";

    /// <summary>
    /// Overrides the base value with an empty string. IsSystemOwner below goes through the base
    /// helper instead.
    /// </summary>
    public override string GetSystemOwner() => String.Empty;

    /// <summary>
    /// Unlike GetDateFormats, the time format carries escaped quotes, matching GetDateTimeFormat.
    /// </summary>
    public string GetTimeFormats() => @"\'hh:mm:ss\'";

    public string GetUserNameSegment() => "select user from informix.systables where tabid = 1";

    public string GetSelectDefault() => String.Empty;

    public string GetStatementTerminator() => DoGetStatementTerminator();

    public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier) => String.Empty;
    /// <summary>
    /// In the header of a stored procedure, remove the owner previx from procedure name.
    /// </summary>
    /// <param name="strName">Procedure name declared in the header of a stored procedure</param>
    public string RemoveDelimitIdentifier(string strName) => DoRemoveDelimitIdentifier(strName);

    /// <summary>
    /// In the body of a stored procedure, delimit identifier since the procedure name has been changed added an owner prefix.
    /// </summary>
    /// <param name="strName">Procedure name declared in the body of a stored procedure</param>
    public string DelimitIdentifier(string strName) => DoDelimitIdentifier(strName);

    /// <summary>
    /// Delimit the table name with table owner prefix for ODBC profile.
    /// </summary>
    /// <param name="strName">Table name.</param>
    public string DelimitIdentifierAccordingDBParam(string strName) => DoDelimitIdentifierAccordingDBParam(strName);

    public bool IsSystemOwner(string strOwner) => DoIsSystemOwner(strOwner);

    /// <summary>
    /// All four size arguments are passed to the base helper unchanged.
    /// </summary>
    public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale) => DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);

    public string GetArithAbortSegment(bool enableArithAbort) => String.Empty;

    public char GetParameterIdentifier() => DoGetParameterIdentifier();

    public bool IsNullAsDefaultValue() => DoIsNullAsDefaultValue();
    #endregion
}
