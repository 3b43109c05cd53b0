/*
 * Supplies the Oracle-flavoured SQL text used by the ODBC layer: DDL templates, catalog queries,
 * function lists and literal formats. Templates carry &-prefixed placeholders such as &TableOwner
 * and &TableName, plus ::-prefixed references to element templates. A bracketed part followed by
 * ... marks an optional comma-separated repeat. Features not offered through a template return
 * string.Empty. Several members forward to protected Do* methods of SQLHelperBase, and
 * DelimitIdentifierAccordingDBParam consults the injected DBParam before delimiting.
 */
using System.Data.Common;
using System.Data.Odbc;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Oracle
{
    internal class SQLHelper : SQLHelperBase, ISQLHelper
    {
        /// <summary>
        /// Both dependencies go to the base constructor. _dbParam, read later by
        /// DelimitIdentifierAccordingDBParam, is an inherited field, and that method tolerates it
        /// being null.
        /// </summary>
        public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam)
            : base(metadataTypeSchema, dbParam)
        {
        }

        public int GetParameterPlaceHolderType()
        {
            return 2;
        }

        /// <summary>
        /// The user, group and membership segments, together with the show-plan segment, are all
        /// empty strings.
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
            return " &ColumnName &DataType ::Default &Null &NotNull";
        }

        /// <summary>
        /// Column elements go inside a single ADD ( ... ), with any further elements
        /// comma-separated as the bracket notation shows.
        /// </summary>
        public string GetAddColumnSegment()
        {
            return "ALTER TABLE &TableOwner.&TableName ADD (::AddColElement[, ::AddColElement ]...)";
        }

        /// <summary>
        /// Entries are semicolon-separated. Each aggregate appears in plain and DISTINCT forms,
        /// plus COUNT(*).
        /// </summary>
        public string GetAggregateFunctions()
        {
            return "AVG(X);AVG(DISTINCT X);COUNT(X);COUNT(DISTINCT X);COUNT(*);SUM(X);SUM(DISTINCT X);MAX(X);MAX(DISTINCT X);MIN(X);MIN(DISTINCT X);STDDEV(X);STDDEV(DISTINCT X);VARIANCE(X);VARIANCE(DISTINCT X)";
        }

        public string GetAlterForeignKeySegment()
        {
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
            return "&ColumnName &DataType ::Default &Null &NotNull";
        }

        public string GetColumnIndexSegment()
        {
            return "&ColumnName &Descending &Ascending";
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
            // The create-key segments further down begin with a comma, which fits them after a
            // column element inside these parentheses.
            return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";
        }

        /// <summary>
        /// The C# escapes leave a backslash before each inner quote, so the returned text is '{d
        /// '\'yyyy-mm-dd\'' }', wrapping an ODBC {d ...} date escape. The datetime and time formats
        /// follow the same pattern with {ts ...} and {t ...}.
        /// </summary>
        public string GetDateFormats()
        {
            return "'{d '\\'yyyy-mm-dd\\'' }'";
        }

        public string GetDateTimeFormat()
        {
            return "'{ts '\\'yyyy-mm-dd hh:mm:ss\\''}'";
        }

        public string GetDefaultKey()
        {
            return "DEFAULT &default ";
        }

        public string GetDefaultValueKeys()
        {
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

        /// <summary>
        /// Each comma-separated entry pairs a display label with the SQL delete rule in
        /// parentheses.
        /// </summary>
        public string GetForeignKeyDeleteRuleSegment()
        {
            return "Disallow if Dependent Rows Exist (NO ACTION),Delete any Dependent Rows (CASCADE)";
        }

        /// <summary>
        /// This is a semicolon-separated list. GetFunctions1 below carries the conversion, date and
        /// miscellaneous functions, and SYSDATE there has no parentheses.
        /// </summary>
        public string GetFunctions()
        {
            return "CHR(X);INITCAP(X);LOWER(X);LPAD(X);LTRIM(X);REPLACE(X);RPAD(X);RTRIM(X);SOUNDEX(X);SUBSTR(X);TRANSLATE(X);UPPER(X);ASCII(X);INSTR(X);LENGTH(X);NLSSORT(X);INSTRB(X);LENGTHB(X);NLS_LOWER(X);NLS_UPPER(X);SUBSTRB(X);ABS(X);CEIL(X);FLOOR(X);MOD(X);POWER(X);ROUND(X);SIGN(X);SQRT(X);TRUNC(X);COS(X);COSH(X);EXP(X);LN(X);LOG(X);SIN(X);SINH(X);TAN(X);TANH(X);";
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

        /// <summary>
        /// Builds a MAX query from the two names exactly as given, with no delimiting. For example,
        /// ("ID", "ORDERS") gives select max(ID) from ORDERS; including the trailing semicolon.
        /// </summary>
        public string GetIdentitySegment(string strIdentityColumn, string strTable)
        {
            return string.Format("select max({0}) from {1};", strIdentityColumn, strTable);
        }

        public string GetModifyColumnElementSegment()
        {
            return string.Empty;
        }

        public string GetModifyColumnSegment()
        {
            return string.Empty;
        }

        /// <summary>
        /// (+) is Oracle's operator for marking the outer side of a join condition in the WHERE
        /// clause.
        /// </summary>
        public string GetOutJoinOperator()
        {
            return "(+)";
        }

        public string GetOutJoinSegment()
        {
            return "&FirstJoin &Operator &SecondJoin &OuterJoin1 &OuterJoin2";
        }

        /// <summary>
        /// Contains no &amp;Clustered token, so a config that checks this template for that token
        /// reads false.
        /// </summary>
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

        /// <summary>
        /// Reads stored source from SYS.ALL_SOURCE ordered by LINE, so rows come back in source
        /// order. The name placeholders sit inside doubled single quotes in the returned text.
        /// </summary>
        public string GetSelectPackageSegment()
        {
            return "SELECT TEXT FROM SYS.ALL_SOURCE WHERE NAME = ''&ObjectName'' and OWNER = ''&ObjectOwner'' and TYPE = 'PACKAGE BODY' ORDER BY SYS.ALL_SOURCE.LINE";
        }

        public string GetSelectProcedureSyntaxSegment()
        {
            return "SELECT TEXT FROM SYS.ALL_SOURCE WHERE NAME = ''&ObjectName'' and OWNER = ''&ObjectOwner'' ORDER BY SYS.ALL_SOURCE.LINE";
        }

        public string GetSelectViewSyntaxSegment()
        {
            return "SELECT TEXT FROM SYS.ALL_VIEWS WHERE  VIEW_NAME = ''&ObjectName''";
        }

        /// <summary>
        /// The owners are returned as one comma-separated string with no spaces.
        /// </summary>
        public override string GetSystemOwner()
        {
            return "SYS,CTXSYS,DMSYS,EXFSYS,MDSYS,OLAPSYS,ORDPLUGINS,ORDSYS,WKSYS,WMSYS,XDB";
        }

        public string GetTimeFormats()
        {
            return "'{t '\\'hh:mm:ss\\''}'";
        }

        public string GetUserNameSegment()
        {
            return "select USERNAME from USER_USERS";
        }

        /// <summary>
        /// Uses %s markers instead of &amp;-tokens: the first takes the owner and the second the
        /// table name. Rows come back in column order by COLUMN_ID.
        /// </summary>
        public string GetSelectDefault()
        {
            return "SELECT COLUMN_NAME, DATA_DEFAULT FROM SYS.ALL_TAB_COLUMNS WHERE OWNER = '%s' AND TABLE_NAME = '%s' ORDER BY COLUMN_ID";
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

        /// <summary>
        /// Delimits unless the parameter set explicitly disables it. With no DBParam, no
        /// DelimitIdentifier entry, or an entry of true, the name goes through DoDelimitIdentifier.
        /// Only an entry of false returns strName unchanged.
        /// </summary>
        public string DelimitIdentifierAccordingDBParam(string strName)
        {
            bool enabled;

            // The short-circuit order matters: the null test guards the TryGetValue call, and
            // !enabled is read only after TryGetValue has set it.
            if (_dbParam != null && _dbParam.TryGetValue<bool>("DelimitIdentifier", out enabled) && !enabled)
            {
                return strName;
            }

            return base.DoDelimitIdentifier(strName);
        }

        public bool IsSystemOwner(string strOwner)
        {
            return base.DoIsSystemOwner(strOwner);
        }

        /// <summary>
        /// Forwards the type name and all three size arguments unchanged to the base formatter.
        /// </summary>
        public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
        {
            return base.DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);
        }

        /// <summary>
        /// Returns empty whatever enableArithAbort is; GetQuotedIdentifierSegment above likewise
        /// ignores its flag.
        /// </summary>
        public string GetArithAbortSegment(bool enableArithAbort)
        {
            return string.Empty;
        }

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
