using System;

namespace Pribemex.DB.Base {
	/// <summary>
	/// 管理数据库中表的接口
	/// </summary>
	public interface ITableManager {

		/// <summary>
		/// 创建一个类型为ITableInfo描述将要创建的表的信息
		/// </summary>
		/// <returns>创建的ITableInfo对象实例</returns>
		ITableInfo NewTableInfo();

		/// <summary>
		/// 根据表的信息创建表
		/// </summary>
		/// <param name="tableInfo">表的信息描述</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult CreateTable(ITableInfo tableInfo);

		/// <summary>
		/// 修改数据库中指定表的表名
		/// </summary>
		/// <param name="strOwner">所有者名称</param>
		/// <param name="strName">指定的要修改的表名</param>
		/// <param name="strNewName">指定的要修改的新名称</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult RenameTable(string strOwner, string strName, string strNewName);

		/// <summary>
		/// 删除数据库中指定的表
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strName">指定的表名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DropTable(string strOwner, string strName);

		/// <summary>
		/// 生成指定的表结构相关的建表脚本
		/// </summary>
		///	<param name="strOwner">所有者名</param>
		/// <param name="strName">指定的表名</param>
		///	<returns>建表脚本</returns>
		string GetTableScript(string strOwner, string strName);

		/// <summary>
		/// 生成修改指定的表的表名相关的建修改表名脚本
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strName">指定的要修改的表名</param>
		///	<param name="strNewName">指定的要修改的新名称</param>
		///	<returns>修改表名脚本</returns>
		string GetRenameTableScript(string strOwner, string strName, string strNewName);

		/// <summary>
		/// 生成删除指定的表相关的删除表脚本
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		///	<param name="strName">指定的表名</param>
		///	<returns>删除表脚本</returns>
		string GetDropTableScript(string strOwner, string strName);

		/// <summary>
		/// 修改表时，向指定表中添加一列
		/// </summary>
		///	<param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		///	<param name="strName">列名</param>
		///	<param name="strDataType">列的数据类型</param>
		///	<param name="iLength">列的长度</param>
		///	<param name="iScale">列的小数位数</param>
		///	<param name="bIdentity">列是否为标识列</param>
		///	<param name="nullable">列是否可以为空</param>
		/// <param name="defValue">列的默认值</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult AddColumn(string strOwner, string strTable, string strName, string strDataType,
			int iLength, int iScale, bool bIdentity, bool nullable, string defValue);

