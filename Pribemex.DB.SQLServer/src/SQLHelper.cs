/*
 * Supplies SQL Server statement templates and settings to the statement-building code. Most
 * members return fixed strings that use tokens such as &TableName, :: references to other segments
 * and bracketed parts marked with ... for repetition. Others forward to the matching Do* methods
 * of SQLHelperBase. The only state this class owns is the identity list built in the constructor.
 * GetIdentitySegment reads an "identity" setting from the IDBParam given to the base and uses it
 * to choose an entry from that list. RemoveDelimitIdentifier strips square brackets here and sends
 * any other form to the base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.SQLServer;
/// <summary>
/// Provides SQLServer specific implementation.
/// </summary>
internal class SQLHelper : SQLHelperBase, ISQLHelper
{
    /// <summary>
    /// The order of this list matters for two reasons: the first entry is the fallback in
    /// GetIdentitySegment, and the order fixes the name order that GetIdentitySegments returns.
    /// </summary>
    private readonly IReadOnlyList<IdentitySegment> _identities;

    public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam)
        : base(metadataTypeSchema, dbParam)
    {
        // Each entry holds a display name, the query text and a flag. The display name is matched
        // against the configured setting. The flag is set only for IDENT_CURRENT(), the one query
        // with a {0} slot for the table name.
        this._identities = [
            new IdentitySegment("@@IDENTITY", "select @@Identity", false),
            new IdentitySegment("IDENT_CURRENT()", "select ident_current('{0}')",true),
            new IdentitySegment("SCOPE_IDENTITY()", "select scope_identity()", false)
        ];
    }

    public int GetParameterPlaceHolderType() => 3;

    public string GetAddColumnElementSegment() => "&ColumnName &DataType &Null &NotNull ::Default";

    /// <summary>
    /// The bracketed ", ::AddColElement" followed by ... marks the column element that may repeat,
    /// comma separated, after the first one.
    /// </summary>
    public string GetAddColumnSegment() => "ALTER TABLE &TableOwner.&TableName ADD ::AddColElement[, ::AddColElement ]...";

    public string GetAddGroupSegment() => base.DoGetAddGroupSegment();

    public string GetAddMembersSegment() => base.DoGetAddMembersSegment();

    public string GetAddUserSegment() => base.DoGetAddUserSegment();

    public string GetAggregateFunctions() => "avg(x);avg(distinct x);count(x);count(distinct x);count(*);sum(x);sum(distinct x);max(x);min(x)";

    public string GetAlterForeignKeySegment() => "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";

    public string GetAlterPrimaryKeySegment() => "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName PRIMARY KEY &Clustered &NonClustered (&ColumnName[,&ColumnName]...)";

    /// <summary>
    /// The doubled single quotes put literal quotes around owner.table inside OBJECT_ID. Bit 128 of
    /// c.status selects the columns. For example, status 130 gives 130 &amp; 128 = 128, so the row
    /// passes the last test, and 128/128 = 1 is compared with d.auto_increment.
    /// </summary>
    public string GetCatalogIdentitySegment() => "Select c.name from syscolumns c, sysobjects o, master.dbo.spt_datatype_info d, systypes t where o.id = OBJECT_ID(''&TableOwner.&TableName'') and c.id = o.id and o.type != 'P' and d.auto_increment = (c.status &128 )/128 and c.usertype = t.usertype and (c.status &128) = 128";

    public string GetCatalogOwner() => "dbo";

    public string GetChangeUserSegment() => base.DoGetChangeUserSegment();

    public string GetColumnElementSegment() => "&ColumnName &DataType &Null &NotNull ::Default";

    public string GetColumnIndexSegment() => "&ColumnName &Descending";

    public string GetCreateForeignKeySegment() => ", CONSTRAINT &KeyName FOREIGN KEY  (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";

    public string GetCreatePrimaryKeySegment() => ", CONSTRAINT &KeyName PRIMARY KEY &Clustered &NonClustered (&ColumnName[,&ColumnName]...)";

    public string GetCreateTableSegment() => "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";

    /// <summary>
    /// Inside this regular string "\\'" produces a backslash followed by a quote. The verbatim
    /// string in GetTimeFormats yields the same characters.
    /// </summary>
    public string GetDateFormats() => "\\'yyyy-mm-dd\\'";
    public string GetDateTimeFormat() => "\\'yyyy-mm-dd hh:mm:ss.fffffff\\'";

    public string GetDefaultKey() => "DEFAULT &default";

    public string GetDefaultUserAuthoritySegment() => base.DoGetDefaultUserAuthoritySegment();

    public string GetDefaultValueKeys() => "USER,SYSTEM_USER,USER_ID(),HOST_ID(),HOST_NAME(),DB_ID(),DB_NAME(),CURRENT_TIMESTAMP,NULL";

    public string GetDeleteColumnElementSegment() => "";

    public string GetDeleteColumnSegment() => "";

    public string GetDeleteGroupSegment() => base.DoGetDeleteGroupSegment();

    public string GetDeleteMembersSegment() => base.DoGetDeleteMembersSegment();

    public string GetDeleteUserSegment() => base.DoGetDeleteUserSegment();

    public string GetShowPlanSyntaxSegment() => base.DoGetShowPlanSyntaxSegment();

    public string GetDropForeignKeySegment() => "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";

    public string GetDropIndexSegment() => "DROP INDEX &TableName.&IndexName";

    public string GetDropPrimaryKeySegment() => "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";

    public string GetDropTableSegment() => "DROP TABLE &TableOwner.&TableName";

    public string GetDropViewSegment() => "DROP VIEW &TableOwner.&TableName";

    public string GetForeignKeyDeleteRuleSegment() => "Disallow if Dependent Rows Exist (NO ACTION),Delete any Dependent Rows (CASCADE)";

    public string GetFunctions() => "abs(x);acos(x);asin(x);atan(x);atan2(x,y);ceiling(x);cos(x);cot(x);degrees(x);exp(x);floor(x);log(x);log10(x);pi();power(x,y);radians(x);rand();rand(x);round(x,y);sign(x);sin(x);sqrt(x);tan(x);ascii(x);char(x);charindex(x,y);difference(x,y);insertstr(x,y,z);lcase(x);left(x,y);length(x);locate(x,y,z);lower(x);ltrim(x);patindex('x',y);replicate(x,y);right(x,y);rtrim(x);similar(x,y);soundex(x);space(x);str(x,y,z);stuff(w,x,y,z);substr(x,y,z);trim(x);ucase(x);upper(x);";

    public string GetFunctions1() => "datename(x,y);day(x);month(x);year(x);dateadd(x,y,z);datediff(x,y,z);datename(x,y);datepart(x,y);getdate();getutcdate();cast(x as y);convert(x,y,z);datalength(x);db_id(x);db_name(x);host_id();host_name();coalesce(x,...);isnull(x,y);isnumeric(x);isdate(x);nullif(x,y);user_name(x);user;user_id(x);current_user";

    public string GetGrantTablePrivilegeSegment() => "GRANT &Privilege[,&Privilege]... ON &TableOwner.&TableName TO &UserName[,&UserName]...";

    public string GetIdentitySegments() => string.Join(';', _identities.Select(m => m.DisplayName));

    public string GetIdentitySegment()
    {
        // Passes an empty table. If the setting selects IDENT_CURRENT(), formatting therefore
        // yields select ident_current('').
        return this.GetIdentitySegment(string.Empty, string.Empty);
    }

    public string GetIdentitySegment(string strIdentityColumn, string strTable)
    {
        // Without a string "identity" value, lookup is skipped and the first list entry is used.
        if (_dbParam.TryGetValue<string>("identity", out var tmpIdentity))
        {
            // The comparison ignores case, so a setting of "scope_identity()" picks the
            // SCOPE_IDENTITY() entry. A value that matches no name falls through to the default
            // below.
            var i = _identities.FirstOrDefault(m => tmpIdentity.Equals(m.DisplayName, StringComparison.OrdinalIgnoreCase));
            if (i is not null)
            {
                if (i.UseTable)
                {
                    // string.Format puts strTable in the {0} slot. For example, "dbo.Orders" gives
                    // select ident_current('dbo.Orders').
                    return string.Format(i.Segment, strTable);
                }

                return i.Segment;
            }
        }

        // The constructor always fills three entries, so FirstOrDefault never yields null here.
        // The result is the @@IDENTITY query.
        return _identities.FirstOrDefault()!.Segment;
    }

    public string GetModifyColumnElementSegment() => "";

    public string GetModifyColumnSegment() => "";

    public string GetOutJoinOperator() => "*";

    /// <summary>
    /// &amp;Operator is filled from GetOutJoinOperator's "*" and sits between the two outer-join
    /// tokens with no spaces.
    /// </summary>
    public string GetOutJoinSegment() => "&FirstJoin &OuterJoin1&Operator&OuterJoin2 &SecondJoin";

    public string GetCreateIndexSegment() => "CREATE &UNIQUE &Clustered INDEX &IndexName ON &TableOwner.&TableName (::ColumnIndex[, ::ColumnIndex]...)";

    /// <summary>
    /// As in the catalog queries, doubled single quotes yield quoted arguments for sp_rename.
    /// </summary>
    public string GetRenameColumnElementSegment() => "''&TableName.&OldColumnName'', ''&NewColumnName''";

    public string GetRenameColumnSegment() => "EXECUTE sp_rename ::RenameColElement";

    public string GetRenameTableSegment() => "EXECUTE sp_rename &OldTableName, &NewTableName";

    public string GetRevokeTablePrivilegeSegment() => "REVOKE &Privilege[,&Privilege]... ON &TableOwner.&TableName FROM &UserName[,&UserName]...";

    /// <summary>
    /// Unlike the &amp;-token templates, this one uses two %s markers: creator first, then table
    /// name.
    /// </summary>
    public string GetSelectColumnDefaultValueSegment() => "Select cname, default_value from SYS.SYSCOLUMNS where creator = '%s' and tname = '%s' and default_value IS NOT NULL";

    public string GetSelectGroupsSegment() => base.DoGetSelectGroupsSegment();

    public string GetSelectMembersSegment() => base.DoGetSelectMembersSegment();

    public string GetSelectPackageSegment() => string.Empty;

    public string GetSelectProcedureSyntaxSegment() => "select text from dbo.syscomments where id = object_id(''&ObjectOwner.&ObjectName'') and number=&ObjectNumber";

    public string GetSelectTableUsersSegment() => base.DoGetSelectTableUsersSegment();

    public string GetSelectUsersSegment() => base.DoGetSelectUsersSegment();

    public string GetSelectViewSyntaxSegment() => "select text from dbo.syscomments where id = object_id(''&ObjectOwner.&ObjectName'')";

    /// <summary>
    /// Overrides the base value; catalog objects use a different owner, "dbo", from
    /// GetCatalogOwner.
    /// </summary>
    public override string GetSystemOwner() => "sys";

    public string GetTimeFormats() => @"\'hh:mm:ss.fffffff\'";

    public string GetUserNameSegment() => "select USER_NAME()";

    /// <summary>
    /// The two %s markers form owner.table inside OBJECT_ID, in that order.
    /// </summary>
    public string GetSelectDefault() => "select y.name, x.text from syscomments x, syscolumns y where x.id = y.cdefault and y.id = OBJECT_ID('%s.%s')";

    public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier) => bIsQuotedIdentifier ? "SET QUOTED_IDENTIFIER ON" : "SET QUOTED_IDENTIFIER OFF";

    public string GetStatementTerminator()
    {
        return this.DoGetStatementTerminator();
    }

    /// <summary>
    /// A null, empty or whitespace-only name is returned unchanged and untrimmed. Any other name is
    /// trimmed first, so " [Order Details] " becomes "Order Details". Only one outer pair of
    /// brackets is removed, and inner text is left as is, so "[a]]b]" gives "a]]b" and "[]" gives
    /// "".
    /// </summary>
    public string RemoveDelimitIdentifier(string strName)
    {
        if (string.IsNullOrWhiteSpace(strName))
        {
            return strName;
        }

        strName = strName.Trim();
        if (strName.StartsWith("[") && strName.EndsWith("]"))
        {
            // Drops the leading '[' first, then the trailing ']' on the next line.
            strName = strName[1..];
            strName = strName.Remove(strName.Length - 1);
            return strName;
        }

        // Names that are not wrapped in brackets on both ends, such as "[x", reach the base
        // already trimmed.
        return this.DoRemoveDelimitIdentifier(strName);
    }

    public string DelimitIdentifier(string strName)
    {
        return this.DoDelimitIdentifier(strName);
    }

    public string DelimitIdentifierAccordingDBParam(string strName)
    {
        return this.DoDelimitIdentifierAccordingDBParam(strName);
    }

    public bool IsSystemOwner(string strOwner)
    {
        return this.DoIsSystemOwner(strOwner);
    }

    public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
    {
        return this.DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);
    }

    /// <summary>
    /// Maps the flag to the ON or OFF form of the statement, just as GetQuotedIdentifierSegment
    /// does.
    /// </summary>
    public string GetArithAbortSegment(bool enableArithSegment)
    {
        return enableArithSegment ? "SET ARITHABORT ON" : "SET ARITHABORT OFF";
    }

    public char GetParameterIdentifier()
    {
        return this.DoGetParameterIdentifier();
    }

    public bool IsNullAsDefaultValue()
    {
        return this.DoIsNullAsDefaultValue();
    }

    /// <summary>
    /// Immutable description of one selectable identity query.
    /// </summary>
    class IdentitySegment
    {
        public IdentitySegment(string displayName, string segment, bool useTable)
        {
            this.Segment = segment;
            this.DisplayName = displayName;
            this.UseTable = useTable;
        }

        public string Segment { get; }

        public string DisplayName { get; }

        /// <summary>
        /// When true, Segment has a {0} slot and is passed through string.Format with the table
        /// name.
        /// </summary>
        public bool UseTable { get; }
    }
}
