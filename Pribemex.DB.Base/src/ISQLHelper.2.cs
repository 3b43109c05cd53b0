namespace Pribemex.DB.Base
{
	/// <summary>
	/// 用于获取SQL字符串的辅助接口
	/// </summary>
	public interface ISQLHelper
	{
		/// <summary>
		/// Returns an int, not ParameterPlaceHolderType; the values are expected to fall in that
		/// enum's range 1 to 3.
		/// </summary>
		int GetParameterPlaceHolderType();

		string GetAddGroupSegment();

		string GetAddMembersSegment();

		string GetAddUserSegment();

		string GetChangeUserSegment();

		string GetDefaultUserAuthoritySegment();

		string GetDeleteGroupSegment();

		string GetDeleteMembersSegment();

		string GetDeleteUserSegment();

		string GetSelectGroupsSegment();

		string GetSelectMembersSegment();

		string GetSelectTableUsersSegment();

		string GetSelectUsersSegment();

		string GetShowPlanSyntaxSegment();

		string GetDefaultValueKeys();

		/// <summary>
		/// 获取数据库服务器中默认的所有者
		/// </summary>
		string GetCatalogOwner();

		/// <summary>
		/// 获取修改外键的选项指定的SQL语句
		/// </summary>
		string GetAlterForeignKeySegment();

		/// <summary>
		/// 获取创建外键选项指定的SQL语句
		/// </summary>
		string GetCreateForeignKeySegment();

		/// <summary>
		/// 获取修改主键选项指定的SQL语句
		/// </summary>
		string GetAlterPrimaryKeySegment();

		/// <summary>
		/// 获取创建主键选项指定的SQL语句
		/// </summary>
		string GetCreatePrimaryKeySegment();

		/// <summary>
		/// 获取删除单列选项指定的SQL语句中的列部分
		/// </summary>
		string GetDeleteColumnElementSegment();

		/// <summary>
		/// 获取删除列选项指定的SQL语句
		/// </summary>
		string GetDeleteColumnSegment();

		/// <summary>
		/// 获取删除外键选项指定的SQL语句
		/// </summary>
		string GetDropForeignKeySegment();

		/// <summary>
		/// 获取删除主键选项指定的SQL语句
		/// </summary>
		string GetDropPrimaryKeySegment();

		/// <summary>
		/// 获取修改外键的选项中指定参数与引用表不一致时的处理方式的SQL语句
		/// </summary>
		string GetForeignKeyDeleteRuleSegment();

		/// <summary>
		/// 获取数据库服务器中指定列的自增信息的SQL语句
		/// </summary>
		string GetCatalogIdentitySegment();

		/// <summary>
		/// 获取数据库服务器中指定表的标识列信息的SQL语句
		/// </summary>
		string GetIdentitySegment();

		/// <summary>
		/// Plural form beside GetIdentitySegment; callers must not treat the two as
		/// interchangeable.
		/// </summary>
		string GetIdentitySegments();

		/// <summary>
		/// Builds the identity text for one named column of one table, unlike the argument-less
		/// overload.
		/// </summary>
		string GetIdentitySegment(string strIdentityColumn, string strTable);

		/// <summary>
		/// 获取修改单列选项指定的SQL语句中的列部分
		/// </summary>
		string GetModifyColumnElementSegment();

		/// <summary>
		/// 获取修改列选项指定的SQL语句
		/// </summary>
		string GetModifyColumnSegment();

		string GetOutJoinSegment();

		/// <summary>
		/// 获取外连接操作符
		/// </summary>
		string GetOutJoinOperator();

		/// <summary>
		/// 获取数据库服务器中指定存储过程的定义的SQL语句
		/// </summary>
		string GetSelectProcedureSyntaxSegment();

		/// <summary>
		/// 获取数据库服务器中指定视图的定义的SQL语句
		/// </summary>
		string GetSelectViewSyntaxSegment();

		/// <summary>
		/// 获得获取数据库服务器中所有包的SQL语句
		/// </summary>
		string GetSelectPackageSegment();

		string GetRenameColumnElementSegment();

		/// <summary>
		/// 获取重命名列名选项指定的SQL语句
		/// </summary>
		string GetRenameColumnSegment();

		/// <summary>
		/// 获取重命名表名选项指定的SQL语句
		/// </summary>
		string GetRenameTableSegment();

		/// <summary>
		/// 获取系统所有者的SQL语句
		/// </summary>
		string GetSystemOwner();

		string GetSelectColumnDefaultValueSegment();

		string GetDefaultKey();

		string GetUserNameSegment();

		/// <summary>
		/// 获取当前数据中支持的聚合函数
		/// </summary>
		string GetAggregateFunctions();

		/// <summary>
		/// 获取数据库中所支持的函数，且函数参数的个数在1个及1个以上
		/// </summary>
		string GetFunctions();

		/// <summary>
		/// 获取数据库中所支持的函数，且函数参数的个数只有1个
		/// </summary>
		string GetFunctions1();

		string GetDateFormats();

		string GetTimeFormats();

		string GetDateTimeFormat();

		/// <summary>
		/// 获取增加列选项指定的SQL语句
		/// </summary>
		string GetAddColumnElementSegment();

		/// <summary>
		/// 获取增加列选项指定的SQL语句
		/// </summary>
		string GetAddColumnSegment();

		/// <summary>
		/// 获取创建表选项指定的SQL语句中的列部分
		/// </summary>
		string GetColumnElementSegment();

		string GetColumnIndexSegment();

		/// <summary>
		/// 获取新建表选项指定的SQL语句中的表名及列选项的部分
		/// </summary>
		string GetCreateTableSegment();

		/// <summary>
		/// 获取删除索引选项指定的SQL语句
		/// </summary>
		string GetDropIndexSegment();

		/// <summary>
		/// 获取删除表选项指定的SQL语句
		/// </summary>
		string GetDropTableSegment();

		/// <summary>
		/// 获取删除视图选项指定的SQL语句
		/// </summary>
		string GetDropViewSegment();

		/// <summary>
		/// 获取新建索引选项指定的SQL语句
		/// </summary>
		string GetCreateIndexSegment();

		/// <summary>
		/// 获取赋予表权限选项指定的SQL语句
		/// </summary>
		string GetGrantTablePrivilegeSegment();

		/// <summary>
		/// 获取收回表权限选项指定的SQL语句
		/// </summary>
		string GetRevokeTablePrivilegeSegment();

		string GetQuotedIdentifierSegment(bool bIsQuotedIdentifier);

		string GetSelectDefault();

		string GetStatementTerminator();

		string GetArithAbortSegment(bool enableArithAbort);

		/// <summary>
		/// A single char, so a parameter prefix longer than one character cannot be expressed
		/// through this method.
		/// </summary>
		char GetParameterIdentifier();

		/// <summary>
		/// RemoveDelimitIdentifier is expected to undo what the delimit methods add, so all three
		/// must agree on the quote characters.
		/// </summary>
		string DelimitIdentifier(string strName);

		string DelimitIdentifierAccordingDBParam(string strName);

		string RemoveDelimitIdentifier(string strName);

		/// <summary>
		/// Combines a type name with its size parts. For example, decimal with precision 10 and
		/// scale 2 is expected to give decimal(10,2); which parts are used depends on the type.
		/// </summary>
		string GetFullDataTypeName(string strDatatype, int iLength, int iPrecision, int iScale);

		bool IsSystemOwner(string strOwner);

		bool IsNullAsDefaultValue();
	}
}