		/// <summary>
		/// 修改表时，修改指定表的的指定列名
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		///	<param name="strTable">表名</param>
		///	<param name="strName">列名</param>
		///	<param name="strNewName">新的的列名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult RenameColumn(string strOwner, string strTable, string strName,
			string strNewName);

		/// <summary>
		/// 修改表时，修改数据表的列定义
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		///	<param name="strTable">表名</param>
		///	<param name="strName">列名</param>
		///	<param name="strDataType">列的数据类型</param>
		///	<param name="iLength">列的长度</param>
		///	<param name="iScale">列的小数位数</param>
		///	<param name="bIdentity">列是否为标识列</param>
		///	<param name="nullable">列是否可以为空</param>
		/// <param name="defValue">列的默认值</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult AlterColumn(string strOwner, string strTable, string strName, string strDataType,
			int iLength, int iScale, bool bIdentity, string nullable, string defValue);

		/// <summary>
		/// 修改表时，从数据表中删除指定列
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		///	<param name="strTable">表名</param>
		///	<param name="strName">列名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DropColumn(string strOwner, string strTable, string strName);

		/// <summary>
		/// 修改表时从数据表中删除指定列的语句文本
		/// </summary>
		///	<param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		///	<param name="strName">列名</param>
		/// <returns>返回指定列的删除语句语句</returns>
		string GetDropColumnScript(string strOwner, string strTable, string strName);

		/// <summary>
		/// 修改表时添加指定列的语句
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		///	<param name="strName">列名</param>
		///	<param name="strDataType">列的数据类型</param>
		///	<param name="iLength">列的长度</param>
		///	<param name="iScale">小数位数</param>
		///	<param name="bIdentity">列是否为标识列</param>
		///	<param name="nullable">列是否可以为空</param>
		/// <param name="defValue">列的默认值</param>
		/// <returns>返回指定列添加语句的语句</returns>
		string GetAddColumnScript(string strOwner, string strTable, string strName,
			string strDataType, int iLength, int iScale, bool bIdentity, bool nullable, string defValue);

		/// <summary>
		/// 对指定表重命名列名前的语句
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		/// <param name="strName">旧列名</param>
		///	<param name="strNewName">新的的列名</param>
		/// <returns>返回指定列的重命名语句</returns>
		string GetRenameColumnScript(string strOwner, string strTable, string strName,
			string strNewName);

		/// <summary>
		/// 修改表时，生成的修改表中的指定列的数据类型的SQL脚本
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		/// <param name="strName">列名</param>
		///	<param name="strDataType">列的数据类型</param>
		///	<param name="length">列的长度</param>
		///	<param name="scale">小数位数</param>
		///	<param name="bIdentity">列是否为标识列</param>
		///	<param name="nullable">列是否可以为空</param>
		/// <param name="defValue">列的默认值</param>
		/// <returns>返回指定列的修改语句</returns>
		string GetAlterColumnScript(string strOwner, string strTable, string strName,
			string strDataType, int length, int scale, bool bIdentity, string nullable, string defValue);

		/// <summary>
		/// 创建指定列上的主键
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		/// <param name="strName">主键名</param>
		/// <param name="columns">主键包括的列名</param>
		/// <param name="bClustered">是否为聚集</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult CreatePrimaryKey(string strOwner, string strTable, string strName, string columns, bool bClustered);

		/// <summary>
		/// 重命名指定主键名
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		/// <param name="strName">主键名</param>
		/// <param name="strNewName">主键的新名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult RenamePrimaryKey(string strOwner, string strTable, string strName,
			string strNewName);

		/// <summary>
		/// 删除指定的主键
		/// </summary>
		/// <param name="strOwner">所有者名</param>
		/// <param name="strTable">表名</param>
		/// <param name="strName">主键名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DropPrimaryKey(string strOwner, string strTable, string strName);

		/// <summary>
		/// Script forms return text only; the executing methods with matching names change the
		/// database.
		/// </summary>
		string GetDropPrimaryKeyScript(string strOwner, string strTable, string strName);

		/// <summary>
		/// columns is one string, so several key columns must already be joined in the form the
		/// target server accepts.
		/// </summary>
		string GetCreatePrimaryKeyScript(string strOwner, string strTable, string strName, string columns, bool bClustered);

		string GetRenamePrimaryKeyScript(string strOwner, string strTable, string strName, string strNewName);

		/// <summary>
		/// columns and primaryTableColumns are each one string; their lists must hold the same
		/// number of names in matching order.
		/// </summary>
		ISQLResult CreateForeignKey(string strOwner, string strTable, string strName, string columns,
			string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns);

		/// <summary>
		/// Renames only the constraint; the columns and the referenced table stay as they are.
		/// </summary>
		ISQLResult RenameForeignKey(string strOwner, string strTable, string strName,
			string strNewName);

		ISQLResult DropForeignKey(string strOwner, string strTable, string strName);

		string GetDropForeignKeyScript(string strOwner, string strTable, string strName);

		/// <summary>
		/// Same arguments and column-list rule as CreateForeignKey.
		/// </summary>
		string GetCreateForeignKeyScript(string strOwner, string strTable, string strName, string columns,
			string strPrimaryTableOwner, string strPrimaryTableName, string primaryTableColumns);

		string GetRenameForeignKeyScript(string strOwner, string strTable, string strName, string strNewName);

		/// <summary>
		/// ascending is a single flag for the whole index, so mixed column directions cannot be
		/// expressed.
		/// </summary>
		ISQLResult CreateIndex(string strOwner, string strTable, string strName, string columns,
			bool unique, bool ascending, bool bClustered);

		ISQLResult RenameIndex(string strOwner, string strTable, string strName, string strNewName);

		ISQLResult DropIndex(string strOwner, string strTable, string strName);

		string GetDropIndexScript(string strOwner, string strTable, string strName);

		/// <summary>
		/// Same arguments as CreateIndex, written with Boolean, which is the same type as bool.
		/// </summary>
		string GetCreateIndexScript(string strOwner, string strTable, string strName, string columns,
			Boolean unique, Boolean ascending, bool bClustered);

		string GetRenameIndexScript(string strOwner, string strTable, string strName, string strNewName);

		/// <summary>
		/// bExists is only meaningful when the returned result shows success.
		/// </summary>
		ISQLResult ExistTable(string strOwner, string strTable, out bool bExists);

		ISQLResult GetIdentityValue(out Object objValue);

		/// <summary>
		/// Same rule as ExistTable: read objValue only after checking the result.
		/// </summary>
		ISQLResult GetIdentityValue(string strOwner, string strTable, string strColumn, out Object objValue);
	}
}
