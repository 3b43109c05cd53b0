namespace Pribemex.DB.Base {
	/// <summary>
	/// 描述新建表的信息
	/// </summary>
	public interface ITableInfo {
		/// <summary>
		/// 设置表名
		/// </summary> 
		/// <param name="strName">新建的表名</param>
		void SetName(string strName);

		/// <summary>
		/// 设置表的所有者
		/// </summary>
		/// <param name="strOwner">新建的表的所有者</param>
		void SetOwner(string strOwner);

		/// <summary>
		/// Gets the table name.
		/// </summary>
		string GetName();

		/// <summary>
		/// Gets the table owner.
		/// </summary>
		string GetOwner();

		/// <summary>
		/// 获取表中列的数量
		/// </summary>
		int GetColumnCount();

		/// <summary>
		/// 获取指定索引的列的名称
		/// </summary>
		/// <param name="iColumnIndex">列的索引</param>
		string GetColumnName(int iColumnIndex);

		/// <summary>
		/// Column getters take the index that AddColumn returned.
		/// </summary>
		string GetColumnDataType(int iColumnIndex);

		string GetColumnDefaultValue(int iColumnIndex);

		/// <summary>
		/// The AddColumn overload with separate values has length and scale but no precision, so
		/// precision cannot be set through it.
		/// </summary>
		bool Identity(int iColumnIndex);

		/// <summary>
		/// Nullability is read per column and is independent of the identity flag.
		/// </summary>
		bool IsColumnNullable(int iColumnIndex);

		/// <summary>
		/// 为建表提供信息以添加一个即将要新建的表的列
		/// </summary> 
		/// <param name="strName">即将要新建的列的名字{0}</param>
		/// <param name="strDataType">即将要新建的列的数据类型{1}</param>
		/// <param name="iLength">即将要新建的列的长度{2}</param>
		/// <param name="iScale">即将要新建的列保留的小数位数{3}</param>
		/// <param name="bIdentity">即将要新建的列的是否是标识列{4}</param>
		/// <param name="bIsNullable">即将要新建的列的是否可以为null{5}</param>
		/// <param name="strDefValue">即将要新建的列的默认值{6}</param>
		/// <returns>返回添加的列的索引</returns>
		int AddColumn(string strName, string strDataType, int iLength, int iScale, bool bIdentity,
			bool bIsNullable, string strDefValue);

		/// <summary>
		/// 为建表提供信息以向表中添加一列
		/// </summary>
		/// <param name="columnSchema">列信息描述类型为IColumnSchema的对象</param>
		/// <returns>返回添加的列的索引</returns>
		int AddColumn(IColumnSchema columnSchema);

		/// <summary>
		/// 返回表的名称
		/// </summary>
		/// <returns>返回表的名称</returns>
		string ToString();
	}
}
