/*
 * Supplies the fixed SQL templates and format strings for a generic provider and takes identifier
 * delimiting, data type naming and other provider-specific behavior from SQLHelperBase. The
 * templates are literal strings in which &-prefixed tokens such as &TableOwner and &TableName take
 * the place of values, and ::-prefixed tokens name element templates. Most segment methods return
 * an empty string. The remaining members forward their arguments unchanged to the base class's Do*
 * methods.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
	class SQLHelper :
	  SQLHelperBase,
		ISQLHelper
	{
		public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam) : base(metadataTypeSchema, dbParam)
		{
		}
		#region Syntax for building power builer SQL statement
		public int GetParameterPlaceHolderType()
		{
			return 2;
		}
		public string GetAddGroupSegment()
		{
			return string.Empty;
		}
		public string GetAddMembersSegment()
		{
			return string.Empty;
		}
		public string GetAddUserSegment()
		{
			return string.Empty;
		}
		public string GetChangeUserSegment()
		{
			return string.Empty;
		}
		public string GetDefaultUserAuthoritySegment()
		{
			return string.Empty;
		}
		public string GetDeleteGroupSegment()
		{
			return string.Empty;
		}
		public string GetDeleteMembersSegment()
		{
			return string.Empty;
		}
		public string GetDeleteUserSegment()
		{
			return string.Empty;
		}
		public string GetSelectGroupsSegment()
		{
			return string.Empty;
		}
		public string GetSelectMembersSegment()
		{
			return string.Empty;
		}
		public string GetSelectTableUsersSegment()
		{
			return string.Empty;
		}
		public string GetSelectUsersSegment()
		{
			return string.Empty;
		}
		public string GetShowPlanSyntaxSegment()
		{
			return string.Empty;
		}

		public string GetAddColumnElementSegment()
		{
			// This template is the same text as GetColumnElementSegment below.
			return "&ColumnName &DataType &Null &NotNull";
		}
		public string GetAddColumnSegment()
		{
			// Uses the same "[, x]..." repeat notation as the key, table and index templates in
			// this class.
			return "ALTER TABLE &TableOwner.&TableName ADD ::AddColElement[, ::AddColElement ]...";
		}
		public string GetAggregateFunctions()
		{
			return string.Empty;
		}
		public string GetAlterForeignKeySegment()
		{
			return "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName FOREIGN KEY (&ColumnName[,&ColumnName]...) REFERENCES &RefTableOwner.&RefTableName";
		}
		public string GetAlterPrimaryKeySegment()
		{
			return "ALTER TABLE &TableOwner.&TableName ADD CONSTRAINT &KeyName PRIMARY KEY (&ColumnName[,&ColumnName]...)";
		}
		public string GetCatalogIdentitySegment()
		{
			return string.Empty;
		}
		public string GetCatalogOwner()
		{
			return string.Empty;
		}
		public string GetColumnElementSegment()
		{
			return "&ColumnName &DataType &Null &NotNull";
		}
		public string GetColumnIndexSegment()
		{
			return "&ColumnName &Descending";
		}
		public string GetCreateForeignKeySegment()
		{
			// Unlike the ALTER TABLE form, this template starts with a comma and has no ALTER
			// prefix; the concatenated pieces leave two spaces before the column list.
			return ", CONSTRAINT " +
				"&KeyName " +
				"FOREIGN KEY " +
				" (&ColumnName[,&ColumnName]...) " +
				"REFERENCES " +
				"&RefTableOwner.&RefTableName";
		}
		public string GetCreatePrimaryKeySegment()
		{
			return ", CONSTRAINT &KeyName PRIMARY KEY (&ColumnName[,&ColumnName]...)";
		}
		public string GetCreateTableSegment()
		{
			return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";
		}
		public string GetDateFormats()
		{
			// Each \\' escape puts a literal backslash before the quote, so the returned text is
			// \'yyyy-mm-dd\'; the datetime and time formats are built the same way.
			return "\\'yyyy-mm-dd\\'";
		}
		public string GetDateTimeFormat()
		{
			return "\\'yyyy-mm-dd hh:mm:ss.fff\\'";
		}
		public string GetDefaultKey()
		{
			return string.Empty;
		}
		public string GetDefaultValueKeys()
		{
			return string.Empty;
		}
		public string GetDeleteColumnElementSegment()
		{
			return string.Empty;
		}
		public string GetDeleteColumnSegment()
		{
			return string.Empty;
		}
		public string GetDropForeignKeySegment()
		{
			return "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";
		}
		public string GetDropIndexSegment()
		{
			// The index name is qualified by the table name only, without &TableOwner.
			return "DROP INDEX &TableName.&IndexName";
		}
		public string GetDropPrimaryKeySegment()
		{
			// This is the same text as the drop-foreign-key template: both drop the constraint
			// named by &KeyName.
			return "ALTER TABLE &TableOwner.&TableName DROP CONSTRAINT &KeyName";

		}
		public string GetDropTableSegment()
		{
			return "DROP TABLE &TableOwner.&TableName";
		}
		public string GetDropViewSegment()
		{
			return "DROP VIEW &TableOwner.&TableName";
		}
		public string GetForeignKeyDeleteRuleSegment()
		{
			// Two comma-separated choices, each a label followed by its SQL action in parentheses.
			return "Disallow if Dependent Rows Exist (NO ACTION),Delete any Dependent Rows (CASCADE)";
		}
		public string GetFunctions()
		{
			return string.Empty;
		}
		public string GetFunctions1()
		{
			return string.Empty;
		}
		public string GetGrantTablePrivilegeSegment()
		{
			return string.Empty;
		}
		public string GetIdentitySegments()
		{
			return string.Empty;
		}
		public string GetIdentitySegment()
		{
			return string.Empty;
		}
		public string GetIdentitySegment(string strIdentityColumn, string strTable)
		{
			return string.Empty;
		}
		public string GetModifyColumnElementSegment()
		{
			return string.Empty;
		}
		public string GetModifyColumnSegment()
		{
			return string.Empty;
		}
		public string GetOutJoinOperator()
		{
			return string.Empty;
		}
		public string GetOutJoinSegment()
		{
			return string.Empty;
		}
		public string GetCreateIndexSegment()
		{
			return "CREATE &UNIQUE INDEX &IndexName ON &TableOwner.&TableName (::ColumnIndex[, ::ColumnIndex]...)";
		}
		public string GetRenameColumnElementSegment()
		{
			return string.Empty;
		}
		public string GetRenameColumnSegment()
		{
			return string.Empty;
		}
		public string GetRenameTableSegment()
		{
			return string.Empty;
		}
		public string GetRevokeTablePrivilegeSegment()
		{
			return string.Empty;
		}
		public string GetSelectColumnDefaultValueSegment()
		{
			return string.Empty;
		}
		public string GetSelectPackageSegment()
		{
			return string.Empty;
		}
		public string GetSelectProcedureSyntaxSegment()
		{
			return string.Empty;
		}
		public string GetSelectViewSyntaxSegment()
		{
			return string.Empty;
		}
		public override string GetSystemOwner()
		{
			return string.Empty;
		}
		public string GetTimeFormats()
		{
			return "\\'hh:mm:ss\\'";
		}
		public string GetUserNameSegment()
		{
			return string.Empty;
		}
		public string GetSelectDefault()
		{
			return string.Empty;
		}
		public string GetStatementTerminator()
		{
			// The terminator comes from the base class rather than from a fixed string in this
			// class.
			return DoGetStatementTerminator();
		}
		public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier)
		{
			return string.Empty;
		}
		#endregion


		#region Syntax for working with power builer SQL
		public string RemoveDelimitIdentifier(string strName)
		{
			return DoRemoveDelimitIdentifier(strName);
		}

		//Delimited identifier follows local database server.
		public string DelimitIdentifier(string strName)
		{
			return base.DoDelimitIdentifier(strName);
		}
		public string DelimitIdentifierAccordingDBParam(string strName)
		{
			return base.DoDelimitIdentifierAccordingDBParam(strName);
		}

		public bool IsSystemOwner(string strOwner)
		{
			return DoIsSystemOwner(strOwner);
		}

		public string GetFullDataTypeName(string strDataType, int iLength, int iPrecision, int iScale)
		{
			return base.DoGetFullDataTypeName(strDataType, iLength, iPrecision, iScale);
		}

		public string GetArithAbortSegment(bool enableArithAbort)
		{
			return string.Empty;
		}

		#endregion

		/// <summary>
		/// The parameter prefix character and the null-default flag both come from the base class.
		/// </summary>
		public char GetParameterIdentifier()
		{
			return DoGetParameterIdentifier();
		}

		public bool IsNullAsDefaultValue()
		{
			return DoIsNullAsDefaultValue();
		}
	}
}
