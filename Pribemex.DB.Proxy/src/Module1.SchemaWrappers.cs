/*
 * Bridges native-layout reader and schema objects to managed Pribemex.DB.Base interfaces, each
 * held through a GCHandle whose value is stored as a 32-bit int in the object's memory. The
 * C-prefixed methods take the object pointer and step 4 bytes in to its handle slot. They check
 * through the matching Value accessor that the handle's target is not null, then call the
 * interface through the Target accessor and pass its result back; with no target they return -1 or
 * false. Init methods allocate a handle into a slot, Set methods retarget an existing one, and
 * Free methods release it and zero the slot, so a slot must be initialised before any Set or
 * wrapper call and must not be read after Free. Strings arrive as null-terminated UTF-16 pointers,
 * and GetBytes copies bytes into a native buffer that the reader keeps until its next GetBytes
 * call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Pribemex.DB.Base;

internal partial class Module1
{
    /// <summary>
    /// Both delete overloads have no managed body; the Unmanaged flag means their implementation is
    /// native, and PreserveSig keeps the signature exactly as declared.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    unsafe internal static extern void delete(void *p0, uint p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [System.Security.SuppressUnmanagedCodeSecurity()]
    unsafe internal static extern void delete(void *p0);

    /// <summary>
    /// Returns 0 and writes the column value through pValue when the managed reader reports
    /// success; otherwise it returns -1 and leaves *pValue untouched, so callers must check the
    /// status before reading the output.
    /// </summary>
    unsafe internal static int CDataReader_GetInt(Pribemex.DB.Proxy.CDataReader *r, int iIndex, int *pValue)
    {
        // The handle slot sits 4 bytes past the start of the object, and every handle accessor
        // below reads its first 32 bits as the GCHandle value.
        Pribemex.DB.Proxy.CDataReader *self = (Pribemex.DB.Proxy.CDataReader *)((nint)r + 4);
        // A null target means no reader is attached, so the method falls through to -1 without
        // calling into managed code.
        if (DataReaderValue((kt *)self) != null)
        {
            int local_val = 0;
            // The reader's own status is passed through only as success or failure: any non-zero
            // result from GetInt becomes -1 here.
            if (DataReaderTarget((kt *)self).GetInt(iIndex, out local_val) == 0)
            {
                *pValue = local_val;
                return 0;
            }
        }

        // -1 covers both "no reader attached" and "reader reported failure"; the two cases cannot
        // be told apart from the return value.
        return -1;
    }

    /// <summary>
    /// Same pattern as CDataReader_GetInt, with a 64-bit output; *pValue is written only on a 0
    /// return.
    /// </summary>
    unsafe internal static int CDataReader_GetLong(Pribemex.DB.Proxy.CDataReader *r, int iIndex, long *pValue)
    {
        Pribemex.DB.Proxy.CDataReader *self = (Pribemex.DB.Proxy.CDataReader *)((nint)r + 4);
        if (DataReaderValue((kt *)self) != null)
        {
            long local_val = 0;
            if (DataReaderTarget((kt *)self).GetLong(iIndex, out local_val) == 0)
            {
                *pValue = local_val;
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same pattern for a double output; on failure the caller's buffer keeps whatever value it
    /// held before.
    /// </summary>
    unsafe internal static int CDataReader_GetDouble(Pribemex.DB.Proxy.CDataReader *r, int iIndex, double *pValue)
    {
        Pribemex.DB.Proxy.CDataReader *self = (Pribemex.DB.Proxy.CDataReader *)((nint)r + 4);
        if (DataReaderValue((kt *)self) != null)
        {
            double local_val = 0;
            if (DataReaderTarget((kt *)self).GetDouble(iIndex, out local_val) == 0)
            {
                *pValue = local_val;
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// Same pattern for a 32-bit float output.
    /// </summary>
    unsafe internal static int CDataReader_GetFloat(Pribemex.DB.Proxy.CDataReader *r, int iIndex, float *pValue)
    {
        Pribemex.DB.Proxy.CDataReader *self = (Pribemex.DB.Proxy.CDataReader *)((nint)r + 4);
        if (DataReaderValue((kt *)self) != null)
        {
            float local_val = 0;
            if (DataReaderTarget((kt *)self).GetFloat(iIndex, out local_val) == 0)
            {
                *pValue = local_val;
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// A C# char is one 16-bit UTF-16 code unit, so *pValue receives two bytes, not a single-byte
    /// character.
    /// </summary>
    unsafe internal static int CDataReader_GetChar(Pribemex.DB.Proxy.CDataReader *r, int iIndex, char *pValue)
    {
        Pribemex.DB.Proxy.CDataReader *self = (Pribemex.DB.Proxy.CDataReader *)((nint)r + 4);
        if (DataReaderValue((kt *)self) != null)
        {
            char local_val = '\0';
            if (DataReaderTarget((kt *)self).GetChar(iIndex, out local_val) == 0)
            {
                *pValue = local_val;
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// A C# bool occupies one byte, so exactly one byte is written through pValue on success.
    /// </summary>
    unsafe internal static int CDataReader_GetBool(Pribemex.DB.Proxy.CDataReader *r, int iIndex, bool *pValue)
    {
        Pribemex.DB.Proxy.CDataReader *self = (Pribemex.DB.Proxy.CDataReader *)((nint)r + 4);
        if (DataReaderValue((kt *)self) != null)
        {
            bool local_val = false;
            if (DataReaderTarget((kt *)self).GetBool(iIndex, out local_val) == 0)
            {
                *pValue = local_val;
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// Hands the column's bytes to native code as a buffer owned by the reader object. For example,
    /// if GetBytes yields a 10-byte array, 10 bytes are allocated through dfi, the pointer is
    /// recorded at offset 84, the array is copied in, *ppBuffer receives that pointer, *iReadLength
    /// becomes 10, and the method returns 0.
    /// </summary>
    unsafe internal static int CDataReader_GetBytes(Pribemex.DB.Proxy.CDataReader *r, int iIndex, byte **ppBuffer, int *iReadLength)
    {
        byte[]? local_buf = null;
        if (DataReaderValue((kt *)((nint)r + 4)) != null)
        {
            // ppBuffer is checked only after a reader is confirmed; iReadLength is not checked and
            // is dereferenced whenever bytes are returned.
            if (ppBuffer == null)
            {
                return -1;
            }
            void *local_buffer;
            int local_byte_count;
            // Offset 84 holds the buffer handed out by the previous call. It is passed to dfh and
            // zeroed before the new read, so any pointer from an earlier call stops being usable
            // as soon as GetBytes runs again, even if this call then fails.
            uint nOldByteCount = (uint)(*(int *)((nint)r + 84));
            if (nOldByteCount != 0)
            {
                dfh((void *)nOldByteCount);
                *(int *)((nint)r + 84) = 0;
            }
            // The out array is reset so a failed read cannot leave an array from an earlier pass
            // in local_buf.
            local_buf = null;
            if (DataReaderTarget((kt *)((nint)r + 4)).GetBytes(iIndex, out local_buf) == 0)
            {
                if (local_buf != null)
                {
                    local_byte_count = local_buf.Length;
                    // For a null or empty array the method still returns 0 but writes neither
                    // *ppBuffer nor *iReadLength. Because offset 84 was already zeroed, callers
                    // should initialise both outputs beforehand.
                    if (local_byte_count > 0)
                    {
                        // The allocated pointer is stored in offset 84 before it is handed out, so
                        // the next GetBytes call can release it.
                        local_buffer = dfi((uint)local_byte_count);
                        *(int *)((nint)r + 84) = (int)local_buffer;
                        nint local_ptr = (nint)local_buffer;
                        // Marshal.Copy copies the whole managed array into the native block, which
                        // is exactly local_byte_count bytes long.
                        Marshal.Copy(local_buf, 0, local_ptr, local_buf.Length);
                        *(int *)ppBuffer = *(int *)((nint)r + 84);
                        *iReadLength = local_buf.Length;
                    }
                }
                // Success here means the reader returned 0, whether or not any bytes were
                // produced.
                return 0;
            }
        }

        return -1;
    }

    /// <summary>
    /// Allocates a normal (non-pinned) GCHandle that keeps the column schema object alive, and
    /// stores its value as a 32-bit int in the first field of r; the handle stays alive until
    /// something frees it.
    /// </summary>
    unsafe internal static kq *InitColumnSchemaHandle(kq *r, Pribemex.DB.Base.IColumnSchema t)
    {
        IntPtr intptr2 = (IntPtr)GCHandle.Alloc(t);
        *(int *)r = (int)intptr2.ToPointer();
        return r;
    }

    /// <summary>
    /// Recovers the managed reader from the 32-bit handle value at r. Converting a zero value to
    /// GCHandle throws, so the slot must hold a live handle.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.IDataReader DataReaderTarget(kt *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.IDataReader)Item2.Target;
    }

    /// <summary>
    /// Reads the same handle slot as DataReaderTarget; the wrappers use it only to test whether the
    /// target is null before calling through DataReaderTarget.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.IDataReader DataReaderValue(kt *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.IDataReader)Item2.Target;
    }

    /// <summary>
    /// Retargets the existing handle instead of allocating a new one, so the slot must already hold
    /// an allocated handle. Passing null makes every reader wrapper return -1 until a reader is set
    /// again.
    /// </summary>
    [System.Security.SecurityCritical()] [System.Diagnostics.DebuggerStepThrough()] unsafe internal static kt *SetDataReader(
        kt *r, Pribemex.DB.Base.IDataReader t)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Target = t;
        return r;
    }

    /// <summary>
    /// Placement delete that matches the placement new below; it releases nothing, because
    /// placement construction does not allocate.
    /// </summary>
    unsafe internal static void delete(void *A_0, void *A_1, ak.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Placement new returns the caller's storage address unchanged; the object is built in memory
    /// the caller already owns.
    /// </summary>
    unsafe internal static void *@new(uint __unnamed000, void *_Where, ak.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Passes the primary key's column count straight through, or returns -1 when no schema is
    /// attached.
    /// </summary>
    unsafe internal static int CPrimaryKeySchema_GetColumnCount(Pribemex.DB.Proxy.CPrimaryKeySchema *r)
    {
        Pribemex.DB.Proxy.CPrimaryKeySchema *self = (Pribemex.DB.Proxy.CPrimaryKeySchema *)((nint)r + 4);
        if (PrimaryKeySchemaValue((lf *)self) != null)
        {
            return PrimaryKeySchemaTarget((lf *)self).GetColumnCount();
        }

        return -1;
    }

    /// <summary>
    /// iColumnIndex is passed through unchecked, so range handling is up to the managed schema.
    /// </summary>
    unsafe internal static int CPrimaryKeySchema_GetColumnSequence(Pribemex.DB.Proxy.CPrimaryKeySchema *r, int iColumnIndex)
    {
        Pribemex.DB.Proxy.CPrimaryKeySchema *self = (Pribemex.DB.Proxy.CPrimaryKeySchema *)((nint)r + 4);
        if (PrimaryKeySchemaValue((lf *)self) != null)
        {
            return PrimaryKeySchemaTarget((lf *)self).GetColumnSequence(iColumnIndex);
        }

        return -1;
    }

    /// <summary>
    /// The U1 marshalling returns a one-byte bool to native code; false is also the result when no
    /// schema is attached.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)] unsafe internal static bool CPrimaryKeySchema_GetClustered(Pribemex.DB.Proxy.CPrimaryKeySchema *r)
    {
        Pribemex.DB.Proxy.CPrimaryKeySchema *self = (Pribemex.DB.Proxy.CPrimaryKeySchema *)((nint)r + 4);
        if (PrimaryKeySchemaValue((lf *)self) != null)
        {
            return PrimaryKeySchemaTarget((lf *)self).GetClustered();
        }

        return false;
    }

    /// <summary>
    /// Recovers the managed primary-key schema from the handle value stored in the slot's first 32
    /// bits.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.IPrimaryKeySchema PrimaryKeySchemaTarget(lf *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.IPrimaryKeySchema)Item2.Target;
    }

    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.IPrimaryKeySchema PrimaryKeySchemaValue(lf *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.IPrimaryKeySchema)Item2.Target;
    }

    /// <summary>
    /// Replaces the target of the existing handle; no handle is allocated or freed.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()] [System.Security.SecurityCritical()] unsafe internal static lf *SetPrimaryKeySchema(
        lf *r, Pribemex.DB.Base.IPrimaryKeySchema t)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Target = t;
        return r;
    }

    /// <summary>
    /// Releases the handle and zeroes the slot. After this, any Value or Target call on the same
    /// slot would convert a zero handle, which GCHandle rejects with an exception.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()] [System.Security.SecurityCritical()] unsafe internal static void FreePrimaryKeySchemaHandle(
        lf *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Free();
        *(int *)r = 0;
    }

    /// <summary>
    /// Copy-initialises s from r by allocating a second, independent handle to the same target
    /// object, so each of s and r must be freed separately and freeing one leaves the other valid.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    unsafe internal static lf *InitPrimaryKeySchemaHandle(lf *s, lf *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        IntPtr intptr4;
        GCHandle item = (GCHandle)intptr2;
        intptr4 = (IntPtr)GCHandle.Alloc(item.Target);
        *(int *)s = (int)intptr4.ToPointer();
        return s;
    }

    /// <summary>
    /// Placement new for a different tag type; the overload is chosen by the tag argument, and the
    /// address is returned as is.
    /// </summary>
    unsafe internal static void *@new(uint __unnamed000, void *_Where, ag.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Returns the number of synonyms reported by the managed schema, or -1 when none is attached.
    /// </summary>
    unsafe internal static int CSynonymsSchema_GetCount(Pribemex.DB.Proxy.CSynonymsSchema *r)
    {
        Pribemex.DB.Proxy.CSynonymsSchema *self = (Pribemex.DB.Proxy.CSynonymsSchema *)((nint)r + 4);
        if (SynonymsSchemaValue((kz *)self) != null)
        {
            return SynonymsSchemaTarget((kz *)self).GetCount();
        }

        return -1;
    }

    unsafe internal static int CSynonymsSchema_GetColumnCount(Pribemex.DB.Proxy.CSynonymsSchema *r, int iSynonymsIndex)
    {
        Pribemex.DB.Proxy.CSynonymsSchema *self = (Pribemex.DB.Proxy.CSynonymsSchema *)((nint)r + 4);
        if (SynonymsSchemaValue((kz *)self) != null)
        {
            return SynonymsSchemaTarget((kz *)self).GetColumnCount(iSynonymsIndex);
        }

        return -1;
    }

    /// <summary>
    /// Overload keyed by owner and synonym name. Each pointer is read as UTF-16 up to its first
    /// null character, and new string returns an empty string for a null pointer.
    /// </summary>
    unsafe internal static int CSynonymsSchema_GetColumnCount(Pribemex.DB.Proxy.CSynonymsSchema *r, char *pOwner, char *pSynonyms)
    {
        Pribemex.DB.Proxy.CSynonymsSchema *self = (Pribemex.DB.Proxy.CSynonymsSchema *)((nint)r + 4);
        if (SynonymsSchemaValue((kz *)self) != null)
        {
            return SynonymsSchemaTarget((kz *)self).GetColumnCount(new string(pOwner), new string(pSynonyms));
        }

        return -1;
    }

    /// <summary>
    /// Index-based system check; returns false both for a non-system synonym and when no schema is
    /// attached.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)] unsafe internal static bool CSynonymsSchema_IsSystem(Pribemex.DB.Proxy.CSynonymsSchema *r,
                                                                          int iSynonymsIndex)
    {
        Pribemex.DB.Proxy.CSynonymsSchema *self = (Pribemex.DB.Proxy.CSynonymsSchema *)((nint)r + 4);
        if (SynonymsSchemaValue((kz *)self) != null)
        {
            return SynonymsSchemaTarget((kz *)self).IsSystem(iSynonymsIndex);
        }

        return false;
    }

    /// <summary>
    /// Name-based variant of the system check; both strings are converted before the call.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)] unsafe internal static bool CSynonymsSchema_IsSystem(Pribemex.DB.Proxy.CSynonymsSchema *r,
                                                                          char *pOwner, char *pSynonyms)
    {
        Pribemex.DB.Proxy.CSynonymsSchema *self = (Pribemex.DB.Proxy.CSynonymsSchema *)((nint)r + 4);
        if (SynonymsSchemaValue((kz *)self) != null)
        {
            return SynonymsSchemaTarget((kz *)self).IsSystem(new string(pOwner), new string(pSynonyms));
        }

        return false;
    }

    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ISynonymsSchema SynonymsSchemaTarget(kz *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ISynonymsSchema)Item2.Target;
    }

    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ISynonymsSchema SynonymsSchemaValue(kz *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ISynonymsSchema)Item2.Target;
    }

    [System.Security.SecurityCritical()] [System.Diagnostics.DebuggerStepThrough()] unsafe internal static kz *SetSynonymsSchema(
        kz *r, Pribemex.DB.Base.ISynonymsSchema t)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Target = t;
        return r;
    }

    unsafe internal static void delete(void *A_0, void *A_1, v.__clr_placement_new_t A_2)
    {
    }

    unsafe internal static void *@new(uint __unnamed000, void *_Where, v.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Returns nothing, so when no table info is attached the name is silently not applied.
    /// </summary>
    unsafe internal static void CTableInfo_SetName(Pribemex.DB.Proxy.CTableInfo *r, char *pName)
    {
        Pribemex.DB.Proxy.CTableInfo *self = (Pribemex.DB.Proxy.CTableInfo *)((nint)r + 4);
        if (TableInfoValue((lg *)self) != null)
        {
            TableInfoTarget((lg *)self).SetName(new string(pName));
        }
    }

    /// <summary>
    /// Same silent no-op behaviour as SetName when no table info is attached.
    /// </summary>
    unsafe internal static void CTableInfo_SetOwner(Pribemex.DB.Proxy.CTableInfo *r, char *pOwner)
    {
        Pribemex.DB.Proxy.CTableInfo *self = (Pribemex.DB.Proxy.CTableInfo *)((nint)r + 4);
        if (TableInfoValue((lg *)self) != null)
        {
            TableInfoTarget((lg *)self).SetOwner(new string(pOwner));
        }
    }

    /// <summary>
    /// Passes through the current column count of the managed table info, or -1 when none is
    /// attached.
    /// </summary>
    unsafe internal static int CTableInfo_GetColumnCount(Pribemex.DB.Proxy.CTableInfo *r)
    {
        Pribemex.DB.Proxy.CTableInfo *self = (Pribemex.DB.Proxy.CTableInfo *)((nint)r + 4);
        if (TableInfoValue((lg *)self) != null)
        {
            return TableInfoTarget((lg *)self).GetColumnCount();
        }

        return -1;
    }

    [return: MarshalAs(UnmanagedType.U1)] unsafe internal static bool CTableInfo_IsColumnNullable(Pribemex.DB.Proxy.CTableInfo *r,
                                                                          int iColumnIndex)
    {
        Pribemex.DB.Proxy.CTableInfo *self = (Pribemex.DB.Proxy.CTableInfo *)((nint)r + 4);
        if (TableInfoValue((lg *)self) != null)
        {
            return TableInfoTarget((lg *)self).IsColumnNullable(iColumnIndex);
        }

        return false;
    }

    /// <summary>
    /// Forwards a column definition with all three strings converted from null-terminated UTF-16. A
    /// null pDefValue becomes an empty string, so the managed side cannot tell "no default" from an
    /// empty default. The one-byte bools are marshalled as U1.
    /// </summary>
    unsafe internal static int CTableInfo_AddColumn(Pribemex.DB.Proxy.CTableInfo *r, char *pName, char *pDataType, int length, int scale,
                                   [MarshalAs(UnmanagedType.U1)] bool bIdentity, [MarshalAs(UnmanagedType.U1)] bool bIsNullable, char *pDefValue)
    {
        Pribemex.DB.Proxy.CTableInfo *self = (Pribemex.DB.Proxy.CTableInfo *)((nint)r + 4);
        if (TableInfoValue((lg *)self) != null)
        {
            return TableInfoTarget((lg *)self).AddColumn(new string(pName), new string(pDataType), length, scale,
                                               bIdentity, bIsNullable, new string(pDefValue));
        }

        return -1;
    }

    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ITableInfo TableInfoTarget(lg *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ITableInfo)Item2.Target;
    }

    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ITableInfo TableInfoValue(lg *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ITableInfo)Item2.Target;
    }

    [System.Diagnostics.DebuggerStepThrough()] [System.Security.SecurityCritical()] unsafe internal static lg *SetTableInfo(
        lg *r, Pribemex.DB.Base.ITableInfo t)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Target = t;
        return r;
    }

    /// <summary>
    /// Frees the table-info handle and zeroes the slot; the slot must be re-initialised before any
    /// further wrapper call.
    /// </summary>
    [System.Security.SecurityCritical()] [System.Diagnostics.DebuggerStepThrough()] unsafe internal static void FreeTableInfoHandle(
        lg *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Free();
        *(int *)r = 0;
    }

    /// <summary>
    /// Copy-initialisation: s gets its own handle to r's target, so both slots need their own Free.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    unsafe internal static lg *InitTableInfoHandle(lg *s, lg *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        IntPtr intptr4;
        GCHandle item = (GCHandle)intptr2;
        intptr4 = (IntPtr)GCHandle.Alloc(item.Target);
        *(int *)s = (int)intptr4.ToPointer();
        return s;
    }

    unsafe internal static void *@new(uint __unnamed000, void *_Where, ae.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Allocates a fresh handle for t and writes it into the slot, overwriting any previous handle
    /// value without freeing it.
    /// </summary>
    unsafe internal static lg *InitTableInfoHandle(lg *r, ITableInfo t)
    {
        IntPtr intptr2 = (IntPtr)GCHandle.Alloc(t);
        *(int *)r = (int)intptr2.ToPointer();
        return r;
    }

    /// <summary>
    /// Recovers the managed table manager from the handle slot, in the same way as the other Target
    /// accessors.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ITableManager TableManagerTarget(la *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ITableManager)Item2.Target;
    }

    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ITableManager TableManagerValue(la *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ITableManager)Item2.Target;
    }

    /// <summary>
    /// Points the existing table-manager handle at t; the slot must already hold an allocated
    /// handle.
    /// </summary>
    [System.Security.SecurityCritical()] [System.Diagnostics.DebuggerStepThrough()] unsafe internal static la *SetTableManager(
        la *r, Pribemex.DB.Base.ITableManager t)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Target = t;
        return r;
    }

    unsafe internal static void delete(void *A_0, void *A_1, am.__clr_placement_new_t A_2)
    {
    }

    unsafe internal static void *@new(uint __unnamed000, void *_Where, am.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Returns the number of tables reported by the managed table schema, or -1 when none is
    /// attached.
    /// </summary>
    unsafe internal static int CTableSchema_GetCount(Pribemex.DB.Proxy.CTableSchema *r)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetCount();
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetObjectId(Pribemex.DB.Proxy.CTableSchema *r, int iTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetObjectId(iTableIndex);
        }

        return -1;
    }

    /// <summary>
    /// Name-keyed overload: owner and table are each converted from null-terminated UTF-16 before
    /// the lookup.
    /// </summary>
    unsafe internal static int CTableSchema_GetObjectId(Pribemex.DB.Proxy.CTableSchema *r, char *pOwner, char *pTable)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetObjectId(new string(pOwner), new string(pTable));
        }

        return -1;
    }

    /// <summary>
    /// Returns false both when the table is not a system table and when no schema is attached.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)] unsafe internal static bool CTableSchema_IsSystem(Pribemex.DB.Proxy.CTableSchema *r,
                                                                             int iTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).IsSystem(iTableIndex);
        }

        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)] unsafe internal static bool CTableSchema_IsSystem(Pribemex.DB.Proxy.CTableSchema *r,
                                                                             char *pOwner, char *pTable)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).IsSystem(new string(pOwner), new string(pTable));
        }

        return false;
    }

    /// <summary>
    /// The index-based and name-based count overloads below all follow the same pattern: convert
    /// any strings, forward, and return -1 if no schema is attached.
    /// </summary>
    unsafe internal static int CTableSchema_GetColumnCount(Pribemex.DB.Proxy.CTableSchema *r, int iTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetColumnCount(iTableIndex);
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetColumnCount(Pribemex.DB.Proxy.CTableSchema *r, char *pOwner, char *pTable)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetColumnCount(new string(pOwner), new string(pTable));
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetIndexCount(Pribemex.DB.Proxy.CTableSchema *r, int iTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetIndexCount(iTableIndex);
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetIndexCount(Pribemex.DB.Proxy.CTableSchema *r, char *pOwner, char *pTable)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetIndexCount(new string(pOwner), new string(pTable));
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetPrimaryKeyCount(Pribemex.DB.Proxy.CTableSchema *r, int iTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetPrimaryKeyCount(iTableIndex);
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetPrimaryKeyCount(Pribemex.DB.Proxy.CTableSchema *r, char *pOwner, char *pTable)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetPrimaryKeyCount(new string(pOwner), new string(pTable));
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetForeignKeyCount(Pribemex.DB.Proxy.CTableSchema *r, int iTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetForeignKeyCount(iTableIndex);
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetForeignKeyCount(Pribemex.DB.Proxy.CTableSchema *r, char *pOwner, char *pTable)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetForeignKeyCount(new string(pOwner), new string(pTable));
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetDependentTableCount(Pribemex.DB.Proxy.CTableSchema *r, int iTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetDependentTableCount(iTableIndex);
        }

        return -1;
    }

    unsafe internal static int CTableSchema_GetDependentTableCount(Pribemex.DB.Proxy.CTableSchema *r, char *pOwner, char *pName)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetDependentTableCount(new string(pOwner), new string(pName));
        }

        return -1;
    }

    /// <summary>
    /// Takes two indices, the table and the dependent entry within it; both are forwarded
    /// unchecked.
    /// </summary>
    unsafe internal static int CTableSchema_GetDependentTableSequence(Pribemex.DB.Proxy.CTableSchema *r, int iTableIndex, int iDependentTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetDependentTableSequence(iTableIndex, iDependentTableIndex);
        }

        return -1;
    }

    /// <summary>
    /// Name-keyed form of the dependent-table lookup; only owner and name are converted, and the
    /// index is passed as is.
    /// </summary>
    unsafe internal static int CTableSchema_GetDependentTableSequence(Pribemex.DB.Proxy.CTableSchema *r, char *pOwner, char *pName,
                                     int iDependentTableIndex)
    {
        Pribemex.DB.Proxy.CTableSchema *self = (Pribemex.DB.Proxy.CTableSchema *)((nint)r + 4);
        if (TableSchemaValue((kw *)self) != null)
        {
            return TableSchemaTarget((kw *)self).GetDependentTableSequence(new string(pOwner), new string(pName),
                                                               iDependentTableIndex);
        }

        return -1;
    }

    /// <summary>
    /// Allocates a new handle for the primary-key schema and stores it in the slot; pair it with
    /// FreePrimaryKeySchemaHandle to release the object.
    /// </summary>
    unsafe internal static lf *InitPrimaryKeySchemaHandle(lf *r, Pribemex.DB.Base.IPrimaryKeySchema t)
    {
        IntPtr intptr2 = (IntPtr)GCHandle.Alloc(t);
        *(int *)r = (int)intptr2.ToPointer();
        return r;
    }

    /// <summary>
    /// Allocates a handle for the foreign-key schema and writes its value into the first 32 bits of
    /// r.
    /// </summary>
    unsafe internal static kl *InitForeignKeySchemaHandle(kl *r, Pribemex.DB.Base.IForeignKeySchema t)
    {
        IntPtr intptr2 = (IntPtr)GCHandle.Alloc(t);
        *(int *)r = (int)intptr2.ToPointer();
        return r;
    }

    /// <summary>
    /// Frees the index-schema handle and clears the slot so a zero value marks it as released.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()] [System.Security.SecurityCritical()] unsafe internal static void FreeIndexSchemaHandle(
        lh *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Free();
        *(int *)r = 0;
    }

    /// <summary>
    /// Gives s its own handle to r's index schema, so freeing either slot leaves the other valid.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName()]
    unsafe internal static lh *InitIndexSchemaHandle(lh *s, lh *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        IntPtr intptr4;
        GCHandle item = (GCHandle)intptr2;
        intptr4 = (IntPtr)GCHandle.Alloc(item.Target);
        *(int *)s = (int)intptr4.ToPointer();
        return s;
    }

    /// <summary>
    /// Allocates a new handle for t; any handle value already in the slot is overwritten, not
    /// freed.
    /// </summary>
    unsafe internal static lh *InitIndexSchemaHandle(lh *r, Pribemex.DB.Base.IIndexSchema t)
    {
        IntPtr intptr2 = (IntPtr)GCHandle.Alloc(t);
        *(int *)r = (int)intptr2.ToPointer();
        return r;
    }

    /// <summary>
    /// Recovers the managed table schema from the handle value in the slot.
    /// </summary>
    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ITableSchema TableSchemaTarget(kw *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ITableSchema)Item2.Target;
    }

    [System.Security.SecuritySafeCritical()]
    unsafe internal static Pribemex.DB.Base.ITableSchema TableSchemaValue(kw *r)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        return (Pribemex.DB.Base.ITableSchema)Item2.Target;
    }

    /// <summary>
    /// Retargets the existing table-schema handle; passing null makes the table-schema wrappers
    /// return -1 or false.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough()] [System.Security.SecurityCritical()] unsafe internal static kw *SetTableSchema(
        kw *r, Pribemex.DB.Base.ITableSchema t)
    {
        IntPtr intptr2 = new IntPtr(*(int *)r);
        GCHandle Item2 = (GCHandle)intptr2;
        Item2.Target = t;
        return r;
    }

    /// <summary>
    /// Placement delete for this tag type; it has no work to do.
    /// </summary>
    unsafe internal static void delete(void *A_0, void *A_1, ao.__clr_placement_new_t A_2)
    {
    }

    unsafe internal static void *@new(uint __unnamed000, void *_Where, ao.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Uses ctw as the presence test and ctv for the actual call, mirroring the Value/Target pairs
    /// used elsewhere.
    /// </summary>
    unsafe internal static int CMetadataTypeSchema_GetCount(Pribemex.DB.Proxy.CMetadataTypeSchema *r)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetCount();
        }

        return -1;
    }

    unsafe internal static int CMetadataTypeSchema_GetMaxScale(Pribemex.DB.Proxy.CMetadataTypeSchema *r, int iIndex)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetMaxScale(iIndex);
        }

        return -1;
    }

    /// <summary>
    /// Name-keyed variant; pName is read up to its first null character before the lookup.
    /// </summary>
    unsafe internal static int CMetadataTypeSchema_GetMaxScale(Pribemex.DB.Proxy.CMetadataTypeSchema *r, char *pName)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetMaxScale(new string(pName));
        }

        return -1;
    }

    unsafe internal static int CMetadataTypeSchema_GetMaxLength(Pribemex.DB.Proxy.CMetadataTypeSchema *r, int iIndex)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetMaxLength(iIndex);
        }

        return -1;
    }

    unsafe internal static int CMetadataTypeSchema_GetMaxLength(Pribemex.DB.Proxy.CMetadataTypeSchema *r, char *pName)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetMaxLength(new string(pName));
        }

        return -1;
    }

    /// <summary>
    /// Same pattern by index: the default length comes from the managed schema, or -1 when none is
    /// attached.
    /// </summary>
    unsafe internal static int CMetadataTypeSchema_GetDefaultLength(Pribemex.DB.Proxy.CMetadataTypeSchema *r, int iIndex)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetDefaultLength(iIndex);
        }

        return -1;
    }

    unsafe internal static int CMetadataTypeSchema_GetDefaultLength(Pribemex.DB.Proxy.CMetadataTypeSchema *r, char *pName)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetDefaultLength(new string(pName));
        }

        return -1;
    }

    /// <summary>
    /// Index-based bind-length lookup; -1 is returned when no schema is attached.
    /// </summary>
    unsafe internal static int CMetadataTypeSchema_GetBindLength(Pribemex.DB.Proxy.CMetadataTypeSchema *r, int iIndex)
    {
        Pribemex.DB.Proxy.CMetadataTypeSchema *self = (Pribemex.DB.Proxy.CMetadataTypeSchema *)((nint)r + 4);
        if (ctw((ku *)self) != null)
        {
            return ctv((ku *)self).GetBindLength(iIndex);
        }

        return -1;
    }
}
