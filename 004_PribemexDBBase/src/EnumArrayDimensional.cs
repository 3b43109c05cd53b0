namespace Pribemex.DB.Base {
	/// <summary>
	/// Each value equals its number of dimensions. 0 is not a member, yet it is the default of an
	/// unset field.
	/// </summary>
	public enum EnumArrayDimensional {
		eONE_DIMENSIONAL_ARRAY = 1,
		eTWO_DIMENSIONAL_ARRAY = 2
	}
}
