/*
 * Reports the PostgreSQL driver's fixed capabilities and limits to callers through IDBConfig.
 * Almost every member returns a constant, so every instance answers the same way. Three members
 * are different: the two clustered-index checks look for the "&Clustered" marker in SQL segments
 * held by the ISQLHelper, IsReturnValue follows IsProcedure, and GetOuterJoinSyntax hands off to
 * the base class.
 */
using Pribemex.DB.Base;
using Npgsql;
using static System.Net.Mime.MediaTypeNames;

namespace Pribemex.DB.PostgreSql
{
    /// <summary>
    /// The ISQLHelper goes to the base class, which exposes it as _sqlHelper. In this class only
    /// IsClusteredIndex and IsClusteredPrimaryKey read it.
    /// </summary>
    internal class DBConfig : DBConfigBase, IDBConfig
    {
        public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper)
        {
        }

        /// <summary>
        /// Returned as a fixed code. Its meaning belongs to the caller that interprets it.
        /// </summary>
        public short GetBindSPInput()
        {
            return 3;
        }

        public short GetCaseSensitive()
        {
            return 1;
        }

        public short GetQualifiers()
        {
            return 0; //CFG QUALIFIERS none
        }

        /// <summary>
        /// The length and count limits from here on are constants. Changing one changes what every
        /// PostgreSQL connection reports through IDBConfig.
        /// </summary>
        public int GetMaxConcat()
        {
            return 254; //CFG MAXCONCAT
        }

        /// <summary>
        /// The long and short length limits are both 128, the same value used for the name and
        /// owner limits below.
        /// </summary>
        public int GetMaxLongLength()
        {
            return 128;
        }

        public int GetMaxNameLength()
        {
            return 128; //CFG MAXNAMELEN maximum length of column
        }

        public int GetMaxOwnerLength()
        {
            return 128; //CFG MAXOWNERLEN maximum length of OWNER
        }

        public int GetMaxScale()
        {
            return 18; //CFG MAXDECIMALSCALE maximum scale of numerics
        }

        public int GetMaxShortLength()
        {
            return 128; //CFG MAXSHORTLEN
        }

        public int GetNumOfDataTypes()
        {
            return 39; //CFG NUMOFDATATYPES
        }

        /// <summary>
        /// IsAddColumn starts the ALTER TABLE capabilities. Adding, renaming and altering keys are
        /// reported as supported, while deleting columns and altering defaults are reported as
        /// unsupported further down.
        /// </summary>
        public bool IsAddColumn()
        {
            return true; //ALTER TABLE
        }

        public bool IsAddOuterKeyworkBeforeTableName()
        {
            return false;
        }

        public bool IsAlterForeignKey()
        {
            return true; //ALTER TABLE
        }

        public bool IsAlterPrimaryKey()
        {
            return true; //ALTER TABLE
        }

        public bool IsBatch()
        {
            return true;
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
        /// IsChangeDatabase and IsChangeDB report the same answer. A caller may ask either, so both
        /// must be changed together to stay consistent.
        /// </summary>
        public bool IsChangeDatabase()
        {
            return true; //uSetDB;		// Change Database
        }

        public bool IsChangeDB()
        {
            return true; //uSetDB;		// Change Database
        }

        public bool IsChangeNull()
        {
            return true; //ALTER TABLE
        }

        public bool IsChangePassword()
        {
            return false;
        }

        /// <summary>
        /// Computed from the helper's CREATE INDEX template rather than fixed. It is true only when
        /// that template text contains "&amp;Clustered", and the match is case-sensitive.
        /// </summary>
        public bool IsClusteredIndex()
        {
            return _sqlHelper.GetCreateIndexSegment().Contains("&Clustered");
        }

        /// <summary>
        /// Same test as IsClusteredIndex, applied to the ALTER PRIMARY KEY template. The two can
        /// therefore differ if only one template carries the marker.
        /// </summary>
        public bool IsClusteredPrimaryKey()
        {
            return _sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered");
        }

        public bool IsConCatIndex()
        {
            return true;//SUPPORTED_INDEXTYPE
        }

        public bool IsCreateForeignKey()
        {
            return true; //ALTER TABLE
        }

        public bool IsCreatePrimaryKey()
        {
            return true; //CREATE TABLE ALTER TABLE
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
            return false; //CFG TIMEINVALIDINSEARCH validate timestampnumber ?
        }

        /// <summary>
        /// Column lengths are reported as able to grow (IsIncreaseColLen) but not to shrink.
        /// </summary>
        public bool IsDecreaseColLen()
        {
            return false; //CRF
        }

        public bool IsDefaultAlter()
        {
            return false; //CRF
        }

        public bool IsDefaultCreate()
        {
            return true; //ALTER TABLE
        }

        public bool IsDefaultExpressions()
        {
            return true; //uDefaultExpression
        }

        /// <summary>
        /// Column deletion is reported as unsupported, although adding and renaming columns are
        /// reported as supported.
        /// </summary>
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
            return false; //uDriverObject DW CRF
        }

