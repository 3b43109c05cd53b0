/*
 * Answers the capability and limit queries that callers make about this ODBC connection through
 * IDBConfig. Nearly every member returns a constant, so editing one value changes what callers
 * believe the backend supports. A few answers are computed. The two clustered flags look for a
 * marker in SQL templates taken from the ISQLHelper given to the constructor. IsReturnValue
 * follows IsProcedure, and three members defer to helpers inherited from DBConfigBase.
 */
namespace Pribemex.DB.Odbc.ASE
{
    using Pribemex.DB.Base;

    /// <summary>
    /// Holds no state of its own; the only dependency is the SQL helper passed up to DBConfigBase
    /// and read back through the inherited _sqlHelper field.
    /// </summary>
    class DBConfig : DBConfigBase, IDBConfig
    {
        /// <summary>
        /// The helper should not be null. IsClusteredIndex and IsClusteredPrimaryKey call methods
        /// on it with no null check, so a null helper would fail on the first of those calls.
        /// </summary>
        public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper)
        {

        }

        /// <summary>
        /// The three short-typed flags below return 1 or 0 rather than bool; keep them within those
        /// two values unless callers are changed to accept others.
        /// </summary>
        public short GetBindSPInput()
        {
            return 1;
        }

        public short GetCaseSensitive()
        {
            return 1;
        }

        public short GetQualifiers()
        {
            return 0;
        }

        /// <summary>
        /// Fixed limit of 256; it is not derived from the connection or the type collection.
        /// </summary>
        public int GetMaxConcat()
        {
            return 256;
        }

        /// <summary>
        /// The long, name, owner and short length limits all return the same 128, so changing one
        /// does not move the others.
        /// </summary>
        public int GetMaxLongLength()
        {
            return 128;
        }

        public int GetMaxNameLength()
        {
            return 128;
        }

        public int GetMaxOwnerLength()
        {
            return 128;
        }

        /// <summary>
        /// Maximum scale is a fixed 18.
        /// </summary>
        public int GetMaxScale()
        {
            return 18;
        }

        public int GetMaxShortLength()
        {
            return 128;
        }

        /// <summary>
        /// A constant count of 28, not computed from any type collection, so it must be kept in
        /// step by hand if the supported types change.
        /// </summary>
        public int GetNumOfDataTypes()
        {
            return 28;
        }

        public bool IsAddColumn()
        {
            return true;
        }

        /// <summary>
        /// The name is used exactly as declared on the interface; renaming it here would break the
        /// interface implementation.
        /// </summary>
        public bool IsAddOuterKeyworkBeforeTableName()
        {
            return false;
        }

        public bool IsAlterForeignKey()
        {
            return true;
        }

        public bool IsAlterPrimaryKey()
        {
            return true;
        }

        public bool IsBatch()
        {
            return false;
        }

        public bool IsFormatArgsAsExp()
        {
            return false;
        }

        public bool IsBindFloatAsString()
        {
            return false;
        }

        public bool IsBindInputParm()
        {
            return true;
        }

        /// <summary>
        /// IsChangeDatabase and IsChangeDB are separate members with opposite answers, false and
        /// true; check which one a caller reads before changing either.
        /// </summary>
        public bool IsChangeDatabase()
        {
            return false;
        }

        public bool IsChangeDB()
        {
            return true;
        }

        public bool IsChangeNull()
        {
            return false;
        }

        public bool IsChangePassword()
        {
            return false;
        }

        /// <summary>
        /// Uses string.Contains(string), which is an ordinal, case-sensitive search. A create-index
        /// template containing "&amp;Clustered" gives true, while one containing only
        /// "&amp;clustered" gives false. The segment must be non-null.
        /// </summary>
        public bool IsClusteredIndex()
        {
            return _sqlHelper.GetCreateIndexSegment().Contains("&Clustered");
        }

        /// <summary>
        /// Same marker test as IsClusteredIndex, applied to the alter-primary-key template instead,
        /// so the two flags can differ when the templates differ.
        /// </summary>
        public bool IsClusteredPrimaryKey()
        {
            return _sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered");
        }

        public bool IsConCatIndex()
        {
            return true;
        }

        public bool IsCreateForeignKey()
        {
            return true;
        }

        public bool IsCreatePrimaryKey()
        {
            return true;
        }

        public bool IsCreateView()
        {
            return true;
        }

        public bool IsCurrentCursor()
        {
            return false;
        }

        public bool IsDateTimeInvalidInSearch()
        {
            return false;
        }

        /// <summary>
        /// Decreasing column length is reported as unsupported, and IsIncreaseColLen and
        /// IsIncreaseDecLen below are false as well.
        /// </summary>
        public bool IsDecreaseColLen()
        {
            return false;
        }

        public bool IsDefaultAlter()
        {
            return true;
        }

        public bool IsDefaultCreate()
        {
            return true;
        }

        public bool IsDefaultExpressions()
        {
            return true;
        }

        public bool IsDeleteColumn()
        {
            return false;
        }

        public bool IsDelimitIdentifier()
        {
            return false;
        }

        public bool IsDriverObjects()
        {
            return false;
        }

        /// <summary>
        /// The lower-case name stands as declared. Dropping a foreign key is reported as
        /// unsupported even though creating and altering one return true; IsDropPrimaryKey follows
        /// the same pattern.
        /// </summary>
        public bool isDropForeignKey()
        {
            return false;
        }

        public bool IsDropPrimaryKey()
        {
            return false;
        }

