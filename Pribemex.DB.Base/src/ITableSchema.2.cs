namespace Pribemex.DB.Base {
	/// <summary>
	/// 用于获取表信息的接口
	/// </summary>
	public interface ITableSchema {

		/// <summary>
		/// 获取当前数据库的用户表的数量
		/// </summary>
		int GetCount();

		/// <summary>
		/// 获取指定索引的表的名字
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		string GetName(int iTableIndex);

		/// <summary>
		/// 获取指定索引的表的所有者名字
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		string GetOwner(int iTableIndex);

		/// <summary>
		/// 获取指定索引的表注释 {0}
		/// </summary>
		///	<param name="iTableIndex">表索引</param>
		string GetComments(int iTableIndex);

		/// <summary>
		/// 获取指定名称和所有者的表的注释{0}
		/// </summary>
		///	<param name="strOwner">表的所有者</param>
		/// <param name="strTable">表名</param>
		string GetComments(string strOwner, string strTable);

		/// <summary>
		/// 获取指定索引的表的ID
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		int GetObjectId(int iTableIndex);

		/// <summary>
		/// 获取指定名称和所有者的表的ID
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		int GetObjectId(string strOwner, string strTable);

		/// <summary>
		/// Index and owner/name overloads throughout this interface describe the same tables;
		/// index-based calls are bounded by GetCount(), and the nested column, index, key and
		/// dependent-table indexes are bounded by the matching Get...Count for that table.
		/// </summary>
		bool IsSystem(int iTableIndex);

		/// <summary>
		/// Owner/name form of the index-based IsSystem.
		/// </summary>
		bool IsSystem(string strOwner, string strTable);

		/// <summary>
		/// 获取指定索引的表的列的数量
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		int GetColumnCount(int iTableIndex);

		/// <summary>
		/// 获取指定所有者和名称的表的列数量
		/// </summary>
		///	<param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		int GetColumnCount(string strOwner, string strTable);

		/// <summary>
		/// 获取指定表索引，指定列索引的列的名称
		/// </summary>
		///	<param name="iTableIndex">表索引</param>
		/// <param name="iColumnIndex">列索引</param>
		string GetColumnName(int iTableIndex, int iColumnIndex);

		/// <summary>
		/// 获取指定的所有者和表名，指定列索引的列的名称
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		///	<param name="iColumnIndex">列索引</param>
		string GetColumnName(string strOwner, string strTable, int iColumnIndex);

		/// <summary>
		/// 获取指定表索引和列索引的列的列信息
		/// </summary>
		///	<param name="iTableIndex">表索引</param>
		/// <param name="iColumnIndex">列索引</param>
		/// <returns>列信息的接口的实例对象的引用</returns>
		IColumnSchema GetColumnInfo(int iTableIndex, int iColumnIndex);

		/// <summary>
		/// 获取指定所有者和表名，指定列索引的列信息
		/// </summary>
		///	<param name="iColumnIndex">列索引</param>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param> 
		/// <returns>列信息的接口的实例对象的引用</returns>
		IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex);

		/// <summary>
		/// 获取指定索引的表的索引数量
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		int GetIndexCount(int iTableIndex);

		/// <summary>
		/// 根据表的所有者名和表名获取表的索引数量
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		int GetIndexCount(string strOwner, string strTable);

		/// <summary>
		/// 获取指定表索引和索引索引的索引的名称
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iIndexIndex">索引索引</param>
		string GetIndexName(int iTableIndex, int iIndexIndex);

		/// <summary>
		/// 获取指定所有者和表名，指定的索引索引的索引的名称
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		/// <param name="iIndexIndex">索引索引</param>
		string GetIndexName(string strOwner, string strTable, int iIndexIndex);

		/// <summary>
		/// 获取指定表索引和索引索引的索引的索引信息
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iIndexIndex">索引索引</param>
		IIndexSchema GetIndexInfo(int iTableIndex, int iIndexIndex);

		/// <summary>
		/// 获取指定所有者和表名，指定索引索引的索引的索引信息
		/// </summary> 
		///	<param name="iIndexIndex">索引索引</param>
		///	<param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		IIndexSchema GetIndexInfo(string strOwner, string strTable, int iIndexIndex);

		/// <summary>
		/// 获取指定索引的表的主键的数量
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		int GetPrimaryKeyCount(int iTableIndex);

		/// <summary>
		/// 获取指定所有者和名称的表的主键的数量
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param> 
		int GetPrimaryKeyCount(string strOwner, string strTable);

		/// <summary>
		/// 获取指定表索引和主键索引的主键的名称
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iPrimaryKeyIndex">主键索引</param>
		string GetPrimaryKeyName(int iTableIndex, int iPrimaryKeyIndex);

		/// <summary>
		/// 获取指定所有者和表名，指定的主键索引的主键的名称
		/// </summary>
		///	<param name="iPrimaryKeyIndex">主键索引</param>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		string GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex);

		/// <summary>
		/// 获取指定表索引和主键索引的主键的主键信息
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iPrimaryKeyIndex">主键索引</param>
		IPrimaryKeySchema GetPrimaryKeyInfo(int iTableIndex, int iPrimaryKeyIndex);

		/// <summary>
		/// 获取指定所有者和表名，指定主键索引的主键的主键信息
		/// </summary> 
		///	<param name="iPrimaryKeyIndex">主键索引</param>
		///	<param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		IPrimaryKeySchema GetPrimaryKeyInfo(string strOwner, string strTable, int iPrimaryKeyIndex);

		/// <summary>
		/// 获取指定索引表的外键的数量
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		int GetForeignKeyCount(int iTableIndex);

		/// <summary>
		/// 获取指定所有者和名称的表外键的数量
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		int GetForeignKeyCount(string strOwner, string strTable);

		/// <summary>
		/// 获取指定的索引表和外键索引的外键的名称
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iForeignKeyIndex">外键索引</param>
		string GetForeignKeyName(int iTableIndex, int iForeignKeyIndex);

		/// <summary>
		/// 获取指定所有者和名称的表的指定外键索引的外键的名称
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		///	<param name="iForeignKeyIndex">外键索引</param>
		string GetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex);

		/// <summary>
		/// 获取指定索引的表的外键索引的外键的外键信息
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iForeignKeyIndex">外键索引</param>
		IForeignKeySchema GetForeignKeyInfo(int iTableIndex, int iForeignKeyIndex);

		/// <summary>
		/// 获取指定所有者和名称的表的外键索引的外键的外键信息
		/// </summary> 
		///	<param name="strOwner">表的所有者名</param>
		/// <param name="strTable">表名</param>
		///	<param name="iForeignKeyIndex">外键索引</param>
		IForeignKeySchema GetForeignKeyInfo(string strOwner, string strTable, int iForeignKeyIndex);

		/// <summary>
		/// 获取指定索引表的DependentTable的数量（包括PrimaryKey和ForeignKey）
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		int GetDependentTableCount(int iTableIndex);

		/// <summary>
		/// 返回指定表的DependentTable的数量（包括PrimaryKey和ForeignKey）
		/// </summary>
		///	<param name="strName">表名</param>
		///	<param name="strOwner">表的所有者名</param> 
		int GetDependentTableCount(string strOwner, string strName);

		/// <summary>
		/// 获取指定索引表的指定DependentTable索引的DependentTable的序列（包括PrimaryKey和ForeignKey）
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iDependentTableIndex">依赖表索引</param>
		int GetDependentTableSequence(int iTableIndex, int iDependentTableIndex);

		/// <summary>
		/// 获取指定的所有者和名称的表的指定 DependentTable索引的 DependentTable的序列（包括PrimaryKey和ForeignKey）
		/// </summary>
		/// <param name="strOwner">表的所有者名</param>
		/// <param name="strName">表名</param>
		/// <param name="iDependentTableIndex">依赖表索引</param>
		int GetDependentTableSequence(string strOwner, string strName, int iDependentTableIndex);

		/// <summary>
		/// 获取指定索引表的指定DependenTable索引的表名
		/// </summary>
		/// <param name="iDependentTableIndex">依赖表索引</param>
		string GetDependentTableName(int iTableIndex, int iDependentTableIndex);

		/// <summary>
		/// 获取指定名称和所有者表的指定DependenTable索引的表名
		/// </summary>
		///	<param name="iDependentTableIndex">依赖表索引</param>
		string GetDependentTableName(string strOwner, string strName, int iDependentTableIndex);

		/// <summary>
		/// 获取指定索引表的指定dependentTable索引的表名的所有者
		/// </summary>
		/// <param name="iTableIndex">表索引</param>
		/// <param name="iDependentTableIndex">依赖表索引</param>
		string GetDependentTableOwner(int iTableIndex, int iDependentTableIndex);

		/// <summary>
		/// 获取指定名称和所有者的表的指定DependentTable索引的表的所有者
		/// </summary>
		///	<param name="strOwner">表的所有者名</param>
		/// <param name="strName">表名</param>
		///	<param name="iDependentTableIndex">依赖表索引</param>
		string GetDependentTableOwner(string strOwner, string strName, int iDependentTableIndex);
	}
}
