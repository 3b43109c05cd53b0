/*
 * Describes the driver's data types, mostly by list index or by type name: maximum scale and
 * length, default and bind length, validity flags, and PB and ADO codes. It also offers reverse
 * lookups from a code to a type name and returns the whole DBTypeEntityCollection.
 */
namespace Pribemex.DB.Base {
	public interface IMetadataTypeSchema {
		int GetCount();
		string GetName(int iIndex);
		int GetMaxScale(int iIndex);
		int GetMaxScale(string strName);
		int GetMaxLength(int iIndex);
		int GetMaxLength(string strName);
		int GetDefaultLength(int iIndex);
		int GetDefaultLength(string strName);
		int GetBindLength(int iIndex);
		int GetBindLength(string strName);
		bool IsLengthValid(int iIndex);
		bool IsLengthValid(string strName);
		bool IsScaleValid(int iIndex);
		bool IsScaleValid(string strName);
		int GetPBAdoType(int iIndex);
		int GetPBAdoType(string strName);
		int GetPBDataType(int iIndex);
		int GetPBDataType(string strName);
		string GetTypeNameByPBDataType(int iPBDataType);
		string GetTypeNameByPBAdoType(int iPBAdoType);
		DBTypeEntityCollection GetDBTypeEntityCollection();
	}
}
