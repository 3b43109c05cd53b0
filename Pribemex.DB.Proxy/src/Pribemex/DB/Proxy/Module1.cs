/*
 * Static query wrappers over a native CDBConfig pointer. Each method adds four bytes to the
 * pointer, reinterprets that address as a kn*, and passes it to civ. When civ's result is
 * non-null, it calls ciu on the same address and forwards the like-named query to the returned
 * object. When civ yields null, Boolean queries return false and numeric ones return -1. Every
 * Boolean result carries MarshalAs U1, so interop callers see one byte. Module1 keeps no state
 * here: each call recomputes the address and calls civ and ciu again, and the methods need no
 * particular call order.
 */
#pragma warning disable CS8618
using Microsoft.CSharp;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.Win32;
using System;
using System.Buffers;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security.Permissions;

namespace Pribemex.DB.Proxy
{
    internal partial class Module1
    {
        /// <summary>
        /// MarshalAs U1 matters only to callers reached through interop, who receive a single byte
        /// (1 for true, 0 for false); managed callers just get an ordinary bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsRollbackDDL(CDBConfig* r)
        {
            // The offset is added to the address as an nint, so it moves exactly four bytes, not
            // four CDBConfig elements. For example, r at 0x2000 yields ptr at 0x2000 + 4 = 0x2004.
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            // Both casts to kn* only relabel the address; no memory is read here, only inside civ
            // and ciu.
            if (civ((kn*)ptr) != null)
            {
                // ciu is reached only after civ gave a non-null result for this same address, so
                // the test must stay ahead of this call.
                return ciu((kn*)ptr).IsRollbackDDL();
            }
            // This fallback applies when civ returns null, and a caller sees the same false as a
            // real negative answer from ciu.
            return false;
        }

        /// <summary>
        /// Same shape as IsRollbackDDL; only the forwarded query changes, here to
        /// IsIncludeDDLInDMLTrans.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsIncludeDDLInDMLTrans(CDBConfig* r)
        {
            // r itself is not examined. Whatever r holds, four bytes are added and the result goes
            // straight to civ.
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsIncludeDDLInDMLTrans();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsTableSecurity through the offset address and returns false when civ yields
        /// null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsTableSecurity(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            // civ's result is used only for this null test and is then dropped.
            if (civ((kn*)ptr) != null)
            {
                // ciu is invoked as a separate call on the same address rather than reusing the
                // value civ returned.
                return ciu((kn*)ptr).IsTableSecurity();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsReadEvent. Nothing is cached, so each call runs civ and ciu again from
        /// scratch.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsReadEvent(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsReadEvent();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsUser through civ and ciu on r plus four bytes, with false when civ yields
        /// null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsUser(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsUser();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsGroup with the same offset, null test and false fallback as the queries
        /// above.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsGroup(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsGroup();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsLogins; a null civ result gives false without ciu ever being called.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsLogins(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsLogins();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsWebServiceProxyTable, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsWebServiceProxyTable(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsWebServiceProxyTable();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsTempTable; as with every query here, the address handed on is r plus four
        /// bytes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsTempTable(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsTempTable();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsDriverObjects, returning false when civ returns null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsDriverObjects(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsDriverObjects();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsCreateView; ciu runs only once civ's non-null check has passed.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsCreateView(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsCreateView();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsSecurityCommand; the offset address is the only argument passed down.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsSecurityCommand(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsSecurityCommand();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsChangePassword, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsChangePassword(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsChangePassword();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsParseSpecialChar, returning the bool from ciu's object unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsParseSpecialChar(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsParseSpecialChar();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsChangeDatabase, returning false without calling ciu when civ gives null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsChangeDatabase(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsChangeDatabase();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsIncreaseDecLen; the bool travels back from ciu's object with no further
        /// processing.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsIncreaseDecLen(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsIncreaseDecLen();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsBatch, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsBatch(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsBatch();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsRenameTable. Being static, it needs only the raw pointer and no Module1
        /// instance.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsRenameTable(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsRenameTable();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsDeleteColumn, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsDeleteColumn(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsDeleteColumn();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsIncreaseColLen. It and IsDecreaseColLen below each make their own civ and ciu
        /// calls.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsIncreaseColLen(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsIncreaseColLen();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsDecreaseColLen, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsDecreaseColLen(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsDecreaseColLen();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsChangeNull; the unsafe modifier is needed because the method takes and
        /// offsets a raw pointer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsChangeNull(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsChangeNull();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsIndexDescend, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsIndexDescend(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsIndexDescend();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsServer through the same four-byte offset and civ null test.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsServer(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsServer();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsRenameColumn, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsRenameColumn(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsRenameColumn();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsOData, returning the result of ciu's query as is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsOData(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsOData();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsKeyInfo, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsKeyInfo(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsKeyInfo();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsTriggerInfo; civ is consulted again here even if another query just ran.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsTriggerInfo(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsTriggerInfo();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsIdentitySystemProcedure, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsIdentitySystemProcedure(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsIdentitySystemProcedure();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsKeepViewText through civ and ciu on r plus four bytes.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsKeepViewText(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsKeepViewText();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsClusteredIndex. This query and IsClusteredPrimaryKey below are separate calls
        /// with separate results.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsClusteredIndex(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsClusteredIndex();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsClusteredPrimaryKey, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsClusteredPrimaryKey(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsClusteredPrimaryKey();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsBindInputParm; the bool is marshaled as one byte for interop callers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsBindInputParm(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsBindInputParm();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsFuncBind, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsFuncBind(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsFuncBind();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsFormatNumeric, returning the result of ciu's query unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsFormatNumeric(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsFormatNumeric();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsBindFloatAsString, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsBindFloatAsString(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsBindFloatAsString();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsFormatArgsAsExp through the same offset and null test.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsFormatArgsAsExp(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsFormatArgsAsExp();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsSqlPreserveSpace, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsSqlPreserveSpace(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsSqlPreserveSpace();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsAddOuterKeyworkBeforeTableName under the same name on ciu's object.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsAddOuterKeyworkBeforeTableName(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsAddOuterKeyworkBeforeTableName();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsCheckNullBind, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsCheckNullBind(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsCheckNullBind();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsStaticBind; ciu is called only after the civ check succeeds.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsStaticBind(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsStaticBind();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsBlobInColList. It and IsTextInColList below are independent queries.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsBlobInColList(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsBlobInColList();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsTextInColList, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsTextInColList(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsTextInColList();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsBinaryHexUpdate, returning ciu's answer as is.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsBinaryHexUpdate(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsBinaryHexUpdate();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsTSEqual, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsTSEqual(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsTSEqual();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsSupportDWCursor. IsSupportDWDynamicCursor below is queried separately.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsSupportDWCursor(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsSupportDWCursor();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsSupportDWDynamicCursor, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsSupportDWDynamicCursor(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsSupportDWDynamicCursor();
            }
            return false;
        }

