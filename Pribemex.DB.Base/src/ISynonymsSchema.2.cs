namespace Pribemex.DB.Base {

	/// <summary>
	/// 用于获取同义词信息的接口
	/// </summary>
	public interface ISynonymsSchema {

		/// <summary>
		/// 获取同义词的数量
		/// </summary>
		int GetCount();

		/// <summary>
		/// 获取指定索引的同义词中列的数量
		/// </summary>
		/// <param name="iSynonymsIndex">同义词索引</param>
		int GetColumnCount(int iSynonymsIndex);

		/// <summary>
		/// 获取指定所有者和名称的同义词中列的数量
		/// </summary>
		/// <param name="strOwner">所有者</param>
		/// <param name="strName">同义词名</param>
		int GetColumnCount(string strOwner, string strName);

		/// <summary>
		/// 获取指定索引的同义词的名称
		/// </summary>
		/// <param name="iSynonymsIndex">同义词索引</param>
		string GetName(int iSynonymsIndex);

		/// <summary>
		/// 获取指定索引的同义词的所有者
		/// </summary>
		/// <param name="iSynonymsIndex">同义词索引</param>
		string GetOwner(int iSynonymsIndex);

		/// <summary>
		/// Index overloads are bounded by GetCount(); the owner and name overloads address the same
		/// synonyms without it.
		/// </summary>
		bool IsSystem(int iIndex);

		bool IsSystem(string strOwner, string strName);

		/// <summary>
		/// 获取指定索引的同义词的定义
		/// </summary> 
		/// <param name="iSynonymsIndex">同义词索引</param>
		string GetDefinition(int iSynonymsIndex);

		/// <summary>
		/// Owner and name form of the index-based GetDefinition.
		/// </summary>
		string GetDefinition(string strOwner, string strName);

		/// <summary>
		/// 获取指定索引的同义词的指定索引列的列信息
		/// </summary>
		/// <param name="iSynonymsIndex">同义词的索引</param>
		/// <param name="iColumnIndex">列的索引</param>
		IColumnSchema GetColumnInfo(int iSynonymsIndex, int iColumnIndex);

		/// <summary>
		/// The column index is bounded by GetColumnCount for the same owner and name.
		/// </summary>
		IColumnSchema GetColumnInfo(string strOwner, string strName, int iColumnIndex);
	}
}
