namespace Pribemex.DB.Base {
	/// <summary>
	/// Each value equals its number of dimensions; 0, the default of an unset field, is a scalar.
	/// </summary>
	public enum EnumArrayDimensional {
		eNONE_DIMENSIONAL_ARRAY = 0,
		eONE_DIMENSIONAL_ARRAY = 1,
		eTWO_DIMENSIONAL_ARRAY = 2
	}
}
