//////////////////////////////////////////////////////////////////////
//	The Sybase SQL Anywhere engine configuration.
//////////////////////////////////////////////////////////////////////

using System;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
	/// <summary>
	/// Capability flags and size limits the runtime reads for a SQL Anywhere connection over ODBC.
	/// Most members return fixed values; only the clustered-index checks and the base-class
	/// delegations depend on other objects.
	/// </summary>
	internal class DBConfig : DBConfigBase, IDBConfig
	{
		public DBConfig(ISQLHelper sqlHelper) : base(sqlHelper)
		{

		}

		/// <summary>
		/// Returned as a fixed code. Its meaning is defined by the caller, so change it only
		/// together with the code that interprets it.
		/// </summary>
		public short GetBindSPInput()
		{
			return 2;
		}

		/// <summary>
		/// A short flag where 1 means identifiers are treated as case sensitive and 0 means they
		/// are not.
		/// </summary>
		public short GetCaseSensitive()
		{
			return 1;
		}

		/// <summary>
		/// Zero means no qualifier support is reported for this engine.
		/// </summary>
		public short GetQualifiers()
		{
			return 0;
		}

		//Maximum length of string columns or expressions. The value is in bytes.
		public int GetMaxConcat()
		{
			// Callers that size concatenated string buffers rely on this 256-byte limit, so a
			// larger value lets them build longer expressions.
			return 256;
		}

		//Maximum length of LONGCHAR or LONGVARCHAR columns. The value is in bytes.
		public int GetMaxLongLength()
		{
			return 128;
		}
		//Maximum length of a table or column name.  The value is in bytes.
		public int GetMaxNameLength()
		{
			return 128;
		}
		//Maximum length of a qualifer name.  The value is in bytes.
		//Refers to the maximum length of a table name in a stored procedure call.
		public int GetMaxOwnerLength()
		{
			return 128;
		}
		//Refers to an SQL DECIMAL or NUMERIC column.
		public int GetMaxScale()
		{
			// A scale of 18 caps the digits kept after the decimal point when the runtime binds
			// DECIMAL or NUMERIC values.
			return 18;
		}
		//Maximum length of a text macro.  The value is in bytes.
		public int GetMaxShortLength()
		{
			return 128;
		}
		// This would normally return the number of types Powerbuilder supports.
		public int GetNumOfDataTypes()
		{
			// This count has to match the number of types the caller expects to enumerate. A wrong
			// value makes it read too few or too many entries.
			return 28;
		}
		//If the specific database supports adding a column to a table, return true.
		public bool IsAddColumn()
		{
			return true;
		}
		//Only MSSQL database needs return true, all other databases should return false.
		public bool IsAddOuterKeyworkBeforeTableName()
		{
			return false;
		}
		//Only Sybase ASE supports alter foreign keys, return true.
		//Other databases should return false.
		public bool IsAlterForeignKey()
		{
			return true;
		}

		//Only Sybase ASE supports alter primary keys, return true.
		//Other databases should return false.
		public bool IsAlterPrimaryKey()
		{
			return true;
		}

		//If the specific database supports J2EE database event triggers, return true.
		public bool IsBatch()
		{
			return true;
		}

		/// <summary>
		/// When false, arguments are not rewritten as expressions before being sent.
		/// </summary>
		public bool IsFormatArgsAsExp()
		{
			return false;
		}

		//If the specific database driver supports binding float columns as character strings, return true.
		public bool IsBindFloatAsString()
		{
			return false;
		}
		//If specific driver supports calling RPCs (i.e. Sybase Jconnect driver hosting), return true.
		public bool IsBindInputParm()
		{
			return true;
		}
		//If the specific database driver supports database switching on the fly, return true.
		public bool IsChangeDatabase()
		{
			return true;
		}
		//If the database driver supports modifying table column properties such as null or not null, return true.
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
		//If the specific database driver supports clustered indexes, return true.
		public bool IsClusteredIndex()
		{
			// The answer is taken from the helper's CREATE INDEX template rather than fixed here,
			// so editing that template changes this flag. It assumes the helper never returns a
			// null segment.
			ISQLHelper sqlHelper = _sqlHelper;

			String segment = sqlHelper.GetCreateIndexSegment();
			return (segment.Contains("&Clustered"));
		}
		public bool IsClusteredPrimaryKey()
		{
			// This mirrors IsClusteredIndex but reads the ALTER PRIMARY KEY template. The match on
			// "&Clustered" is case sensitive.
			return (_sqlHelper.GetAlterPrimaryKeySegment().Contains("&Clustered"));
		}
		//If the specific database driver supports concatenated, return true.
		public bool IsConCatIndex()
		{
			return true;
		}
		//If the specific database driver supports adding and dropping foreign keys, return true.
		public bool IsCreateForeignKey()
		{
			return true;
		}
		//If the specific database driver supports adding and dropping primary keys, return true.
		public bool IsCreatePrimaryKey()
		{
			return true;
		}
		//If the specific database supports views, return true.
		public bool IsCreateView()
		{
			return true;
		}
		//If the specific database supports a cursor set to the current database position, return true.
		public bool IsCurrentCursor()
		{
			return false;
		}
		//If the specific database does not allow searching on date columns, return true.
		public bool IsDateTimeInvalidInSearch()
		{
			return false;
		}
		//If the specific database supports decreasing the column length, return true.
		public bool IsDecreaseColLen()
		{
			return false;
		}
		//If the specific database build in date time supports alter default value when alter table, return true.
		public bool IsDefaultAlter()
		{
			return true;
		}
		//If the specific database build in date time supports create default value when create table, return true.
		public bool IsDefaultCreate()
		{
			return true;
		}
		//If the specific database supports default values as expressions, return true.
		public bool IsDefaultExpressions()
		{
			return true;
		}
		//If the specific database supports deleting a column from a table, return true.
		public bool IsDeleteColumn()
		{
			return true;
		}
		//If the specific database supports delimiting identifiers, return true.
		public bool IsDelimitIdentifier()
		{
			return true;
		}
		//If the specific database supports database connections that access other database drivers, return true.
		public bool IsDriverObjects()
		{
			return false;
		}
		/// <summary>
		///	If the specific database supports enforced referential Integrity checks, return true.
		/// </summary>
		public bool isDropForeignKey()
		{
			return true;
		}
		/// <summary>
		///	If the specific database supports dropping primary keys, return true.
		/// </summary>
		public bool IsDropPrimaryKey()
		{
			return true;
		}
		//If the specific database supports direct file read/write, return true.
		public bool IsFileManager()
		{
			return false;
		}
		//If the specific database supports formatting numeric columns on update/insert, return true.
		public bool IsFormatNumeric()
		{
			return false;
		}
		//If the specific database supports database functions, return true.
		public bool IsFuncBind()
		{
			return true;
		}
		//If the specific database supports security logins and user/group grants, return true.
		public bool IsGroup()
		{
			return false;
		}
		/// <summary>
		/// Returning true tells the caller that identity values are obtained through a system
		/// procedure.
		/// </summary>
		public bool IsIdentitySystemProcedure()
		{
			return true;
		}
		//If the specific database supports DDL commands inside a DML Transaction, return true.
		public bool IsIncludeDDLInDMLTrans()
		{
			return true;
		}
		//If the specific database supports increasing the column length, return true.
		public bool IsIncreaseColLen()
		{
			return false;
		}
		//If the specific database supports increasing the column decimals, return true.
		public bool IsIncreaseDecLen()
		{
			return false;
		}
		//If the specific database supports descending index, return true.
		public bool IsIndexDescend()
		{
			return true;
		}
		//If the specific database supports syncing a view's select clause back from the database, return true.
		public bool IsKeepViewText()
		{
			return false;
		}
		//If the specific database supports specifying table primary and foreign keys, return true.
		public bool IsKeyInfo()
		{
			return true;
		}
		//If the specific database supports login information, return true.
		public bool IsLogins()
		{
			return false;
		}
		//If the specific database does not support catalogs, return true.
		public bool IsNoCatalog()
		{
			return false;
		}
		//If the specific database does not support retrieving/storing row/column information, return true.
		public bool IsNoRequiredFields()
		{
			return false;
		}
		//If the specific database supports user defined data types working as column datatypes, return true.
		public bool IsObjectIds()
		{
			return false;
		}
		//If the specific database supports object owners, return true.
		public bool IsObjectOwner()
		{
			return true;
		}
		/// <summary>
		/// False means OData is not offered for this engine.
		/// </summary>
		public bool IsOData()
		{
			return false;
		}
		//If the specific database supports outer joins, return true.
		public bool IsOuterJoin()
		{
			return true;
		}
		//If the specific database supports storing procedures within RPC packages, return true.
		public bool IsPackage()
		{
			return false;
		}
		//If the specific database parses special character, return true.
		public bool IsParseSpecialChar()
		{
			return false;
		}
		//If the primary key's name can be found in database structure, return true.
		public bool IsPrimaryKeyName()
		{
			return false;
		}
		//If the specific database supports database procedures, return true.
		public bool IsProcedure()
		{
			return true;
		}
		//If specific driver supports reading an event's text, return true.
		public bool IsReadEvent()
		{
			return false;
		}
		//If the specific database supports reading a trigger's text, return true.
		public bool IsReadTrigger()
		{
			return false;
		}
		//If the specific database supports renaming columns using the sp_rename stored procedure, return true.
		public bool IsRenameColumn()
		{
			return true;
		}
		//If the specific database supports renaming tables using the sp_rename stored procedure, return true.
		public bool IsRenameTable()
		{
			return false;
		}
		//If the specific database supports rollbacks on DDL commands, return true.
		public bool IsRollbackDDL()
		{
			return false;
		}
		public bool IsSecurityCommand()
		{
			return false;
		}
		//If the specific database is incapable of using display drivers, return true.
		public bool IsServer()
		{
			return false;
		}
		//If the specific database supports embedded blank spaces during the importfile event, return true.
		public bool IsSqlPreserveSpace()
		{
			return false;
		}
		//If the specific database supports synonyms, return true.
		public bool IsSynonym()
		{
			return false;
		}
		public bool IsTableSecurity()
		{
			return false;
		}
		//If the specific database supports temporary tables, return true.
		public bool IsTempTable()
		{
			return false;
		}
		//If the specific database does not allow searching on time columns, return true.
		public bool IsTimeInvalidInSearch()
		{
			// True, so callers leave time columns out of generated search conditions.
			return true;
		}
		//If the specific database supports transactional commands, return true.
		public bool IsTransaction()
		{
			return true;
		}
		//If the specific database supports database triggers, return true.
		public bool IsTriggerInfo()
		{
			return false;
		}
		//If the specific database the specific database supports adding user and groups, return true.
		public bool IsUser()
		{
			return false;
		}
		//If the specific database the specific database supports web service proxy tables, return true.
		public bool IsWebServiceProxyTable()
		{
			return false;
		}
		//If the specific driver object supports checking NULL in bind, return true.
		public bool IsCheckNullBind()
		{
			return false;
		}
		//If the specific driver object supports static bind, return true, otherwise, return false.
		public bool IsStaticBind()
		{
			return true;
		}
		//If the specific database driver supports BLOB in a column list, return true.
		public bool IsBlobInColList()
		{
			return true;
		}
		//If the specific database driver supports Text in a column list, return true.
		public bool IsTextInColList()
		{
			return true;
		}
		//If the specific database driver supports updates to binary columns in a hex format, return true.
		public bool IsBinaryHexUpdate()
		{
			return false;
		}
		//If the specific database driver supports timestamp columns in a 'where' clause, return true.
		public bool IsTSEqual()
		{
			return false;
		}
		//If the specific database driver supports DataWindow's datastore cursors, return true.
		public bool IsSupportDWCursor()
		{
			return true;
		}
		//If the specific database driver supports DataWindow's datastore dynamic cursors, return true.
		public bool IsSupportDWDynamicCursor()
		{
			return true;
		}
		//If the specific database driver supports using a specific name for duplicate index creations, return true.
		public bool UseSpecificalName()
		{
			// These two flags come from the base class, so their values are shared with other
			// engines that use the same base.
			return DoUseSpecificalName();
		}
		//If the specific database driver supports localizing date or datetime property values to the server format, return true.
		public bool IsLocalizeDate()
		{
			return DoIsLocalizeDate();
		}
		#region Added for PowerBuilder 11.5 Driver Support

		/// <summary>
		/// If the specific database driver supports RPC, return true.
		/// </summary>
		public bool IsRPC()
		{
			return true;
		}

		/// <summary>
		/// If the specific database driver supports return value, return true.
		/// </summary>
		public bool IsReturnValue()
		{
			// Return values are reported as available exactly when procedures are, so turning
			// IsProcedure off also turns this off.
			return IsProcedure();
		}

		/// <summary>
		/// If the specific database driver supports arrays, return true.
		/// </summary>
		public bool IsArrays()
		{
			return true;
		}

		/// <summary>
		/// If the specific database driver supports indicator arrays, return true.
		/// </summary>
		public bool IsIndicatorArray()
		{
			return true;
		}

		/// <summary>
		/// If the specific database driver supports length arrays, return true.
		/// </summary>
		public bool IsLengthArray()
		{
			return true;
		}

		/// <summary>
		/// If the specific database driver supports output arguments, return true.
		/// </summary>
		public bool IsOutputArgs()
		{
			return true;
		}

		/// <summary>
		/// If the specific database driver supports blob arguments, return true.
		/// </summary>
		public bool IsBlobArgs()
		{
			return true;
		}

		/// <summary>
		/// If the specific database driver supports checking length for blob arguments, return true.
		/// </summary>
		public bool IsCheckBlobLength()
		{
			return false;
		}

		/// <summary>
		/// If the specific database driver supports checking length for arrays, return true.
		/// </summary>
		public bool IsCheckArrayLength()
		{
			return false;
		}

		/// <summary>
		/// Returns bytesspecific database driver supports for total data per blob.
		/// </summary>
		public short GetMaxBytesPerArg()
		{
			// 32767 is the largest value a short can hold, so this limit cannot be raised without
			// changing the return type.
			return 32767;
		}

		/// <summary>
		/// Returns max bytes specific database driver supports for total data per datastore array.
		/// </summary>
		public short GetMaxBytesPerArray()
		{
			return 32767;
		}

		/// <summary>
		/// Returns the bytes specific database driver allocates per indicator.
		/// </summary>
		public short GetBytesPerIndicator()
		{
			// An indicator and a length each take 2 bytes. For example, a 10-element array needs
			// 20 bytes of indicators and 20 bytes of lengths.
			return 2;
		}

		/// <summary>
		/// Returns the bytes specific database driver allocates per length.
		/// </summary>
		public short GetBytesPerLength()
		{
			return 2;
		}
		/// <summary>
		/// Returns the PowerBuilder outer join syntax.
		/// </summary>
		public short GetOuterJoinSyntax()
		{
			return DoGetOuterJoinSyntax();
		}
		#endregion

	}
}
