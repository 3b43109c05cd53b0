using Pribemex.DB.Base;

namespace Pribemex.DB.SQLServer
{
    /// <summary>
    /// Fixed capability and limit answers for SQL Server; most members return constants, and only a
    /// few depend on the SQL helper or the base class.
    /// </summary>
    internal class DBConfig : DBConfigBase, IDBConfig
    {
        public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper)
        {
        }

        // <summary>
        // Get the value of the server setting controlling how PBNI handles stored procedure multiple output parameter bind operations.
        // </summary>
        // <returns>
        // Shows the type of bind for the given DBMS: 
        // PBDBMS_BIND_INPUT_NAME   (0x00000001) lets PBNI do an input binding with a name
        // PBDBMS_BIND_INPUT_POSITION (0x00000002) lets PBNI do an use input binding with a position
        // PBDBMS_BIND_OUTPUT_AS_INPUT (0x00000010) lets PBNI do an passby value binding using the input bind statement
        // </returns>
        // <remarks>
        // This functions the value of the"PBDBMS_BIND_SP_INPUT" server setting. For DBMS that don't 
        // support bind multiple output parameters, based on the assumption that you need to call 
        // the procedure multiple times to get all the outputs, the mechanism here is PBNI passes 
        // one input parameter no matter output or not at runtime. You should only set BIND_OUTPUT_AS_INPUT
        // or BIND_INPUT_POSITION for 12.0. If "positional" is set, we need to set OUTPUT_AS_INPUT at the same time.
        // </remarks>
        public short GetBindSPInput() => 3;

        // <summary>
        // Returns information about case-sensitivity of the DBMS
        // </summary>
        // <returns>
        // This functions returns the value of the "PBDBMS_CASE_SENSITIVE" server setting. Use on of the following values:
        // 1 = PBDBMS_CASE_SENSITIVE_YES
        // 2 = PBDBMS_CASE_SENSITIVE_NO
        // 3 = PBDBMS_CASE_SENSITIVE_MIXED
        // </returns>
        public short GetCaseSensitive() => 1;

        // <summary>
        // Returns information about the use of qualifiers. 
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_QUALIFIERS" server setting. 
        // Use on of the following values:
        // 0 = PBDBMS_USE_NO_QUALIFIER
        // 1 = PBDBMS_USE_QUALIFIER
        // </returns>
        public short GetQualifiers() => 0;

        // <summary>
        // Returns the maximum number of characters that can be concatenated
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_MAX_CONCAT" server setting. 
        // This setting specifies or returns the maximum number of characters that 
        // the DBMS parses as concatenation context.
        // </returns>
        public int GetMaxConcat() => 254;

        // <summary>
        // Returns the maximum length of long names in the DBMS.
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_MAX_LONG_LENGTH" server setting. 
        // This setting specifies or returns the maximum length of long names in the DBMS.
        // </returns>
        public int GetMaxLongLength() => 128;

        // <summary>
        // Returns the maximum length of database object names.
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_MAX_NAME_LENGTH" server setting. 
        // This setting specifies or returns the maximum length of the names of database 
        // objects (tables, columns, etc) used by the DBMS. 
        // </returns>
        public int GetMaxNameLength() => 128;

        // <summary>
        // Returns the maximum length of object owner names.
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_MAX_OWNER_LENGTH" server setting. 
        // This setting specifies or returns the maximum length of object owner names.
        // </returns>
        public int GetMaxOwnerLength() => 128;

        // <summary>
        // Returns the maximum scale of decimal/float data type.
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_MAX_SCALE" server setting. 
        // This setting specifies or returns the maximum scale for decimal and float columns 
        // supported by the DBMS.
        // </returns>
        public int GetMaxScale() => 18;

        // <summary>
        // Returns the maximum length of database object short names.
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_MAX_SHORT_LENGTH" server setting. 
        // This setting specifies or returns the maximum length of short names in the DBMS.
        // </returns>
        public int GetMaxShortLength() => 128;

