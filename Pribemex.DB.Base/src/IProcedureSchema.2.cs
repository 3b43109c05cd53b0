/*
 * Presents the current database's stored procedures as an indexed list. Most lookups come as a
 * pair of overloads: one takes a position in that list, the other an owner and name. A caller can
 * enumerate with GetCount and query each index, or go straight to a known procedure. Parameter
 * details come back as IParameterSchema objects.
 */
using System;
using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// 用于获取存储过程信息的接口
    /// </summary>
    public interface IProcedureSchema {

		/// <summary>
		/// 获取当前数据库的存储过程数量
		/// </summary>
		int GetCount();

		/// <summary>
		/// 获取指定索引的存储过程名
		/// </summary>
		/// <param name="iIndex">存储过程的索引</param>
		string GetName(int iIndex);

		string GetOwner(int iIndex);

		/// <summary>
		/// 获取指定索引的存储过程的定义
		/// </summary>
		/// <param name="iIndex">存储过程的索引</param>
		string GetDefinition(int iIndex);

		string GetDefinition(String strOwner, String strName);

		string GetSpecificName(int iIndex);

		string GetSpecificName(String strOwner, String strName);

		int GetNumber(int iIndex);

		int GetNumber(String strOwner, String strName);

		/// <summary>
		/// 获取指定索引的存储过程的ID
		/// </summary>
		/// <param name="iIndex">存储过程的索引</param>
		int GetObjectId(int iIndex);

		int GetObjectId(String strOwner, String strName);

		bool IsSystem(int iIndex);

		bool IsSystem(String strOwner, String strName);

		bool HasReturnValue(int iIndex);

		bool HasReturnValue(String strOwner, String strName);

		int GetParameterCount(int iIndex);

		int GetParameterCount(String strOwner, String strName);

		/// <summary>
		/// The return value is described by its own IParameterSchema, apart from the parameters
		/// reached through GetParameter.
		/// </summary>
		IParameterSchema GetReturnValue(int iIndex);

		IParameterSchema GetReturnValue(String strOwner, String strName);

		/// <summary>
		/// parameterIndex counts within the procedure picked by the first argument.
		/// </summary>
		IParameterSchema GetParameter(int iIndex, int parameterIndex);

		IParameterSchema GetParameter(String strOwner, String strName, int parameterIndex);

		/// <summary>
		/// Takes a single full-name string and returns a read-only list, so callers must handle
		/// zero or several entries.
		/// </summary>
		IReadOnlyList<ProcedureInfo> GetProcedureInfo(string strFullName);
    }
}
