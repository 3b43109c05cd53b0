/*
 * Supplies this server's SQL dialect as fixed strings and forwards the rest to the base class.
 * Most methods return a template in which &Name tokens are filled with object details, ::Name
 * pulls in another template by reference, and "[, ...]..." marks a part repeated for each extra
 * item. An empty string means no template exists for that feature. The identifier, owner,
 * terminator, type-name and parameter methods pass straight to the base Do* logic, built from the
 * type schema and parameters given to the constructor.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.ASE
{
    /// <summary>
    /// SQL templates and dialect settings for this server. An empty string marks a feature with no
    /// template here.
    /// </summary>
    internal class SQLHelper : SQLHelperBase,ISQLHelper
    {
        /// <summary>
        /// Keeps no fields of its own; the type schema and connection parameters are handed to the
        /// base, which the forwarding methods at the end run against.
        /// </summary>
        public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam) : base(metadataTypeSchema, dbParam)
        { }

        public int GetParameterPlaceHolderType()
        {
            // Parameters are positional placeholders.
            return (int)ParameterPlaceHolderType.QuestionMark;
        }

        /// <summary>
        /// Group, member and user management have no templates on this server, so this method and
        /// the next several return empty strings.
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

        /// <summary>
        /// No show-plan syntax is offered.
        /// </summary>
        public string GetShowPlanSyntaxSegment()
        {
            return string.Empty;
        }

        public string GetAddColumnElementSegment()
        {
            // Tokens starting with & are filled from the column; ::Default expands the DEFAULT key
            // template.
            return "&ColumnName &DataType ::Default &Null &NotNull";
        }

        public string GetAddColumnSegment()
        {
            // ::AddColElement refers to the element template above, and "[, ...]..." marks a list
            // that repeats.
            return "ALTER TABLE &TableOwner.&TableName ADD ::AddColElement[, ::AddColElement ]...";
        }

        public string GetAggregateFunctions()
        {
            // The entries are separated by semicolons, with x as a placeholder argument.
            return "avg(x);avg(distinct x);count(x);count(distinct x);count(*);sum(x);sum(distinct x);max(x);min(x)";
        }

        /// <summary>
        /// The key columns repeat as a comma list, and the referenced table is named without a
        /// column list.
        /// </summary>
        public string GetAlterForeignKeySegment()
        {
            return "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName  FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";
        }

        public string GetAlterPrimaryKeySegment()
        {
            return "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName PRIMARY KEY &Clustered &NonClustered (&ColumnName[,&ColumnName]...)";
        }

        public string GetCatalogIdentitySegment()
        {
            return string.Empty;
        }

        /// <summary>
        /// Catalog objects are owned by dbo.
        /// </summary>
        public string GetCatalogOwner()
        {
            return "dbo";
        }

        public string GetColumnElementSegment()
        {
            return string.Empty;
        }

        /// <summary>
        /// Each index column is its name followed by an optional &amp;Descending token; the
        /// create-index template below repeats it through ::ColumnIndex.
        /// </summary>
        public string GetColumnIndexSegment()
        {
            return "&ColumnName &Descending";
        }

        /// <summary>
        /// The leading comma lets this clause follow the column elements inside a CREATE TABLE
        /// column list.
        /// </summary>
        public string GetCreateForeignKeySegment()
        {
            return ", CONSTRAINT &KeyName FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";
        }

        /// <summary>
        /// Same leading-comma rule as the foreign-key clause above; the key columns repeat as a
        /// comma list.
        /// </summary>
        public string GetCreatePrimaryKeySegment()
        {
            return ", CONSTRAINT &KeyName PRIMARY KEY &Clustered &NonClustered (&ColumnName[,&ColumnName]...)";
        }

        /// <summary>
        /// The column element repeats once per column, separated by commas, inside the parentheses.
        /// </summary>
        public string GetCreateTableSegment()
        {
            return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";
        }

        public string GetDateFormats()
        {
            // The quotes are backslash-escaped so the format keeps its quotes once the template is
            // expanded.
            return "\\'yyyy-mm-dd\\'";
        }

        /// <summary>
        /// Same backslash-escaped quotes as the date format, with fff adding three
        /// fractional-second digits.
        /// </summary>
        public string GetDateTimeFormat()
        {
            return "\\'yyyy-mm-dd hh:mm:ss.fff\\'";
        }

        /// <summary>
        /// The trailing space keeps the next token apart once ::Default is expanded inside the
        /// add-column element.
        /// </summary>
        public string GetDefaultKey()
        {
            return "DEFAULT &default ";
        }

        public string GetDefaultValueKeys()
        {
            // The keywords allowed bare as defaults are separated by commas.
            return "user,null";
        }

        /// <summary>
        /// Dropping a column has no template, and neither does the delete segment that follows.
        /// </summary>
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

        /// <summary>
        /// The index is addressed as table.index, with no owner prefix.
        /// </summary>
        public string GetDropIndexSegment()
        {
            return "DROP INDEX &TableName.&IndexName";
        }

        public string GetDropPrimaryKeySegment()
        {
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
            // Each option is a label followed by its SQL action in brackets, and options are
            // separated by commas.
            return "Disallow if Dependent Rows Exist (NO ACTION),Delete any Dependent Rows (CASCADE)";
        }

        public string GetFunctions()
        {
            return "abs(x);acos(x);asin(x);atan(x);atan2(x,y);ceiling(x);cos(x);cot(x);degrees(x);exp(x);floor(x);log(x);log10(x);pi();power(x,y);radians(x);rand();rand(x);round(x,y);sign(x);sin(x);sqrt(x);tan(x);ascii(x);char(x);char_length(x);charindex(x,y);difference(x,y);insertstr(x,y,z);lcase(x);left(x,y);length(x);locate(x,y,z);lower(x);ltrim(x);patindex('x',y);replicate(x,y);right(x,y);rtrim(x);soundex(x);space(x);str(x,y,z);";
        }

        public string GetFunctions1()
        {
            // This continues the GetFunctions list; datename(x,y) appears in it twice.
            return "stuff(w,x,y,z);substr(x,y,z);trim(x);to_unichar(x);ucase(x);upper(x);date(x);dateformat(x,y);datename(x,y);day(x);month(x);year(x);dateadd(x,y,z);datediff(x,y,z);datename(x,y);datepart(x,y);getdate();current_date();current_time();cast(x as y);convert(x,y,z);datalength(x);db_id(x);db_name(x);host_name();host_id();user;user_id(x);user_name(x);isnull(x,...)";
        }

        public string GetGrantTablePrivilegeSegment()
        {
            return "GRANT &Privilege[,&Privilege]... ON &TableOwner.&TableName TO &UserName[,&UserName]...";
        }

        /// <summary>
        /// A bare expression for embedding, where GetIdentitySegment below wraps it in a full
        /// select.
        /// </summary>
        public string GetIdentitySegments()
        {
            return "@@identity";
        }

        public string GetIdentitySegment()
        {
            return "Select @@identity";
        }

        public string GetIdentitySegment(string strIdentityColumn, string strTable)
        {
            // The identity is per session, so the column and table arguments go unused.
            return GetIdentitySegment();
        }

        /// <summary>
        /// Modifying a column has no template here.
        /// </summary>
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
            // Outer joins use the old operator syntax, where * sits beside the comparison
            // operator.
            return "*";
        }

        /// <summary>
        /// The operator tokens sit with no spaces between them, so with * on the left and = as
        /// operator the text reads as a.x *= b.x.
        /// </summary>
        public string GetOutJoinSegment()
        {
            return "&FirstJoin &OuterJoin1&Operator&OuterJoin2 &SecondJoin";
        }

        public string GetCreateIndexSegment()
        {
            // &UNIQUE is either filled with the UNIQUE keyword or left out, and ::ColumnIndex
            // expands the column-index template per column.
            return "CREATE &UNIQUE INDEX &IndexName ON &TableOwner.&TableName (::ColumnIndex[, ::ColumnIndex]...)";
        }

        public string GetRenameColumnElementSegment()
        {
            // The doubled quotes become single quotes when this is embedded in an outer quoted
            // string, which makes sp_rename receive 'table.old', 'new'.
            return "''&TableName.&OldColumnName'', ''&NewColumnName''";
        }

        public string GetRenameColumnSegment()
        {
            // ::RenameColElement inserts the element template above, whose quote pairs give
            // sp_rename its two arguments.
            return "EXECUTE sp_rename ::RenameColElement";
        }

        public string GetRenameTableSegment()
        {
            // Unlike the column rename, the table names carry no quotes in the template itself.
            return "EXECUTE sp_rename &OldTableName, &NewTableName";
        }

        public string GetRevokeTablePrivilegeSegment()
        {
            // The shape mirrors the grant template, with FROM in place of TO.
            return "REVOKE &Privilege[,&Privilege]... ON &TableOwner.&TableName FROM &UserName[,&UserName]...";
        }

        public string GetSelectColumnDefaultValueSegment()
        {
            return string.Empty;
        }

        public string GetSelectPackageSegment()
        {
            return string.Empty;
        }

        public string GetSelectProcedureSyntaxSegment()
        {
            // The doubled quotes follow the same rule. The number picks one procedure in a
            // numbered group.
            return "select text from dbo.syscomments where id = object_id(''&ObjectOwner.&ObjectName'') and number=&ObjectNumber";
        }

        public string GetSelectViewSyntaxSegment()
        {
            // Same as the procedure syntax query but with no number filter, so every syscomments
            // row of the view matches.
            return "select text from dbo.syscomments where id = object_id(''&ObjectOwner.&ObjectName'')";
        }

        public override string GetSystemOwner()
        {
            // No owner counts as the system owner by name here.
            return string.Empty;
        }

        public string GetTimeFormats()
        {
            // Time format, quoted with the same escaping as the date formats.
            return "\\'hh:mm:ss\\'";
        }

        public string GetUserNameSegment()
        {
            // USER_NAME() with no argument returns the name of the current user.
            return "select USER_NAME()";
        }

        public string GetSelectDefault()
        {
            return string.Empty;
        }

        public string GetStatementTerminator()
        {
            // The terminator comes from the base.
            return DoGetStatementTerminator();
        }

        /// <summary>
        /// ON makes double quotes delimit identifiers; OFF makes them delimit string literals.
        /// </summary>
        public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier)
        {
            if (bIsQuotedIdentifier)
            {
                return "SET QUOTED_IDENTIFIER ON";
            }
            else
            {
                return "SET QUOTED_IDENTIFIER OFF";
            }
        }

        /// <summary>
        /// Removing and adding identifier delimiters, including the variant that depends on
        /// connection parameters, are all done by the base.
        /// </summary>
        public string RemoveDelimitIdentifier(string strName)
        {
            return DoRemoveDelimitIdentifier(strName);
        }

        public string DelimitIdentifier(string strName)
        {
            return DoDelimitIdentifier(strName);
        }

        public string DelimitIdentifierAccordingDBParam(string strName)
        {
            return DoDelimitIdentifierAccordingDBParam(strName);
        }

        public bool IsSystemOwner(string strOwner)
        {
            return DoIsSystemOwner(strOwner);
        }

        /// <summary>
        /// The base builds the full type name from the length, precision and scale given.
        /// </summary>
        public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
        {
            return DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);
        }

        /// <summary>
        /// No arith-abort statement exists here, so the flag is ignored.
        /// </summary>
        public string GetArithAbortSegment(bool enableArithAbort)
        {
            return string.Empty;
        }

        /// <summary>
        /// The parameter prefix character and the null-as-default rule both come from the base.
        /// </summary>
        public char GetParameterIdentifier()
        {
            return DoGetParameterIdentifier();
        }

        public bool IsNullAsDefaultValue()
        {
            return DoIsNullAsDefaultValue();
        }
    }
}
