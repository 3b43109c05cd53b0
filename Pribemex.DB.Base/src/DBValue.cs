/*
 * Holds one typed value, either a scalar or a one- or two-dimensional array, together with a type
 * code from EnumPBValueType, a by-reference flag, the array shape and the CLR type of the stored
 * object. Each InitWith… method first checks the runtime type of its argument against a short list
 * of CLR types. If it matches, the method resets the code and shape through ResetValue or
 * ResetArray and stores the object; the matching Get… method hands the object back only while the
 * code agrees. SetValue and SetCSType take the other route: they infer the code and array shape
 * from the CLR type when no code has been set yet. When a parameter reader is attached, the name,
 * value and CLR type are pulled from it each time they are read, so the cached fields follow the
 * reader rather than earlier setters.
 */
using System;
using System.Reflection;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// The type code in m_nPBType decides whether every typed getter succeeds. The CLR type in
    /// m_tCSType decides the code only while the code is still eNO_TYPE.
    /// </summary>
    public class DBValue: IDBValue
    {
        /// <summary>
        /// Type code checked by each typed getter. It is set explicitly by the InitWith… methods
        /// and SetPBType, or inferred from m_tCSType by SetCSType when it is still eNO_TYPE.
        /// </summary>
        private EnumPBValueType m_nPBType;
        /// <summary>
        /// By-reference flag, stored and returned as given; nothing in this class changes its
        /// behaviour because of it.
        /// </summary>
        private bool m_bIsRef;
        /// <summary>
        /// True after an array initializer, or when SetCSType sees an array type; GetPBTypeString
        /// appends an -ar suffix when it is set.
        /// </summary>
        private bool m_bIsArray;
        /// <summary>
        /// Array shape. ResetValue sets it to eNONE_DIMENSIONAL_ARRAY, and it chooses between the
        /// -ar1 and -ar2 suffixes.
        /// </summary>
        private EnumArrayDimensional m_nArrayDimensional;
        /// <summary>
        /// Row count of a two-dimensional array, either supplied by the caller of a
        /// …TwoDimensionalArray initializer or read by SetArrayDimensional with GetLength(0); 0
        /// after ResetValue and after a one-dimensional ResetArray.
        /// </summary>
        private uint m_lRows;
        /// <summary>
        /// Column count, paired with m_lRows; SetArrayDimensional fills it from GetLength(1).
        /// </summary>
        private uint m_lCols;
        /// <summary>
        /// The stored object: a boxed scalar, a string, an array, null or DBNull.Value. When a
        /// reader is attached, reads replace it with the reader's value.
        /// </summary>
        private object? m_objValue;
        /// <summary>
        /// Runtime CLR type of the stored object. GetPBType uses it to infer a code, and
        /// IsArrayArray inspects its name for jagged arrays.
        /// </summary>
        private System.Type? m_tCSType;
        /// <summary>
        /// Cached name, overwritten from the reader by GetName when one is attached.
        /// </summary>
        private string? m_Name;
        /// <summary>
        /// Free-form type name kept only for GetTypeName.
        /// </summary>
        private string? m_typeName;
        /// <summary>
        /// Optional source set through SetParameterReader. Once it is present, GetName, GetValue,
        /// IsNull and GetCSType overwrite the cached fields from it before returning.
        /// </summary>
        private IParameterReader? _paramterReader;

        /// <summary>
        /// Sets the cached name; a later GetName replaces it when a parameter reader is attached.
        /// </summary>
        public void InitName(string strName)
        {
            m_Name = strName;
        }

        /// <summary>
        /// Returns the reader's name when a reader is set and caches it in m_Name; otherwise
        /// returns whatever InitName stored, which is null if InitName was never called.
        /// </summary>
        public string? GetName()
        {
            if (_paramterReader != null)
            {
                m_Name = _paramterReader.GetName();
            }

            return m_Name;
        }

        /// <summary>
        /// Stores the type name as given; it does not affect the type code or any getter.
        /// </summary>
        public void InitTypeName(string strTypeName)
        {
            m_typeName = strTypeName;
        }

        public string? GetTypeName()
        {
            return m_typeName;
        }

        /// <summary>
        /// Accepts only a boxed Int16 and maps it to eINT_TYPE. Any other runtime type, such as a
        /// boxed int, leaves every field unchanged and gives no error. A null argument throws
        /// NullReferenceException at GetType; SetNull is the way to clear the value.
        /// </summary>
        public void InitWithInt(object nValue, bool bIsRef)
        {
            if (nValue.GetType() ==typeof(short?) || nValue.GetType() == typeof(short))
            {
                // ResetValue runs before the value is stored, so any earlier array flag, shape and
                // row/column counts are cleared.
                ResetValue(EnumPBValueType.eINT_TYPE, bIsRef);
                m_objValue = nValue;
                if (m_objValue != null)
                {
                    // m_tCSType is assigned directly rather than through SetCSType, so the
                    // explicit eINT_TYPE code is kept and no shape inference takes place.
                    m_tCSType = m_objValue.GetType();
                }
            }

        }

        /// <summary>
        /// Returns true and the stored object only while the code is eINT_TYPE; otherwise nValue
        /// keeps what the caller passed and false is returned. Only the code is checked, so an
        /// Int16 array stored by an array initializer is also handed back here.
        /// </summary>
        public bool GetInt(ref object nValue)
        {
            bool ret = false;
            if (EnumPBValueType.eINT_TYPE == m_nPBType)
            {
                nValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Accepts short[] or short?[] and marks the value as a one-dimensional eINT_TYPE array.
        /// Rows and columns stay 0 because ResetArray defaults them.
        /// </summary>
        public void InitWithIntOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(short?[]) || arrayValue.GetType() == typeof(short[]))
            {
                ResetArray(EnumPBValueType.eINT_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Uses the same eINT_TYPE check as GetInt and GetIntTwoDimensionalArray, so it does not
        /// confirm that the stored value is one-dimensional.
        /// </summary>
        public bool GetIntOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eINT_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Accepts short[,] or short?[,]. The row and column counts are stored as passed and are
        /// not compared with the array's own lengths; for example, a 2x3 array passed with lRows 5
        /// and lCols 1 later reports 5 and 1.
        /// </summary>
        public void InitWithIntTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(short?[,]) || arrayValue.GetType() == typeof(short[,]))
            {
                ResetArray(EnumPBValueType.eINT_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Fills lRows and lCols from the stored counts, then the array. If the code does not
        /// match, all three ref arguments are left untouched.
        /// </summary>
        public bool GetIntTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eINT_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = (object)m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// UInt16 maps to eUINT_TYPE. A boxed ushort is required, so a literal such as 5, which
        /// boxes as Int32, is ignored.
        /// </summary>
        public void InitWithUInt(object unValue, bool bIsRef)
        {
            if (unValue.GetType() == typeof(ushort?) || unValue.GetType() == typeof(ushort))
            {
                ResetValue(EnumPBValueType.eUINT_TYPE, bIsRef);
                m_objValue = unValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the stored object for eUINT_TYPE; the caller casts it back to ushort or to an
        /// array of ushort.
        /// </summary>
        public bool GetUInt(ref object unValue)
        {
            bool ret = false;
            if (EnumPBValueType.eUINT_TYPE == m_nPBType)
            {
                unValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// ushort[] or ushort?[] becomes a one-dimensional eUINT_TYPE array; any other type leaves
        /// the earlier state in place, including an earlier array.
        /// </summary>
        public void InitWithUIntOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(ushort?[]) || arrayValue.GetType() == typeof(ushort[]))
            {
                ResetArray(EnumPBValueType.eUINT_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Succeeds for any eUINT_TYPE value, scalar or array, because only the code is compared.
        /// </summary>
        public bool GetUIntOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eUINT_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// ushort[,] or ushort?[,] with caller-given counts; ResetArray sets the array flag and the
        /// two-dimensional shape before the value is stored.
        /// </summary>
        public void InitWithUIntTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(ushort?[,]) || arrayValue.GetType() == typeof(ushort[,]))
            {
                ResetArray(EnumPBValueType.eUINT_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts recorded at initialization, not lengths read from the array at this
        /// moment.
        /// </summary>
        public bool GetUIntTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eUINT_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// eLONG_TYPE holds a 32-bit Int32 here. A boxed long is rejected by this method and
        /// belongs in InitWithLongLong.
        /// </summary>
        public void InitWithLong(object lValue, bool bIsRef)
        {
            if (lValue.GetType() == typeof(int?) || lValue.GetType() == typeof(int))
            {
                ResetValue(EnumPBValueType.eLONG_TYPE, bIsRef);
                m_objValue = lValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the boxed Int32, an int array, or null after SetNull, whichever is stored under
        /// eLONG_TYPE.
        /// </summary>
        public bool GetLong(ref object lValue)
        {
            bool ret = false;
            if (EnumPBValueType.eLONG_TYPE == m_nPBType)
            {
                lValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// int[] and int?[] map to a one-dimensional eLONG_TYPE array; GetPBType infers the same
        /// code from these types when SetValue is used instead.
        /// </summary>
        public void InitWithLongOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(int?[]) || arrayValue.GetType() == typeof(int[]))
            {
                ResetArray(EnumPBValueType.eLONG_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Only the eLONG_TYPE code is compared, so a scalar stored by InitWithLong is also
        /// returned here.
        /// </summary>
        public bool GetLongOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eLONG_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// int[,] or int?[,] become a two-dimensional eLONG_TYPE array with the counts the caller
        /// supplies.
        /// </summary>
        public void InitWithLongTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(int?[,]) || arrayValue.GetType() == typeof(int[,]))
            {
                ResetArray(EnumPBValueType.eLONG_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// On success, lRows and lCols come from m_lRows and m_lCols through GetArrayRows and
        /// GetArrayCols, before the array itself is written.
        /// </summary>
        public bool GetLongTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eLONG_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// eULONG_TYPE holds a 32-bit UInt32. No initializer accepts a boxed ulong; SetValue with a
        /// ulong goes through inference to eLONGLONG_TYPE instead.
        /// </summary>
        public void InitWithULong(object ulValue, bool bIsRef)
        {
            if (ulValue.GetType() == typeof(uint?) || ulValue.GetType() == typeof(uint))
            {
                ResetValue(EnumPBValueType.eULONG_TYPE, bIsRef);
                m_objValue = ulValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the stored object while the code is eULONG_TYPE.
        /// </summary>
        public bool GetULong(ref object ulValue)
        {
            bool ret = false;
            if (EnumPBValueType.eULONG_TYPE == m_nPBType)
            {
                ulValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// uint[] or uint?[] become a one-dimensional eULONG_TYPE array.
        /// </summary>
        public void InitWithULongOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(uint?[]) || arrayValue.GetType() == typeof(uint[]))
            {
                ResetArray(EnumPBValueType.eULONG_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Shares the eULONG_TYPE check with the scalar and two-dimensional getters.
        /// </summary>
        public bool GetULongOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eULONG_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// uint[,] or uint?[,] with caller-supplied row and column counts.
        /// </summary>
        public void InitWithULongTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(uint?[,]) || arrayValue.GetType() == typeof(uint[,]))
            {
                ResetArray(EnumPBValueType.eULONG_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }
        /// <summary>
        /// Returns the stored counts and array for eULONG_TYPE; on a mismatch it returns false and
        /// writes nothing.
        /// </summary>
        public bool GetULongTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eULONG_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Int64 maps to eLONGLONG_TYPE. SetValue with a boxed UInt64 also arrives at
        /// eLONGLONG_TYPE through GetPBType, but only when no code has been set.
        /// </summary>
        public void InitWithLongLong(object llValue, bool bIsRef)
        {
            if (llValue.GetType() == typeof(long?) || llValue.GetType() == typeof(long))
            {
                ResetValue(EnumPBValueType.eLONGLONG_TYPE, bIsRef);
                m_objValue = llValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the stored object while the code is eLONGLONG_TYPE, whether that is a scalar or
        /// an array.
        /// </summary>
        public bool GetLongLong(ref object llValue)
        {
            bool ret = false;
            if (EnumPBValueType.eLONGLONG_TYPE == m_nPBType)
            {
                llValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// long[] or long?[] become a one-dimensional eLONGLONG_TYPE array.
        /// </summary>
        public void InitWithLongLongOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(long?[]) || arrayValue.GetType() == typeof(long[]))
            {
                ResetArray(EnumPBValueType.eLONGLONG_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Succeeds for any eLONGLONG_TYPE value because the shape is not checked.
        /// </summary>
        public bool GetLongLongOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eLONGLONG_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// long[,] or long?[,] with caller-given counts, stored under eLONGLONG_TYPE.
        /// </summary>
        public void InitWithLongLongTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(long?[,]) || arrayValue.GetType() == typeof(long[,]))
            {
                ResetArray(EnumPBValueType.eLONGLONG_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Writes lRows, lCols and the array only when the code is eLONGLONG_TYPE.
        /// </summary>
        public bool GetLongLongTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eLONGLONG_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Accepts either a 32-bit or a 64-bit integer under the single code eHANDLE_TYPE, so the
        /// stored object may be an Int32 or an Int64. A caller reading it back can check which
        /// through GetCSType.
        /// </summary>
        public void InitWithLongPtr(object lValue, bool bIsRef)
        {
            if (lValue.GetType() == typeof(int?) ||
                lValue.GetType() == typeof(int) ||
                lValue.GetType() == typeof(long?) ||
                lValue.GetType() == typeof(long))
            {
                ResetValue(EnumPBValueType.eHANDLE_TYPE, bIsRef);
                m_objValue = lValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// GetPBType never infers eHANDLE_TYPE from a CLR type, since Int32 infers eLONG_TYPE and
        /// Int64 infers eLONGLONG_TYPE. This getter therefore succeeds only after one of the
        /// LongPtr initializers or SetPBType.
        /// </summary>
        public bool GetLongPtr(ref object lValue)
        {
            bool ret = false;
            if (EnumPBValueType.eHANDLE_TYPE == m_nPBType)
            {
                lValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Any of int[], int?[], long[] and long?[] is stored as a one-dimensional eHANDLE_TYPE
        /// array, so the element width can differ between values.
        /// </summary>
        public void InitWithLongPtrOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(int?[]) ||
                arrayValue.GetType() == typeof(int[]) ||
                arrayValue.GetType() == typeof(long?[]) ||
                arrayValue.GetType() == typeof(long[]))
            {
                ResetArray(EnumPBValueType.eHANDLE_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns whatever array or scalar is stored under eHANDLE_TYPE.
        /// </summary>
        public bool GetLongPtrOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eHANDLE_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Accepts int and long two-dimensional arrays, nullable or not, with the counts the caller
        /// provides.
        /// </summary>
        public void InitWithLongPtrTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(int?[,]) ||
                arrayValue.GetType() == typeof(int[,]) ||
                arrayValue.GetType() == typeof(long?[,]) ||
                arrayValue.GetType() == typeof(long[,]))
            {
                ResetArray(EnumPBValueType.eHANDLE_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the eHANDLE_TYPE array with its stored row and column counts.
        /// </summary>
        public bool GetLongPtrTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eHANDLE_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A boxed byte maps to eBYTE_TYPE. A byte[] is a different case, handled by
        /// InitWithByteOneDimensionalArray or, as one binary value, by InitWithBlob.
        /// </summary>
        public void InitWithByte(object bValue, bool bIsRef)
        {
            if (bValue.GetType() == typeof(byte?) || bValue.GetType() == typeof(byte))
            {
                ResetValue(EnumPBValueType.eBYTE_TYPE, bIsRef);
                m_objValue = bValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the stored object while the code is eBYTE_TYPE.
        /// </summary>
        public bool GetByte(ref object bValue)
        {
            bool ret = false;
            if (EnumPBValueType.eBYTE_TYPE == m_nPBType)
            {
                bValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Here a byte[] is a one-dimensional eBYTE_TYPE array. The same byte[] passed to
        /// InitWithBlob becomes a non-array eBINARY_TYPE value, so the initializer chosen decides
        /// how the bytes are labelled.
        /// </summary>
        public void InitWithByteOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(byte?[]) || arrayValue.GetType()==typeof(byte[]))
            {
                ResetArray(EnumPBValueType.eBYTE_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the byte array stored under eBYTE_TYPE.
        /// </summary>
        public bool GetByteOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eBYTE_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// byte[,] or byte?[,] are stored as a two-dimensional eBYTE_TYPE array; GetPBType infers
        /// eBYTE_TYPE for byte[,] as well.
        /// </summary>
        public void InitWithByteTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(byte?[,]) || arrayValue.GetType()==typeof(byte[,]))
            {
                ResetArray(EnumPBValueType.eBYTE_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Writes the stored counts and array for eBYTE_TYPE.
        /// </summary>
        public bool GetByteTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eBYTE_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A boxed bool maps to eBOOL_TYPE; integers such as 0 or 1 are rejected.
        /// </summary>
        public void InitWithBoolean(object bValue, bool bIsRef)
        {
            if (bValue.GetType() == typeof(bool?) || bValue.GetType() == typeof(bool))
            {
                ResetValue(EnumPBValueType.eBOOL_TYPE, bIsRef);
                m_objValue = bValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the stored object while the code is eBOOL_TYPE.
        /// </summary>
        public bool GetBoolean(ref object bValue)
        {
            bool ret = false;
            if (EnumPBValueType.eBOOL_TYPE == m_nPBType)
            {
                bValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// bool[] or bool?[] become a one-dimensional eBOOL_TYPE array.
        /// </summary>
        public void InitWithBooleanOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(bool?[]) || arrayValue.GetType()==typeof(bool[]))
            {
                ResetArray(EnumPBValueType.eBOOL_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns any value stored under eBOOL_TYPE.
        /// </summary>
        public bool GetBooleanOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eBOOL_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// bool[,] or bool?[,] with caller-given counts.
        /// </summary>
        public void InitWithBooleanTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(bool?[,]) || arrayValue.GetType()==typeof(bool[,]))
            {
                ResetArray(EnumPBValueType.eBOOL_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eBOOL_TYPE.
        /// </summary>
        public bool GetBooleanTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eBOOL_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Accepts a boxed char only; a one-character string is rejected and belongs in
        /// InitWithString.
        /// </summary>
        public void InitWithChar(object cValue, bool bIsRef)
        {
            if (cValue.GetType() == typeof(char?) || cValue.GetType() == typeof(char))
            {
                ResetValue(EnumPBValueType.eCHAR_TYPE, bIsRef);
                m_objValue = cValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the stored object while the code is eCHAR_TYPE.
        /// </summary>
        public bool GetChar(ref object cValue)
        {
            bool ret = false;
            if (EnumPBValueType.eCHAR_TYPE == m_nPBType)
            {
                cValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A char[] stays an eCHAR_TYPE array and is not turned into a string.
        /// </summary>
        public void InitWithCharOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(char?[]) || arrayValue.GetType()==typeof(char[]))
            {
                ResetArray(EnumPBValueType.eCHAR_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the char array, or any other eCHAR_TYPE value.
        /// </summary>
        public bool GetCharOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eCHAR_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// char[,] or char?[,] with caller-given counts.
        /// </summary>
        public void InitWithCharTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(char?[,]) || arrayValue.GetType()==typeof(char[,]))
            {
                ResetArray(EnumPBValueType.eCHAR_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eCHAR_TYPE.
        /// </summary>
        public bool GetCharTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eCHAR_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// string is the only accepted type here because it is a reference type with no nullable
        /// form. A null string cannot be passed, since GetType is called on the argument.
        /// </summary>
        public void InitWithString(object strValue, bool bIsRef)
        {
            if (strValue.GetType() == typeof(string))
            {
                ResetValue(EnumPBValueType.eSTRING_TYPE, bIsRef);
                m_objValue = strValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the stored object while the code is eSTRING_TYPE.
        /// </summary>
        public bool GetString(ref object strValue)
        {
            bool ret = false;
            if (EnumPBValueType.eSTRING_TYPE == m_nPBType)
            {
                strValue = m_objValue;
                ret = true;
            }
            return ret;
        }


        /// <summary>
        /// Accepts string[] only; an object[] holding strings is rejected because the exact array
        /// type is compared.
        /// </summary>
        public void InitWithStringOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(string[]))
            {
                ResetArray(EnumPBValueType.eSTRING_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the string array, or any other eSTRING_TYPE value.
        /// </summary>
        public bool GetStringOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eSTRING_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// string[,] with caller-given counts.
        /// </summary>
        public void InitWithStringTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(string[,]))
            {
                ResetArray(EnumPBValueType.eSTRING_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eSTRING_TYPE.
        /// </summary>
        public bool GetStringTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eSTRING_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// eFLOAT_TYPE holds a 32-bit float; a boxed double is rejected and belongs in
        /// InitWithDouble.
        /// </summary>
        public void InitWithReal(object fValue, bool bIsRef)
        {
            if (fValue.GetType() == typeof(float?) || fValue.GetType() == typeof(float))
            {
                ResetValue(EnumPBValueType.eFLOAT_TYPE, bIsRef);
                m_objValue = fValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }

        }

        /// <summary>
        /// Returns the stored object while the code is eFLOAT_TYPE.
        /// </summary>
        public bool GetReal(ref object fValue)
        {
            bool ret = false;
            if (EnumPBValueType.eFLOAT_TYPE == m_nPBType)
            {
                fValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// float[] or float?[] become a one-dimensional eFLOAT_TYPE array.
        /// </summary>
        public void InitWithRealOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(float?[]) || arrayValue.GetType()==typeof(float[]))
            {
                ResetArray(EnumPBValueType.eFLOAT_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns any value stored under eFLOAT_TYPE.
        /// </summary>
        public bool GetRealOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eFLOAT_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// float[,] or float?[,] with caller-given counts.
        /// </summary>
        public void InitWithRealTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(float?[,]) || arrayValue.GetType()==typeof(float[,]))
            {
                ResetArray(EnumPBValueType.eFLOAT_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eFLOAT_TYPE.
        /// </summary>
        public bool GetRealTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eFLOAT_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A boxed double maps to eDOUBLE_TYPE; a float is not widened and is rejected.
        /// </summary>
        public void InitWithDouble(object dValue, bool bIsRef)
        {
            if (dValue.GetType() == typeof(double?) || dValue.GetType() == typeof(double))
            {
                ResetValue(EnumPBValueType.eDOUBLE_TYPE, bIsRef);
                m_objValue = dValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }

        }

        /// <summary>
        /// The stored value is handed back as it is, so the caller receives a boxed double, null or
        /// an array.
        /// </summary>
        public bool GetDouble(ref object dValue)
        {
            bool ret = false;
            if (EnumPBValueType.eDOUBLE_TYPE == m_nPBType)
            {
                dValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// double[] or double?[] become a one-dimensional eDOUBLE_TYPE array.
        /// </summary>
        public void InitWithDoubleOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(double?[]) || arrayValue.GetType()==typeof(double[]))
            {
                ResetArray(EnumPBValueType.eDOUBLE_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns any value stored under eDOUBLE_TYPE.
        /// </summary>
        public bool GetDoubleOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eDOUBLE_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// double[,] or double?[,] with caller-given counts.
        /// </summary>
        public void InitWithDoubleTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(double?[,]) || arrayValue.GetType()==typeof(double[,]))
            {
                ResetArray(EnumPBValueType.eDOUBLE_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eDOUBLE_TYPE.
        /// </summary>
        public bool GetDoubleTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eDOUBLE_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A boxed decimal maps to eDEC_TYPE; a double holding the same number is rejected.
        /// </summary>
        public void InitWithDecimal(object dValue, bool bIsRef)
        {
            if (dValue.GetType() == typeof(decimal?) || dValue.GetType() == typeof(decimal))
            {
                ResetValue(EnumPBValueType.eDEC_TYPE, bIsRef);
                m_objValue = dValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }

        }
        /// <summary>
        /// Returns the stored object while the code is eDEC_TYPE.
        /// </summary>
        public bool GetDecimal(ref object dValue)
        {
            bool ret = false;
            if (EnumPBValueType.eDEC_TYPE == m_nPBType)
            {
                dValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// decimal[] or decimal?[] become a one-dimensional eDEC_TYPE array.
        /// </summary>
        public void InitWithDecimalOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(decimal?[]) || arrayValue.GetType()==typeof(decimal[]))
            {
                ResetArray(EnumPBValueType.eDEC_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns any value stored under eDEC_TYPE.
        /// </summary>
        public bool GetDecimalOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eDEC_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// decimal[,] or decimal?[,] with caller-given counts.
        /// </summary>
        public void InitWithDecimalTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(decimal?[,]) || arrayValue.GetType()==typeof(decimal[,]))
            {
                ResetArray(EnumPBValueType.eDEC_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eDEC_TYPE.
        /// </summary>
        public bool GetDecimalTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eDEC_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// InitWithDate, InitWithTime and InitWithDateTime all accept the same DateTime input. Only
        /// the initializer chosen separates eDATE_TYPE, eTIME_TYPE and eDATETIME_TYPE, and the
        /// stored DateTime is kept whole; no date or time part is stripped.
        /// </summary>
        public void InitWithDate(object strDate, bool bIsRef)
        {
            if (strDate.GetType() == typeof(DateTime) || strDate.GetType()==typeof(DateTime?))
            {
                ResetValue(EnumPBValueType.eDATE_TYPE, bIsRef);
                m_objValue = strDate;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns true only for eDATE_TYPE, so a DateTime stored through InitWithDateTime or
        /// InitWithTime is not returned here.
        /// </summary>
        public bool GetDate(ref object strDate)
        {
            bool ret = false;
            if (EnumPBValueType.eDATE_TYPE == m_nPBType)
            {
                strDate = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// DateTime[] or DateTime?[] become a one-dimensional eDATE_TYPE array.
        /// </summary>
        public void InitWithDateOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(DateTime[]) || arrayValue.GetType()==typeof(DateTime?[]))
            {
                ResetArray(EnumPBValueType.eDATE_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
            }
        }

        /// <summary>
        /// Returns any value stored under eDATE_TYPE.
        /// </summary>
        public bool GetDateOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eDATE_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// DateTime[,] or DateTime?[,] with caller-given counts, stored under eDATE_TYPE.
        /// </summary>
        public void InitWithDateTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(DateTime[,]) || arrayValue.GetType()==typeof(DateTime?[,]))
            {
                ResetArray(EnumPBValueType.eDATE_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eDATE_TYPE.
        /// </summary>
        public bool GetDateTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eDATE_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Stores the DateTime under eTIME_TYPE; GetPBTypeString still reports it as datetime.
        /// </summary>
        public void InitWithTime(object strTime, bool bIsRef)
        {
            if (strTime.GetType() == typeof(DateTime) || strTime.GetType()==typeof(DateTime?))
            {
                ResetValue(EnumPBValueType.eTIME_TYPE, bIsRef);
                m_objValue = strTime;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns true only for eTIME_TYPE.
        /// </summary>
        public bool GetTime(ref object strTime)
        {
            bool ret = false;
            if (EnumPBValueType.eTIME_TYPE == m_nPBType)
            {
                strTime = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// DateTime[] or DateTime?[] become a one-dimensional eTIME_TYPE array.
        /// </summary>
        public void InitWithTimeOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(DateTime[]) || arrayValue.GetType() == typeof(DateTime?[]))
            {
                ResetArray(EnumPBValueType.eTIME_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns any value stored under eTIME_TYPE.
        /// </summary>
        public bool GetTimeOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eTIME_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// DateTime[,] or DateTime?[,] with caller-given counts, stored under eTIME_TYPE.
        /// </summary>
        public void InitWithTimeTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(DateTime[,]) || arrayValue.GetType()==typeof(DateTime?[,]))
            {
                ResetArray(EnumPBValueType.eTIME_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eTIME_TYPE.
        /// </summary>
        public bool GetTimeTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eTIME_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// When no code is set, GetPBType infers eDATETIME_TYPE for any DateTime, so SetValue with
        /// a DateTime reaches the same code this initializer sets explicitly.
        /// </summary>
        public void InitWithDateTime(object strDateTime, bool bIsRef)
        {
            if (strDateTime.GetType() == typeof(DateTime) || strDateTime.GetType() == typeof(DateTime?))
            {
                ResetValue(EnumPBValueType.eDATETIME_TYPE, bIsRef);
                m_objValue = strDateTime;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns true only for eDATETIME_TYPE.
        /// </summary>
        public bool GetDateTime(ref object strDateTime)
        {
            bool ret = false;
            if (EnumPBValueType.eDATETIME_TYPE == m_nPBType)
            {
                strDateTime = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// DateTime[] or DateTime?[] become a one-dimensional eDATETIME_TYPE array.
        /// </summary>
        public void InitWithDateTimeOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(DateTime[]) || arrayValue.GetType()==typeof(DateTime?[]))
            {
                ResetArray(EnumPBValueType.eDATETIME_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns any value stored under eDATETIME_TYPE.
        /// </summary>
        public bool GetDateTimeOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eDATETIME_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// DateTime[,] or DateTime?[,] with caller-given counts, stored under eDATETIME_TYPE.
        /// </summary>
        public void InitWithDateTimeTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(DateTime[,]) || arrayValue.GetType()==typeof(DateTime?[,]))
            {
                ResetArray(EnumPBValueType.eDATETIME_TYPE, bIsRef, EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY, lRows, lCols);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the counts and array stored under eDATETIME_TYPE.
        /// </summary>
        public bool GetDateTimeTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            bool ret = false;
            if (EnumPBValueType.eDATETIME_TYPE == m_nPBType)
            {
                lRows = GetArrayRows();
                lCols = GetArrayCols();
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// A whole byte[] (or byte?[]) is stored as one non-array eBINARY_TYPE value. ResetValue
        /// clears the array flag, so GetPBTypeString gives blob with no -ar suffix.
        /// </summary>
        public void InitWithBlob(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(byte?[]) || arrayValue.GetType()==typeof(byte[]))
            {
                ResetValue(EnumPBValueType.eBINARY_TYPE, bIsRef);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the byte array for eBINARY_TYPE. Because only the code is checked, it also
        /// returns a byte[][] stored by InitWithBlobOneDimensionalArray.
        /// </summary>
        public bool GetBlob(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eBINARY_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// byte[][] (or byte?[][]) is a one-dimensional array of blobs. When no code has been set,
        /// GetPBType reaches the same eBINARY_TYPE for byte[][] through IsArrayArray.
        /// </summary>
        public void InitWithBlobOneDimensionalArray(object arrayValue, bool bIsRef)
        {
            if (arrayValue.GetType() == typeof(byte?[][]) || arrayValue.GetType()==typeof(byte[][]))
            {
                ResetArray(EnumPBValueType.eBINARY_TYPE, bIsRef, EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY);
                m_objValue = arrayValue;
                if (m_objValue != null)
                {
                    m_tCSType = m_objValue.GetType();
                }
            }
        }

        /// <summary>
        /// Returns the jagged array, or any other eBINARY_TYPE value.
        /// </summary>
        public bool GetBlobOneDimensionalArray(ref object arrayValue)
        {
            bool ret = false;
            if (EnumPBValueType.eBINARY_TYPE == m_nPBType)
            {
                arrayValue = m_objValue;
                ret = true;
            }
            return ret;
        }

        public void InitWithBlobTwoDimensionalArray(object arrayValue, uint lRows, uint lCols, bool bIsRef)
        {

        }

        public bool GetBlobTwoDimensionalArray(ref object arrayValue, ref uint lRows, ref uint lCols)
        {
            return false;
        }

        /// <summary>
        /// Stores any object, and for a non-null value passes its runtime type to SetCSType. That
        /// call infers the code only if none is set and refreshes the array flag and shape.
        /// m_objValue is assigned first so that SetArrayDimensional can read two-dimensional
        /// lengths from it. Example: with the code at eNO_TYPE, SetValue(new int[3,4]) gives
        /// eLONG_TYPE, a two-dimensional array, 3 rows and 4 columns.
        /// </summary>
        public void SetValue(object objValue)
        {
            m_objValue = objValue;
            // A null value skips the type update, so the earlier CLR type, code and shape stay as
            // they were.
            if (m_objValue != null)
            {
                SetCSType(m_objValue.GetType());
            }

        }

        /// <summary>
        /// With a reader attached, the reader's value replaces the cached one on every call, and
        /// the same object is also seen by later GetArrayCount and SetValue-free reads.
        /// </summary>
        public object? GetValue()
        {
            if (_paramterReader != null)
            {
                m_objValue = _paramterReader.GetValue();
            }

            return m_objValue;
        }

        /// <summary>
        /// An explicit code always wins. Inference from the CLR type happens only while the code is
        /// eNO_TYPE, and this method does not store the result; SetCSType does that.
        /// </summary>
        public EnumPBValueType GetPBType()
        {
            if (EnumPBValueType.eNO_TYPE != m_nPBType)
            {
                return m_nPBType;
            }

            // GetElementType strips array layers and Nullable, so short?[,] resolves to Int16 and
            // infers eINT_TYPE.
            System.Type? type = GetElementType();
            if (null != type)
            {
                // Enums are treated as 32-bit integers whatever their underlying type.
                if (type.IsEnum)
                {
                    return EnumPBValueType.eLONG_TYPE;
                }

                // Type.Name carries no namespace, for example Int32 for System.Int32, and that
                // short form is what these literals compare against.
                string typeName = type.Name;

                if (typeName.Equals("DateTime"))
                {
                    return EnumPBValueType.eDATETIME_TYPE;
                }

                // A byte element needs an extra test: a jagged byte[][] is an array of blobs and
                // infers eBINARY_TYPE, while a single byte, a byte[] or a byte[,] infers
                // eBYTE_TYPE.
                if (typeName.Equals("Byte"))
                {
                    if (m_tCSType!.IsArray)
                    {
                        // Example: byte[][] has Name Byte[][] and rank 1, so it returns
                        // eBINARY_TYPE; byte[] fails IsArrayArray and falls through to eBYTE_TYPE.
                        if (IsArrayArray() && m_tCSType!.GetArrayRank() == 1)
                        {
                            return EnumPBValueType.eBINARY_TYPE;
                        }
                        return EnumPBValueType.eBYTE_TYPE;
                    }

                    return EnumPBValueType.eBYTE_TYPE;
                }

                if (typeName.Equals("Char"))
                {
                    return EnumPBValueType.eCHAR_TYPE;
                }
                // Integer widths map to codes by size: Int16 to eINT_TYPE, Int32 to eLONG_TYPE and
                // Int64 to eLONGLONG_TYPE, with the unsigned forms alongside.
                if (typeName.Equals("Int16"))
                {
                    return EnumPBValueType.eINT_TYPE;
                }
                else if (typeName.Equals("UInt16"))
                {
                    return EnumPBValueType.eUINT_TYPE;
                }
                else if (typeName.Equals("Int32"))
                {
                    return EnumPBValueType.eLONG_TYPE;
                }
                else if (typeName.Equals("UInt32"))
                {
                    return EnumPBValueType.eULONG_TYPE;
                }
                else if (typeName.Equals("Int64"))
                {
                    return EnumPBValueType.eLONGLONG_TYPE;
                }
                else if (typeName.Equals("UInt64"))
                {
                    // UInt64 has no code of its own here and shares eLONGLONG_TYPE with Int64.
                    return EnumPBValueType.eLONGLONG_TYPE;
                }
                else if (typeName.Equals("Single"))
                {
                    return EnumPBValueType.eFLOAT_TYPE;
                }
                else if (typeName.Equals("Double"))
                {
                    return EnumPBValueType.eDOUBLE_TYPE;
                }
                else if (typeName.Equals("Decimal"))
                {
                    return EnumPBValueType.eDEC_TYPE;
                }
                else if (typeName.Equals("String"))
                {
                    return EnumPBValueType.eSTRING_TYPE;
                }
                else if (typeName.Equals("Boolean"))
                {
                    return EnumPBValueType.eBOOL_TYPE;
                }

            }
            // Reached for a missing CLR type or for any element type not listed above, such as
            // Guid, object or a generic like List<int>.
            return EnumPBValueType.eNO_TYPE;
        }


        /// <summary>
        /// Overrides the code directly without touching the CLR type or the array shape; typed
        /// getters then check against the new code.
        /// </summary>
        public void SetPBType(EnumPBValueType eType)
        {
            m_nPBType = eType;
        }

        /// <summary>
        /// Converts an integer code through ValueConvert.TryConvert; if the conversion fails, the
        /// current code is kept.
        /// </summary>
        public void SetPBType(int iType)
        {
            if (ValueConvert.TryConvert<EnumPBValueType>(iType, out var value))
            {
                m_nPBType = value;
            }
        }

        /// <summary>
        /// Builds the type label from GetPBType, so it also works for values set through SetValue.
        /// The date, time and datetime codes all give datetime. Example: SetValue(new int[2]) with
        /// no code set yields long-ar1, and InitWithIntTwoDimensionalArray yields int-ar2.
        /// </summary>
        public void GetPBTypeString(ref string strType)
        {
            switch (GetPBType())
            {
                case EnumPBValueType.eINT_TYPE:
                    strType = "int";
                    break;
                case EnumPBValueType.eUINT_TYPE:
                    strType = "uint";
                    break;
                case EnumPBValueType.eLONG_TYPE:
                    strType = "long";
                    break;
                case EnumPBValueType.eULONG_TYPE:
                    strType = "ulong";
                    break;
                case EnumPBValueType.eLONGLONG_TYPE:
                    strType = "longlong";
                    break;
                case EnumPBValueType.eHANDLE_TYPE:
                    strType = "longptr";
                    break;
                case EnumPBValueType.eBYTE_TYPE:
                    strType = "byte";
                    break;
                case EnumPBValueType.eBOOL_TYPE:
                    strType = "boolean";
                    break;
                case EnumPBValueType.eCHAR_TYPE:
                    strType = "char";
                    break;
                case EnumPBValueType.eSTRING_TYPE:
                    strType = "string";
                    break;
                case EnumPBValueType.eFLOAT_TYPE:
                    strType = "real";
                    break;
                case EnumPBValueType.eDOUBLE_TYPE:
                    strType = "double";
                    break;
                case EnumPBValueType.eDEC_TYPE:
                    strType = "decimal";
                    break;
                case EnumPBValueType.eDATE_TYPE:
                    strType = "datetime";
                    break;
                case EnumPBValueType.eTIME_TYPE:
                    strType = "datetime";
                    break;
                case EnumPBValueType.eDATETIME_TYPE:
                    strType = "datetime";
                    break;
                case EnumPBValueType.eBINARY_TYPE:
                    strType = "blob";
                    break;
                default:
                    strType = "none";
                    break;
            }

            // The suffix depends on m_bIsArray and the stored shape; any shape other than
            // eONE_DIMENSIONAL_ARRAY is labelled -ar2.
            if (m_bIsArray)
            {
                if (m_nArrayDimensional == EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY)
                {
                    strType = strType + "-ar1";
                }
                else
                {
                    strType = strType + "-ar2";
                }
            }
        }

        public bool IsRef()
        {
            return m_bIsRef;
        }

        /// <summary>
        /// Changes only the flag; the code, value and shape stay as they are.
        /// </summary>
        public void SetRef(bool bIsRef)
        {
            m_bIsRef = bIsRef;
        }

        /// <summary>
        /// Refreshes from the reader first, then treats both a C# null and DBNull.Value as null, so
        /// database nulls that come through a reader count as null.
        /// </summary>
        public bool IsNull()
        {
            if(_paramterReader!=null)
            {
                m_objValue = _paramterReader.GetValue();
            }

            if (m_objValue == null || DBNull.Value == m_objValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears only the stored object. The code, CLR type and array shape remain, so typed
        /// getters still return true and hand back null.
        /// </summary>
        public void SetNull()
        {
            m_objValue = null;
        }

        /// <summary>
        /// Order matters: m_tCSType is set first because both GetPBType and SetArrayDimensional
        /// read it. The code is replaced only while it is eNO_TYPE, because GetPBType returns an
        /// existing code unchanged.
        /// </summary>
        public void SetCSType(System.Type tType)
        {
            m_tCSType = tType;
            m_nPBType = GetPBType();
            SetArrayDimensional();
        }

        /// <summary>
        /// With a reader attached, this refreshes both the CLR type and the value from it, but it
        /// does not recompute the code or the array shape. Those still come from the last SetCSType
        /// or initializer.
        /// </summary>
        public System.Type? GetCSType()
        {
            if (_paramterReader != null)
            {
                m_tCSType = _paramterReader.GetValueType();
                m_objValue = _paramterReader.GetValue();
            }

            return m_tCSType;
        }

        public bool IsArray()
        {
            return m_bIsArray;
        }

        /// <summary>
        /// Sets only the flag; the shape and counts are untouched.
        /// </summary>
        public void SetArray(bool bArray)
        {
            m_bIsArray = bArray;
        }

        /// <summary>
        /// Counts every element across all dimensions through Array.Length: 12 for a 3x4 array, and
        /// 0 for null or a non-array. For byte[][] it counts the inner arrays, not their bytes.
        /// </summary>
        public int GetArrayCount()
        {
            int nCnt = 0;
            if (m_objValue != null)
            {
                if (m_objValue.GetType().IsArray)
                {
                    nCnt = ((Array)m_objValue).Length;
                }
            }
            return nCnt;
        }

        public EnumArrayDimensional GetArrayDimensional()
        {
            return m_nArrayDimensional;
        }

        /// <summary>
        /// Sets the shape without changing m_bIsArray or the row and column counts.
        /// </summary>
        public void SetArrayDimensional(EnumArrayDimensional eDimensional)
        {
            m_nArrayDimensional = eDimensional;
        }

        public bool IsOneDimensionalArray()
        {
            if (m_nArrayDimensional == EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY)
            {
                return true;
            }
            return false;
        }

        public bool IsTwoDimensionalArray()
        {
            if (m_nArrayDimensional == EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the stored count rather than a fresh reading of the array; it is 0 unless a
        /// two-dimensional initializer or SetArrayDimensional has set it.
        /// </summary>
        public uint GetArrayRows()
        {
            return m_lRows;
        }

        public uint GetArrayCols()
        {
            return m_lCols;
        }

        /// <summary>
        /// Detects jagged arrays by searching the CLR type's Name for [][] or [][,]; for example,
        /// Byte[][] matches, while Byte[] and Byte[,] do not. m_tCSType must be set, otherwise the
        /// call throws NullReferenceException.
        /// </summary>
        public bool IsArrayArray()
        {
            string sValueType = m_tCSType!.Name;
            if (sValueType.IndexOf("[][]", 0) >= 0 || sValueType.IndexOf("[][,]", 0) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Internal hook that makes GetName, GetValue, IsNull and GetCSType read from the given
        /// reader; nothing in this class detaches it again.
        /// </summary>
        internal void SetParameterReader(IParameterReader parameterReader)
        {
            _paramterReader = parameterReader;
        }

        /// <summary>
        /// Prepares a scalar: it sets the code and flag, clears the array flag and shape, and
        /// zeroes the counts before the caller stores the value.
        /// </summary>
        private void ResetValue(EnumPBValueType nDataType, bool bIsRef)
        {
            m_nPBType = nDataType;
            m_bIsRef = bIsRef;
            m_nArrayDimensional = EnumArrayDimensional.eNONE_DIMENSIONAL_ARRAY;
            m_lRows = 0;
            m_lCols = 0;
            m_bIsArray = false;
        }

        /// <summary>
        /// Prepares an array: it sets the code, flag, shape and counts. One-dimensional callers
        /// omit the counts, so they default to 0.
        /// </summary>
        private void ResetArray(EnumPBValueType nDataType, bool bIsRef, EnumArrayDimensional nArrayDimensional, uint lRows = 0, uint lCols = 0)
        {
            m_nPBType = nDataType;
            m_bIsRef = bIsRef;
            m_nArrayDimensional = nArrayDimensional;
            m_lRows = lRows;
            m_lCols = lCols;
            m_bIsArray = true;
        }

        /// <summary>
        /// Peels array and other element layers down to the innermost type, then unwraps Nullable.
        /// Example: int?[][] goes to int?[], then Nullable&lt;Int32&gt;, then Int32. Returns null
        /// when no CLR type has been recorded.
        /// </summary>
        private System.Type? GetElementType()
        {
            System.Type? type = m_tCSType;
            if (null != type)
            {
                while (type.HasElementType)
                {
                    type = type.GetElementType();
                }

                if (type!.IsGenericType)
                {
                    // Generic type names carry an arity suffix, so Nullable<T> has the Name
                    // Nullable`1. Other generics are left as they are and end up as eNO_TYPE.
                    if (type.Name.IndexOf("Nullable`1") >= 0)
                    {
                        type = type.GetGenericArguments()[0];
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Refreshes m_bIsArray from the CLR type. For rank 1 it sets the one-dimensional shape;
        /// for rank 2 it also reads the row and column counts from the stored array. Non-array
        /// types and arrays of rank 3 or more leave the shape and counts as they were.
        /// </summary>
        private void SetArrayDimensional()
        {
            if (null == m_tCSType)
            {
                return;
            }

            System.Type type = m_tCSType;
            m_bIsArray = type.IsArray;
            if (type.IsArray)
            {
                if (1 == type.GetArrayRank())
                {
                    m_nArrayDimensional = EnumArrayDimensional.eONE_DIMENSIONAL_ARRAY;
                }
                else if (2 == type.GetArrayRank())
                {
                    m_nArrayDimensional = EnumArrayDimensional.eTWO_DIMENSIONAL_ARRAY;
                    // Precondition: when the type has rank 2, m_objValue must be null or an Array,
                    // otherwise the cast throws InvalidCastException. SetValue meets this by
                    // storing the value before it calls SetCSType.
                    System.Array arr = (System.Array)m_objValue!;
                    if (arr != null)
                    {
                        // Example: new string[3,4] gives 3 rows from dimension 0 and 4 columns
                        // from dimension 1.
                        m_lRows = (uint)arr.GetLength(0);
                        m_lCols = (uint)arr.GetLength(1);
                    }
                }
            }

        }

    }
}
