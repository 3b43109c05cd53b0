/*
 * Contract for one typed value exchanged with the driver, used for IDBArgumentList entries and for
 * the objReturn values of IDBDriver. The value is carried as object alongside a name, a type name,
 * a PB type code, a CLR type, null and by-reference flags, and an array shape. It is set through
 * InitWith methods for each element kind, in scalar, one-dimensional and two-dimensional form, and
 * read back through matching Get methods that take a ref object and return a bool. The remaining
 * members read or set those attributes one at a time.
 */
namespace Pribemex.DB.Base {
	public interface IDBValue {
		/// <summary>
		/// The name and type name come in pairs: InitName and InitTypeName take a string, and
		/// GetName and GetTypeName return one.
		/// </summary>
		void InitName(string strName);
		string GetName();
		void InitTypeName(string strTypeName);
		string GetTypeName();
		/// <summary>
		/// The Int group sets the pattern every element kind below repeats: scalar, one-dimensional
		/// and two-dimensional setters, each with a matching getter. The value parameter is object,
		/// so a value type such as int is boxed at the call.
		/// </summary>
		void InitWithInt(object nValue, bool bIsRef);
		/// <summary>
		/// The getter takes a ref object, so the caller passes a variable whose content can be
		/// replaced, and gets a bool back.
		/// </summary>
		bool GetInt(ref object nValue);
		void InitWithIntOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetIntOneDimensionalArray(ref object arrayValue);
		/// <summary>
		/// The two-dimensional form takes the row and column counts as uint beside the array; its
		/// getter hands them back through ref parameters, so a 3 by 4 array comes back with lRows 3
		/// and lCols 4.
		/// </summary>
		void InitWithIntTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetIntTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// Unsigned counterpart of the Int group, with the same six members in the same order.
		/// </summary>
		void InitWithUInt(object unValue, bool bIsRef);
		bool GetUInt(ref object unValue);
		void InitWithUIntOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetUIntOneDimensionalArray(ref object arrayValue);
		void InitWithUIntTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetUIntTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// The Long, ULong, LongLong and LongPtr groups repeat the same six-member shape, differing
		/// only in the element kind in their names.
		/// </summary>
		void InitWithLong(object lValue, bool bIsRef);
		bool GetLong(ref object lValue);
		void InitWithLongOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetLongOneDimensionalArray(ref object arrayValue);
		void InitWithLongTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetLongTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithULong(object ulValue, bool bIsRef);
		bool GetULong(ref object ulValue);
		void InitWithULongOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetULongOneDimensionalArray(ref object arrayValue);
		void InitWithULongTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetULongTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithLongLong(object llValue, bool bIsRef);
		bool GetLongLong(ref object llValue);
		void InitWithLongLongOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetLongLongOneDimensionalArray(ref object arrayValue);
		void InitWithLongLongTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetLongLongTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithLongPtr(object lValue, bool bIsRef);
		bool GetLongPtr(ref object lValue);
		void InitWithLongPtrOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetLongPtrOneDimensionalArray(ref object arrayValue);
		void InitWithLongPtrTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetLongPtrTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// The Byte, Boolean and Char groups follow the same shape; their scalar parameters are
		/// named bValue and cValue but are still object.
		/// </summary>
		void InitWithByte(object bValue, bool bIsRef);
		bool GetByte(ref object bValue);
		void InitWithByteOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetByteOneDimensionalArray(ref object arrayValue);
		void InitWithByteTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetByteTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithBoolean(object bValue, bool bIsRef);
		bool GetBoolean(ref object bValue);
		void InitWithBooleanOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetBooleanOneDimensionalArray(ref object arrayValue);
		void InitWithBooleanTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetBooleanTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithChar(object cValue, bool bIsRef);
		bool GetChar(ref object cValue);
		void InitWithCharOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetCharOneDimensionalArray(ref object arrayValue);
		void InitWithCharTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetCharTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// The String group keeps the pattern; its scalar setter takes the text as object, not as
		/// string.
		/// </summary>
		void InitWithString(object strValue, bool bIsRef);
		bool GetString(ref object strValue);
		void InitWithStringOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetStringOneDimensionalArray(ref object arrayValue);
		void InitWithStringTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetStringTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// The Real, Double and Decimal groups follow the same shape; Real's scalar parameter is
		/// named fValue and both Double and Decimal use dValue.
		/// </summary>
		void InitWithReal(object fValue, bool bIsRef);
		bool GetReal(ref object fValue);
		void InitWithRealOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetRealOneDimensionalArray(ref object arrayValue);
		void InitWithRealTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetRealTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithDouble(object dValue, bool bIsRef);
		bool GetDouble(ref object dValue);
		void InitWithDoubleOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetDoubleOneDimensionalArray(ref object arrayValue);
		void InitWithDoubleTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetDoubleTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithDecimal(object dValue, bool bIsRef);
		bool GetDecimal(ref object dValue);
		void InitWithDecimalOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetDecimalOneDimensionalArray(ref object arrayValue);
		void InitWithDecimalTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetDecimalTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// The Date, Time and DateTime groups name their scalar parameter strDate, strTime and
		/// strDateTime, yet the type is object, like every other group.
		/// </summary>
		void InitWithDate(object strDate, bool bIsRef);
		bool GetDate(ref object strDate);
		void InitWithDateOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetDateOneDimensionalArray(ref object arrayValue);
		void InitWithDateTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetDateTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithTime(object strTime, bool bIsRef);
		bool GetTime(ref object strTime);
		void InitWithTimeOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetTimeOneDimensionalArray(ref object arrayValue);
		void InitWithTimeTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetTimeTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		void InitWithDateTime(object strDateTime, bool bIsRef);
		bool GetDateTime(ref object strDateTime);
		void InitWithDateTimeOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetDateTimeOneDimensionalArray(ref object arrayValue);
		void InitWithDateTimeTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetDateTimeTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// The Blob scalar parameter is named arrayValue, like the array forms, even though this is
		/// the group's scalar setter.
		/// </summary>
		void InitWithBlob(object arrayValue, bool bIsRef);
		bool GetBlob(ref object arrayValue);
		void InitWithBlobOneDimensionalArray(object arrayValue, bool bIsRef);
		bool GetBlobOneDimensionalArray(ref object arrayValue);
		void InitWithBlobTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef);
		bool GetBlobTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols);
		/// <summary>
		/// SetValue and GetValue take and return the raw object without going through a typed
		/// group.
		/// </summary>
		void SetValue(object objValue);
		object GetValue();
		EnumPBValueType GetPBType();
		/// <summary>
		/// SetPBType has an enum overload and an int overload; the int form takes a plain number,
		/// where 6 is the numeric value of eSTRING_TYPE.
		/// </summary>
		void SetPBType(EnumPBValueType eType);
		void SetPBType(int iType);
		/// <summary>
		/// Writes the type text into a ref string instead of returning it.
		/// </summary>
		void GetPBTypeString(ref string strType);
		bool IsRef();
		void SetRef(bool bIsRef);
		bool IsNull();
		void SetNull();
		/// <summary>
		/// SetCSType and GetCSType hold a System.Type alongside the PB code.
		/// </summary>
		void SetCSType(System.Type tType);
		System.Type GetCSType();
		bool IsArray();
		void SetArray(bool bArray);
		int GetArrayCount();
		/// <summary>
		/// Returns EnumArrayDimensional, whose numeric value is the number of dimensions: 0, 1 or
		/// 2.
		/// </summary>
		EnumArrayDimensional GetArrayDimensional();
		void SetArrayDimensional(EnumArrayDimensional eDimensional);
		bool IsOneDimensionalArray();
		bool IsTwoDimensionalArray();
		/// <summary>
		/// Rows and columns are uint, the same type as the counts passed to the two-dimensional
		/// InitWith methods.
		/// </summary>
		uint GetArrayRows();
		uint GetArrayCols();
		bool IsArrayArray();
	}
}
