/*
 * Supplies DB2-specific SQL text templates and settings on top of SQLHelperBase; the DB2 DBDriver
 * builds one from its metadata type schema and parameter set, then hands it to DBConfig, the
 * procedure syntax parser and each DataReader. Most templates use &Name tokens for values and
 * ::Name tokens for nested sub-segments, with a bracketed part followed by ... marking a
 * repeatable piece. Many getters return an empty string. Identifier, owner and type-name work is
 * delegated to the base Do* methods, with only DelimitIdentifierAccordingDBParam adding its own
 * check against the stored parameters.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.DB2
{
    internal class SQLHelper : SQLHelperBase, ISQLHelper
    {
        /// <summary>
        /// Both arguments go straight to the base class; the stored parameters are later read back
        /// as _dbParam by DelimitIdentifierAccordingDBParam.
        /// </summary>
        public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam) : base(metadataTypeSchema, dbParam){}

        public int GetParameterPlaceHolderType()
        {
            // Question-mark placeholders match the driver's RebuildProcedureCommandText, which
            // writes one "?" for each non-return parameter, as in {? = CALL name (?,?)}.
            return (int)ParameterPlaceHolderType.QuestionMark;
        }

        /// <summary>
        /// This and the user, group, membership and show-plan getters that follow all return an
        /// empty string.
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

        public string GetAddColumnElementSegment()
        {
            // Used once per added column; ::Default is a nested segment token and &NotNull a value
            // token, both left for the template expander to fill.
            return "ADD COLUMN &ColumnName &DataType &NotNull ::Default";
        }

        public string GetAddColumnSegment()
        {
            // One ALTER TABLE prefix followed by one or more ::AddColElement pieces, the bracketed
            // ellipsis allowing further columns in the same statement.
            return "ALTER TABLE &TableOwner.&TableName ::AddColElement [ ::AddColElement ]...";
        }

        public string GetAggregateFunctions()
        {
            // Entries are separated by semicolons, and X and Y stand for the argument positions.
            return "AVG(X);AVG(DISTINCT X);COUNT(X);COUNT(DISTINCT X);COUNT(*);SUM(X);SUM(DISTINCT X);MAX(X);MAX(DISTINCT X);MIN(X);MIN(DISTINCT X);STDDEV(X);STDDEV(DISTINCT X);VARIANCE(X);VARIANCE(DISTINCT X)";
        }

        public string GetAlterForeignKeySegment()
        {
            return "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName ON DELETE &DeleteRule";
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
            return "PBCATOWN";
        }

        public string GetColumnElementSegment()
        {
            return "&ColumnName &DataType &NotNull ::Default";
        }

        public string GetColumnIndexSegment()
        {
            return "&ColumnName &Descending";
        }

        public string GetCreateForeignKeySegment()
        {
            // The leading comma lets this piece follow the column elements inside the parentheses
            // of the CREATE TABLE template.
            return ", CONSTRAINT &KeyName FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName ON DELETE &DeleteRule";
        }

        public string GetCreatePrimaryKeySegment()
        {
            return ", CONSTRAINT &KeyName PRIMARY KEY (&ColumnName[,&ColumnName]...)";
        }

        public string GetCreateTableSegment()
        {
            return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";
        }

        public string GetDateFormats()
        {
            // The returned text keeps a backslash before each single quote around the pattern,
            // since the C# literal escapes the backslash itself.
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

        /// <summary>
        /// A comma-separated list of keywords.
        /// </summary>
        public string GetDefaultValueKeys()
        {
            return "CURRENT SCHEMA,USER,NULL";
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
            return "ALTER TABLE &TableOwner.&TableName DROP FOREIGN KEY &KeyName";
        }

        public string GetDropIndexSegment()
        {
            return "DROP INDEX &IndexOwner.&IndexName";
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
            // Each comma-separated entry is a label that ends with the DB2 delete rule keyword in
            // parentheses.
            return "Disallow if Dependent Rows Exist (RESTRICT),Delete any Dependent Rows (CASCADE),Set Dependent Columns to NULL (SET NULL)";
        }

        public string GetFunctions()
        {
            // The function list continues in GetFunctions1; this part ends with a semicolon and
            // the next begins without one, so joining the two strings gives one unbroken list.
            return "ABS(X);ACOS(X);ASCII(X);ASIN(X);ATAN(X);ATAN2(X,Y);ATANH(X);BIGINT(X);BLOB(X);CEILING(X);CHAR(X);CHR(X);CLOB(X);COALESCE(X);CONCAT(X);COS(X);COSH(X);COT(X);DATE(X);DAY(X);DAYNAME(X);DAYOFWEEK(X);DAYOFWEEK_ISO(X);DAYOFYEAR(X);DAYS(X);DBCLOB(X);DBPARTITIONNUM(X);DECIMAL(X);DEGREES(X);DIFFERENCE(X);DIGITS(X);DLCOMMENT(X);";
        }

        public string GetFunctions1()
        {
            return "DLLINKTYPE(X);DLNEWCOPY(X);DLPREVIOUSCOPY(X);DLURLCOMPLETE(X);DLVALUE(X);DOUBLE(X)";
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

        /// <summary>
        /// Both arguments are ignored; the result is always empty.
        /// </summary>
        public string GetIdentitySegment(string strIdentityColumn, string strTable)
        {
            return string.Empty;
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
            return string.Empty;
        }

        public string GetOutJoinSegment()
        {
            return string.Empty;
        }

        public string GetCreateIndexSegment()
        {
            return "CREATE &UNIQUE INDEX &TableOwner.&IndexName ON &TableOwner.&TableName (::ColumnIndex[, ::ColumnIndex]...)";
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
            return string.Empty;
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
            return string.Empty;
        }

        public string GetSelectProcedureSyntaxSegment()
        {
            // Reads the stored TEXT of a procedure from SYSCAT.PROCEDURES by name and schema; the
            // single quotes appear doubled in the template text.
            return "SELECT TEXT FROM SYSCAT.PROCEDURES WHERE PROCNAME = ''&ObjectName'' and PROCSCHEMA = ''&ObjectOwner''";
        }

        public string GetSelectViewSyntaxSegment()
        {
            return "SELECT TEXT from SYSIBM.SYSVIEWS WHERE NAME = ''&ObjectName'' AND CREATOR = ''&ObjectOwner''";
        }

        /// <summary>
        /// Overrides the base owner list with three comma-separated DB2 catalog schemas.
        /// </summary>
        public override string GetSystemOwner()
        {
            return "SYSIBM,SYSSTAT,SYSCAT";
        }

        public string GetTimeFormats()
        {
            return "\\'hh:mm:ss\\'";
        }

        public string GetUserNameSegment()
        {
            // Reads back the current schema name when it is listed in SYSCAT.SCHEMATA, yielding no
            // row otherwise.
            return "SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE SCHEMANAME = CURRENT SCHEMA";
        }

        public string GetSelectDefault()
        {
            // Unlike the other templates this uses positional %s markers: the first takes the
            // table creator, the second the table name.
            return "SELECT NAME, DEFAULT FROM SYSIBM.SYSCOLUMNS WHERE TBCREATOR = '%s' AND TBNAME = '%s'";
        }

        public string GetStatementTerminator()
        {
            return base.DoGetStatementTerminator();
        }

        public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier)
        {
            return string.Empty;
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
            bool bUse;
            // Only an explicit false for DelimitIdentifier skips delimiting; a null parameter set,
            // a missing key or a true value all fall through to base delimiting. For example, with
            // DelimitIdentifier=false the name Orders is returned unchanged.
            if (_dbParam != null && _dbParam.TryGetValue("DelimitIdentifier", out bUse) && bUse == false)
            {
                return strName;
            }
            return base.DoDelimitIdentifier(strName);
        }

        public bool IsSystemOwner(string strOwner)
        {
            return base.DoIsSystemOwner(strOwner);
        }

        public string GetFullDataTypeName(string strDatatype, int iLength, int iPrecision, int iScale)
        {
            return base.DoGetFullDataTypeName(strDatatype, iLength, iPrecision, iScale);
        }

        /// <summary>
        /// The flag is ignored and an empty string is returned either way.
        /// </summary>
        public string GetArithAbortSegment(bool enableArithAbort)
        {
            return string.Empty;
        }

        /// <summary>
        /// Delegates to the base, which supplies the parameter prefix character.
        /// </summary>
        public char GetParameterIdentifier()
        {
            return base.DoGetParameterIdentifier();
        }

        public bool IsNullAsDefaultValue()
        {
            return base.DoIsNullAsDefaultValue();
        }
    }
}