        // <summary>
        // Returns the number of data types supported by the DBMS.
        // </summary>
        // <returns>
        // This function returns the value of the "PBDBMS_NUM_DATATYPES" server setting. 
        // This setting returns the number of datatypes supported by the DBMS.
        // </returns>
        public int GetNumOfDataTypes() => 39;

        /// <summary>
        /// Returns if DBMS allows alter table statements.
        /// True: Indicates that dbAlters generate as part of the transactions.
        /// </summary>
        /// <returns></returns>
        public bool IsAddColumn() => true;

        /// <summary>
        /// The name is spelled this way as it stands; renaming it would break the interface member
        /// it implements.
        /// </summary>
        public bool IsAddOuterKeyworkBeforeTableName() => false;

        /// <summary>
        /// Returns T/F - Can foreign keys be altered in the dbms.
        /// True: Indicates that users can alter a foreign key.
        /// </summary>
        /// <returns></returns>
        public bool IsAlterForeignKey() => true;

        /// <summary>
        /// Returns T/F - Can primary keys be altered in the dbms.
        /// </summary>
        /// <returns></returns>
        public bool IsAlterPrimaryKey() => true;

        /// <summary>
        /// Returns T/F This will tell if the wizard messages for errors or if they process sequentially.
        /// True: Indicates that DWs and PFEs can present the user with batch update errors.
        /// </summary>
        /// <returns></returns>
        public bool IsBatch() => true;

        /// <summary>
        /// Returns T/F - Should the sql driver format arguments as expressions.
        /// </summary>
        /// <returns></returns>
        public bool IsFormatArgsAsExp() => false;

        /// <summary>
        /// Bind float datatype as string.
        /// </summary>
        /// <returns></returns>
        public bool IsBindFloatAsString() => false;

        /// <summary>
        /// Returns T/F  If the DBMS supports specifying parameter values in the Connection dialog.
        /// True: Indicates that operations on ? parameters can be specified in the connection dialog.
        /// </summary>
        /// <returns></returns>
        public bool IsBindInputParm() => true;

        /// <summary>
        /// Returns T/F - If the DBMS supports changing the database in a connection. This is the USE database statement in MSS.
        /// True: Indicates that management operations within a DBMS can include database changes.
        /// </summary>
        /// <returns></returns>
        public bool IsChangeDatabase() => true;

        /// <summary>
        /// Returns T/F - If the provider supports changing the connection database by parsing at the app level instead of via a db function like 12.0.
        /// True: Indicates that the DB driver provides an override of the ChangeDatabase() function
        ///       and that it will not change the application's own parse variables.
        /// </summary>
        /// <returns></returns>
        public bool IsChangeDB() => true;

        /// <summary>
        /// Returns whether the DBMS supports null.
        /// True: Indicates that the profile tracks DB state changes for DBMS null support.
        /// </summary>
        /// <returns></returns>
        public bool IsChangeNull() => true;
        /// <summary>
        /// Reports that changing the password through this driver is not supported.
        /// </summary>
        public bool IsChangePassword() => false;

        /// <summary>
        /// Returns T/F Ability to read and create clustered indexes in a dbms.
        /// True: Indicates that the "Create Index" and alter statements support the "CLUSTERED" attribute.
        /// </summary>
        /// <returns></returns>
        public bool IsClusteredIndex() => _sqlHelper.GetCreateIndexSegment().Contains("&Clustered");

        /// <summary>
        /// Returns T/F Ability to create clustered primary keys in a dbms
        /// with the clustered key word after the Primary Key, but before the Key spec.
        /// True: Indicates that the primary key statements support the "CLUSTERED" attribute.
        /// </summary>
        /// <returns></returns>
        public bool IsClusteredPrimaryKey() => _sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered");

        public bool IsConCatIndex() => true;

        /// <summary>
        /// Returns whether the DBMS supports changes to foreign key statements.
        /// True: Indicates that users can add foreign keys.
        /// </summary>
        /// <returns></returns>
        public bool IsCreateForeignKey() => true;