        /// <summary>
        /// First numeric query, returning short and so carrying no MarshalAs attribute.
        /// </summary>
        internal unsafe static short GetBindSPInput(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetBindSPInput();
            }
            // The int literal -1 is a constant that fits in short, so it converts implicitly. With
            // civ returning null, GetBindSPInput yields -1.
            return -1;
        }

        /// <summary>
        /// Forwards GetCaseSensitive as a short, with -1 when civ yields null.
        /// </summary>
        internal unsafe static short GetCaseSensitive(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetCaseSensitive();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetQualifiers as a short, with -1 when civ yields null.
        /// </summary>
        internal unsafe static short GetQualifiers(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetQualifiers();
            }
            return -1;
        }

        /// <summary>
        /// From here the return type widens to int to match the forwarded queries. The fallback is
        /// still -1.
        /// </summary>
        internal unsafe static int GetMaxNameLength(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxNameLength();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetMaxOwnerLength as an int, with -1 when civ yields null.
        /// </summary>
        internal unsafe static int GetMaxOwnerLength(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxOwnerLength();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetMaxScale, returning ciu's int unchanged when civ's result is non-null.
        /// </summary>
        internal unsafe static int GetMaxScale(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxScale();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetMaxLongLength. It and GetMaxShortLength below each make their own civ and
        /// ciu calls.
        /// </summary>
        internal unsafe static int GetMaxLongLength(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxLongLength();
            }
            return -1;
        }

        internal unsafe static int GetMaxShortLength(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxShortLength();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetNumOfDataTypes, returning -1 without calling ciu when civ gives null.
        /// </summary>
        internal unsafe static int GetNumOfDataTypes(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetNumOfDataTypes();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetMaxConcat, returning -1 when civ yields null.
        /// </summary>
        internal unsafe static int GetMaxConcat(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxConcat();
            }
            return -1;
        }

        /// <summary>
        /// Boolean queries resume here with U1 marshaling and the false fallback.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsRPC(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsRPC();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsReturnValue, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsReturnValue(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsReturnValue();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsArrays. IsIndicatorArray and IsLengthArray below are separate queries.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsArrays(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsArrays();
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsIndicatorArray(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsIndicatorArray();
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsLengthArray(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsLengthArray();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsOutputArgs, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsOutputArgs(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsOutputArgs();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsBlobArgs, returning ciu's answer unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsBlobArgs(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsBlobArgs();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsCheckBlobLength. IsCheckArrayLength below is queried on its own.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsCheckBlobLength(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsCheckBlobLength();
            }
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsCheckArrayLength(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsCheckArrayLength();
            }
            return false;
        }

        /// <summary>
        /// Forwards IsLocalizeDate, the last Boolean query, returning false when civ yields null.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe static bool IsLocalizeDate(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).IsLocalizeDate();
            }
            return false;
        }

        /// <summary>
        /// Numeric queries return short again from here to the end, each with the -1 fallback.
        /// </summary>
        internal unsafe static short GetMaxBytesPerArg(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxBytesPerArg();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetMaxBytesPerArray as a short, with -1 when civ yields null.
        /// </summary>
        internal unsafe static short GetMaxBytesPerArray(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetMaxBytesPerArray();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetBytesPerIndicator. It and GetBytesPerLength below each make separate civ and
        /// ciu calls.
        /// </summary>
        internal unsafe static short GetBytesPerIndicator(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetBytesPerIndicator();
            }
            return -1;
        }

        /// <summary>
        /// Forwards GetBytesPerLength as a short through the same offset address.
        /// </summary>
        internal unsafe static short GetBytesPerLength(CDBConfig* r)
        {
            CDBConfig* ptr = (CDBConfig*)((nint)r + 4);
            if (civ((kn*)ptr) != null)
            {
                return ciu((kn*)ptr).GetBytesPerLength();
            }
            // Here, as in every numeric wrapper, -1 comes back only through this fallback path,
            // when civ yields null.
            return -1;
        }
    }
}
