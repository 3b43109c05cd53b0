/*
 * Answers the driver's capability queries with mostly fixed values: limits are constant numbers
 * and feature flags are constant booleans, so none of them queries the database. The two clustered
 * flags are worked out from SQL segment text held by the inherited _sqlHelper. Three answers are
 * handed to base-class Do methods, and IsReturnValue follows IsProcedure. DBDriver builds one
 * instance from its SQL helper in its constructor and returns that same object from GetDBConfig.
 */
namespace Pribemex.DB.Odbc.Oracle;

using Pribemex.DB.Base;

/// <summary>
/// The primary constructor only passes the helper on to DBConfigBase. The _sqlHelper used below is
/// not declared in this class, so it comes from the base.
/// </summary>
class DBConfig(ISQLHelper sqlHelper) : DBConfigBase(sqlHelper), IDBConfig
{
    /// <summary>
    /// The numeric answers are literals returned unchanged on every call. Editing one changes what
    /// every IDBConfig consumer of this driver sees.
    /// </summary>
    public short GetBindSPInput() => 2;
    public short GetCaseSensitive() => 2;
    public short GetQualifiers() => 0;
    public int GetMaxConcat() => 256;
    public int GetMaxLongLength() => 128;
    public int GetMaxNameLength() => 30;
    public int GetMaxOwnerLength() => 30;
    public int GetMaxScale() => 18;
    public int GetMaxShortLength() => 128;
    public int GetNumOfDataTypes() => 28;
    public bool IsAddColumn() => false;
    public bool IsAddOuterKeyworkBeforeTableName() => false;
    public bool IsAlterForeignKey() => false;
    public bool IsAlterPrimaryKey() => false;
    public bool IsBatch() => false;
    public bool IsFormatArgsAsExp() => false;
    public bool IsBindFloatAsString() => false;
    public bool IsBindInputParm() => true;
    public bool IsChangeDatabase() => false;
    public bool IsChangeDB() => false;
    public bool IsChangeNull() => false;
    public bool IsChangePassword() => false;
    /// <summary>
    /// True only when the create-index segment text contains the literal token "&amp;Clustered".
    /// string.Contains compares ordinally and is case-sensitive, so "&amp;clustered" gives false.
    /// Editing that segment in the helper changes this flag.
    /// </summary>
    public bool IsClusteredIndex() => _sqlHelper.GetCreateIndexSegment().Contains("&Clustered");
    /// <summary>
    /// Same test run against the alter-primary-key segment instead, so the two clustered flags can
    /// differ from each other.
    /// </summary>
    public bool IsClusteredPrimaryKey() => _sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered");
    public bool IsConCatIndex() => true;
    public bool IsCreateForeignKey() => false;
    public bool IsCreatePrimaryKey() => false;
    public bool IsCreateView() => true;
    public bool IsCurrentCursor() => false;
    public bool IsDateTimeInvalidInSearch() => false;
    public bool IsDecreaseColLen() => false;
    public bool IsDefaultAlter() => false;
    public bool IsDefaultCreate() => true;
    public bool IsDefaultExpressions() => true;
    public bool IsDeleteColumn() => false;
    public bool IsDelimitIdentifier() => true;
    public bool IsDriverObjects() => false;
    public bool isDropForeignKey() => false;
    public bool IsDropPrimaryKey() => false;
    public bool IsFileManager() => false;
    public bool IsFormatNumeric() => false;
    public bool IsFuncBind() => true;
    public bool IsGroup() => false;
    public bool IsIdentitySystemProcedure() => true;
    public bool IsIncludeDDLInDMLTrans() => false;
    public bool IsIncreaseColLen() => false;
    public bool IsIncreaseDecLen() => false;
    public bool IsIndexDescend() => true;
    public bool IsKeepViewText() => false;
    public bool IsKeyInfo() => false;
    public bool IsLogins() => false;
    public bool IsNoCatalog() => false;
    public bool IsNoRequiredFields() => false;
    public bool IsObjectIds() => false;
    public bool IsObjectOwner() => true;
    public bool IsOData() => false;
    public bool IsOuterJoin() => true;
    public bool IsPackage() => true;
    public bool IsParseSpecialChar() => false;
    public bool IsPrimaryKeyName() => true;
    public bool IsProcedure() => true;
    public bool IsReadEvent() => false;
    public bool IsReadTrigger() => false;
    public bool IsRenameColumn() => false;
    public bool IsRenameTable() => false;
    public bool IsRollbackDDL() => false;
    public bool IsSecurityCommand() => false;
    public bool IsServer() => false;
    public bool IsSqlPreserveSpace() => false;
    public bool IsSynonym() => true;
    public bool IsTableSecurity() => false;
    public bool IsTempTable() => false;
    public bool IsTimeInvalidInSearch() => false;
    public bool IsTransaction() => true;
    public bool IsTriggerInfo() => false;
    public bool IsUser() => false;
    public bool IsWebServiceProxyTable() => false;
    public bool IsCheckNullBind() => false;
    public bool IsStaticBind() => true;
    public bool IsBlobInColList() => true;
    public bool IsTextInColList() => true;
    public bool IsBinaryHexUpdate() => false;
    public bool IsTSEqual() => false;
    public bool IsSupportDWCursor() => true;
    public bool IsSupportDWDynamicCursor() => true;
    /// <summary>
    /// The new modifier hides an inherited member of the same name, and the answer comes from
    /// DoUseSpecificalName. A caller holding a DBConfigBase reference reaches the hidden base
    /// member rather than this one.
    /// </summary>
    public new bool UseSpecificalName() => base.DoUseSpecificalName();
    /// <summary>
    /// Hides the base member in the same way and takes its answer from DoIsLocalizeDate.
    /// </summary>
    public new bool IsLocalizeDate() => base.DoIsLocalizeDate();
    public bool IsRPC() => true;
    /// <summary>
    /// Tied to IsProcedure rather than a literal, so both report true now. Turning procedure
    /// support off would turn return values off as well.
    /// </summary>
    public bool IsReturnValue() => IsProcedure();
    public bool IsArrays() => true;
    public bool IsIndicatorArray() => true;
    public bool IsLengthArray() => true;
    public bool IsOutputArgs() => true;
    public bool IsBlobArgs() => true;
    public bool IsCheckBlobLength() => false;
    public bool IsCheckArrayLength() => false;
    /// <summary>
    /// 32767 is short.MaxValue, the largest value the short return type can hold.
    /// </summary>
    public short GetMaxBytesPerArg() => 32767;
    public short GetMaxBytesPerArray() => 32767;
    public short GetBytesPerIndicator() => 2;
    public short GetBytesPerLength() => 2;
    /// <summary>
    /// Like the other new members, this hides the base member and delegates to
    /// DoGetOuterJoinSyntax.
    /// </summary>
    public new short GetOuterJoinSyntax() => base.DoGetOuterJoinSyntax();
}
