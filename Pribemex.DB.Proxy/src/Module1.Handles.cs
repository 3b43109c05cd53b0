/*
 * Bridges native objects to managed database interfaces by keeping GCHandle values in 32-bit slots
 * inside native memory. Each wrapper adds a fixed byte offset to the native pointer to find its
 * slot. It turns the stored integer back into a GCHandle and casts the target to the expected
 * interface. It forwards the call when a target exists, or else returns a fixed fallback.
 * Construct overloads either allocate a new handle for an object or duplicate the target of
 * another slot; Assign overloads retarget an existing handle; Free releases a handle and zeroes
 * its slot. A slot must be constructed before it is read or assigned, and each constructed handle
 * must be freed exactly once.
 */
using Pribemex.DB.Base;
using Pribemex.DB.Proxy;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module1
{
    /// <summary>
    /// Looks up the config behind the handle slot and forwards to UseSpecificalName. When the
    /// slot's handle has no target, the answer defaults to true, whereas the column-schema boolean
    /// wrappers default to false. The U1 attribute marshals the bool as a single byte for the
    /// native caller.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool DBConfigUseSpecificalName(CDBConfig* r)
    {
        // The slot is found by plain byte arithmetic, 4 bytes past r. The offset must match where
        // the native layout stores the handle value, because any other 32-bit value read here
        // would be treated as a GCHandle.
        DBConfigHandle* handle = (DBConfigHandle*)((nint)r + 4);
        // ToDBConfig and GetDBConfig run identical code, so the handle is decoded twice. A slot
        // zeroed by FreeDBConfigHandle does not reach the fallback, because converting zero to a
        // GCHandle throws InvalidOperationException. The null test therefore only catches a live
        // handle whose target is null.
        if (ToDBConfig(handle) != null) {
            return GetDBConfig(handle).UseSpecificalName();
        }
        return true;
    }

    /// <summary>
    /// Returns -1 when no config is attached, so the caller can't tell that case apart from a
    /// config whose outer join syntax is itself -1.
    /// </summary>
    internal static short DBConfigGetOuterJoinSyntax(CDBConfig* r)
    {
        DBConfigHandle* handle = (DBConfigHandle*)((nint)r + 4);
        if (ToDBConfig(handle) != null) {
            return GetDBConfig(handle).GetOuterJoinSyntax();
        }
        return -1;
    }

    /// <summary>
    /// Reads the 32-bit slot value and widens it to a pointer-sized integer. It then converts that
    /// integer to a GCHandle and casts the target to IDBConfig. A target of another type throws
    /// InvalidCastException, and a null target comes back as null.
    /// </summary>
    [SecuritySafeCritical]
    internal static IDBConfig GetDBConfig(DBConfigHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        return (IDBConfig)gCHandle.Target;
    }

    /// <summary>
    /// Performs the same lookup as GetDBConfig; the wrappers call it only as the null test before
    /// forwarding.
    /// </summary>
    [SecuritySafeCritical]
    internal static IDBConfig ToDBConfig(DBConfigHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        return (IDBConfig)gCHandle.Target;
    }

    /// <summary>
    /// Retargets the existing handle in place without allocating, so the slot keeps the same handle
    /// value and the old target is simply released from it. The slot must already hold a live
    /// handle from a Construct overload.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static DBConfigHandle* AssignDBConfigHandle(DBConfigHandle* r, IDBConfig t)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Target = t;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDBConfigHandle(DBConfigHandle* r)
    {
        // Releases the handle so its target can be collected, then writes zero into the slot. A
        // second Free on the same slot throws, because zero can't be converted back into a
        // GCHandle.
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    /// <summary>
    /// Makes s a copy of r by allocating a second, independent handle to the same target. For
    /// example, if r holds handle H1 for config C, s receives a new handle H2 for C, and freeing H1
    /// later leaves H2 valid. Each slot must then be freed on its own.
    /// </summary>
    [SpecialName]
    internal static DBConfigHandle* ConstructDBConfigHandle(DBConfigHandle* s, DBConfigHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    /// <summary>
    /// The four integer column-schema wrappers return -1 when the slot's target is null. A real
    /// number, length, scale or precision of -1 therefore looks the same as a missing schema.
    /// </summary>
    internal static int ColumnSchemaGetNumber(CColumnSchema* r)
    {
        ColumnSchemaHandle* handle = (ColumnSchemaHandle*)((nint)r + 4);
        if (ToColumnSchema(handle) != null) {
            return GetColumnSchema(handle).GetNumber();
        }
        return -1;
    }

    internal static int ColumnSchemaGetLength(CColumnSchema* r)
    {
        ColumnSchemaHandle* handle = (ColumnSchemaHandle*)((nint)r + 4);
        if (ToColumnSchema(handle) != null) {
            return GetColumnSchema(handle).GetLength();
        }
        return -1;
    }

    internal static int ColumnSchemaGetScale(CColumnSchema* r)
    {
        ColumnSchemaHandle* handle = (ColumnSchemaHandle*)((nint)r + 4);
        if (ToColumnSchema(handle) != null) {
            return GetColumnSchema(handle).GetScale();
        }
        return -1;
    }

    internal static int ColumnSchemaGetPrecision(CColumnSchema* r)
    {
        ColumnSchemaHandle* handle = (ColumnSchemaHandle*)((nint)r + 4);
        if (ToColumnSchema(handle) != null) {
            return GetColumnSchema(handle).GetPrecision();
        }
        return -1;
    }

    /// <summary>
    /// The three boolean column-schema wrappers (GetNullable, IsIdentity and IsNotInWhere) return
    /// false when no schema is attached, and they marshal the result as one byte.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ColumnSchemaGetNullable(CColumnSchema* r)
    {
        ColumnSchemaHandle* handle = (ColumnSchemaHandle*)((nint)r + 4);
        if (ToColumnSchema(handle) != null) {
            return GetColumnSchema(handle).GetNullable();
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ColumnSchemaIsIdentity(CColumnSchema* r)
    {
        ColumnSchemaHandle* handle = (ColumnSchemaHandle*)((nint)r + 4);
        if (ToColumnSchema(handle) != null) {
            return GetColumnSchema(handle).IsIdentity();
        }
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ColumnSchemaIsNotInWhere(CColumnSchema* r)
    {
        ColumnSchemaHandle* handle = (ColumnSchemaHandle*)((nint)r + 4);
        if (ToColumnSchema(handle) != null) {
            return GetColumnSchema(handle).IsNotInWhere();
        }
        return false;
    }

    /// <summary>
    /// Decodes the slot in the same way as GetDBConfig but casts the target to IColumnSchema.
    /// </summary>
    [SecuritySafeCritical]
    internal static IColumnSchema GetColumnSchema(ColumnSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        return (IColumnSchema)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static IColumnSchema ToColumnSchema(ColumnSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        return (IColumnSchema)gCHandle.Target;
    }

    /// <summary>
    /// Swaps the object behind the slot's existing handle; the integer stored in the slot does not
    /// change.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static ColumnSchemaHandle* AssignColumnSchemaHandle(ColumnSchemaHandle* r, IColumnSchema t)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Target = t;
        return r;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeColumnSchemaHandle(ColumnSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    /// <summary>
    /// Duplicates r's target into a newly allocated handle for s. Both handles keep the schema
    /// alive until both have been freed.
    /// </summary>
    [SpecialName]
    internal static ColumnSchemaHandle* ConstructColumnSchemaHandle(ColumnSchemaHandle* s, ColumnSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    /// <summary>
    /// Driver wrappers find their handle slot 80 bytes into the native driver object, not 4 bytes
    /// as for config, column and reader objects. Each one returns the driver's integer status
    /// unchanged, or -1 when no driver is attached.
    /// </summary>
    internal static int DBDriverDisConnect(CDBDriver* r)
    {
        DBDriverHandle* handle = (DBDriverHandle*)((nint)r + 80);
        if (ToDBDriver(handle) != null) {
            return GetDBDriver(handle).DisConnect();
        }
        return -1;
    }

    /// <summary>
    /// BeginTransaction, Commit and Rollback pass through whatever code the driver returns, so -1
    /// can mean either a driver failure of that value or the absence of a driver.
    /// </summary>
    internal static int DBDriverBeginTransaction(CDBDriver* r)
    {
        DBDriverHandle* handle = (DBDriverHandle*)((nint)r + 80);
        if (ToDBDriver(handle) != null) {
            return GetDBDriver(handle).BeginTransaction();
        }
        return -1;
    }

    internal static int DBDriverCommit(CDBDriver* r)
    {
        DBDriverHandle* handle = (DBDriverHandle*)((nint)r + 80);
        if (ToDBDriver(handle) != null) {
            return GetDBDriver(handle).Commit();
        }
        return -1;
    }

    internal static int DBDriverRollback(CDBDriver* r)
    {
        DBDriverHandle* handle = (DBDriverHandle*)((nint)r + 80);
        if (ToDBDriver(handle) != null) {
            return GetDBDriver(handle).Rollback();
        }
        return -1;
    }

    internal static int DBDriverSetDBParm(CDBDriver* r, char* pDBParm)
    {
        return -1;
    }

    /// <summary>
    /// On a 0 status from the driver, this writes an IUnknown pointer for the proxy into *pProxy
    /// and returns 0. If the driver reports nonzero, or no driver is attached, *pProxy is left
    /// untouched and -1 is returned.
    /// </summary>
    internal static int DBDriverGetConnectionProxy(CDBDriver* r, int* pProxy)
    {
        DBDriverHandle* handle = (DBDriverHandle*)((nint)r + 80);
        if (ToDBDriver(handle) != null) {
            object proxy = null;
            if (GetDBDriver(handle).GetConnectionProxy(out proxy) == 0) {
                // GetIUnknownForObject adds a COM reference, so the native receiver owns one
                // reference and must release it. The pointer is then narrowed to int to fit the
                // 32-bit output parameter.
                nint val = Marshal.GetIUnknownForObject(proxy);
                *pProxy = (int)val;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// lProxy carries an IUnknown pointer as an int. Zero is refused with -1 before any COM work.
    /// Any other value is wrapped with GetObjectForIUnknown and handed to the driver, and the
    /// driver's status is returned.
    /// </summary>
    internal static int DBDriverSetConnectionProxy(CDBDriver* r, int lProxy)
    {
        DBDriverHandle* handle = (DBDriverHandle*)((nint)r + 80);
        if (ToDBDriver(handle) != null && lProxy != 0) {
            nint val = new IntPtr(lProxy);
            return GetDBDriver(handle).SetConnectionProxy(Marshal.GetObjectForIUnknown(val));
        }
        return -1;
    }

    /// <summary>
    /// Allocates a fresh handle to the current driver and returns it as a raw pointer, independent
    /// of the slot at offset 80. The caller owns this handle and must release it through
    /// GCHandle.FromIntPtr and Free. If no driver is attached, the call still yields a valid handle
    /// with a null target.
    /// </summary>
    internal static void* DBDriverAllocHandle(CDBDriver* r)
    {
        return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(ToDBDriver((DBDriverHandle*)((nint)r + 80))));
    }

    /// <summary>
    /// Allocates a normal, unpinned handle that keeps the pipeline alive, and stores its value in
    /// the slot. Any previous slot contents are overwritten without being freed, so the slot should
    /// not already hold a live handle.
    /// </summary>
    internal static DataPipelineHandle* ConstructDataPipelineHandle(DataPipelineHandle* r, IDataPipeline t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeSynonymsSchemaHandle(SynonymsSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    /// <summary>
    /// Copy overload for synonyms schemas: the new handle in s and the original in r target the
    /// same object but are freed separately.
    /// </summary>
    [SpecialName]
    internal static SynonymsSchemaHandle* ConstructSynonymsSchemaHandle(SynonymsSchemaHandle* s, SynonymsSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    /// <summary>
    /// Object overload: wraps t directly, while the two-pointer overload above copies another
    /// slot's target.
    /// </summary>
    internal static SynonymsSchemaHandle* ConstructSynonymsSchemaHandle(SynonymsSchemaHandle* r, ISynonymsSchema t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    /// <summary>
    /// GCHandle.Alloc accepts null, so a null t produces a live handle whose target is null rather
    /// than a zero slot.
    /// </summary>
    internal static DBParamHandle* ConstructDBParamHandle(DBParamHandle* r, IDBParam t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeViewManagerHandle(ViewManagerHandle* r)
    {
        // Zeroing the slot after Free keeps later reads from decoding a released handle value;
        // they throw instead.
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    /// <summary>
    /// Gives s its own handle to r's view manager, so s stays valid even if r is freed first.
    /// </summary>
    [SpecialName]
    internal static ViewManagerHandle* ConstructViewManagerHandle(ViewManagerHandle* s, ViewManagerHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static ViewManagerHandle* ConstructViewManagerHandle(ViewManagerHandle* r, IViewManager t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeTableManagerHandle(TableManagerHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    /// <summary>
    /// For example, if r holds handle H1 targeting table manager M, the call stores a new handle H2
    /// for M in s and returns s. M stays reachable until both H1 and H2 are freed.
    /// </summary>
    [SpecialName]
    internal static TableManagerHandle* ConstructTableManagerHandle(TableManagerHandle* s, TableManagerHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static TableManagerHandle* ConstructTableManagerHandle(TableManagerHandle* r, ITableManager t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeSQLResultHandle(SQLResultHandle* r)
    {
        // Releases the SQL result handle and zeroes its slot; the slot must have been constructed
        // and not yet freed.
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static SQLResultHandle* ConstructSQLResultHandle(SQLResultHandle* s, SQLResultHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    /// <summary>
    /// Stores the handle value truncated to 32 bits; the Get and Free paths widen it again from
    /// int.
    /// </summary>
    internal static SQLResultHandle* ConstructSQLResultHandle(SQLResultHandle* r, ISQLResult t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreePBEnvironmentHandle(PBEnvironmentHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static PBEnvironmentHandle* ConstructPBEnvironmentHandle(PBEnvironmentHandle* s, PBEnvironmentHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        // The copy reads r's target at this moment; a later Assign on r does not change what s
        // refers to.
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static PBEnvironmentHandle* ConstructPBEnvironmentHandle(PBEnvironmentHandle* r, IPBEnvironment t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeSQLHelperHandle(SQLHelperHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static SQLHelperHandle* ConstructSQLHelperHandle(SQLHelperHandle* s, SQLHelperHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    /// <summary>
    /// Allocating a handle for an object keeps that object alive until the matching Free, even if
    /// no other managed reference to it remains.
    /// </summary>
    internal static SQLHelperHandle* ConstructSQLHelperHandle(SQLHelperHandle* r, ISQLHelper t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeUserSchemaHandle(UserSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static UserSchemaHandle* ConstructUserSchemaHandle(UserSchemaHandle* s, UserSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        // Same duplication step as the other copy overloads: a new handle to the existing target,
        // written into s.
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static UserSchemaHandle* ConstructUserSchemaHandle(UserSchemaHandle* r, IUserSchema t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeViewSchemaHandle(ViewSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static ViewSchemaHandle* ConstructViewSchemaHandle(ViewSchemaHandle* s, ViewSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        // The target is shared while the handles are not, so each of r and s needs its own Free.
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static ViewSchemaHandle* ConstructViewSchemaHandle(ViewSchemaHandle* r, IViewSchema t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeTableSchemaHandle(TableSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static TableSchemaHandle* ConstructTableSchemaHandle(TableSchemaHandle* s, TableSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        // Reads r's handle and allocates a second one for the same table schema; r itself is left
        // unchanged.
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static TableSchemaHandle* ConstructTableSchemaHandle(TableSchemaHandle* r, ITableSchema t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeProcedureSchemaHandle(ProcedureSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static ProcedureSchemaHandle* ConstructProcedureSchemaHandle(ProcedureSchemaHandle* s, ProcedureSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        // The duplicate is built from r's current target, which may be null; in that case s also
        // holds a live handle with no target.
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static ProcedureSchemaHandle* ConstructProcedureSchemaHandle(ProcedureSchemaHandle* r, IProcedureSchema t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeMetadataTypeSchemaHandle(MetadataTypeSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static MetadataTypeSchemaHandle* ConstructMetadataTypeSchemaHandle(MetadataTypeSchemaHandle* s, MetadataTypeSchemaHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        // Each copy constructor allocates exactly one handle, so matching it with exactly one Free
        // call balances the handle count.
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static MetadataTypeSchemaHandle* ConstructMetadataTypeSchemaHandle(MetadataTypeSchemaHandle* r, IMetadataTypeSchema t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    /// <summary>
    /// This is how a config slot first receives a live handle. The DBConfig wrappers above depend
    /// on this overload, or the copy overload, having run for that slot.
    /// </summary>
    internal static DBConfigHandle* ConstructDBConfigHandle(DBConfigHandle* r, IDBConfig t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    /// <summary>
    /// Frees the reader handle and zeroes the slot; after this, the reader wrappers throw rather
    /// than returning -1.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDataReaderHandle(DataReaderHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    [SpecialName]
    internal static DataReaderHandle* ConstructDataReaderHandle(DataReaderHandle* s, DataReaderHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        nint val2;
        GCHandle gCHandle = (GCHandle)val;
        val2 = (nint)GCHandle.Alloc(gCHandle.Target);
        *(int*)s = (int)val2;
        return s;
    }

    internal static DataReaderHandle* ConstructDataReaderHandle(DataReaderHandle* r, IDataReader t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    /// <summary>
    /// Decodes the 32-bit slot into a GCHandle and casts its target to IDBDriver. A null target
    /// yields null.
    /// </summary>
    [SecuritySafeCritical]
    internal static IDBDriver GetDBDriver(DBDriverHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        return (IDBDriver)gCHandle.Target;
    }

    [SecuritySafeCritical]
    internal static IDBDriver ToDBDriver(DBDriverHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        return (IDBDriver)gCHandle.Target;
    }

    /// <summary>
    /// Copies the driver held by r into s's existing handle without allocating. The two slots keep
    /// separate handles that now target the same driver, so freeing one leaves the other usable.
    /// </summary>
    internal static DBDriverHandle* AssignDBDriverHandle(DBDriverHandle* s, DBDriverHandle* r)
    {
        IDBDriver target = ToDBDriver(r);
        nint val = new IntPtr(*(int*)s);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Target = target;
        return s;
    }

    /// <summary>
    /// Retargets the handle already held in r; t may be null, which makes the driver wrappers fall
    /// back to -1.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static DBDriverHandle* AssignDBDriverHandle(DBDriverHandle* r, IDBDriver t)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Target = t;
        return r;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeDBDriverHandle(DBDriverHandle* r)
    {
        nint val = new IntPtr(*(int*)r);
        GCHandle gCHandle = (GCHandle)val;
        gCHandle.Free();
        *(int*)r = 0;
    }

    /// <summary>
    /// Gives the slot a live handle with no target, so the driver wrappers see null and return -1
    /// until an Assign overload supplies a driver. This also avoids the zero-slot case, which
    /// throws when decoded.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static DBDriverHandle* ConstructDBDriverHandle(DBDriverHandle* r)
    {
        nint val = (nint)GCHandle.Alloc(null);
        *(int*)r = (int)val;
        return r;
    }

    internal static DBDriverHandle* ConstructDBDriverHandle(DBDriverHandle* r, IDBDriver t)
    {
        nint val = (nint)GCHandle.Alloc(t);
        *(int*)r = (int)val;
        return r;
    }

    /// <summary>
    /// Unlike the other reader wrappers, this one also writes *pRead when Read reports failure,
    /// storing whatever Read left in its output value. Callers must therefore check for 0 before
    /// trusting *pRead. When cnw yields null, -1 is returned and *pRead is not touched.
    /// </summary>
    internal static int DataReaderRead(CDataReader* r, bool* pRead)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            bool read = false;
            if (cnv(handle).Read(out read) == 0) {
                *pRead = read;
                return 0;
            }
            *pRead = read;
            return -1;
        }
        return -1;
    }

    /// <summary>
    /// The column count is written only when the reader returns 0; on any other status, or with no
    /// reader, *pColumnCount is left as it was.
    /// </summary>
    internal static int DataReaderGetColumnCount(CDataReader* r, int* pColumnCount)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            int columnCount = 0;
            if (cnv(handle).GetColumnCount(out columnCount) == 0) {
                *pColumnCount = columnCount;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// On a 0 status, this reports through *pNextResult whether the reader advanced to another
    /// result set; otherwise it returns -1 with the output untouched.
    /// </summary>
    internal static int DataReaderNextResult(CDataReader* r, bool* pNextResult)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            bool nextResult = false;
            if (cnv(handle).NextResult(out nextResult) == 0) {
                *pNextResult = nextResult;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// Passes through the reader's Close status unchanged, unlike the other reader wrappers, which
    /// collapse any failure to -1.
    /// </summary>
    internal static int DataReaderClose(CDataReader* r)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            return cnv(handle).Close();
        }
        return -1;
    }

    internal static int DataReaderIsClosed(CDataReader* r, bool* pClosed)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            bool closed = false;
            if (cnv(handle).IsClosed(out closed) == 0) {
                *pClosed = closed;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// The affected-row count is copied out only on a 0 status, so a failed call leaves the
    /// caller's previous value in place.
    /// </summary>
    internal static int DataReaderRecordsAffected(CDataReader* r, int* pAffected)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            int affected = 0;
            if (cnv(handle).RecordsAffected(out affected) == 0) {
                *pAffected = affected;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// The field type comes back as a plain int code for column iIndex; range checks on iIndex are
    /// left entirely to the reader.
    /// </summary>
    internal static int DataReaderGetFieldType(CDataReader* r, int iIndex, int* pFieldType)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            int fieldType = 0;
            if (cnv(handle).GetFieldType(iIndex, out fieldType) == 0) {
                *pFieldType = fieldType;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// new string(char*) copies UTF-16 characters up to the first null character, so pName must be
    /// null-terminated. The ordinal is written only when the reader returns 0.
    /// </summary>
    internal static int DataReaderGetOrdinal(CDataReader* r, char* pName, int* pOridinal)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            int oridinal = 0;
            if (cnv(handle).GetOrdinal(new string(pName), out oridinal) == 0) {
                *pOridinal = oridinal;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// The null flag for column iIndex is written only on a 0 status, so the caller must check the
    /// return value before reading *pDBNull.
    /// </summary>
    internal static int DataReaderIsDBNull(CDataReader* r, int iIndex, bool* pDBNull)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            bool dBNull = false;
            if (cnv(handle).IsDBNull(iIndex, out dBNull) == 0) {
                *pDBNull = dBNull;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// The byte is read into a local first and copied to *pValue only after a 0 status, so the
    /// caller's buffer is never partly updated.
    /// </summary>
    internal static int DataReaderGetByte(CDataReader* r, int iIndex, byte* pValue)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            byte value = 0;
            if (cnv(handle).GetByte(iIndex, out value) == 0) {
                *pValue = value;
                return 0;
            }
        }
        return -1;
    }

    /// <summary>
    /// For example, if GetShort returns 0 with value 42, *pValue becomes 42 and 0 is returned. If
    /// it returns any other status, *pValue keeps its old contents and -1 is returned.
    /// </summary>
    internal static int DataReaderGetShort(CDataReader* r, int iIndex, short* pValue)
    {
        DataReaderHandle* handle = (DataReaderHandle*)((nint)r + 4);
        if (cnw(handle) != null) {
            short value = 0;
            if (cnv(handle).GetShort(iIndex, out value) == 0) {
                *pValue = value;
                return 0;
            }
        }
        return -1;
    }
}
