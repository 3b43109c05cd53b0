using System.Data;

namespace Pribemex.DB.Base
{
	/// <summary>
	/// <para>
	/// 用于操作PowerBuilder的系统表中的内容
	/// </para>
	/// </summary>
	public interface IPBEnvironment
	{
		/// <summary>
		/// 初始化列系统表
		/// </summary>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InitPBCatColTable();

		/// <summary>
		/// 初始化编辑样式系统表
		/// </summary>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InitPBCatEdtTable();

		/// <summary>
		/// 初始化格式系统表
		/// </summary>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InitPBCatFmtTable();

		/// <summary>
		/// 初始化表系统表
		/// </summary>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InitPBCatTblTable();

		/// <summary>
		/// 初始化验证规则样式系统表
		/// </summary>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InitPBCatVldTable();

		/// <summary>
		/// 查询列系统表的所有数据
		/// </summary>
		/// <param name="dataReader">输出参数，用于返回IDataReader对象</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult GetPBCatColTableData(out IDataReader dataReader);

		/// <summary>
		/// Narrows the unfiltered overload to one table; the table name comes before the owner
		/// here, the reverse of the Delete methods.
		/// </summary>
		ISQLResult GetPBCatColTableData(string strTnam, string strOwnr, out IDataReader dataReader);

		/// <summary>
		/// 查询编辑样式系统表的所有数据
		/// </summary>
		/// <param name="dataReader">输出参数，用于返回IDataReader对象</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult GetPBCatEdtTableData(out IDataReader dataReader);

		/// <summary>
		/// 查询格式系统表的所有数据
		/// </summary>
		/// <param name="dataReader">输出参数，用于返回IDataReader对象</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult GetPBCatFmtTableData(out IDataReader dataReader);

		/// <summary>
		/// 查询表系统表的所有数据
		/// </summary>
		/// <param name="dataReader">输出参数，用于返回IDataReader对象</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult GetPBCatTblTableData(out IDataReader dataReader);

		/// <summary>
		/// Narrows the unfiltered overload to one table; as with the column overload, table name
		/// first and owner second.
		/// </summary>
		ISQLResult GetPBCatTblTableData(string strTnam, string strOwnr, out IDataReader dataReader);

		/// <summary>
		/// 查询验证规则样式系统表的所有数据
		/// </summary>
		/// <param name="dataReader">输出参数，用于返回IDataReader对象</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult GetPBCatVldTableData(out IDataReader dataReader);

		/// <summary>
		/// 删除编辑样式系统表中指定的数据
		/// </summary>
		/// <param name="strName">样式名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DeletePBCatEdtTableDataByName(string strName);

		/// <summary>
		/// 删除格式系统表中指定的数据
		/// </summary>
		/// <param name="strName">格式名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DeletePBCatFmtTableDataByName(string strName);

		/// <summary>
		/// 删除验证规则样式系统表中指定的数据
		/// </summary>
		/// <param name="strName">验证规则样式名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DeletePBCatVldTableDataByName(string strName);

		/// <summary>
		/// 删除表系统表中指定的数据
		/// </summary>
		/// <param name="strOwnr">表所有者</param>
		/// <param name="strTnam">表名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DeletePBCatTblTableData(string strOwnr, string strTnam);

		/// <summary>
		/// 删除列系统表中指定表的列数据
		/// </summary>
		/// <param name="strOwnr">表所有者</param>
		/// <param name="strTnam">表名</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam);

		/// <summary>
		/// Narrows the two-argument overload to a single column; owner first, then table, then
		/// column.
		/// </summary>
		ISQLResult DeletePBCatColTableData(string strOwnr, string strTnam, string strCnam);

		/// <summary>
		/// 修改指定编辑样式系统表指定行的数据
		/// </summary>
		/// <param name="strName">样式名</param>
		/// <param name="strEdt">样式记录模板</param>
		/// <param name="iType">样式类型</param>
		/// <param name="iCntr">格式化类型</param>
		/// <param name="iSeqn">样式序列</param>
		/// <param name="iFlag">样式有效性标记</param>
		/// <param name="strWork">预留新字段预留字段</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult UpdatePBCatEdtTableData(string strName, string strEdt, int iType, int iCntr,
								  int iSeqn, int iFlag, string strWork);