        public bool isDropForeignKey()
        {
            return true; //ALTER TABLE
        }

        public bool IsDropPrimaryKey()
        {
            return true; //ALTER TABLE
        }

        public bool IsFileManager()
        {
            return false; //CFG FILEMANAGER ?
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
            return true; //IDENTITYSYSPROC
        }

        /// <summary>
        /// DDL is reported as allowed inside DML transactions, while IsRollbackDDL below reports
        /// false.
        /// </summary>
        public bool IsIncludeDDLInDMLTrans()
        {
            return true; //uDDLInTxn
        }

        public bool IsIncreaseColLen()
        {
            return true; //ALTER TABLE 
        }

        public bool IsIncreaseDecLen()
        {
            return true; //ALTER TABLE 
        }

        public bool IsIndexDescend()
        {
            return true; //desc create index
        }

        public bool IsKeepViewText()
        {
            return false;
        }

        public bool IsKeyInfo()
        {
            return true; //uKeyInfo DDForeignKey getKeys()
        }

        public bool IsLogins()
        {
            return false; //CRF
        }

        public bool IsNoCatalog()
        {
            return false; //CFG NOCATALOG ?
        }

        public bool IsNoRequiredFields()
        {
            return false;//CFG NOREQUIREDFIELDS ?
        }

        public bool IsObjectIds()
        {
            return true; //CFG OBJECTIDS dw objectids fixed - return TRUE
        }

        public bool IsObjectOwner()
        {
            return true; //CFG OBJECTOWNER dw objectids fixed - return TRUE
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
            return false; //uPACKAGE
        }

        public bool IsParseSpecialChar()
        {
            return false; //uEscapeChar
        }

        public bool IsPrimaryKeyName()
        {
            return true; //CREATE TABLE
        }

        public bool IsProcedure()
        {
            return true; //uDriverObject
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
            return true; //USE ALTER TABLE
        }

        public bool IsRenameTable()
        {
            return true; //USE ALTER TABLE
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
            return false; //CFG SERVER ?
        }

        public bool IsSqlPreserveSpace()
        {
            return false;
        }

        public bool IsSynonym()
        {
            return false;//CFG SYNONYMS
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
            return false; //CRF
        }

        /// <summary>
        /// Transactions are reported as supported. IsIncludeDDLInDMLTrans and IsRollbackDDL further
        /// qualify how DDL behaves inside them.
        /// </summary>
        public bool IsTransaction()
        {
            return true; //DBCFG TXN !!!
        }

        public bool IsTriggerInfo()
        {
            return false; //CRF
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
            return false; //CRF
        }

        public bool IsStaticBind()
        {
            return true; //CRF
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

        public bool UseSpecificalName()
        {
            return true;
        }

        public bool IsRPC()
        {
            return true;
        }

        /// <summary>
        /// Derived from IsProcedure instead of a literal, so return-value support can never
        /// disagree with procedure support.
        /// </summary>
        public bool IsReturnValue()
        {
            return IsProcedure(); // uDriverObject
        }

        /// <summary>
        /// Array, indicator-array, length-array, output and blob arguments are all reported as
        /// supported. The length checks for blobs and arrays are reported off.
        /// </summary>
        public bool IsArrays()
        {
            return true; //UPDATEBLOB
        }

        public bool IsIndicatorArray()
        {
            return true; //UPDATEBLOB
        }

        public bool IsLengthArray()
        {
            return true; // NULLINDICATOR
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

        public bool IsLocalizeDate()
        {
            return true;
        }

        /// <summary>
        /// 32767 is short.MaxValue, the largest value the short return type can hold. The per-array
        /// limit below uses the same value.
        /// </summary>
        public short GetMaxBytesPerArg()
        {
            return 32767;
        }

        public short GetMaxBytesPerArray()
        {
            return 32767;
        }

        /// <summary>
        /// Indicators and lengths are each reported as two bytes, the size of a short.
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
        /// The outer join syntax is not fixed here. It comes from the shared DoGetOuterJoinSyntax
        /// in DBConfigBase.
        /// </summary>
        public short GetOuterJoinSyntax()
        {
            return base.DoGetOuterJoinSyntax();
        }
    }
}
