/*
 * Describes what the Informix ODBC target supports, as a fixed profile that callers query through
 * IDBConfig. Almost every member returns a hard-coded constant, so changing a capability means
 * editing the literal in the matching method. IsClusteredIndex and IsClusteredPrimaryKey instead
 * derive their answer from DDL templates supplied by the injected SQL helper. Several members
 * defer to protected Do* methods of DBConfigBase. IsReturnValue is tied to IsProcedure, so the two
 * move together.
 */
using System;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Informix
{
    /// <summary>
    /// Implements IDBConfig on top of DBConfigBase. Members marked new hide base members of the
    /// same name, so the result a caller gets depends on the static type it calls through.
    /// </summary>
    internal class DBConfig : DBConfigBase, IDBConfig
    {
        /// <summary>
        /// The helper goes only to the base constructor. The clustered checks below read it back
        /// through the inherited _sqlHelper field, so that field must be non-null before either of
        /// them runs.
        /// </summary>
        public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper) { }

        public short GetBindSPInput()
        {
            return 0;
        }

        public short GetCaseSensitive()
        {
            return 2;
        }

        public short GetQualifiers()
        {
            return 0;
        }

        /// <summary>
        /// The integer limits that follow are plain constants, with no lookup against the connected
        /// server.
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

        public int GetNumOfDataTypes()
        {
            return 28;
        }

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

        public bool IsBindInputParm()
        {
            return true;
        }

        public bool IsChangeDatabase()
        {
            return false;
        }

        /// <summary>
        /// Distinct from IsChangeDatabase above, which returns false; editing one leaves the other
        /// unchanged.
        /// </summary>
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
        /// Searches the helper's CREATE INDEX template for the literal token &amp;Clustered, using
        /// string.Contains, which is ordinal and case-sensitive. A template without that token,
        /// such as the Oracle helper's CREATE INDEX text, yields false. A null template would throw
        /// instead of returning false.
        /// </summary>
        public bool IsClusteredIndex()
        {
            return _sqlHelper.GetCreateIndexSegment().Contains("&Clustered");
        }

        /// <summary>
        /// Applies the same test to the ALTER TABLE ... ADD PRIMARY KEY template; the Oracle
        /// helper's template lacks &amp;Clustered, so it gives false. Adding that token to a
        /// helper's template is what switches this flag on.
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

        /// <summary>
        /// IsDefaultCreate is true while IsDefaultAlter is false, so default clauses are reported
        /// as supported at table creation only.
        /// </summary>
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
            return true;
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
            return true;
        }

        /// <summary>
        /// IsReturnValue below returns whatever this returns, so setting this to false also turns
        /// return-value support off.
        /// </summary>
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
        /// Hides the base member of the same name and forwards to the protected
        /// DoUseSpecificalName, so the answer comes from DBConfigBase logic rather than a constant
        /// here.
        /// </summary>
        public new bool UseSpecificalName()
        {
            return DoUseSpecificalName();
        }

        /// <summary>
        /// Uses the same hide-and-forward pattern as UseSpecificalName, delegating to
        /// DoIsLocalizeDate.
        /// </summary>
        public new bool IsLocalizeDate()
        {
            return DoIsLocalizeDate();
        }

        public bool IsRPC()
        {
            return true;
        }

        /// <summary>
        /// Derived rather than fixed: with IsProcedure returning true, this returns true too. It
        /// hides the base IsReturnValue.
        /// </summary>
        public new bool IsReturnValue()
        {
            return IsProcedure();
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
        /// 32767 equals short.MaxValue, the largest value the short return type can hold; the
        /// per-array limit below uses the same value.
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
        /// Indicator entries and length entries are both reported as 2 bytes wide.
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
        /// Takes the outer-join syntax code from DoGetOuterJoinSyntax in the base class rather than
        /// a literal. This is unlike IsOuterJoin above, which is fixed at false.
        /// </summary>
        public short GetOuterJoinSyntax()
        {
            return DoGetOuterJoinSyntax();
        }
    }
}
