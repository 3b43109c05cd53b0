/*
 * Answers the driver's capability questions with fixed values, so what is reported never depends
 * on the connected data source. Most methods return a hard-coded flag or limit. The exceptions are
 * few: the two clustered checks search SQL segment templates from the helper given to the
 * constructor, IsReturnValue mirrors IsProcedure, and UseSpecificalName, IsLocalizeDate and
 * GetOuterJoinSyntax defer to the base class. DBDriver builds its SQL helper before it creates
 * this object, so the helper exists by the time the clustered checks run.
 */
using System;
using Pribemex.DB.Base;

    namespace Pribemex.DB.Odbc.Access
{
    /// <summary>
    /// Capability profile used by DBDriver; callers read it through DBDriver.GetDBConfig as the
    /// shared instance created once per driver.
    /// </summary>
    internal class DBConfig:DBConfigBase, IDBConfig
    {

        /// <summary>
        /// The helper is only passed on to the base constructor; the _sqlHelper read by the
        /// clustered checks is not declared in this class.
        /// </summary>
        public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper)
        {
        }

        /// <summary>
        /// The Int16 getters return plain constants; nothing here queries the connection or driver
        /// to obtain them.
        /// </summary>
        public Int16 GetBindSPInput()
        {
            return 0;
        }

        public Int16 GetCaseSensitive()
        {
            return 1;
        }

        public Int16 GetQualifiers()
        {
            return 0;
        }

        /// <summary>
        /// The size limits below are constants, so every data source behind this driver reports the
        /// same values.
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
            return 64;
        }

        public int GetMaxOwnerLength()
        {
            return 64;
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

        /// <summary>
        /// Schema-altering capabilities (add, delete or rename columns, alter keys, change lengths)
        /// all report false; code that branches on them takes the unsupported path.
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
        /// One of the few binding capabilities reported as true, together with IsFuncBind,
        /// IsStaticBind and the array flags further down.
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

        public bool IsClusteredIndex()
        {
            // Ordinal, case-sensitive substring test on the index template. For example, "CREATE
            // &Clustered INDEX" gives true, while "&clustered" or a template without the marker
            // gives false. A null template would throw NullReferenceException here.
            return _sqlHelper.GetCreateIndexSegment().Contains("&Clustered");
        }

        public bool IsClusteredPrimaryKey()
        {
            // Same marker test on the primary-key template. It is independent of IsAlterPrimaryKey
            // and IsCreatePrimaryKey, which both report false.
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

        /// <summary>
        /// Views are reported as creatable even though most DDL flags are false;
        /// DBDriver.GetViewManager likewise returns a real manager.
        /// </summary>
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

        /// <summary>
        /// File manager support is reported as true while users, groups, logins and security
        /// commands all report false.
        /// </summary>
        public bool IsFileManager()
        {
            return true;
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

        /// <summary>
        /// Reported as true, unlike most surrounding flags.
        /// </summary>
        public bool IsNoRequiredFields()
        {
            return true;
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

        /// <summary>
        /// IsReturnValue reuses this answer, so switching it to true also makes return values
        /// reported as supported.
        /// </summary>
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
        /// Transactions are reported unsupported, although DBDriver still exposes BeginTransaction,
        /// Commit and Rollback.
        /// </summary>
        public bool IsTransaction()
        {
            return false;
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
        /// The binding and cursor flags from here to IsSupportDWDynamicCursor report true, except
        /// IsCheckNullBind, IsBinaryHexUpdate and IsTSEqual.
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

        public bool UseSpecificalName()
        {
            // Delegated to the base class, so the answer may vary with base-class state rather
            // than being fixed here.
            return DoUseSpecificalName();
        }

        public bool IsLocalizeDate()
        {
            return DoIsLocalizeDate();
        }

        /// <summary>
        /// RPC is reported as supported; DBDriver.ExecuteRPC serves such calls by rewriting them
        /// into an ODBC CALL statement.
        /// </summary>
        public bool IsRPC()
        {
            return true;
        }

        public bool IsReturnValue()
        {
            // Derived rather than fixed: it returns whatever IsProcedure returns, currently false.
            return IsProcedure();
        }

        /// <summary>
        /// The argument-array capabilities from here to IsBlobArgs all report true, while the
        /// matching length checks below report false.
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

        public bool IsCheckBlobLength()
        {
            return false;
        }

        public bool IsCheckArrayLength()
        {
            return false;
        }

        public Int16 GetMaxBytesPerArg()
        {
            // 32767 is Int16.MaxValue, the largest value this Int16 return type can carry;
            // GetMaxBytesPerArray uses the same ceiling.
            return 32767;
        }

        public Int16 GetMaxBytesPerArray()
        {
            return 32767;
        }

        public Int16 GetBytesPerIndicator()
        {
            return 2;
        }

        public Int16 GetBytesPerLength()
        {
            return 2;
        }

        public Int16 GetOuterJoinSyntax()
        {
            // Delegated to the base class like UseSpecificalName and IsLocalizeDate.
            return DoGetOuterJoinSyntax();
        }
    }
}