        public bool IsFileManager()
        {
            return false;
        }

        public bool IsFormatNumeric()
        {
            return false;
        }

        public bool IsFuncBind()
        {
            return true;
        }

        public bool IsGroup()
        {
            return false;
        }

        public bool IsIdentitySystemProcedure()
        {
            return true;
        }

        public bool IsIncludeDDLInDMLTrans()
        {
            return false;
        }

        public bool IsIncreaseColLen()
        {
            return false;
        }

        public bool IsIncreaseDecLen()
        {
            return false;
        }

        public bool IsIndexDescend()
        {
            return true;
        }

        public bool IsKeepViewText()
        {
            return false;
        }

        public bool IsKeyInfo()
        {
            return false;
        }

        public bool IsLogins()
        {
            return false;
        }

        public bool IsNoCatalog()
        {
            return false;
        }

        public bool IsNoRequiredFields()
        {
            return false;
        }

        public bool IsObjectIds()
        {
            return true;
        }

        public bool IsObjectOwner()
        {
            return true;
        }

        public bool IsOData()
        {
            return false;
        }

        public bool IsOuterJoin()
        {
            return true;
        }

        public bool IsPackage()
        {
            return false;
        }

        public bool IsParseSpecialChar()
        {
            return false;
        }

        public bool IsPrimaryKeyName()
        {
            return true;
        }

        public bool IsProcedure()
        {
            return true;
        }

        public bool IsReadEvent()
        {
            return false;
        }

        public bool IsReadTrigger()
        {
            return false;
        }

        public bool IsRenameColumn()
        {
            return true;
        }

        public bool IsRenameTable()
        {
            return false;
        }

        public bool IsRollbackDDL()
        {
            return false;
        }

        public bool IsSecurityCommand()
        {
            return false;
        }

        public bool IsServer()
        {
            return false;
        }

        public bool IsSqlPreserveSpace()
        {
            return false;
        }

        public bool IsSynonym()
        {
            return false;
        }

        public bool IsTableSecurity()
        {
            return false;
        }

        public bool IsTempTable()
        {
            return false;
        }

        public bool IsTimeInvalidInSearch()
        {
            return false;
        }

        public bool IsTransaction()
        {
            return true;
        }

        public bool IsTriggerInfo()
        {
            return false;
        }

        public bool IsUser()
        {
            return false;
        }

        public bool IsWebServiceProxyTable()
        {
            return false;
        }

        public bool IsCheckNullBind()
        {
            return false;
        }

        /// <summary>
        /// Static binding is on while IsCheckNullBind is off, so nulls are not checked separately
        /// before binding.
        /// </summary>
        public bool IsStaticBind()
        {
            return true;
        }

        public bool IsBlobInColList()
        {
            return true;
        }

        public bool IsTextInColList()
        {
            return true;
        }

        public bool IsBinaryHexUpdate()
        {
            return false;
        }

        public bool IsTSEqual()
        {
            return false;
        }

        public bool IsSupportDWCursor()
        {
            return true;
        }

        public bool IsSupportDWDynamicCursor()
        {
            return true;
        }

        /// <summary>
        /// The answer comes from the inherited DoUseSpecificalName, not from this class.
        /// </summary>
        public bool UseSpecificalName()
        {
            return DoUseSpecificalName();
        }

        /// <summary>
        /// Delegates to the inherited DoIsLocalizeDate, so the result is set in DBConfigBase.
        /// </summary>
        public bool IsLocalizeDate()
        {
            return DoIsLocalizeDate();
        }

        public bool IsRPC()
        {
            return true;
        }

        /// <summary>
        /// Tied to IsProcedure: turning procedure support off also turns off return values, with no
        /// separate edit needed here.
        /// </summary>
        public bool IsReturnValue()
        {
            return IsProcedure();
        }

        /// <summary>
        /// Array, indicator-array, length-array, output-argument and blob-argument support are all
        /// reported as true.
        /// </summary>
        public bool IsArrays()
        {
            return true;
        }

        public bool IsIndicatorArray()
        {
            return true;
        }

        public bool IsLengthArray()
        {
            return true;
        }

        public bool IsOutputArgs()
        {
            return true;
        }

        public bool IsBlobArgs()
        {
            return true;
        }

        /// <summary>
        /// Blob and array lengths are not checked, so the per-argument and per-array byte limits
        /// below are not enforced by length checks here.
        /// </summary>
        public bool IsCheckBlobLength()
        {
            return false;
        }

        public bool IsCheckArrayLength()
        {
            return false;
        }

        /// <summary>
        /// 32767 is short.MaxValue, the largest value this short return type can carry, so it
        /// cannot be raised without changing the signature.
        /// </summary>
        public short GetMaxBytesPerArg()
        {
            return 32767;
        }

        /// <summary>
        /// Same 32767 ceiling as the per-argument limit.
        /// </summary>
        public short GetMaxBytesPerArray()
        {
            return 32767;
        }

        /// <summary>
        /// Indicator and length entries are each reported as 2 bytes wide.
        /// </summary>
        public short GetBytesPerIndicator()
        {
            return 2;
        }

        public short GetBytesPerLength()
        {
            return 2;
        }

        /// <summary>
        /// The outer join syntax code is taken from the inherited DoGetOuterJoinSyntax.
        /// </summary>
        public short GetOuterJoinSyntax()
        {
            return DoGetOuterJoinSyntax();
        }
    }
}
