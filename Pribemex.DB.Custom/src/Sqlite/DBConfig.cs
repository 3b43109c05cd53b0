/*
 * Answers a fixed set of capability flags and size limits for one database back end, mostly as
 * hard-coded literals that callers can query before building SQL or binding arguments. A few
 * answers are derived instead of fixed. The two clustered checks scan SQL segment templates from
 * the helper passed to the constructor. UseSpecificalName, IsLocalizeDate and GetOuterJoinSyntax
 * hand off to base-class methods, and IsReturnValue mirrors IsProcedure. To change a capability,
 * edit the matching method, since most answers are not computed from anything else.
 */
using Pribemex.DB.Base;
using System;
using System.Linq;

namespace Pribemex.DB.Custom.Sqlite
{
    /// <summary>
    /// Implements IDBConfig on top of DBConfigBase. The _sqlHelper field and the Do* methods used
    /// below are not declared in this class, so they come from the base.
    /// </summary>
    internal class DBConfig : DBConfigBase, IDBConfig
    {
        /// <summary>
        /// The helper goes to the base class, and IsClusteredIndex and IsClusteredPrimaryKey read
        /// it back through _sqlHelper. It must be non-null by the time either of them is called.
        /// </summary>
        public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper)
        {

        }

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
        /// Numeric limits are fixed literals: name, owner, short and long lengths all cap at 128,
        /// concatenation at 256 and scale at 18. Nothing here reads the live database to check
        /// them.
        /// </summary>
        public int GetMaxConcat()
        {
            return 256;
        }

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

        public int GetMaxScale()
        {
            return 18;
        }

        public int GetMaxShortLength()
        {
            return 128;
        }

        /// <summary>
        /// The data type count is a literal; it is not derived from any type list in this class.
        /// </summary>
        public int GetNumOfDataTypes()
        {
            return 28;
        }

        /// <summary>
        /// The run of false answers starting here reports DDL and catalog features as unavailable.
        /// These include adding, renaming or dropping columns, keys and tables, triggers, users and
        /// security commands.
        /// </summary>
        public bool IsAddColumn()
        {
            return false;
        }

        public bool IsAddOuterKeyworkBeforeTableName()
        {
            return false;
        }

        public bool IsAlterForeignKey()
        {
            return false;
        }

        public bool IsAlterPrimaryKey()
        {
            return false;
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

        /// <summary>
        /// Input parameter binding is reported as supported, together with IsFuncBind, IsStaticBind
        /// and the argument-array flags further down.
        /// </summary>
        public bool IsBindInputParm()
        {
            return true;
        }

        public bool IsChangeDatabase()
        {
            return false;
        }

        public bool IsChangeDB()
        {
            return false;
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
        /// True only when the helper's index-creation segment contains the literal token
        /// "&amp;Clustered". string.Contains is ordinal and case-sensitive, so "&amp;clustered"
        /// does not match. Example: "CREATE &amp;Clustered INDEX" gives true, while "CREATE INDEX"
        /// gives false.
        /// </summary>
        public bool IsClusteredIndex()
        {
            return this._sqlHelper.GetCreateIndexSegment().Contains("&Clustered");
        }

        /// <summary>
        /// Uses the same token test as IsClusteredIndex, but on the alter-primary-key segment. The
        /// two answers can therefore differ when only one template carries the token.
        /// </summary>
        public bool IsClusteredPrimaryKey()
        {
            return this._sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered");
        }

        public bool IsConCatIndex()
        {
            return false;
        }

        public bool IsCreateForeignKey()
        {
            return false;
        }

        public bool IsCreatePrimaryKey()
        {
            return false;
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

        public bool IsDecreaseColLen()
        {
            return false;
        }

        public bool IsDefaultAlter()
        {
            return false;
        }

        public bool IsDefaultCreate()
        {
            return false;
        }

        public bool IsDefaultExpressions()
        {
            return false;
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
            return false;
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
            return false;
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
            return false;
        }

        public bool IsObjectOwner()
        {
            return false;
        }

        public bool IsOData()
        {
            return false;
        }

        public bool IsOuterJoin()
        {
            return false;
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
            return false;
        }

        public bool IsProcedure()
        {
            return false;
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
            return false;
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

        /// <summary>
        /// Transactions are reported as supported, while IsRollbackDDL and IsIncludeDDLInDMLTrans
        /// above report false for DDL.
        /// </summary>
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
        /// The answer comes from the base class rather than a literal here. IsLocalizeDate and
        /// GetOuterJoinSyntax work the same way.
        /// </summary>
        public bool UseSpecificalName()
        {
            return DoUseSpecificalName();
        }

        public bool IsLocalizeDate()
        {
            return DoIsLocalizeDate();
        }

        public bool IsRPC()
        {
            return true;
        }

        /// <summary>
        /// Follows IsProcedure, which returns false, so this is false as well. Turning procedures
        /// on also turns return values on.
        /// </summary>
        public bool IsReturnValue()
        {
            return this.IsProcedure();
        }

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

        public bool IsCheckBlobLength()
        {
            return false;
        }

        public bool IsCheckArrayLength()
        {
            return false;
        }

        /// <summary>
        /// 0x7FFF is 32767, the largest short value, and it is used as the byte cap both per
        /// argument and per array.
        /// </summary>
        public short GetMaxBytesPerArg()
        {
            return 0x7FFF;
        }

        public short GetMaxBytesPerArray()
        {
            return 0x7FFF;
        }

        /// <summary>
        /// Indicator and length entries are each reported as two bytes wide.
        /// </summary>
        public short GetBytesPerIndicator()
        {
            return 2;
        }

        public short GetBytesPerLength()
        {
            return 2;
        }

        public short GetOuterJoinSyntax()
        {
            return DoGetOuterJoinSyntax();
        }
    }
}