        /// <summary>
        /// Returns whether the DBMS supports changes to primary key statements.
        /// True: Indicates that users can add primary keys.
        /// </summary>
        /// <returns></returns>
        public bool IsCreatePrimaryKey() => true;

        /// <summary>
        /// Returns whether the DBMS Syntax parsing engine will parse a "create view" statement or just a select statement.
        /// True: Indicates that the Data Manipulation operation will include "create view" statements.
        /// </summary>
        /// <returns></returns>
        public bool IsCreateView() => true;
        public bool IsCurrentCursor() => false;
        public bool IsDateTimeInvalidInSearch() => false;
        public bool IsDecreaseColLen() => false;
        public bool IsDefaultAlter() => false;
        public bool IsDefaultCreate() => true;
        public bool IsDefaultExpressions() => true;

        /// <summary>
        /// Returns T/F - If the DBMS supports an "Alter Table ... Delete Column" 
        /// </summary>
        /// <returns></returns>
        public bool IsDeleteColumn() => false;

        public bool IsDelimitIdentifier() => false;

        /// <summary>
        /// This data source provider does not uses driver objects.
        /// </summary>
        /// <returns></returns>
        public bool IsDriverObjects() => false;

        /// <summary>
        /// Returns T/F - Can foreign keys be dropped in the dbms.
        /// True: Indicates that users can drop a foreign key.
        /// </summary>
        /// <returns></returns>
        public bool isDropForeignKey() => true;

        /// <summary>
        /// Returns T/F - Can primary keys be dropped in the dbms.
        /// True: Indicates that users can drop a primary key.
        /// </summary>
        /// <returns></returns>
        public bool IsDropPrimaryKey() => true;

        public bool IsFileManager() => false;
        public bool IsFormatNumeric() => false;

        /// <summary>
        /// Returns whether the DBMS supports Function Declarations and calls.
        /// True: Indicates that creation and retrieval of function declarations is supported in the provider. 
        /// </summary>
        /// <returns></returns>
        public bool IsFuncBind() => true;

        /// <summary>
        /// Returns T/F - Should the catalog code try to read groups.
        /// True: Indicates that the DBi provider supports Group objects.
        /// </summary>
        /// <returns></returns>
        public bool IsGroup() => false;

        /// <summary>
        /// Identity DBMS uses system procedures for assigning next key value 
        /// </summary>
        /// <returns></returns>
        public bool IsIdentitySystemProcedure() => true;

        /// <summary>
        /// Returns T/F - Are DDL statements processed in their own transaction or the same one as DML statement in another script.
        /// True: Indicates that the engine wraps DDL and DML operations with transaction boundaries.
        /// </summary>
        /// <returns></returns>
        public bool IsIncludeDDLInDMLTrans() => true;

        /// <summary>
        /// Returns whether the DBMS supports changes to column lengths.
        /// True: Indicates that users can increase the length of a column.
        /// </summary>
        /// <returns></returns>
        public bool IsIncreaseColLen() => true;

        /// <summary>
        /// Returns whether the DBMS supports changing the column scale & precisions.
        /// True: Indicates that users can increase the precision of a column.
        /// </summary>
        /// <returns></returns>
        public bool IsIncreaseDecLen() => true;

        /// <summary>
        /// Returns T/F - Are Indexed defined in the DBMS descend or acsend.
        /// True: Indicates that an "create index" statement will include attributes asc and desc.
        /// </summary>
        /// <returns></returns>
        public bool IsIndexDescend() => true;

        /// <summary>
        /// Returns T/F - Should the view parse engine keep the raw view txt in the dictionary or should it use a cooked format.
        /// </summary>
        /// <returns></returns>
        public bool IsKeepViewText() => false;
        public bool IsKeyInfo() => true;
        public bool IsLogins() => false;

