/*
 * Supplies the SQL dialect for this ODBC target as template strings and format strings that other
 * code fills in. In the templates, &Name marks a single value to substitute, ::Name refers to
 * another element template, and a bracketed part followed by ... repeats once per extra element.
 * Most getters return an empty string; only the table, column and index DDL templates and the
 * date, time and timestamp formats carry text. Identifier delimiting, the statement terminator,
 * type names and the parameter identifier come from protected Do* methods of SQLHelperBase, which
 * the constructor configures with the schema and parameters.
 */
using System.Data.Common;
using System.Data.Odbc;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Access;

class SQLHelper : SQLHelperBase, ISQLHelper
{
	/// <summary>
	/// Holds no state of its own, so every forwarding method below behaves according to the schema
	/// and parameters handed to the base here.
	/// </summary>
	public SQLHelper(IMetadataTypeSchema metadataTypeSchema, IDBParam dbParam)
		: base(metadataTypeSchema, dbParam) 
	{
	}
	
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
		// Uses the same placeholders as GetColumnElementSegment, so an added column expands like a
		// column in CREATE TABLE, with ADD COLUMN in front.
		return "ADD COLUMN &ColumnName &DataType &NotNull";
	}
	
	public string GetAddColumnSegment() 
	{
		// ::AddColElement expands the add-column element once per column, with the bracketed part
		// repeating. For example, two columns a and b give ALTER TABLE o.t ADD COLUMN a ..., ADD
		// COLUMN b ....
		return "ALTER TABLE &TableOwner.&TableName ::AddColElement [, ::AddColElement ]...";
	}
	
	public string GetAggregateFunctions()
	{
		return string.Empty;
	}
	
	public string GetAlterForeignKeySegment()
	{
		return string.Empty;
	}
	
	public string GetAlterPrimaryKeySegment() 
	{
		return string.Empty;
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
		return "&ColumnName &DataType &NotNull";
	}
	
	public string GetColumnIndexSegment() 
	{
		return "&ColumnName";
	}
	
	public string GetCreateForeignKeySegment()
	{
		return string.Empty;
	}
	
	public string GetCreatePrimaryKeySegment() 
	{
		return string.Empty;
	}
	
	public string GetCreateTableSegment() 
	{
		// Each ::ColumnElement becomes one GetColumnElementSegment expansion. For example, columns
		// a and b give CREATE TABLE o.t (a type notnull, b type notnull), where each part is
		// filled from &ColumnName, &DataType and &NotNull.
		return "CREATE TABLE &TableOwner.&TableName (::ColumnElement[, ::ColumnElement]...)";
	}
	
	public string GetDateFormats()
	{
		// Wraps yyyy-mm-dd in the ODBC {d ...} date escape. The C# "\\'" produces a backslash
		// followed by a quote, so those characters appear literally in the returned string.
		return "'{d '\\'yyyy-mm-dd\\'' }'";
	}
	
	public string GetDateTimeFormat() 
	{
		// Uses the same quoting scheme as GetDateFormats, with the {ts ...} timestamp escape and a
		// date-and-time pattern.
		return "'{ts '\\'yyyy-mm-dd hh:mm:ss\\''}'"; 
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
		return "DROP COLUMN &ColumnName";
	}

	public string GetDeleteColumnSegment()
	{
		// Unlike the add-column template, this one names the table without &TableOwner. It holds a
		// single ::DeleteColElement with no repeat part, so one statement drops one column.
		return "ALTER TABLE &TableName ::DeleteColElement";
	}

	public string GetDropForeignKeySegment() 
	{
		return string.Empty;
	}
	
	public string GetDropIndexSegment()
	{
		// Qualifies the index name with its table name instead of using an ON clause.
		return "DROP INDEX &TableName.&IndexName";
	}
	
	public string GetDropPrimaryKeySegment() 
	{
		return string.Empty;
	}
	
	public string GetDropTableSegment() 
	{
		return "DROP TABLE &TableOwner.&TableName";
	}
	
	public string GetDropViewSegment() 
	{
		return string.Empty;
	}
	
	public string GetForeignKeyDeleteRuleSegment()
	{
		return string.Empty;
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

	/// <summary>
	/// Both arguments are ignored; the result is empty whatever table or column is passed.
	/// </summary>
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
		// &UNIQUE is substituted like the other placeholders. Each ::ColumnIndex expands
		// GetColumnIndexSegment, which is just the bare column name.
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

	/// <summary>
	/// Overrides the base method, so any base code calling it virtually also receives the empty
	/// string.
	/// </summary>
	public override string GetSystemOwner()
	{
		return string.Empty;
	}
	
	public string GetTimeFormats() 
	{
		return "'{t '\\'hh:mm:ss\\''}'";
	}
	
	public string GetUserNameSegment()
	{
		return string.Empty;
	}
	
	public string GetSelectDefault()
	{
		return string.Empty;
	}
	
	#region Use base class method

	public string GetStatementTerminator()
	{
		return DoGetStatementTerminator();
	}
	
	public string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier)
	{
		// Does not reach the base class; true and false give the same empty result.
		return string.Empty;
	}
	
	public string RemoveDelimitIdentifier(string strName)
	{
		return DoRemoveDelimitIdentifier(strName);
	}
	
	public string DelimitIdentifier(string strName)
	{
		return DoDelimitIdentifier(strName);
	}

	public string DelimitIdentifierAccordingDBParam(string strName)
	{
		return DoDelimitIdentifierAccordingDBParam(strName);
	}
	
	public bool IsSystemOwner(string strOwner)
	{
		return DoIsSystemOwner(strOwner);
	}

	public string GetFullDataTypeName(string strDatatype, int iLength, int iPrecision, int iScale)
	{
		return DoGetFullDataTypeName(strDatatype, iLength, iPrecision, iScale);
	}
	
    #endregion

    /// <summary>
    /// The flag is ignored and no segment is produced for either value.
    /// </summary>
    public string GetArithAbortSegment(bool enableArithAbort)
    {
	    // 不支持
	    return string.Empty;
    }
    
#region IDBHelper members

public char GetParameterIdentifier()
{
	return DoGetParameterIdentifier();
}

///<Summary>
///Determine whether a nuLL value in the CatalogTable should mean that the property is using its default value
///</Summary>
public bool IsNullAsDefaultValue()
{
	return DoIsNullAsDefaultValue();
}

#endregion
}
