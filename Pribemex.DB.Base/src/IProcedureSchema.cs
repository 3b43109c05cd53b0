/*
 * Lists procedures and their parameters; most queries work by procedure index or by owner and
 * procedure name, and each parameter is picked by its position.
 */
namespace Pribemex.DB.Base {
	public interface IProcedureSchema {
		int GetCount();
		int GetCount(string strOwner);
		int GetParamCount(int iIndex);
		int GetParamCount(string strOwner, string strProcedure);
		int GetParamDataType(int iProcedureIndex, int iParameterIndex);
		int GetParamDataType(string strOwner, string strProcedure, int iParameterIndex);
		/// <summary>
		/// Returns an int rather than a bool and, like GetParamMaxSize, has only the index form.
		/// </summary>
		int GetParamAllowNull(int iProcedureIndex, int iParameterIndex);
		string GetName(int iIndex);
		string GetOwner(int iIndex);
		string GetParamName(int iProcedureIndex, int iParameterIndex);
		string GetParamName(string strOwner, string strProcedure, int iParameterIndex);
		string GetParamTypeName(int iProcedureIndex, int iParameterIndex);
		string GetParamTypeName(string strOwner, string strProcedure, int iParameterIndex);
		string GetParamFullTypeName(string strOwner, string strProcedure, int iParameterIndex);
		int GetParamMaxSize(int iIndex, int iParameterIndex);
	}
}
