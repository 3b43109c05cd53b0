/*
 * Reports the capabilities and limits of a generic database connection, mostly as fixed constants,
 * so changing a return value changes what callers believe the connection supports. The two
 * clustering checks are the only answers read from live state: each one searches an SQL segment
 * template obtained through _sqlHelper for the "&Clustered" token. A few members pass through to
 * base-class helpers. IsReturnValue is tied to IsProcedure, so the two cannot disagree.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
    internal class DBConfig : DBConfigBase, IDBConfig
    {
        /// <summary>
        /// DBDriver builds the SQL helper before it creates this config. The clustering checks
        /// below ask the helper for its templates on every call and do not cache the answer.
        /// </summary>
        public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper) { }

        public short GetBindSPInput() { return 1; }
        public short GetCaseSensitive() { return 1; }
        public short GetQualifiers() { return 0; }
        /// <summary>
        /// The size limits from here down to GetMaxShortLength are fixed numbers; none of them is
        /// read from the connection.
        /// </summary>
        public int GetMaxConcat() { return 256; }
        public int GetMaxLongLength() { return 128; }
        public int GetMaxNameLength() { return 128; }
        public int GetMaxOwnerLength() { return 128; }
        public int GetMaxScale() { return 18; }
        public int GetMaxShortLength() { return 128; }
        /// <summary>
        /// This count is a constant, not a count of the driver's type entity collection, so it does
        /// not change when types are added there.
        /// </summary>
        public int GetNumOfDataTypes() { return 28; }
        public bool IsAddColumn() { return false; }
        public bool IsAddOuterKeyworkBeforeTableName() { return false; }
        public bool IsAlterForeignKey() { return false; }
        public bool IsAlterPrimaryKey() { return false; }
        public bool IsBatch() { return false; }
        public bool IsFormatArgsAsExp() { return false; }
        public bool IsBindFloatAsString() { return false; }
        public bool IsBindInputParm() { return true; }
        public bool IsChangeDatabase() { return false; }
        public bool IsChangeDB() { return false; }
        public bool IsChangeNull() { return false; }
        public bool IsChangePassword() { return false; }
        /// <summary>
        /// This is a plain ordinal, case-sensitive substring test. A create-index template
        /// containing "&amp;Clustered" gives true, while one spelled "&amp;clustered" gives false.
        /// </summary>
        public bool IsClusteredIndex() { return _sqlHelper.GetCreateIndexSegment().Contains("&Clustered"); }
        /// <summary>
        /// Same test as IsClusteredIndex, but applied to the alter-primary-key template, so the two
        /// answers can differ.
        /// </summary>
        public bool IsClusteredPrimaryKey() { return _sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered"); }
        public bool IsConCatIndex() { return false; }
        public bool IsCreateForeignKey() { return false; }
        public bool IsCreatePrimaryKey() { return false; }
        public bool IsCreateView() { return true; }
        public bool IsCurrentCursor() { return false; }
        public bool IsDateTimeInvalidInSearch() { return false; }
        public bool IsDecreaseColLen() { return false; }
        public bool IsDefaultAlter() { return false; }
        public bool IsDefaultCreate() { return false; }
        public bool IsDefaultExpressions() { return false; }
        public bool IsDeleteColumn() { return false; }
        public bool IsDelimitIdentifier() { return false; }
        public bool IsDriverObjects() { return false; }
        public bool isDropForeignKey() { return false; }
        public bool IsDropPrimaryKey() { return false; }
        public bool IsFileManager() { return false; }
        public bool IsFormatNumeric() { return false; }
        public bool IsFuncBind() { return true; }
        public bool IsGroup() { return false; }
        public bool IsIdentitySystemProcedure() { return false; }
        public bool IsIncludeDDLInDMLTrans() { return false; }
        public bool IsIncreaseColLen() { return false; }
        public bool IsIncreaseDecLen() { return false; }
        public bool IsIndexDescend() { return false; }
        public bool IsKeepViewText() { return false; }
        public bool IsKeyInfo() { return false; }
        public bool IsLogins() { return false; }
        public bool IsNoCatalog() { return false; }
        public bool IsNoRequiredFields() { return false; }
        public bool IsObjectIds() { return false; }
        public bool IsObjectOwner() { return false; }
        public bool IsOData() { return false; }
        public bool IsOuterJoin() { return false; }
        public bool IsPackage() { return false; }
        public bool IsParseSpecialChar() { return false; }
        public bool IsPrimaryKeyName() { return false; }
        public bool IsProcedure() { return true; }
        public bool IsReadEvent() { return false; }
        public bool IsReadTrigger() { return false; }
        public bool IsRenameColumn() { return false; }
        public bool IsRenameTable() { return false; }
        public bool IsRollbackDDL() { return false; }
        public bool IsSecurityCommand() { return false; }
        public bool IsServer() { return false; }
        public bool IsSqlPreserveSpace() { return false; }
        public bool IsSynonym() { return false; }
        public bool IsTableSecurity() { return false; }
        public bool IsTempTable() { return false; }
        public bool IsTimeInvalidInSearch() { return false; }
        public bool IsTransaction() { return true; }
        public bool IsTriggerInfo() { return false; }
        public bool IsUser() { return false; }
        public bool IsWebServiceProxyTable() { return false; }
        public bool IsCheckNullBind() { return false; }
        public bool IsStaticBind() { return true; }
        public bool IsBlobInColList() { return true; }
        public bool IsTextInColList() { return true; }
        public bool IsBinaryHexUpdate() { return false; }
        public bool IsTSEqual() { return false; }
        public bool IsSupportDWCursor() { return true; }
        public bool IsSupportDWDynamicCursor() { return true; }
        /// <summary>
        /// The answer comes from the base-class helper, not from a constant in this class.
        /// </summary>
        public bool UseSpecificalName() { return DoUseSpecificalName(); }
        public bool IsLocalizeDate() { return DoIsLocalizeDate(); }
        public bool IsRPC() { return true; }
        /// <summary>
        /// Follows IsProcedure, so return values are reported exactly when procedures are
        /// supported; both are currently true.
        /// </summary>
        public bool IsReturnValue() { return IsProcedure(); }
        public bool IsArrays() { return true; }
        public bool IsIndicatorArray() { return true; }
        public bool IsLengthArray() { return true; }
        public bool IsOutputArgs() { return true; }
        public bool IsBlobArgs() { return true; }
        public bool IsCheckBlobLength() { return false; }
        public bool IsCheckArrayLength() { return false; }
        /// <summary>
        /// 32767 is short.MaxValue, the largest value this short return type can hold; the same
        /// applies to GetMaxBytesPerArray.
        /// </summary>
        public short GetMaxBytesPerArg() { return 32767; }
        public short GetMaxBytesPerArray() { return 32767; }
        /// <summary>
        /// Indicator entries and length entries are each reported as two bytes.
        /// </summary>
        public short GetBytesPerIndicator() { return 2; }
        public short GetBytesPerLength() { return 2; }
        /// <summary>
        /// Delegates to the base class, like UseSpecificalName and IsLocalizeDate.
        /// </summary>
        public short GetOuterJoinSyntax() { return DoGetOuterJoinSyntax(); }
    }
}
