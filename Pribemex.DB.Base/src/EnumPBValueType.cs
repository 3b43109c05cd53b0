/*
 * PB value type codes 0 to 21, read and set on an IDBValue through GetPBType and SetPBType.
 */
namespace Pribemex.DB.Base {
	public enum EnumPBValueType {
		eNO_TYPE = 0,
		eINT_TYPE = 1,
		eLONG_TYPE = 2,
		eFLOAT_TYPE = 3,
		eDOUBLE_TYPE = 4,
		eDEC_TYPE = 5,
		eSTRING_TYPE = 6,
		eBOOL_TYPE = 7,
		eANY_TYPE = 8,
		eUINT_TYPE = 9,
		eULONG_TYPE = 10,
		eBINARY_TYPE = 11,
		eDATE_TYPE = 12,
		eTIME_TYPE = 13,
		eDATETIME_TYPE = 14,
		eCURSOR_TYPE = 15,
		ePROC_TYPE = 16,
		eBASIC_TYPE = 17,
		eCHAR_TYPE = 18,
		eHANDLE_TYPE = 19,
		eLONGLONG_TYPE = 20,
		eBYTE_TYPE = 21
	}
}
