/*
 * Supplies the Oracle dialect's SQL text templates, function lists and format strings to the
 * shared helper framework, and passes identifier, data-type and system-owner questions to the base
 * class's Do* methods. In the templates, &Name marks a single value to substitute, ::Name marks a
 * nested segment built from another template in this class, and "[, X]..." marks an element that
 * may repeat. Operations with no Oracle template here return an empty string instead of throwing.
 * The only state read here is the inherited _dbParam, which DelimitIdentifierAccordingDBParam
 * checks before quoting a name.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Net.Sockets;
using System.Transactions;
using Pribemex.DB.Base;

namespace Pribemex.DB.Oracle;

internal class SQLHelper : SQLHelperBase, ISQLHelper
{
  public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam) : base(metadataTypeSchema, dbParam)
  {
  }

  public int GetParameterPlaceHolderType()
  {
    return 1;
  }

  /// <summary>
  /// This method and the other empty-string segment methods report that no Oracle statement text is
  /// given for that operation.
  /// </summary>
  public string GetAddGroupSegment()
  {
    return string.Empty;
  }

  public string GetAddMembersSegment()
  {
    return string.Empty;
  }

  public string GetAddUserSegment()
  {
    return string.Empty;
  }

  public string GetChangeUserSegment()
  {
    return string.Empty;
  }

  public string GetDefaultUserAuthoritySegment()
  {
    return string.Empty;
  }

  public string GetDeleteGroupSegment()
  {
    return string.Empty;
  }

  public string GetDeleteMembersSegment()
  {
    return string.Empty;
  }

  public string GetDeleteUserSegment()
  {
    return string.Empty;
  }

  public string GetSelectGroupsSegment()
  {
    return string.Empty;
  }

  public string GetSelectMembersSegment()
  {
    return string.Empty;
  }

  public string GetSelectTableUsersSegment()
  {
    return string.Empty;
  }

  public string GetSelectUsersSegment()
  {
    return string.Empty;
  }

  public string GetShowPlanSyntaxSegment()
  {
    return string.Empty;
  }

  /// <summary>
  /// The ::Default token is a nested segment filled from GetDefaultKey, while &amp;Null and
  /// &amp;NotNull stand for the nullability words.
  /// </summary>
  public string GetAddColumnElementSegment()
  {
    return " &ColumnName &DataType ::Default &Null &NotNull";
  }

  public string GetAddColumnSegment()
  {
    // Each ::AddColElement expands to the text from GetAddColumnElementSegment, and Oracle's ADD
    // (...) form lets several columns be added in one statement.
    return "ALTER TABLE &TableOwner.&TableName ADD (::AddColElement[, ::AddColElement ]...)";
  }

  public string GetAggregateFunctions()
  {
    // Entries are separated by semicolons, and X marks where the argument goes; COUNT(*) is the
    // only entry without an X.
    return "AVG(X);AVG(DISTINCT X);COUNT(X);COUNT(DISTINCT X);COUNT(*);SUM(X);SUM(DISTINCT X);MAX(X);MAX(DISTINCT X);MIN(X);MIN(DISTINCT X);STDDEV(X);STDDEV(DISTINCT X);VARIANCE(X);VARIANCE(DISTINCT X)";
  }

  public string GetAlterForeignKeySegment()
  {
    // The column list repeats &ColumnName, and the referenced table is named by owner and name
    // only, with no referenced column list.
    return "ALTER TABLE &TableOwner.&TableName ADD (CONSTRAINT &KeyName FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName)";
  }

  public string GetAlterPrimaryKeySegment()
  {
    return "ALTER TABLE &TableOwner.&TableName ADD (CONSTRAINT &KeyName PRIMARY KEY (&ColumnName[,&ColumnName]...))";
  }

  public string GetCatalogIdentitySegment()
  {
    return string.Empty;
  }

  public string GetCatalogOwner()
  {
    return "SYSTEM";
  }

  public string GetColumnElementSegment()
  {
    // Used for each ::ColumnElement in GetCreateTableSegment; unlike the ADD COLUMN element, it
    // has no leading space.
    return "&ColumnName &DataType ::Default &Null &NotNull";
  }

  public string GetColumnIndexSegment()
  {
    return "&ColumnName &Descending &Ascending";
  }

  public string GetCreateForeignKeySegment()
  {
    // The leading comma exists because this text is appended after the column elements inside the
    // CREATE TABLE parentheses.
    return ", CONSTRAINT &KeyName FOREIGN KEY  (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";
  }

  public string GetCreatePrimaryKeySegment()
  {
    // Starts with a comma for the same reason as the foreign-key segment: it follows the column
    // list inside CREATE TABLE.
    return ", CONSTRAINT &KeyName PRIMARY KEY (&ColumnName[,&ColumnName]...)";
  }

  public string GetCreateTableSegment()
  {
    return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";
  }

  public string GetDateFormats()
  {
    // The backslashes and doubled quotes belong to the returned text, so any edit must keep every
    // escape sequence paired as written.
    return "\'TO_DATE(\'\\\'yyyy-mm-dd\\\'\')\'";
  }

  public string GetDateTimeFormat()
  {
    return "\'TO_TIMESTAMP(\'\\\'yyyy-mm-dd hh:mm:ss.ffffff\\\'\')\'";
  }

  public string GetDefaultKey()
  {
    // The trailing space keeps DEFAULT <value> apart from the &Null or &NotNull token that follows
    // ::Default in the column element.
    return "DEFAULT &default ";
  }

  public string GetDefaultValueKeys()
  {
    // Comma-separated keywords that may be used as column defaults without quoting.
    return "SYSDATE,USER";
  }

  public string GetDeleteColumnElementSegment()
  {
    return string.Empty;
  }

  public string GetDeleteColumnSegment()
  {
    return string.Empty;
  }

  public string GetDropForeignKeySegment()
  {
    return "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";
  }

  public string GetDropIndexSegment()
  {
    return "DROP INDEX &IndexName";
  }

  public string GetDropPrimaryKeySegment()
  {
    return "ALTER TABLE &TableOwner.&TableName DROP PRIMARY KEY";
  }

  public string GetDropTableSegment()
  {
    return "DROP TABLE &TableOwner.&TableName";
  }

  public string GetDropViewSegment()
  {
    return "DROP VIEW &TableOwner.&TableName";
  }

  public string GetForeignKeyDeleteRuleSegment()
  {
    // Each comma-separated entry pairs a display label with the Oracle rule keyword in
    // parentheses.
    return "Disallow if Dependent Rows Exist (NO ACTION),Delete any Dependent Rows (CASCADE)";
  }

  public string GetFunctions()
  {
    // Unlike GetFunctions1, this list ends with a semicolon, so splitting it on ';' gives an empty
    // last entry.
    return "CHR(X);INITCAP(X);LOWER(X);LPAD(X);LTRIM(X);REPLACE(X);RPAD(X);RTRIM(X);SOUNDEX(X);SUBSTR(X);TRANSLATE(X);UPPER(X);ASCII(X);INSTR(X);LENGTH(X);NLSSORT(X);INSTRB(X);LENGTHB(X);NLS_LOWER(X);NSL_UPPER(X);SUBSTRB(X);ABS(X);CEIL(X);FLOOR(X);MOD(X);POWER(X);ROUND(X);SIGN(X);SQRT(X);TRUNC(X);COS(X);COSH(X);EXP(X);LN(X);LOG(X);SIN(X);SINH(X);TAN(X);TANH(X);";
  }

  public string GetFunctions1()
  {
    return "CHARTOROWID(X);CONVERT(X);HEXTORAW(X);RAWTOHEX(X);ROWIDTOCHAR(X);TO_CHAR(X);TO_NCHAR(X);TO_LOB(X);TO_CLOB(X);TO_NCLOB(X);TO_DATE(X);TO_NUMBER(X);TO_BINARY_INTEGER(X);TO_LABEL(X);TO_MULTI_BYTE(X);TO_SINGLE_BYTE(X);TO_VARCHAR2(X);ADD_MONTHS(X);LAST_DAY(X);MONTHS_BETWEEN(X);NEW_TIME(X);NEXT_DAY(X);SYSDATE;DECODE(X);DUMP(X);GREATEST(X);LEAST(X);NVL(X);USERENV(X);VSIZE(X);GREATEST_LB(X);LEAST_LB(X)";
  }

  public string GetGrantTablePrivilegeSegment()
  {
    return "GRANT &Privilege[,&Privilege]... ON &TableOwner.&TableName TO &UserName[,&UserName]...";
  }

  public string GetIdentitySegments()
  {
    return string.Empty;
  }

  public string GetIdentitySegment()
  {
    return string.Empty;
  }

  public string GetIdentitySegment(string strIdentityColumn, string strTable)
  {
    // Both arguments are inserted verbatim with no delimiting: ("ID", "ORDERS") gives "select
    // max(ID) from ORDERS".
    return "select max(" + strIdentityColumn + ") from " + strTable;
  }

  public string GetModifyColumnElementSegment()
  {
    return string.Empty;
  }

  public string GetModifyColumnSegment()
  {
    return string.Empty;
  }

  public string GetOutJoinOperator()
  {
    // Returns Oracle's (+) marker for outer joins written in the WHERE clause.
    return "(+)";
  }

  public string GetOutJoinSegment()
  {
    return "&FirstJoin &Operator &SecondJoin &OuterJoin1 &OuterJoin2";
  }

  public string GetCreateIndexSegment()
  {
    return "CREATE &UNIQUE INDEX &IndexName ON &TableOwner.&TableName (::ColumnIndex[, ::ColumnIndex]...)";
  }

  public string GetRenameColumnElementSegment()
  {
    return string.Empty;
  }

  public string GetRenameColumnSegment()
  {
    return string.Empty;
  }

  public string GetRenameTableSegment()
  {
    // This template has no &TableOwner token, unlike the other table templates here.
    return "RENAME &OldTableName TO &NewTableName";
  }

  public string GetRevokeTablePrivilegeSegment()
  {
    return "REVOKE &Privilege[,&Privilege]... ON &TableOwner.&TableName FROM &UserName[,&UserName]...";
  }

  public string GetSelectColumnDefaultValueSegment()
  {
    return string.Empty;
  }

  public string GetSelectPackageSegment()
  {
    // The NAME and OWNER tokens are wrapped in doubled single quotes, while 'PACKAGE BODY' uses
    // plain quotes, so any edit should keep each form as it is; ordering by LINE returns the
    // source rows in order.
    return "SELECT TEXT FROM SYS.ALL_SOURCE WHERE NAME = ''&ObjectName'' and OWNER = ''&ObjectOwner'' and TYPE = 'PACKAGE BODY' ORDER BY SYS.ALL_SOURCE.LINE";
  }

  public string GetSelectProcedureSyntaxSegment()
  {
    // Ordering by SYS.ALL_SOURCE.LINE lets the rows be joined back into the object's source text.
    return "SELECT TEXT FROM SYS.ALL_SOURCE WHERE NAME = ''&ObjectName'' and OWNER = ''&ObjectOwner'' ORDER BY SYS.ALL_SOURCE.LINE";
  }

  public string GetSelectViewSyntaxSegment()
  {
    return "SELECT TEXT FROM SYS.ALL_VIEWS WHERE  VIEW_NAME = ''&ObjectName''";
  }

  public override string GetSystemOwner()
  {
    // A comma-separated list of system schema names, given as an override of the base class's
    // value.
    return "SYS,CTXSYS,DMSYS,EXFSYS,MDSYS,OLAPSYS,ORDPLUGINS,ORDSYS,WKSYS,WMSYS,XDB";
  }

  public string GetTimeFormats()
  {
    return "\'{t \'\\\'hh:mm:ss\\\'\'}\'";
  }

  public string GetUserNameSegment()
  {
    return "select USERNAME from USER_USERS";
  }

  public string GetSelectDefault()
  {
    // Uses two '%s' markers for owner and table name instead of the & tokens used by the other
    // templates.
    return "SELECT COLUMN_NAME, DATA_DEFAULT FROM SYS.ALL_TAB_COLUMNS WHERE OWNER = '%s' AND TABLE_NAME = '%s' ORDER BY COLUMN_ID";
  }

  public string GetStatementTerminator()
  {
    return DoGetStatementTerminator();
  }

  public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier)
  {
    return string.Empty;
  }

  public string RemoveDelimitIdentifier(string strName)
  {
    return DoRemoveDelimitIdentifier(strName);
  }

  public string DelimitIdentifier(string strName)
  {
    return DoDelimitIdentifier(strName);
  }

  /// <summary>
  /// Quoting is skipped only when _dbParam exists, holds "DelimitIdentifier" and that value is
  /// false; a null _dbParam, a missing key or a true value all lead to DoDelimitIdentifier.
  /// </summary>
  public string DelimitIdentifierAccordingDBParam(string strName)
  {
    if (_dbParam is not null
      && _dbParam.TryGetValue("DelimitIdentifier", out bool param)
      && param is false)
      return strName;

    return DoDelimitIdentifier(strName);
  }

  public bool IsSystemOwner(string strOwner)
  {
    return DoIsSystemOwner(strOwner);
  }

  public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
  {
    return DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);
  }

  public string GetArithAbortSegment(bool enableArithAbort)
  {
    return String.Empty;
  }

  public char GetParameterIdentifier()
  {
    // ':' is the prefix Oracle uses for named bind variables.
    return ':';
  }

  public bool IsNullAsDefaultValue()
  {
    return DoIsNullAsDefaultValue();
  }
}