		/// <summary>
		/// 修改指定格式系统表指定行的数据
		/// </summary>
		/// <param name="strName">格式名</param>
		/// <param name="strFrmt">格式记录模板</param>
		/// <param name="iType">格式类型</param>
		/// <param name="iCntr">格式有效性标记</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult UpdatePBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr);

		/// <summary>
		/// 修改指定验证规则样式系统表指定行的数据
		/// </summary>
		/// <param name="strName">验证规则样式名</param>
		/// <param name="strVald">验证规则模板</param>
		/// <param name="iType">规则类型</param>
		/// <param name="iCntr">有效性标记</param>
		/// <param name="strMsg">验证不通过时的提示信息</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult UpdatePBCatVldTableData(string strName, string strVald, int iType, int iCntr,
								  string strMsg);

		/// <summary>
		/// 修改指定列系统表指定行的数据
		/// </summary>
		/// <param name="strTname">表名</param>
		/// <param name="strOwnr">表所有者</param>
		/// <param name="strCnam">列名</param>
		/// <param name="iCid">列索引</param>
		/// <param name="strLabl">列标签</param>
		/// <param name="iLpos">列标签位置</param>
		/// <param name="strHdr">列标头</param>
		/// <param name="iHpos">列标题位置</param>
		/// <param name="iJtfy">水平对齐方式</param>
		/// <param name="strMask">数据类型屏蔽符</param>
		/// <param name="iCase">大小写</param>
		/// <param name="iHght">列高度</param>
		/// <param name="iWdth">列宽度</param>
		/// <param name="strPtm">模式</param>
		/// <param name="strBmap">位图标示</param>
		/// <param name="strInit">默认值</param>
		/// <param name="strCmnt">注释</param>
		/// <param name="strEdit">验证规则</param>
		/// <param name="strTag">标记</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult UpdatePBCatColTableData(string strTname, string strOwnr, string strCnam,
								  int iCid, string strLabl, int iLpos, string strHdr, int iHpos,
								  int iJtfy, string strMask, int iCase, int iHght, int iWdth,
								  string strPtm, string strBmap, string strInit, string strCmnt,
								  string strEdit, string strTag);

		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult UpdatePBCatTblTableData(string strTname, string strOwnr, int iDFhgt,
								  int iDFwgy, string strDFitl, string strDFunl, int iDFchr,
								  int iDFptc, string strDFfce, int iHFhgt, int iHFwgt,
								  string strHFitl, string strHFunl, int iHFchr, int iHFptc,
								  string strHFfce, int iLfhgt, int iLFwgt, string strLFitl,
								  string strLFunl, int iLFchr, int iLFptc, string strLFfce,
								  string strTCmnt);

		/// <summary>
		/// 在编辑样式系统表中新增数据
		/// </summary>
		/// <param name="strName">样式名</param>
		/// <param name="strEdt">样式记录模板</param>
		/// <param name="iType">样式类型</param>
		/// <param name="iCntr">格式化类型</param>
		/// <param name="iSeqn">样式序列</param>
		/// <param name="iFlag">样式有效性标记</param>
		/// <param name="strWork">预留新字段预留字段</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InsertPBCatEdtTableData(string strName, string strEdt, int iType, int iCntr,
								  int iSeqn, int iFlag, string strWork);

		/// <summary>
		/// 在格式系统表中新增数据
		/// </summary>
		/// <param name="strName">格式名</param>
		/// <param name="strFrmt">格式记录模板</param>
		/// <param name="iType">格式类型</param>
		/// <param name="iCntr">有效性标记</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InsertPBCatFmtTableData(string strName, string strFrmt, int iType, int iCntr);

		/// <summary>
		/// 在验证规则样式系统表中新增数据
		/// </summary>
		/// <param name="strName">验证规则样式名</param>
		/// <param name="strVald">验证规则模板</param>
		/// <param name="iType">规则类型</param>
		/// <param name="iCntr">有效性标记</param>
		/// <param name="strMsg">验证不通过时的提示信息</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InsertPBCatVldTableData(string strName, string strVald, int iType, int iCntr,
								  string strMsg);

		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InsertPBCatTblTableData(string strTname, string strOwnr, int iDFhgt,
								  int iDFwgy, string strDFitl, string strDFunl, int iDFchr,
								  int iDFptc, string strDFfce, int iHFhgt, int iHFwgt,
								  string strHFitl, string strHFunl, int iHFchr, int iHFptc,
								  string strHFfce, int iLfhgt, int iLFwgt, string strLFitl,
								  string strLFunl, int iLFchr, int iLFptc, string strLFfce,
								  string strTCmnt);

		/// <summary>
		/// 在列系统表中新增当前表各列的列信息数据
		/// </summary>
		/// <param name="strTname">表名</param>
		/// <param name="strOwnr">表所有者</param>
		/// <param name="strCnam">列名</param>
		/// <param name="iCid">列索引</param>
		/// <param name="strLabl">列标签</param>
		/// <param name="iLpos">列标签位置</param>
		/// <param name="strHdr">列标头</param>
		/// <param name="iHpos">列标题位置</param>
		/// <param name="iJtfy">水平对齐方式</param>
		/// <param name="strMask">数据类型屏蔽符</param>
		/// <param name="iCase">大小写</param>
		/// <param name="iHght">列高度</param>
		/// <param name="iWdth">列宽度</param>
		/// <param name="strPtm">模式</param>
		/// <param name="strBmap">位图标示</param>
		/// <param name="strInit">默认值</param>
		/// <param name="strCmnt">注释</param>
		/// <param name="strEdit">验证规则</param>
		/// <param name="strTag">标记</param>
		/// <returns>返回代表执行状态的类型为ISQLResult的对象</returns>
		ISQLResult InsertPBCatColTableData(string strTname, string strOwnr, string strCnam,
								  int iCid, string strLabl, int iLpos, string strHdr, int iHpos,
								  int iJtfy, string strMask, int iCase, int iHght, int iWdth,
								  string strPtm, string strBmap, string strInit, string strCmnt,
								  string strEdit, string strTag);

		/// <summary>
		/// Returns SQL text instead of running it, so nothing reaches the database until the caller
		/// executes the script. Owner comes before table name.
		/// </summary>
		string GetPBCatTblInsertScript(string strPbtOwnr, string strPbtTnam);

		/// <summary>
		/// Same argument order as GetPBCatTblInsertScript, owner then table.
		/// </summary>
		string GetPBCatColInsertScript(string strPbtOwnr, string strPbtTnam);

		/// <summary>
		/// Each Get...Script method mirrors the executing method of the same name argument for
		/// argument, so a change to one signature must be made to its pair.
		/// </summary>
		string GetUpdatePBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr,
								   int iSeqn, int iFlag, string strWork);

		/// <summary>
		/// Arguments match UpdatePBCatFmtTableData in the same order.
		/// </summary>
		string GetUpdatePBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr);

		/// <summary>
		/// Arguments match UpdatePBCatVldTableData in the same order.
		/// </summary>
		string GetUpdatePBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr,
								   string strMsg);

		/// <summary>
		/// Arguments match UpdatePBCatColTableData, table name before owner, unlike the Delete
		/// scripts.
		/// </summary>
		string GetUpdatePBCatColTableDataScript(string strTname, string strOwnr, string strCnam,
								   int iCid, string strLabl, int iLpos, string strHdr, int iHpos,
								   int iJtfy, string strMask, int iCase, int iHght, int iWdth,
								   string strPtm, string strBmap, string strInit, string strCmnt,
								   string strEdit, string strTag);

		/// <summary>
		/// Arguments match UpdatePBCatTblTableData exactly; the three groups of font values share
		/// one order, so a misplaced argument shifts values into the wrong group without a compile
		/// error.
		/// </summary>
		string GetUpdatePBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt,
								   int iDFwgy, string strDFitl, string strDFunl, int iDFchr,
								   int iDFptc, string strDFfce, int iHFhgt, int iHFwgt,
								   string strHFitl, string strHFunl, int iHFchr, int iHFptc,
								   string strHFfce, int iLfhgt, int iLFwgt, string strLFitl,
								   string strLFunl, int iLFchr, int iLFptc, string strLFfce,
								   string strTCmnt);

		/// <summary>
		/// Arguments match InsertPBCatEdtTableData in the same order.
		/// </summary>
		string GetInsertPBCatEdtTableDataScript(string strName, string strEdt, int iType, int iCntr,
								   int iSeqn, int iFlag, string strWork);

		/// <summary>
		/// Arguments match InsertPBCatFmtTableData in the same order.
		/// </summary>
		string GetInsertPBCatFmtTableDataScript(string strName, string strFrmt, int iType, int iCntr);

		/// <summary>
		/// Arguments match InsertPBCatVldTableData in the same order.
		/// </summary>
		string GetInsertPBCatVldTableDataScript(string strName, string strVald, int iType, int iCntr,
								   string strMsg);

		/// <summary>
		/// Arguments match InsertPBCatTblTableData; most are ints and strings in long runs, so the
		/// compiler cannot catch two swapped neighbours.
		/// </summary>
		string GetInsertPBCatTblTableDataScript(string strTname, string strOwnr, int iDFhgt,
								   int iDFwgy, string strDFitl, string strDFunl, int iDFchr,
								   int iDFptc, string strDFfce, int iHFhgt, int iHFwgt,
								   string strHFitl, string strHFunl, int iHFchr, int iHFptc,
								   string strHFfce, int iLfhgt, int iLFwgt, string strLFitl,
								   string strLFunl, int iLFchr, int iLFptc, string strLFfce,
								   string strTCmnt);

		/// <summary>
		/// Arguments match InsertPBCatColTableData, table name before owner.
		/// </summary>
		string GetInsertPBCatColTableDataScript(string strTname, string strOwnr, string strCnam,
								   int iCid, string strLabl, int iLpos, string strHdr, int iHpos,
								   int iJtfy, string strMask, int iCase, int iHght, int iWdth,
								   string strPtm, string strBmap, string strInit, string strCmnt,
								   string strEdit, string strTag);

		/// <summary>
		/// Returns the delete text only; the rows stay until the script is run.
		/// </summary>
		string GetDeletePBCatEdtTableDataByNameScript(string strName);

		string GetDeletePBCatFmtTableDataByNameScript(string strName);

		string GetDeletePBCatVldTableDataByNameScript(string strName);

		/// <summary>
		/// Owner comes first here, the opposite of the Insert and Update scripts.
		/// </summary>
		string GetDeletePBCatTblTableDataScript(string strOwnr, string strTnam);

		/// <summary>
		/// Removes every column row of the table; the three-argument overload limits it to one
		/// column.
		/// </summary>
		string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam);

		/// <summary>
		/// Owner, table, then column, matching DeletePBCatColTableData.
		/// </summary>
		string GetDeletePBCatColTableDataScript(string strOwnr, string strTnam, string strCnam);

		/// <summary>
		/// Returns a plain bool with no result object, so a database error cannot be told apart
		/// from a false answer.
		/// </summary>
		bool IsPbSystemTable(string strOwner, string strTable);

		/// <summary>
		/// The exist flag is only meaningful when the returned result shows success; owner comes
		/// before table name.
		/// </summary>
		ISQLResult ExistPBCatTblTableData(string strOwnr, string strTnam, out bool exist);

		/// <summary>
		/// Same rule as ExistPBCatTblTableData: read exist only after checking the result.
		/// </summary>
		ISQLResult ExistPBCatColTableData(string strOwnr, string strTnam, string strCnam, out bool exist);
	}
}
