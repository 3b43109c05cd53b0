/*
 * Keeps a tagged value record and a growable array of 4-byte value addresses, working on raw
 * memory at fixed byte offsets. Each setter writes a type code at offset 4 and a by-reference flag
 * at offset 8. It marks scalar (0) or vector (1) at offset 16, a rank of 1 or 2 at offset 20 for
 * vector forms, and rows and columns at 24 and 28 for matrices; the payload goes in a slot
 * reserved for that type. A getter succeeds, returning 1, only when the stored type code matches
 * its own; otherwise it returns 0 and leaves its output untouched. The array helpers compute
 * growth, allocate blocks (aligned to 32 bytes from 4096 bytes up) and free them again, and
 * VectorChangeArray must find the same size that Allocate requested to undo the alignment. Every
 * address is read and written as a 32-bit int, so element sizes and offsets assume 4-byte
 * pointers.
 */
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal unsafe static void VectorDestroy(std.ce* self, DBDriver.IDBValue** first, DBDriver.IDBValue** last)
	{
	}

	/// <summary>
	/// Frees the current block, if any, then installs _Newvec as the words at offsets 0, 4 and 8:
	/// start, start plus _Newsize elements, and start plus _Newcapacity elements. For example, with
	/// _Newvec at 0x1000, size 3 and capacity 6, the words become 0x1000, 0x100C and 0x1018.
	/// </summary>
	internal unsafe static void VectorChangeArray(std.ce* self, DBDriver.IDBValue** _Newvec, uint _Newsize, uint _Newcapacity)
	{
		void* block;
		uint byteCount;
		uint oldFirst;
		uint rawBlock;
		// Offset 4 holds the address one past the last used element.
		DBDriver.IDBValue*** lastField = (DBDriver.IDBValue***)((nint)self + 4);
		// Offset 0 is the start of the current block; zero means nothing is allocated and nothing
		// is freed.
		oldFirst = (uint)(*(int*)(nint)self);
		if (oldFirst != 0)
		{
			// Byte span from start to the capacity end at offset 8, rounded down to a multiple of
			// 4. This equals capacity times 4, the size Allocate used, so the same branch as at
			// allocation is chosen here.
			byteCount = (uint)((int)((uint)(*(int*)((nint)self + 8)) - oldFirst) >> 2 << 2);
			block = (void*)oldFirst;
			// Blocks of 4096 bytes or more came from AllocateAligned, which stored the raw address
			// just below the aligned one and asked for 35 extra bytes; both must be undone before
			// freeing.
			if (byteCount >= 4096)
			{
				byteCount = byteCount + 35;
				rawBlock = (uint)(*(int*)((nint)block - 4));
				// AllocateAligned leaves a gap of 4 to 35 bytes between the raw and aligned
				// addresses, so gap minus 4 must be at most 31. As an unsigned value, a raw
				// address above the aligned one wraps to a huge number and also fails the check.
				if (!((nuint)((nint)block - (int)rawBlock - 4) > 31u))
				{
					block = (void*)rawBlock;
				}
				else
				{
					_invoke_watson((char*)0, (char*)0, (char*)0, 0u, 0u);
				}
			}
			// Receives the raw block and the padded size for large blocks, or the block as handed
			// out for small ones.
			delete(block, byteCount);
		}
		*(int*)self = (int)_Newvec;
		*(int*)lastField = (int)((int)_Newsize * 4 + (nint)_Newvec);
		*(int*)((nint)self + 8) = (int)((int)_Newcapacity * 4 + (nint)_Newvec);
	}

	/// <summary>
	/// Grows capacity by half and takes the larger of that and _Newsize, capped at 1073741823
	/// elements. For example, capacity 10 gives 15; with _Newsize 12 the result is 15, and with
	/// _Newsize 20 it is 20.
	/// </summary>
	internal unsafe static uint VectorCalculateGrowth(std.ce* self, uint _Newsize)
	{
		// Capacity in elements is the byte span from start to capacity end divided by 4.
		uint oldCapacity = (uint)(*(int*)((nint)self + 8) - *(int*)self >> 2);
		uint result;
		uint geometric;
		uint half = oldCapacity >> 1;
		// Tests whether old plus half would pass the cap without computing that sum. With capacity
		// 800,000,000, half is 400,000,000, the limit minus half is 673,741,823, so the cap is
		// returned.
		if (oldCapacity > 1073741823 - half)
		{
			return 1073741823u;
		}
		geometric = half + oldCapacity;
		if (geometric >= _Newsize)
		{
			result = geometric;
		}
		else
		{
			result = _Newsize;
		}
		return result;
	}

	/// <summary>
	/// 1073741823 is 2^30 - 1, the largest element count whose size in bytes, times 4, still fits
	/// in 32 bits (4294967292).
	/// </summary>
	internal unsafe static uint VectorMaxSize(std.ce* self)
	{
		return 1073741823u;
	}

	internal unsafe static DBDriver.IDBValue** Unfancy(DBDriver.IDBValue** _Val)
	{
		return _Val;
	}

	internal unsafe static DBDriver.IDBValue** Forward(DBDriver.IDBValue** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies the bytes between _First and _Last to _Dest with memmove, which allows the ranges to
	/// overlap. It returns the destination address one past the last copied element.
	/// </summary>
	internal unsafe static DBDriver.IDBValue** CopyMemmove(DBDriver.IDBValue** _First, DBDriver.IDBValue** _Last, DBDriver.IDBValue** _Dest)
	{
		sbyte* destination;
		uint byteCount = (uint)(int)((nint)_Last - (nint)_First);
		destination = (sbyte*)_Dest;
		memmove((void*)destination, _First, byteCount);
		return (DBDriver.IDBValue**)((nint)destination + (int)byteCount);
	}

	/// <summary>
	/// Reads the 32-bit word stored at _Val and returns it as an element address.
	/// </summary>
	internal unsafe static DBDriver.IDBValue** Dereference(DBDriver.IDBValue*** _Val)
	{
		return (DBDriver.IDBValue**)*(int*)_Val;
	}

	/// <summary>
	/// Copies the word at offset 4 into offset 0 and returns it, so afterwards both words hold the
	/// same address.
	/// </summary>
	internal unsafe static DBDriver.IDBValue** BackoutRelease(std.di* self)
	{
		int last = *(int*)((nint)self + 4);
		*(int*)self = last;
		return (DBDriver.IDBValue**)last;
	}

	internal unsafe static void BackoutDestroy(std.di* self)
	{
	}

	/// <summary>
	/// Sets the words at offsets 0 and 4 to _Dest and stores the _Al_ address at offset 8, then
	/// returns self for chaining.
	/// </summary>
	internal unsafe static std.di* BackoutConstruct(std.di* self, DBDriver.IDBValue** _Dest, std.cr* _Al_)
	{
		*(int*)self = (int)_Dest;
		*(int*)((nint)self + 4) = (int)_Dest;
		*(int*)((nint)self + 8) = (int)_Al_;
		return self;
	}

	internal unsafe static uint AllocatorMaxSize(std.cr* allocator)
	{
		return 1073741823u;
	}

	internal unsafe static std.cr* GetAllocator(std.ce* self)
	{
		// Returns the same address reinterpreted; no separate object is involved.
		return (std.cr*)self;
	}

	internal unsafe static uint VectorCapacity(std.ce* self)
	{
		return (uint)(*(int*)((nint)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static DBDriver.IDBValue** Allocate(std.cr* allocator, uint _Count)
	{
		if (_Count > 1073741823)
		{
			aeh();
		}
		uint byteCount = _Count * 4;
		void* block;
		if (byteCount == 0)
		{
			block = null;
		}
		else if (byteCount >= 4096)
		{
			block = AllocateAligned(byteCount);

		}
		else
		{
			block = @new(byteCount);
		}

		return (DBDriver.IDBValue**)block;
	}

	internal unsafe static DBDriver.IDBValue*** Forward(DBDriver.IDBValue*** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Copies _Byte_count bytes with memmove and returns _Dest advanced by that many bytes; the
	/// result depends only on the byte count.
	/// </summary>
	internal unsafe static DBDriver.IDBValue** CopyBytes(sbyte* _First_ch, DBDriver.IDBValue** _Dest, uint _Byte_count, uint _Object_count)
	{
		memmove((void*)_Dest, _First_ch, _Byte_count);
		return (DBDriver.IDBValue**)((nint)_Dest + (int)_Byte_count);
	}

	internal unsafe static DBDriver.IDBValue** Move(DBDriver.IDBValue** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Stores the 4-byte address held at value into the slot at _Ptr.
	/// </summary>
	internal unsafe static void Construct(std.cr* allocator, DBDriver.IDBValue** _Ptr, DBDriver.IDBValue** value)
	{
		*(int*)_Ptr = *(int*)value;
	}

	/// <summary>
	/// Same limit check as Allocate, so the product fits in 32 bits: 1073741823 elements give
	/// 4294967292 bytes.
	/// </summary>
	internal static uint GetSizeOfN(uint _Count)
	{
		if (_Count > 1073741823)
		{
			aeh();
		}
		return _Count * 4;
	}

	internal unsafe static void* AllocateBytes(uint _Bytes)
	{
		if (_Bytes == 0)
		{
			return null;
		}
		if (_Bytes >= 4096)
		{
			return AllocateAligned(_Bytes);
		}
		return @new(_Bytes);
	}

	internal unsafe static std.cr* GetAllocator(std.cs* self)
	{
		return (std.cr*)self;
	}

	/// <summary>
	/// Requests 35 bytes more than needed, rounds the address up to a 32-byte boundary, and stores
	/// the raw address in the 4 bytes just below the result.
	/// </summary>
	internal unsafe static void* AllocateAligned(uint _Bytes)
	{
		uint rawBlock;
		void* aligned;
		uint blockSize = _Bytes + 35;
		// If _Bytes + 35 wraps past the 32-bit range, the sum is not larger than _Bytes, so aeh is
		// called.
		if (blockSize <= _Bytes)
		{
			aeh();
		}
		rawBlock = (uint)@new(blockSize);
		// A zero address from @new is routed to _invoke_watson, so no aligned address is computed
		// from zero.
		if (rawBlock == 0)
		{
			_invoke_watson((char*)0, (char*)0, (char*)0, 0u, 0u);
		}
		// 4294967264 is 0xFFFFFFE0, which clears the low five bits. Raw 0x1004 plus 35 is 0x1027,
		// which rounds to 0x1020, a gap of 28. Raw 0x101C gives the minimum gap of 4, and raw
		// 0x101D gives the maximum of 35, so the word below always lies inside the block.
		aligned = (void*)(rawBlock + 35 & 4294967264u);
		*(int*)((nint)aligned - 4) = (int)rawBlock;
		return aligned;
	}

	/// <summary>
	/// Placement form: ignores size and returns _Where unchanged, so construction happens in memory
	/// the caller already owns.
	/// </summary>
	internal unsafe static void* @new(uint size, void* _Where, ad.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// Writes _C into _N consecutive 2-byte slots starting at _S and returns _S. When _N is 0,
	/// nothing is written.
	/// </summary>
	internal unsafe static char* wmemset(char* _S, [MarshalAs(UnmanagedType.U2)] char _C, uint _N)
	{
		char* ptr = _S;
		if (0 < _N)
		{
			do
			{
				*ptr = _C;
				ptr = (char*)((nint)ptr + 2);
				_N--;
			}
			while (0 < _N);
		}
		return _S;
	}

	internal unsafe static void ContainerSwapAll(std._Container_base0* self, std._Container_base0* other)
	{
	}

	internal unsafe static std._Fake_proxy_ptr_impl* FakeProxyConstruct(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container)
	{
		return self;
	}

	internal unsafe static void FakeProxyDestroy(std._Fake_proxy_ptr_impl* self)
	{
	}

	internal unsafe static int ValueGetString(DBDriver.IDBValue* self, char** pValue)
	{
		return 0;
	}

	internal unsafe static int ValueGetString(DBDriver.IDBValue* self, char** pValue, int bCurrentCulture)
	{
		return 0;
	}

	internal unsafe static void ValueSetString(DBDriver.IDBValue* self, char* pValue)
	{
	}

	internal unsafe static void ValueSetDouble(DBDriver.IDBValue* self, double dValue, int bIsRef)
	{
	}

	internal unsafe static void DBValueRelease(DBDriver.CDBValue* self)
	{
	}

	/// <summary>
	/// Measures pName by scanning 2-byte units up to a zero unit; the byte distance shifted right
	/// by 1 is the character count. That count and the pointer go to awb for the text at offset
	/// 423. pName is read without a null check, so it must at least point to a terminating zero; an
	/// empty name gives length 0.
	/// </summary>
	internal unsafe static void DBValueSetName(DBDriver.CDBValue* self, char* pName)
	{
		char* end = pName;
		if (*(short*)pName != 0)
		{
			do
			{
				end = (char*)((nint)end + 2);
			}
			while (*(short*)end != 0);
		}
		awb((std.cb*)((nint)self + 423), pName, (uint)(int)((nint)end - (nint)pName >> 1));
	}

	/// <summary>
	/// Same measuring loop as DBValueSetName, but the text goes to offset 447.
	/// </summary>
	internal unsafe static void DBValueSetTypeName(DBDriver.CDBValue* self, char* pTypeName)
	{
		char* end = pTypeName;
		if (*(short*)pTypeName != 0)
		{
			do
			{
				end = (char*)((nint)end + 2);
			}
			while (*(short*)end != 0);
		}
		awb((std.cb*)((nint)self + 447), pTypeName, (uint)(int)((nint)end - (nint)pTypeName >> 1));
	}

	/// <summary>
	/// Type code 1, scalar (0 at offset 16), with offset 12 cleared and the value at offset 44.
	/// </summary>
	internal unsafe static void DBValueSetShort(DBDriver.CDBValue* self, short nValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 1;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(short*)((nint)self + 44) = nValue;
	}

	/// <summary>
	/// Only the type code is tested, not the scalar/vector word at offset 16, so a record set
	/// through DBValueSetShortArray also passes and yields whatever offset 44 holds.
	/// </summary>
	internal unsafe static int DBValueGetShort(DBDriver.CDBValue* self, short* pValue)
	{
		int result = 0;
		if (1 == *(int*)((nint)self + 4))
		{
			*pValue = *(short*)((nint)self + 44);
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Type code 1 with the vector marker. The elements are copied into the embedded vector at
	/// offset 46, and rank 1 is written last at offset 20.
	/// </summary>
	internal unsafe static void DBValueSetShortArray(DBDriver.CDBValue* self, std.ei* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 1;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.ei* target = (std.ei*)((nint)self + 46);
		// Skips the copy when the caller passes the embedded vector itself, so it is not assigned
		// from its own storage.
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			// Element count is the byte span between the source's first two words divided by 2 for
			// 2-byte shorts; for example, first 0x2000 and last 0x200A give 5 elements.
			arh(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 1));
		}
		*(int*)((nint)self + 20) = 1;
	}

	/// <summary>
	/// Returns the address of the embedded vector at offset 46 rather than a copy, so the caller
	/// sees later changes and must not use it after the record is gone.
	/// </summary>
	internal unsafe static int DBValueGetShortArray(DBDriver.CDBValue* self, std.ei** ppValue)
	{
		int result = 0;
		if (1 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 46);
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Writes rank 2 and stores lRows and lCols as given; the elements go into the same flat vector
	/// as the 1-D form, and their count comes from the vector alone.
	/// </summary>
	internal unsafe static void DBValueSetShortMatrix(DBDriver.CDBValue* self, std.ei* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 1;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.ei* target = (std.ei*)((nint)self + 46);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			arh(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 1));
		}
	}

	/// <summary>
	/// Type code 9 for unsigned shorts; the scalar slot is at offset 58 and the vector at offset
	/// 60.
	/// </summary>
	internal unsafe static void DBValueSetUShort(DBDriver.CDBValue* self, ushort unValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 9;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(ushort*)((nint)self + 58) = unValue;
	}

	/// <summary>
	/// Succeeds only for type code 9, so a value set as a signed short (code 1) is not returned
	/// here.
	/// </summary>
	internal unsafe static int DBValueGetUShort(DBDriver.CDBValue* self, ushort* pValue)
	{
		int result = 0;
		if (9 == *(int*)((nint)self + 4))
		{
			*pValue = *(ushort*)((nint)self + 58);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetUShortArray(DBDriver.CDBValue* self, std.ej* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 9;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		// Same copy as the short vector, with a 2-byte element size, but into the slot at offset
		// 60.
		std.ej* target = (std.ej*)((nint)self + 60);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			arc(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 1));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetUShortArray(DBDriver.CDBValue* self, std.ej** ppValue)
	{
		int result = 0;
		if (9 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 60);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetUShortMatrix(DBDriver.CDBValue* self, std.ej* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 9;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.ej* target = (std.ej*)((nint)self + 60);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			arc(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 1));
		}
	}

	/// <summary>
	/// Type code 2 for 32-bit ints; the value is at offset 72 and the vector at offset 76.
	/// </summary>
	internal unsafe static void DBValueSetInt(DBDriver.CDBValue* self, int nValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 2;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(int*)((nint)self + 72) = nValue;
	}

	internal unsafe static int DBValueGetInt(DBDriver.CDBValue* self, int* pValue)
	{
		int result = 0;
		if (2 == *(int*)((nint)self + 4))
		{
			*(int*)(nint)pValue = *(int*)((nint)self + 72);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetIntArray(DBDriver.CDBValue* self, std.ek* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 2;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.ek* target = (std.ek*)((nint)self + 76);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			// Count uses a shift of 2 for 4-byte ints: a 40-byte span gives 10 elements.
			aqx(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetIntArray(DBDriver.CDBValue* self, std.ek** ppValue)
	{
		int result = 0;
		if (2 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 76);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetIntMatrix(DBDriver.CDBValue* self, std.ek* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 2;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.ek* target = (std.ek*)((nint)self + 76);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			aqx(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
	}

	/// <summary>
	/// Type code 10 for unsigned ints; the value is at offset 88 and the vector at offset 92.
	/// </summary>
	internal unsafe static void DBValueSetUInt(DBDriver.CDBValue* self, uint unValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 10;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(int*)((nint)self + 88) = (int)unValue;
	}

	internal unsafe static int DBValueGetUInt(DBDriver.CDBValue* self, uint* pValue)
	{
		int result = 0;
		if (10 == *(int*)((nint)self + 4))
		{
			*(int*)(nint)pValue = *(int*)((nint)self + 88);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetUIntArray(DBDriver.CDBValue* self, std.el* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 10;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.el* target = (std.el*)((nint)self + 92);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			aqs(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetUIntArray(DBDriver.CDBValue* self, std.el** ppValue)
	{
		int result = 0;
		if (10 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 92);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetUIntMatrix(DBDriver.CDBValue* self, std.el* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 10;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.el* target = (std.el*)((nint)self + 92);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			aqs(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
	}

	/// <summary>
	/// Type code 20 for 64-bit values, with the 8-byte value at offset 104 and the vector at offset
	/// 112.
	/// </summary>
	internal unsafe static void DBValueSetInt64(DBDriver.CDBValue* self, long nValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 20;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(long*)((nint)self + 104) = nValue;
	}

	internal unsafe static int DBValueGetInt64(DBDriver.CDBValue* self, long* pValue)
	{
		int result = 0;
		if (20 == *(int*)((nint)self + 4))
		{
			*(long*)(nint)pValue = *(long*)((nint)self + 104);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetInt64Array(DBDriver.CDBValue* self, std.em* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 20;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.em* target = (std.em*)((nint)self + 112);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			// Shift of 3 for 8-byte elements: a 24-byte span gives 3 elements.
			aqn(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 3));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetInt64Array(DBDriver.CDBValue* self, std.em** ppValue)
	{
		int result = 0;
		if (20 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 112);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetInt64Matrix(DBDriver.CDBValue* self, std.em* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 20;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.em* target = (std.em*)((nint)self + 112);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			aqn(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 3));
		}
	}

	/// <summary>
	/// Type code 19 holds a 4-byte int at offset 124, separate from type code 2, so DBValueGetInt
	/// does not read a value set here.
	/// </summary>
	internal unsafe static void DBValueSetLong(DBDriver.CDBValue* self, int lValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 19;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(int*)((nint)self + 124) = lValue;
	}

	internal unsafe static int DBValueGetLong(DBDriver.CDBValue* self, int* pValue)
	{
		int result = 0;
		if (19 == *(int*)((nint)self + 4))
		{
			*(int*)(nint)pValue = *(int*)((nint)self + 124);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetLongArray(DBDriver.CDBValue* self, std.en* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 19;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.en* target = (std.en*)((nint)self + 128);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			// Same 4-byte element count as the int vector, but into the slot at offset 128.
			aqi(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetLongArray(DBDriver.CDBValue* self, std.en** ppValue)
	{
		int result = 0;
		if (19 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 128);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetLongMatrix(DBDriver.CDBValue* self, std.en* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 19;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.en* target = (std.en*)((nint)self + 128);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			aqi(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
	}

	/// <summary>
	/// Type code 21 with a single byte at offset 228; the byte vector follows right after, at
	/// offset 229.
	/// </summary>
	internal unsafe static void DBValueSetByte(DBDriver.CDBValue* self, byte bValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 21;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(byte*)((nint)self + 228) = bValue;
	}

	internal unsafe static int DBValueGetByte(DBDriver.CDBValue* self, byte* pValue)
	{
		int result = 0;
		if (21 == *(int*)((nint)self + 4))
		{
			*pValue = *(byte*)((nint)self + 228);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetByteArray(DBDriver.CDBValue* self, std.eo* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 21;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.eo* target = (std.eo*)((nint)self + 229);
		if ((nint)target != (nint)vctValue)
		{
			uint first = (uint)(*(int*)vctValue);
			// Elements are single bytes, so the count is the raw address difference with no shift.
			aqd(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4)) - first);
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetByteArray(DBDriver.CDBValue* self, std.eo** ppValue)
	{
		int result = 0;
		if (21 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 229);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetByteMatrix(DBDriver.CDBValue* self, std.eo* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 21;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.eo* target = (std.eo*)((nint)self + 229);
		if ((nint)target != (nint)vctValue)
		{
			uint first = (uint)(*(int*)vctValue);
			aqd(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4)) - first);
		}
	}

	/// <summary>
	/// Type code 7 stores the flag as a 4-byte int at offset 212; any nonzero bValue is kept as
	/// given.
	/// </summary>
	internal unsafe static void DBValueSetBool(DBDriver.CDBValue* self, int bValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 7;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(int*)((nint)self + 212) = bValue;
	}

	internal unsafe static int DBValueGetBool(DBDriver.CDBValue* self, int* pValue)
	{
		int result = 0;
		if (7 == *(int*)((nint)self + 4))
		{
			*(int*)(nint)pValue = *(int*)((nint)self + 212);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetBoolArray(DBDriver.CDBValue* self, std.ek* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 7;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		// Boolean vectors use the same 4-byte vector copy as ints, but at their own offset 216, so
		// they never share storage with the int vector at offset 76.
		std.ek* target = (std.ek*)((nint)self + 216);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			aqx(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetBoolArray(DBDriver.CDBValue* self, std.ek** ppValue)
	{
		int result = 0;
		if (7 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 216);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetBoolMatrix(DBDriver.CDBValue* self, std.ek* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 7;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.ek* target = (std.ek*)((nint)self + 216);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			aqx(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
	}

	/// <summary>
	/// Type code 18 stores a 2-byte character at offset 241; the getter reads it back as a short,
	/// which is the same two bytes.
	/// </summary>
	internal unsafe static void DBValueSetChar(DBDriver.CDBValue* self, [MarshalAs(UnmanagedType.U2)] char cValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 18;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(char*)((nint)self + 241) = cValue;
	}

	internal unsafe static int DBValueGetChar(DBDriver.CDBValue* self, char* pValue)
	{
		int result = 0;
		if (18 == *(int*)((nint)self + 4))
		{
			*(short*)(nint)pValue = *(short*)((nint)self + 241);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetCharArray(DBDriver.CDBValue* self, std.ep* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 18;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.ep* target = (std.ep*)((nint)self + 243);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			// 2-byte character elements, copied into the slot at offset 243.
			apy(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 1));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetCharArray(DBDriver.CDBValue* self, std.ep** ppValue)
	{
		int result = 0;
		if (18 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 243);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetCharMatrix(DBDriver.CDBValue* self, std.ep* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 18;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		std.ep* target = (std.ep*)((nint)self + 243);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			apy(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 1));
		}
	}

	/// <summary>
	/// Type code 6. A null lpValue changes only the header words and leaves any earlier text at
	/// offset 255 in place; otherwise the text is measured to its zero terminator and handed to
	/// awb.
	/// </summary>
	internal unsafe static void DBValueSetString(DBDriver.CDBValue* self, char* lpValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 6;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		if (lpValue != null)
		{
			char* end = lpValue;
			if (*(short*)lpValue != 0)
			{
				do
				{
					end = (char*)((nint)end + 2);
				}
				while (*(short*)end != 0);
			}
			awb((std.cb*)((nint)self + 255), lpValue, (uint)(int)((nint)end - (nint)lpValue >> 1));
		}
	}

	/// <summary>
	/// Returns a pointer into the record's own storage, not a copy. If the word at offset 20 of the
	/// embedded text exceeds 7, the first word of the embedded text is returned as the character
	/// address; otherwise the embedded text's own address is used.
	/// </summary>
	internal unsafe static int DBValueGetString(DBDriver.CDBValue* self, char** lpValue)
	{
		std.cb* text;
		char* value;
		int result = 0;
		if (6 == *(int*)((nint)self + 4))
		{
			text = (std.cb*)((nint)self + 255);
			value = (char*)text;
			if ((byte)((uint)(*(int*)((nint)text + 20)) > 7u ? 1 : 0) != 0)
			{
				value = (char*)*(int*)text;
			}
			*(int*)lpValue = (int)value;
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetStringArray(DBDriver.CDBValue* self, std.eq* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 6;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.eq* target = (std.eq*)((nint)self + 279);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			// String elements take 24 bytes each, so the count is the byte span divided by 24; for
			// example, a 72-byte span gives 3 strings.
			apt(target, (void*)first, (uint)((*(int*)((nint)vctValue + 4) - first) / 24));
		}
		*(int*)((nint)self + 20) = 1;
	}

	internal unsafe static int DBValueGetStringArray(DBDriver.CDBValue* self, std.eq** ppValue)
	{
		int result = 0;
		if (6 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 279);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetStringMatrix(DBDriver.CDBValue* self, std.eq* vctValue, uint lRows, uint lCols, int bIsRef)
	{
		*(int*)((nint)self + 4) = 6;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 20) = 2;
		*(int*)((nint)self + 24) = (int)lRows;
		*(int*)((nint)self + 28) = (int)lCols;
		*(int*)((nint)self + 16) = 1;
		// Matrix form of the string vector; rows and columns are recorded, but the elements still
		// land in the flat vector at offset 279.
		std.eq* target = (std.eq*)((nint)self + 279);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			apt(target, (void*)first, (uint)((*(int*)((nint)vctValue + 4) - first) / 24));
		}
	}

	/// <summary>
	/// Type code 3 stores a 4-byte float at offset 140.
	/// </summary>
	internal unsafe static void DBValueSetFloat(DBDriver.CDBValue* self, float fValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 3;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 0;
		*(float*)((nint)self + 140) = fValue;
	}

	internal unsafe static int DBValueGetFloat(DBDriver.CDBValue* self, float* pValue)
	{
		int result = 0;
		if (3 == *(int*)((nint)self + 4))
		{
			*pValue = *(float*)((nint)self + 140);
			result = 1;
		}
		return result;
	}

	internal unsafe static void DBValueSetFloatArray(DBDriver.CDBValue* self, std.er* vctValue, int bIsRef)
	{
		*(int*)((nint)self + 4) = 3;
		*(int*)((nint)self + 8) = bIsRef;
		*(int*)((nint)self + 12) = 0;
		*(int*)((nint)self + 16) = 1;
		std.er* target = (std.er*)((nint)self + 144);
		if ((nint)target != (nint)vctValue)
		{
			int first = *(int*)vctValue;
			// 4-byte float elements are copied into the slot at offset 144; the count is the byte
			// span shifted right by 2.
			apo(target, (void*)first, (uint)(*(int*)((nint)vctValue + 4) - first >> 2));
		}
		*(int*)((nint)self + 20) = 1;
	}

	/// <summary>
	/// Succeeds only for type code 3 and returns the address of the embedded vector at offset 144,
	/// not a copy.
	/// </summary>
	internal unsafe static int DBValueGetFloatArray(DBDriver.CDBValue* self, std.er** ppValue)
	{
		int result = 0;
		if (3 == *(int*)((nint)self + 4))
		{
			*(int*)ppValue = (int)((nint)self + 144);
			result = 1;
		}
		return result;
	}
}
