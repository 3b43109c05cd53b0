/*
 * Supplies the PostgreSQL dialect to a shared SQL template engine. Most methods return fixed
 * templates in which &Name marks a value to fill in, ::Name marks a nested element segment, and
 * "[...]..." marks a part that may repeat. Features with no PostgreSQL template return empty
 * strings, while identifier handling, system-owner checks and type naming are passed to
 * SQLHelperBase. The only state is the static parameter identifier character.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
	internal class SQLHelper : SQLHelperBase, ISQLHelper
    {
        /// <summary>
        /// Being a public static field that is not readonly, any change to it affects the value
        /// GetParameterIdentifier returns for every instance.
        /// </summary>
        public static char PARAMETERIDENTIFIER = '@';

        public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam)
            : base(metadataTypeSchema, dbParam)
        {
        }

        public int GetParameterPlaceHolderType()
        {
            return 3;
        }

        /// <summary>
        /// The user, group and membership segments all return empty strings, so this helper
        /// supplies no text for them.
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
            // The &sqlsub placeholder sits inside single quotes, so the statement text is embedded
            // as a quoted string.
            return "explain '&sqlsub'";
        }

        public string GetAddColumnElementSegment()
        {
            // Used once per column by the ::AddColElement marker in GetAddColumnSegment.
            return "&ColumnName &DataType &Null &NotNull ::Default";
        }

        public string GetAddColumnSegment()
        {
            // Filled for table "public"."t", this becomes ALTER TABLE public.t ADD followed by one
            // or more comma-separated column elements.
            return "ALTER TABLE &TableOwner.&TableName ADD ::AddColElement[, ::AddColElement ]...";
        }

        public string GetAggregateFunctions()
        {
            // A semicolon-separated list, where x stands for the argument placeholder.
            return "avg(x);avg(distinct x);count(x);count(distinct x);count(*);sum(x);sum(distinct x);max(x);min(x)";
        }

        public string GetAlterForeignKeySegment()
        {
            return "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";
        }

        public string GetAlterPrimaryKeySegment()
        {
            return "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName PRIMARY KEY (&ColumnName[,&ColumnName]...)";
        }

        public string GetCatalogIdentitySegment()
        {
            return string.Empty;
        }

        public string GetCatalogOwner()
        {
            return "public";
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
            return ", CONSTRAINT &KeyName FOREIGN KEY  (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";
        }

        public string GetCreatePrimaryKeySegment()
        {
            return ", CONSTRAINT &KeyName PRIMARY KEY (&ColumnName[,&ColumnName]...)";
        }

        public string GetCreateTableSegment()
        {
            // ::ColumnElement refers to the element defined by GetColumnElementSegment, repeated
            // once for each column.
            return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";
        }

        public string GetDateFormats()
        {
            //PostgreSQL doesn't use the \' (backslash escape) method of including apostrophes in the dateformatting, because it uses the SQL-92 protocol. 
            //In case there is a single quote in a string, you should use two single quotes, 
            //just as in other SQL statements. That means the date format string for a single quote should be \'\'\'.
            return @"\'yyyy-mm-dd\'";
        }

        public string GetDateTimeFormat()
        {
            // Uses the same quote escaping as GetDateFormats, with six fractional-second digits.
            return @"\'yyyy-mm-dd hh:mm:ss.ffffff\'";
        }

        public string GetDefaultKey()
        {
            return "DEFAULT &default";
        }

        public string GetDefaultValueKeys()
        {
            // A comma-separated list of keywords.
            return "current_user,current_schema,current_date";
        }

        public string GetDeleteColumnElementSegment()
        {
            // Both delete-column segments are empty, so no template for dropping a column is
            // provided.
            return "";
        }

        public string GetDeleteColumnSegment()
        {
            return "";
        }

        public string GetDropForeignKeySegment()
        {
            return "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";
        }

        public string GetDropIndexSegment()
        {
            // Uses the schema-qualified form &TableOwner.&IndexName. The shared template engine
            // fills in both names.
            return "DROP INDEX &TableOwner.&IndexName";
        }

        public string GetDropPrimaryKeySegment()
        {
            // Uses the same text as GetDropForeignKeySegment, since both drop a named constraint.
            return "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";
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
            return "Disallow if Dependent Rows Exist (NO ACTION),Delete any Dependent Rows (CASCADE)";
        }

        public string GetFunctions()
        {
            // A semicolon-separated list. The parameter letters x, y, z and w only show how many
            // arguments each function takes.
            return "abs(x);acos(x);asin(x);atan(x);atan2(x,y);ceiling(x);cos(x);cot(x);degrees(x);exp(x);floor(x);log(x);log10(x);pi();power(x,y);radians(x);rand();rand(x);round(x,y);sign(x);sin(x);sqrt(x);tan(x);ascii(x);char(x);charindex(x,y);difference(x,y);insertstr(x,y,z);lcase(x);left(x,y);length(x);locate(x,y,z);lower(x);ltrim(x);patindex('x',y);replicate(x,y);right(x,y);rtrim(x);similar(x,y);soundex(x);space(x);str(x,y,z);stuff(w,x,y,z);substr(x,y,z);trim(x);ucase(x);upper(x);";
        }

        public string GetFunctions1()
        {
            // This list has no trailing semicolon, unlike GetFunctions.
            return "datename(x,y);day(x);month(x);year(x);dateadd(x,y,z);datediff(x,y,z);datename(x,y);datepart(x,y);getdate();getutcdate();cast(x as y);convert(x,y,z);datalength(x);db_id(x);db_name(x);host_id();host_name();coalesce(x,...);isnull(x,y);isnumeric(x);isdate(x);nullif(x,y);user_name(x);user;user_id(x);current_user";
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
            // The names are concatenated unquoted. Column "id" and table "orders" give "select
            // max(id) from orders".
            return "select max(" + strIdentityColumn + ") from " + strTable;
        }

        public string GetModifyColumnElementSegment()
        {
            return "";
        }

        public string GetModifyColumnSegment()
        {
            return "";
        }

        public string GetOutJoinOperator()
        {
            // Returned alongside GetOutJoinSegment, whose &Operator placeholder sits between the
            // two outer-join operands.
            return "*";
        }
        public string GetOutJoinSegment()
        {
            //左连接、右连接和全连接  
            return "&FirstJoin &OuterJoin1&Operator&OuterJoin2 &SecondJoin";
        }

        public string GetCreateIndexSegment()
        {
            // &UNIQUE is filled or left empty to choose between a unique and a plain index, and
            // ::ColumnIndex repeats GetColumnIndexSegment for each indexed column.
            return "CREATE &UNIQUE INDEX &IndexName ON &TableOwner.&TableName (::ColumnIndex[, ::ColumnIndex]...)";
        }

        public string GetRenameColumnElementSegment()
        {
            // The doubled single quotes produce literal quotes around the old and new names when
            // this text is embedded in a quoted string.
            return "''&TableName.&OldColumnName'', ''&NewColumnName''";
        }

        public string GetRenameColumnSegment()
        {
            return string.Empty;
        }

        public string GetRenameTableSegment()
        {
            return string.Empty;
        }

        public string GetRevokeTablePrivilegeSegment()
        {
            return "REVOKE &Privilege[,&Privilege]... ON &TableOwner.&TableName FROM &UserName[,&UserName]...";
        }

        public string GetSelectColumnDefaultValueSegment()
        {
            // The two %s markers take the schema and then the table name, and only columns that
            // have a default are listed.
            return "select column_name, column_default from information_schema.columns where table_schema = '%s' and table_name = '%s' and column_default is not null";
        }

        public string GetSelectPackageSegment()
        {
            return string.Empty;
        }

        public string GetSelectProcedureSyntaxSegment()
        {
            return string.Empty;
        }

        public string GetSelectViewSyntaxSegment()
        {
            return string.Empty;
        }

        public override string GetSystemOwner()
        {
            // Lists the two system schemas as one comma-separated string.
            return "information_schema,pg_catalog";
        }

        public string GetTimeFormats()
        {
            return @"\'hh:mm:ss.ffffff\'";
        }

        public string GetUserNameSegment()
        {
            return "select current_user";
        }

        public string GetSelectDefault()
        {
            return string.Empty;
        }

        public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier)
        {
            return string.Empty;
        }

        public string GetStatementTerminator()
        {
            // This and the following identifier, system-owner and type-name members add nothing
            // here and return the SQLHelperBase result directly.
            return base.DoGetStatementTerminator();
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
            return base.DoDelimitIdentifierAccordingDBParam(strName);
        }

        public bool IsSystemOwner(string strOwner)
        {
            return base.DoIsSystemOwner(strOwner);
        }

        public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
        {
            return base.DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);
        }

        public string GetArithAbortSegment(bool enableArithAbort)
        {
            return string.Empty;
        }

        public char GetParameterIdentifier()
        {
            return PARAMETERIDENTIFIER;
        }

        public bool IsNullAsDefaultValue()
        {
            // Always true for this dialect.
            return true;
        }
    }
}
