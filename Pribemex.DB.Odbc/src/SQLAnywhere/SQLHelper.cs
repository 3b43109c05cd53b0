/*
 * Supplies SQL Anywhere SQL text to the shared database layer: DDL, grant and catalog-query
 * templates, lists of functions and default keywords, format strings and session options. Most
 * members either return a constant string or forward to a Do-prefixed method of SQLHelperBase. The
 * only state this class reads itself is the optional IDBParam passed through the primary
 * constructor. Templates mark values with &Name tokens, nested elements with ::Name tokens and a
 * repeatable part with [ ... ]..., so an element getter and the statement getter that names it
 * belong together.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

/// <summary>
/// Both constructor arguments go straight to SQLHelperBase, and the _dbParam read in
/// DelimitIdentifierAccordingDBParam is the base's copy of dbParam, which may be null.
/// </summary>
internal class SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam? dbParam) : SQLHelperBase(metadataTypeSchema, dbParam), ISQLHelper
{
    public int GetParameterPlaceHolderType()
    {
        // A fixed code that does not depend on the constructor arguments.
        return 2;
    }

    public string GetAddGroupSegment() => DoGetAddGroupSegment();

    public string GetAddMembersSegment() => DoGetAddMembersSegment();

    public string GetAddUserSegment() => DoGetAddUserSegment();

    public string GetChangeUserSegment() => DoGetChangeUserSegment();

    public string GetDefaultUserAuthoritySegment() => DoGetDefaultUserAuthoritySegment();

    public string GetDeleteGroupSegment() => DoGetDeleteGroupSegment();

    public string GetDeleteMembersSegment() => DoGetDeleteMembersSegment();

    public string GetDeleteUserSegment() => DoGetDeleteUserSegment();

    public string GetSelectGroupsSegment() => DoGetSelectGroupsSegment();

    public string GetSelectMembersSegment() => DoGetSelectMembersSegment();

    public string GetSelectTableUsersSegment() => DoGetSelectTableUsersSegment();

    public string GetSelectUsersSegment() => DoGetSelectUsersSegment();

    public string GetShowPlanSyntaxSegment() => DoGetShowPlanSyntaxSegment();
    public string GetAddColumnElementSegment()
    {
        // The element shape that the ::AddColElement token in GetAddColumnSegment refers to; the
        // leading space separates it from the table name or the preceding comma.
        return " ADD &ColumnName &DataType &Null &NotNull ::Default";
    }

    public string GetAddColumnSegment()
    {
        return "ALTER TABLE &TableOwner.&TableName ::AddColElement[, ::AddColElement ]...";
    }

    public string GetAggregateFunctions()
    {
        return "avg(x);avg(distinct x);count(x);count(distinct x);count(*);list(x);list(distinct x);max(x);max(distinct x);min(x);min(distinct x);sum(x);sum(distinct x)";
    }

    public string GetAlterForeignKeySegment()
    {
        return "ALTER TABLE &TableOwner.&TableName ADD FOREIGN KEY &KeyName " +
      "(&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName " +
      "ON DELETE &DeleteRule";
    }

    public string GetAlterPrimaryKeySegment()
    {
        return "ALTER TABLE &TableOwner.&TableName ADD PRIMARY KEY &Clustered " +
                    "(&ColumnName[,&ColumnName]...)";
    }

    public string GetCatalogIdentitySegment()
    {
        // The table and owner tokens are wrapped in doubled single quotes, while 'autoincrement'
        // and 'Y' use single quotes; keep that distinction when editing. The query returns only
        // columns that are both autoincrement by default and part of the primary key.
        return "Select cname from SYS.SYSCOLUMNS where tname = ''&TableName'' and creator = ''&TableOwner'' and default_value = 'autoincrement' and in_primary_key = 'Y' ";
    }

    public string GetCatalogOwner()
    {
        return "DBA";
    }

    public string GetColumnElementSegment()
    {
        return "&ColumnName &DataType &Null &NotNull ::Default";
    }

    public string GetColumnIndexSegment()
    {
        return "&ColumnName &Descending";
    }

    public string GetCreateForeignKeySegment()
    {
        // Starts with a comma because it is appended after the column list inside the CREATE TABLE
        // parentheses, like GetCreatePrimaryKeySegment.
        return ", FOREIGN KEY &KeyName (&ColumnName[,&ColumnName]...) " +
        "REFERENCES &RefTableOwner.&RefTableName ON DELETE &DeleteRule";
    }

    public string GetCreatePrimaryKeySegment()
    {
        return ", PRIMARY KEY &Clustered (&ColumnName[,&ColumnName]...)";
    }

    public string GetCreateTableSegment()
    {
        return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, " +
                   "::ColumnElement]...)";
    }

    public string GetDateFormats()
    {
        // The returned text contains a backslash before each single quote, e.g. \'yyyy-mm-dd\',
        // not a bare quoted pattern.
        return "\\'yyyy-mm-dd\\'";
    }

    public string GetDateTimeFormat()
    {
        return "\\'yyyy-mm-dd hh:mm:ss.ffffff\\'";
    }

    public string GetDefaultKey()
    {
        return "DEFAULT &default";
    }

    public string GetDefaultValueKeys()
    {
        // A comma-separated list, unlike the semicolon-separated function lists; the multi-word
        // keywords such as "current timestamp" contain spaces.
        return "autoincrement,current date,current publisher,current time," +
                   "current timestamp,current user,last user,sqlcode,sqlstate," +
                   "timestamp,null,user";
    }

    public string GetDeleteColumnElementSegment()
    {
        return "DELETE &ColumnName";
    }

    public string GetDeleteColumnSegment()
    {
        return "ALTER TABLE &TableOwner.&TableName ::DeleteColElement" +
                   "[, ::DeleteColElement ]...";
    }

    public string GetDropForeignKeySegment()
    {
        return "ALTER TABLE &TableOwner.&TableName DELETE FOREIGN KEY &KeyName";
    }

    public string GetDropIndexSegment()
    {
        return "DROP INDEX &IndexName";
    }

    public string GetDropPrimaryKeySegment()
    {
        return "ALTER TABLE &TableOwner.&TableName DELETE PRIMARY KEY";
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
        // Each comma-separated entry is a readable label followed by the SQL keyword in
        // parentheses, e.g. CASCADE.
        return "Disallow if Dependent Rows Exist (RESTRICT)," +
                   "Delete any Dependent Rows (CASCADE)," +
                   "Set Dependent Columns to NULL (SET NULL)";
    }

    public string GetFunctions()
    {
        // Entries are separated by semicolons and this list ends with one, so appending
        // GetFunctions1 directly gives one continuous list. The truncate entry is wrapped in
        // double quotes.
        return "abs(x);acos(x);asin(x);atan(x);atan2(x,y);ceiling(x);cos(x);" +
                   "cot(x);degrees(x);exp(x);floor(x);log(x);log10(x);" +
                   "mod(dividend,divisor);pi(*);power(x,y);radians(x);" +
                   "rand();rand(x);remainder(dividend,divisor);round(x,y);" +
                   "sign(x);sin(x);sqrt(x);tan(x);\"truncate\"(x,y);ascii(x);" +
                   "byte_length(x);byte_substr(x,y,z);char(x);char_length(x);" +
                   "charindex(x,y);difference(x,y);insertstr(x,y,z);lcase(x);" +
                   "left(x,y);length(x);locate(x,y,z);lower(x);ltrim(x);" +
                   "patindex('x',y);repeat(x,y);replicate(x,y);right(x,y);" +
                   "rtrim(x);similar(x,y);soundex(x);space(x);str(x,y,z);" +
                   "string(x,...);stuff(w,x,y,z);substr(x,y,z);trim(x);" +
                   "ucase(x);upper(x);date(x);dateformat(x,y);datename(x,y);" +
                   "day(x);dayname(x);days(x);dow(x);hour(x);hours(x);";
    }

    public string GetFunctions1()
    {
        return "minute(x);minutes(x);minutes(x,y);month(x);monthname(x);" +
                   "months(x);months(x,y);now(*);quarter(x);second(x);" +
                   "seconds(x);seconds(x,y);today(*);weeks(x);weeks(x,y);" +
                   "year(x);years(x);years(x,y);ymd(x,y,z);dateadd(x,y,z);" +
                   "datediff(x,y,z);datename(x,y);datepart(x,y);getdate();" +
                   "cast(x as y);convert(x,y,z);hextoint(x);inttohex(x);" +
                   "connection_property(x,...);datalength(x);db_id(x);" +
                   "db_name(x);db_property(x);next_conection(x);" +
                   "next_database(x);property(x);property_name(x);" +
                   "property_number(x);property_description(x);argn(x,y,...);" +
                   "coalesce(x,...);estimate(x,y,z);estimate_source(x,y,z);" +
                   "experience_estimate(x,y,z);ifnull(x,y,z);index_estimate(x,y,z);" +
                   "isnull(x,...);number(*);" +
                   "plan(x);traceback(*)";
    }

    public string GetGrantTablePrivilegeSegment()
    {
        return "GRANT &Privilege[,&Privilege]... " +
                   "ON &TableOwner.&TableName TO " +
                   "&UserName[,&UserName]...";
    }

    public string GetIdentitySegments()
    {
        // Returns only the bare global-variable name, while GetIdentitySegment wraps it in a
        // SELECT.
        return "@@identity";
    }

    public string GetIdentitySegment()
    {
        return "Select @@identity";
    }

    public string GetIdentitySegment(string strIdentityColumn, string strTable)
    {
        return this.GetIdentitySegment();
    }

    public string GetModifyColumnElementSegment()
    {
        return "MODIFY &ColumnName &DataType ::Default";
    }

    public string GetModifyColumnSegment()
    {
        return "ALTER TABLE &TableOwner.&TableName ::ModifyColElement" +
                   "[, ::ModifyColElement ]...";
    }

    public string GetOutJoinOperator()
    {
        return "*";
    }

    public string GetOutJoinSegment()
    {
        // No spaces surround &Operator, so with the "*" from GetOutJoinOperator the join text
        // reads as &OuterJoin1*&OuterJoin2 once filled.
        return "&FirstJoin &OuterJoin1" + "&Operator" + "&OuterJoin2 &SecondJoin";
    }

    public string GetCreateIndexSegment()
    {
        return "CREATE &UNIQUE INDEX &IndexName ON &TableOwner.&TableName " +
          "(::ColumnIndex[, ::ColumnIndex]...)";
    }

    public string GetRenameColumnElementSegment()
    {
        return "RENAME &OldColumnName TO &NewColumnName";
    }

    public string GetRenameColumnSegment()
    {
        return "ALTER TABLE &TableName  ::RenameColElement";
    }

    public string GetRenameTableSegment()
    {
        return "ALTER TABLE &OldTableName RENAME &NewTableName";
    }

    public string GetRevokeTablePrivilegeSegment()
    {
        return "REVOKE &Privilege[,&Privilege]... " +
          "ON &TableOwner.&TableName FROM " +
          "&UserName[,&UserName]...";
    }

    public string GetSelectColumnDefaultValueSegment()
    {
        // Uses positional %s markers rather than &-tokens: the first is filled with the owner
        // (creator), the second with the table name (tname). GetSelectDefault returns the
        // identical text.
        return "Select cname, default_value from SYS.SYSCOLUMNS where " +
          "creator = '%s' and tname = '%s' and default_value IS NOT NULL";
    }

    public string GetSelectPackageSegment()
    {
        return string.Empty;
    }

    public string GetSelectProcedureSyntaxSegment()
    {
        // As in GetCatalogIdentitySegment, the object name and owner tokens sit inside doubled
        // single quotes.
        return "select proc_defn from SYS.SYSPROCEDURE JOIN SYS.SYSUSERPERMS where " +
            "proc_name = ''&ObjectName'' and user_name = ''&ObjectOwner''";
    }

    public string GetSelectViewSyntaxSegment()
    {
        // Only rows whose table_type is VIEW are matched, so a table name yields no definition.
        return "select view_def from SYS.SYSTABLE where " +
        "table_name = ''&ObjectName'' and table_type = 'VIEW' ";
    }

    public override string GetSystemOwner()
    {
        // A single comma-separated string of owner names rather than a list.
        return "sys,dbo,rs_systabgroup";
    }

    public string GetTimeFormats()
    {
        return "\\'hh:mm:ss\\'";
    }

    public string GetUserNameSegment()
    {
        return "select USER";
    }

    public string GetSelectDefault()
    {
        return "Select cname, default_value from SYS.SYSCOLUMNS where creator = '%s' and tname = '%s' and default_value IS NOT NULL";
    }

    public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier)
    {
        // A TEMPORARY option in SQL Anywhere applies only to the current connection, so this must
        // run on the same connection as the statements it affects.
        return bIsQuotedIdentifier ?
             "SET TEMPORARY OPTION QUOTED_IDENTIFIER = ON" :
             "SET TEMPORARY OPTION QUOTED_IDENTIFIER = OFF";
    }

    public string GetStatementTerminator()
    {
        return DoGetStatementTerminator();
    }

    public string RemoveDelimitIdentifier(string strName)
    {
        return base.DoRemoveDelimitIdentifier(strName);
    }

    public string DelimitIdentifier(string strName)
    {
        return base.DoDelimitIdentifier(strName);
    }

    public string DelimitIdentifierAccordingDBParam(string strName)
    {
        // Returns the name unchanged only when a parameter set exists, holds a DelimitIdentifier
        // entry and that entry is false. For example, a null _dbParam, a missing key or
        // DelimitIdentifier=true all fall through to delimiting.
        if (_dbParam != null && _dbParam.TryGetValue("DelimitIdentifier", out bool dqIdentifier) && !dqIdentifier)
            return strName;
        return DoDelimitIdentifier(strName);
    }

    public bool IsSystemOwner(string strOwner)
    {
        return DoIsSystemOwner(strOwner);
    }

    public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
    {
        // The check ignores case, so "TIME" or "time" comes back exactly as passed, with length,
        // precision and scale dropped.
        if ("time".Equals(strDataType, StringComparison.OrdinalIgnoreCase)) //For SA,the time type length is fix
            return strDataType;
        return base.DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);
    }

    public string GetArithAbortSegment(bool enableArithAbort)
    {
        // Returns an empty string whether enableArithAbort is true or false.
        return string.Empty;
    }

    public char GetParameterIdentifier() => DoGetParameterIdentifier();

    public bool IsNullAsDefaultValue() => DoIsNullAsDefaultValue();
}