        public bool IsNoCatalog() => false;
        public bool IsNoRequiredFields() => false;
        public bool IsObjectIds() => true;
        public bool IsObjectOwner() => true;
        public bool IsOData() => false;

        /// <summary>
        /// Returns whether the DBMS supports the outer join operator (*=).
        /// True: Indicates that the DBMS's SQL implementation supports the outer join operator.        
        /// </summary>
        /// <returns></returns>
        public bool IsOuterJoin() => true;

        public bool IsPackage() => false;
        public bool IsParseSpecialChar() => false;

        /// <summary>
        /// Returns T/F - Should the DBMS return names for Primary and Foreign keys in the Create statement.
        /// True: Indicates that the DBI provider returns an implicit Primary Key name and the PB provider should store this instead of storing no value.
        /// </summary>
        /// <returns></returns>
        public bool IsPrimaryKeyName() => true;

        /// <summary>
        /// Returns T/F - Should the DBMS return stored procedures with the catalog.
        /// True: Include Stored Procedures in the DBi object lists.
        /// </summary>
        /// <returns></returns>
        public bool IsProcedure() => true;

        public bool IsReadEvent() => false;
        public bool IsReadTrigger() => false;

        /// <summary>
        /// Returns T/F Can the column name of a table be changed via the dbms.
        /// True: Indicates that DBMS supports column renaming via "sp_rename" stored procedure.
        /// </summary>
        /// <returns></returns>
        public bool IsRenameColumn() => true;

        /// <summary>
        /// Returns T/F Can the object name of a table be changed via the dbms.
        /// True: Indicates that DBMS supports table renaming via "sp_rename" stored procedure.
        /// </summary>
        /// <returns></returns>
        public bool IsRenameTable() => true;
        public bool IsRollbackDDL() => false;
        public bool IsSecurityCommand() => false;
        public bool IsServer() => false;
        public bool IsSqlPreserveSpace() => false;
        public bool IsSynonym() => false;
        public bool IsTableSecurity() => false;
        public bool IsTempTable() => false;
        public bool IsTimeInvalidInSearch() => false;

        /// <summary>
        /// Returns whether the DBMS supports transactions.
        /// </summary>
        /// <returns></returns>
        public bool IsTransaction() => true;
        public bool IsTriggerInfo() => false;
        public bool IsUser() => false;
        public bool IsWebServiceProxyTable() => false;

        /// <summary>
        /// Returns T/F - When dynamic sql cursor is used with bulk binding, should we check whether a column is null on each record or the first fetch to determine null bind
        /// False: Indicates that we need to do null bind check for each record for each column.
        /// </summary>
        /// <returns></returns>
        public bool IsCheckNullBind() => false;

        /// <summary>
        /// Returns T/F - Is the static bind cursor supported - are binds done positionally.
        /// True: indicates that PBNI can perform static bind with DW CMD (SQL Select, External Procedure or Storedprocedure).
        /// </summary>
        /// <returns></returns>
        public bool IsStaticBind() => true;

        /// <summary>
        /// Returns whether DW can support blob column in the [column list] in the syntax.
        /// </summary>
        public bool IsBlobInColList() => true;

        /// <summary>
        /// Returns whether DW can support text column (MS SQL Server) or clob column (Oracle) in column list in the syntax.
        /// </summary>
        public bool IsTextInColList() => true;
        public bool IsBinaryHexUpdate() => false;

        public bool IsTSEqual() => false;

        /// <summary>
        /// Returns T/F - If PB can create static cursors on cursor unks like 12.0 drivers can.
        /// True: Indicates DW static cursor (not static SQL) will be performed.
        /// </summary>
        /// <returns></returns>
        public bool IsSupportDWCursor() => true;

        public bool IsSupportDWDynamicCursor() => true;

        /// <summary>
        /// Delegates to the base class, so this answer can differ at run time, unlike the constants
        /// around it.
        /// </summary>
        public bool UseSpecificalName() => DoUseSpecificalName();

        /// <summary>
        /// Returns whether the DBMS supports remote procedure calls.
        /// True: Indicates that the DBMS supports remote procedure calls.
        /// </summary>
        /// <returns></returns>
        public bool IsRPC() => true;

        /// <summary>
        /// Returns whether the DBMS supports # syntax for return values.
        /// True: Indicates that the DBMS requires a value named "#" for return values.
        /// </summary>
        /// <returns></returns>
        public bool IsReturnValue() => IsProcedure();

        /// <summary>
        /// Returns whether the DBMS supports arrays in subscripts.
        /// True: Indicates that the DBMS supports Array[0] or Array.
        /// </summary>
        /// <returns></returns>
        public bool IsArrays() => true;

        /// <summary>
        /// Returns whether the DBMS supports indicator arrays in subscripts.
        /// True: Indicates that the DBMS can support an additional array for Array[0,k-1] where k is the size of the original array
        /// </summary>
        /// <returns></returns>
        public bool IsIndicatorArray() => true;

        /// <summary>
        /// Returns whether the DBMS supports LengthArrays in subscripts.
        /// True: Indicates that the DBMS can support an additional array for Array[0,k-1] where k is the size of the original array for string types.
        /// If an indicator array is supported this is also.
        /// </summary>
        /// <returns></returns>
        public bool IsLengthArray() => true;

        /// <summary>
        /// Returns whether the DBMS supports output arguments.
        /// True: Indicates that the DBMS can support function or Stored Procedures with "ByRef" or output parameters.
        /// </summary>
        /// <returns></returns>
        public bool IsOutputArgs() => true;

        /// <summary>
        /// Returns whether the DBMS supports binary large objects/BLOBS.
        /// True: Indicates that the DBMS can support function or Stored Procedures with BLOB parameter types.
        /// </summary>
        /// <returns></returns>
        public bool IsBlobArgs() => true;

        /// <summary>
        /// Returns T/F - Check maximum length restrictions for binary large objects/BLOBS
        /// False: Indicates that the DBMS dynamically allocates blob memory from the heap
        /// </summary>
        /// <returns></returns>
        public bool IsCheckBlobLength() => false;

        /// <summary>
        /// Returns T/F - Check array length for stored procedures
        /// False: Indicates that the DBMS doesn't have maximum length restrictions when calling a stored procedures
        /// with parameter arrays.
        /// </summary>
        /// <returns></returns>
        public bool IsCheckArrayLength() => false;

        /// <summary>
        /// Returns T/F Should the DBMS be allowed to process native datetime for UTC data
        /// </summary>
        /// <returns></returns>
        public bool IsLocalizeDate() => DoIsLocalizeDate();

        /// <summary>
        /// Returns the maximum size (in bytes) of any PowerBuilder or DataWindow script function call argument.
        /// </summary>
        /// <returns></returns>
        public short GetMaxBytesPerArg() => 32767;

        /// <summary>
        /// Returns the maximum size (in bytes) of any PowerBuilder or DataWindow script function call.
        /// </summary>
        /// <returns></returns>
        public short GetMaxBytesPerArray() => 32767;

        /// <summary>
        /// Returns the maximum size (in bytes) of each indicator (null flag) value 
        /// when using indicator arrays on PowerBuilder or DataWindow function calls. 
        /// </summary>
        /// <returns></returns>
        public short GetBytesPerIndicator() => 2;

        /// <summary>
        /// Returns the maximum size (in bytes) of each length value
        /// when using length arrays on PowerBuilder or DataWindow function calls. 
        /// </summary>
        /// <returns></returns>
        public short GetBytesPerLength() => 2;

        /// <summary>
        /// Returns value for outer join syntax.
        /// </summary>
        /// <returns>
        //  0 - none
        //  1 - parenthesized (i.e. Oracle style)
        //  2 - explicit join (i.e. MVSDB2 style)
        // </returns>
        public short GetOuterJoinSyntax() => DoGetOuterJoinSyntax();
    }
}
