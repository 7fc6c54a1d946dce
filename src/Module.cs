/*
 * Runs the main form as the program's entry point and supplies raw-memory helpers for narrow and
 * wide strings and for vectors of strings and 68-byte pattern records, all reached through fixed
 * byte offsets. A string is 28 bytes: offset 4 holds the characters inline or, once the capacity
 * at offset 24 reaches the heap threshold, a pointer to them, and offset 20 holds the length. A
 * vector keeps begin, end and capacity-end pointers at offsets 4, 8 and 12. Tidy and Destroy
 * routines free heap buffers and return strings to an empty inline state, Copy and Fill routines
 * assign record fields one by one, and size routines divide the byte span by the element size.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using garvolix;
using std;
using Pattern = garvolix._CFilePatternMatcher.Pattern;

internal partial class Module {
    // Methods
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe byte* _mbslwr(byte* p0);
    /// <summary>
    /// The Unmanaged flag binds each extern here to native code of the same name, and
    /// SuppressUnmanagedCodeSecurity drops the security stack walk on each call, so these take raw
    /// pointers and return raw native results.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow(void* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* memmove(void* p0, void* p1, uint p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint strlen(sbyte* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint SHGetFileInfoA(sbyte* p0, uint p1, _SHFILEINFOA* p2, uint p3, uint p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(uint p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StringBaseXlen(std._String_base* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void StringBaseXran(std._String_base* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CloseHandle(void* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetFileTime(void* p0, _FILETIME* p1, _FILETIME* p2, _FILETIME* p3);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ReadFile(void* p0, void* p1, uint p2, uint* p3, _OVERLAPPED* p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* CreateFileA(sbyte* p0, uint p1, uint p2, _SECURITY_ATTRIBUTES* p3, uint p4, uint p5, void* p6);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int memcmp(void* p0, void* p1, uint p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int lstrlenA(sbyte* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ExceptionDestruct(exception* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void NativeRelease(void* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe exception* ExceptionConstruct(exception* p0, exception* p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int MultiByteToWideChar(uint p0, uint p1, sbyte* p2, int p3, char* p4, int p5);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe exception* ExceptionConstruct(exception* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int FindClose(void* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int FindNextFileA(void* p0, _WIN32_FIND_DATAA* p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* FindFirstFileA(sbyte* p0, _WIN32_FIND_DATAA* p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetCurrentDirectoryA(sbyte* p0);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetCurrentDirectoryA(uint p0, sbyte* p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern uint _WinMainCRTStartup();

    [System.STAThread]
    public static unsafe int Main()
    {
        // WinMain reads none of its arguments, so null handles, a null command line and 0 are
        // passed, and its 0 is returned after the main form closes.
        return WinMain(null, null, null, 0);
    }

    public static unsafe int WinMain(HINSTANCE__* hInstance, HINSTANCE__* hPrevInstance, sbyte* lpCmdLine, int nCmdShow)
    {
        // Windows Forms needs a single-threaded apartment on the UI thread for COM-based features;
        // [STAThread] on Main sets it before the first form is created.
        Application.Run(new CompilationCleaner.MainFrm());
        return 0;
    }


	public static unsafe void TidyPatternVector(PatternVector* e)
	{
		// A zero begin pointer means no block was allocated; either way the vector ends with
		// begin, end and capacity-end all zero, which PatternVectorSize reads as 0.
		uint num = *(uint*)((int)e + 4);
		if (num != 0)
		{
			// Records are destroyed over [begin, end) before their block is freed, so none is
			// touched after release.
			DestroyPatterns((Pattern*)num, (Pattern*)(*(int*)((int)e + 8)), (PatternAllocator*)e, default(std._Nonscalar_ptr_iterator_tag));
			delete((void*)(*(uint*)((int)e + 4)));
		}
		*(uint*)((int)e + 4) = 0u;
		*(int*)((int)e + 8) = 0;
		*(uint*)((int)e + 12) = 0u;
	}

	public static unsafe uint PatternVectorSize(PatternVector* e)
	{
		uint num = *(uint*)((int)e + 4);
		int num2;
		if (num == 0)
		{
			num2 = 0;
		}
		else
		{
			// Byte span over the 68-byte record size: begin 0x1000 and end 0x1088 give 136 / 68 =
			// 2.
			num2 = (*(int*)((int)e + 8) - (int)num)/ 68;
		}
		return (uint)num2;
	}

	public static unsafe byte* StringCStr(StdString* e)
	{
		byte* result;
		// Capacity 16 or more means offset 4 holds the heap address of the characters; below that
		// the 16 bytes from offset 4 hold them inline, so a string of capacity 15 returns e + 4.
		if (16u <= (uint)(*(int*)((int)e + 24)))
		{
			result = (byte*)(*(int*)((int)e + 4));
		}
		else
		{
			result = (byte*)((int)e + 4);
		}
		return result;
	}

	public static unsafe void TidyWString(StdWString* e)
	{
		// Wide characters take two bytes, so the same 16 inline bytes fit 8 and the heap threshold
		// is 8; the reset leaves capacity 7, length 0 and a 16-bit nul.
		if (8u <= (uint)(*(int*)((int)e + 24)))
		{
			delete((void*)(*(uint*)((int)e + 4)));
		}
		*(int*)((int)e + 24) = 7;
		*(int*)((int)e + 20) = 0;
		*(short*)((int)e + 4) = 0;
	}

	public static unsafe void ResizeWString(StdWString* e, uint _Newsize)
	{
		uint num = *(uint*)((int)e + 20);
		if (_Newsize <= num)
		{
			// Shrinking erases from _Newsize with uint.MaxValue as the count; growing appends the
			// difference as nul characters, so length 5 resized to 8 appends 3.
			WStringErase(e, _Newsize, uint.MaxValue);
		}
		else
		{
			WStringAppend(e, _Newsize - num, '\0');
		}
	}

	public static unsafe void ReserveWString(StdWString* e, uint _Newcap)
	{
		uint num = *(uint*)((int)e + 20);
		// Reserving below the current length or at the present capacity does nothing; otherwise
		// the length is saved and handed to WStringSetLength only when WStringGrow returns true.
		if (num <= _Newcap && *(int*)((int)e + 24) != (int)_Newcap)
		{
			uint num2 = num;
			if (WStringGrow(e, _Newcap, true))
			{
				WStringSetLength(e, num2);
			}
		}
	}

	public static unsafe void TidyString(StdString* e)
	{
		// After the reset the capacity is 15, so a second call frees nothing and a buffer is never
		// freed twice.
		if (16u <= (uint)(*(int*)((int)e + 24)))
		{
			delete((void*)(*(uint*)((int)e + 4)));
		}
		*(int*)((int)e + 24) = 15;
		*(int*)((int)e + 20) = 0;
		*(sbyte*)((int)e + 4) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static unsafe bool WStringInside(StdWString* e, char* _Ptr)
	{
		StdWString* ptr;
		int num;
		char* ptr3;
		char* ptr4;
		// True when _Ptr lies in [start, start + length): with characters at 0x2000 and length 5
		// the end is 0x200A, so 0x2008 is inside and 0x200A is not.
		uint num2 = *(uint*)((int)e + 24);
		if (8u <= num2)
		{
			ptr = (StdWString*)((int)e + 4);
			num = *(int*)ptr;
		}
		else
		{
			ptr = (StdWString*)((int)e + 4);
			num = (int)ptr;
		}
		char* ptr2 = (char*)num;
		if (_Ptr >= ptr2)
		{
			if (8u <= num2)
			{
				ptr3 = (char*)(*(int*)ptr);
			}
			else
			{
				ptr3 = (char*)ptr;
			}
			// Length counts 16-bit characters, hence the doubling to get a byte offset.
			ptr4 = (char*)(*(int*)((int)e + 20) * 2 + (int)ptr3);
			if (_Ptr < ptr4)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Destroys only the records in the range; the vector's pointers and block are left as they
	/// are.
	/// </summary>
	public static unsafe void DestroyPatternVectorRange(PatternVector* e, Pattern* _First, Pattern* _Last)
	{
		DestroyPatterns(_First, _Last, (PatternAllocator*)e, default(std._Nonscalar_ptr_iterator_tag));
	}

	public static unsafe uint StringVectorSize(StringVector* e)
	{
		uint num = *(uint*)((int)e + 4);
		int num2;
		if (num == 0)
		{
			num2 = 0;
		}
		else
		{
			// Same rule over 28-byte strings: an 84-byte span holds 3.
			num2 = (*(int*)((int)e + 8) - (int)num)/ 28;
		}
		return (uint)num2;
	}

	public static unsafe void DestroyStringVectorRange(StringVector* e, StdString* _First, StdString* _Last)
	{
		DestroyStrings(_First, _Last, (StringAllocator*)e, default(std._Nonscalar_ptr_iterator_tag));
	}

	/// <summary>
	/// With _Built and a heap buffer, the first _Newsize characters move into the inline area
	/// before the heap block is freed; the nul written at offset 4 + _Newsize must stay inside that
	/// 16-byte area, so _Newsize may be at most 15.
	/// </summary>
	public static unsafe void TidyStringKeep(StdString* e, [MarshalAs(UnmanagedType.U1)] bool _Built, uint _Newsize)
	{
		if (_Built && 16u <= (uint)(*(int*)((int)e + 24)))
		{
			StdString* ptr = (StdString*)((int)e + 4);
			byte* ptr2 = (byte*)(*(int*)ptr);
			if (0u < _Newsize)
			{
				CopyChars((byte*)ptr, ptr2, _Newsize);
			}
			delete((void*)ptr2);
		}
		*(int*)((int)e + 24) = 15;
		*(int*)((int)e + 20) = (int)_Newsize;
		*(sbyte*)((int)e + 4 + (int)_Newsize) = 0;
	}

	/// <summary>
	/// Setting an empty inline string first gives AssignString valid length and capacity fields to
	/// start from; strlen supplies the count, so _Ptr must be nul-terminated.
	/// </summary>
	public static unsafe StdString* ConstructString(StdString* e, sbyte* _Ptr)
	{
		*(int*)((int)e + 24) = 15;
		*(int*)((int)e + 20) = 0;
		*(sbyte*)((int)e + 4) = 0;
		uint num = strlen(_Ptr);
		AssignString(e, _Ptr, num);
		return e;
	}

	public static unsafe Pattern* FillPatternVector(PatternVector* e, Pattern* _Ptr, uint _Count, Pattern* _Val)
	{
		UninitFillPatterns(_Ptr, _Count, _Val, (PatternAllocator*)e, default(std._Nonscalar_ptr_iterator_tag));
		// Returns the end of the filled range: 3 records from 0x1000 end at 0x1000 + 204 = 0x10CC.
		_Ptr = (Pattern*)((int)(_Count * 68u) + (int)_Ptr);
		return _Ptr;
	}

	public static unsafe StdString* FillStringVector(StringVector* e, StdString* _Ptr, uint _Count, StdString* _Val)
	{
		UninitFillStrings(_Ptr, _Count, _Val, (StringAllocator*)e, default(std._Nonscalar_ptr_iterator_tag));
		// Advances 28 bytes per string, so a count of 3 moves the pointer 84 bytes.
		_Ptr = (StdString*)((int)(_Count * 28u) + (int)_Ptr);
		return _Ptr;
	}

	/// <summary>
	/// Copies front to back and returns the destination start; a count of 0 copies nothing, and a
	/// destination starting inside the source range would overwrite source bytes before reading
	/// them, the case MoveChars handles.
	/// </summary>
	public static unsafe byte* CopyChars(byte* _First1, byte* _First2, uint _Count)
	{
		uint num;
		byte* ptr = _First1;
		if (0u < _Count)
		{
			num = _Count;
			do
			{
				*ptr = *_First2;
				ptr++;
				_First2++;
				num--;
			}
			while (num > 0u);
		}
		return _First1;
	}

	public static unsafe byte* MoveChars(byte* _First1, byte* _First2, uint _Count)
	{
		uint num2;
		byte* ptr = _First1;
		byte* _Last2 = (byte*)((int)_Count + (int)_First2);
		// When the destination starts inside the source range the copy runs from the end: source
		// 100..103 to destination 102 first copies byte 103 to 105, so no source byte is
		// overwritten before it is read.
		if (_First2 < _First1 && _First1 < _Last2)
		{
			ptr = (byte*)((int)_First1 + (int)_Count);
			_First2 = _Last2;
			if (0u < _Count)
			{
				num2 = _Count;
				do
				{
					_First2--;
					ptr--;
					*ptr = *_First2;
					num2--;
				}
				while (num2 > 0u);
			}
		}
		else
		{
			// Disjoint ranges and a destination before the source copy forward, as each source
			// byte is read before any write reaches it.
			if (0u < _Count)
			{
				num2 = _Count;
				do
				{
					*ptr = *_First2;
					ptr++;
					_First2++;
					num2--;
				}
				while (num2 > 0u);
			}
		}
		return _First1;
	}

	public static unsafe Pattern* CopyPatternVector(PatternVector* e, Pattern* _First, Pattern* _Last, Pattern* _Ptr)
	{
		return UninitCopyPatterns(_First, _Last, _Ptr, (PatternAllocator*)e, default(std._Nonscalar_ptr_iterator_tag));
	}

	public static unsafe void FillPatterns(Pattern* _First, Pattern* _Last, Pattern* _Val)
	{
		// The do-while runs its body before testing, so an empty range must be caught here; the
		// same guard opens each range routine below.
		if (_First != _Last)
		{
			// Source field addresses are taken once; every record then gets _Val's int at 0, its
			// strings at 4 and 32 through AssignString with start 0 and count uint.MaxValue, and
			// its ints at 60 and 64.
			Pattern* ptr = (Pattern*)((int)_Val + 4);
			Pattern* ptr2 = (Pattern*)((int)_Val + 32);
			Pattern* ptr3 = (Pattern*)((int)_Val + 60);
			Pattern* ptr4 = (Pattern*)((int)_Val + 64);
			do
			{
				*(int*)_First = *(int*)_Val;
				AssignString((StdString*)((int)_First + 4), (StdString*)ptr, 0u, uint.MaxValue);
				AssignString((StdString*)((int)_First + 32), (StdString*)ptr2, 0u, uint.MaxValue);
				*(int*)((int)_First + 60) = *(int*)ptr3;
				*(int*)((int)_First + 64) = *(int*)ptr4;
				_First = (Pattern*)((int)_First + 68);
			}
			while (_First != _Last);
		}
	}

	public static unsafe StdString* CopyStringVector(StringVector* e, StdString* _First, StdString* _Last, StdString* _Ptr)
	{
		return UninitCopyStrings(_First, _Last, _Ptr, (StringAllocator*)e, default(std._Nonscalar_ptr_iterator_tag));
	}

	/// <summary>
	/// Assigns into records already living at _Dest, so they must be valid, and returns the
	/// destination end; a destination starting inside the source needs CopyPatternsBackward.
	/// </summary>
	public static unsafe Pattern* CopyPatterns(Pattern* _First, Pattern* _Last, Pattern* _Dest, std._Nonscalar_ptr_iterator_tag _Tag)
	{
		if (_First != _Last)
		{
			do
			{
				*(int*)_Dest = *(int*)_First;
				AssignString((StdString*)((int)_Dest + 4), (StdString*)((int)_First + 4), 0u, uint.MaxValue);
				AssignString((StdString*)((int)_Dest + 32), (StdString*)((int)_First + 32), 0u, uint.MaxValue);
				*(int*)((int)_Dest + 60) = *(int*)((int)_First + 60);
				*(int*)((int)_Dest + 64) = *(int*)((int)_First + 64);
				_Dest = (Pattern*)((int)_Dest + 68);
				_First = (Pattern*)((int)_First + 68);
			}
			while (_First != _Last);
		}
		return _Dest;
	}

	public static unsafe void DestroyPatterns(Pattern* _First, Pattern* _Last, PatternAllocator* _Al, std._Nonscalar_ptr_iterator_tag _Tag)
	{
		if (_First != _Last)
		{
			do
			{
				// Each record is destroyed in place, 68 bytes apart; freeing the block is left to
				// callers such as TidyPatternVector.
				DestroyPattern(_First);
				_First = (Pattern*)((int)_First + 68);
			}
			while (_First != _Last);
		}
	}

	public static unsafe Pattern* CopyPatternsBackward(Pattern* _First, Pattern* _Last, Pattern* _Dest, std._Nonscalar_ptr_iterator_tag _Tag)
	{
		if (_First != _Last)
		{
			do
			{
				// Both ends step back before each copy because they point one past the last
				// record; working last to first keeps unread source records intact when the
				// destination overlaps the source's end, as when records shift up one slot.
				// Returns the new first destination record.
				_Last = (Pattern*)((int)_Last - 68);
				_Dest = (Pattern*)((int)_Dest - 68);
				*(int*)_Dest = *(int*)_Last;
				AssignString((StdString*)((int)_Dest + 4), (StdString*)((int)_Last + 4), 0u, uint.MaxValue);
				AssignString((StdString*)((int)_Dest + 32), (StdString*)((int)_Last + 32), 0u, uint.MaxValue);
				*(int*)((int)_Dest + 60) = *(int*)((int)_Last + 60);
				*(int*)((int)_Dest + 64) = *(int*)((int)_Last + 64);
			}
			while (_Last != _First);
		}
		return _Dest;
	}

	public static unsafe StdString* CopyStrings(StdString* _First, StdString* _Last, StdString* _Dest, std._Nonscalar_ptr_iterator_tag _Tag)
	{
		if (_First != _Last)
		{
			do
			{
				// Strings are assigned, not built, so each _Dest slot must already hold a valid
				// string.
				AssignString(_Dest, _First, 0u, uint.MaxValue);
				_Dest = (StdString*)((int)_Dest + 28);
				_First = (StdString*)((int)_First + 28);
			}
			while (_First != _Last);
		}
		return _Dest;
	}

	public static unsafe void DestroyStrings(StdString* _First, StdString* _Last, StringAllocator* _Al, std._Nonscalar_ptr_iterator_tag _Tag)
	{
		if (_First != _Last)
		{
			do
			{
				// Heap buffers are freed, then each element is reset to capacity 15, length 0 and
				// a nul, so no dangling pointer is left.
				if (16u <= (uint)(*(int*)((int)_First + 24)))
				{
					delete((void*)(*(uint*)((int)_First + 4)));
				}
				*(int*)((int)_First + 24) = 15;
				*(int*)((int)_First + 20) = 0;
				*(sbyte*)((int)_First + 4) = 0;
				_First = (StdString*)((int)_First + 28);
			}
			while (_First != _Last);
		}
	}

	public static unsafe StdString* CopyStringsBackward(StdString* _First, StdString* _Last, StdString* _Dest, std._Nonscalar_ptr_iterator_tag _Tag)
	{
		if (_First != _Last)
		{
			do
			{
				_Last = (StdString*)((int)_Last - 28);
				_Dest = (StdString*)((int)_Dest - 28);
				AssignString(_Dest, _Last, 0u, uint.MaxValue);
			}
			while (_Last != _First);
		}
		return _Dest;
	}

	/// <summary>
	/// Same per-string reset as DestroyStrings, for one string.
	/// </summary>
	public static unsafe void DestroyString(StringAllocator* e, StdString* _Ptr)
	{
		if (16u <= (uint)(*(int*)((int)_Ptr + 24)))
		{
			delete((void*)(*(uint*)((int)_Ptr + 4)));
		}
		*(int*)((int)_Ptr + 24) = 15;
		*(int*)((int)_Ptr + 20) = 0;
		*(sbyte*)((int)_Ptr + 4) = 0;
	}

	public static unsafe void delete(void* p0, void* p1)
	{
	}

	public static unsafe sbyte* LogicErrorWhat(logic_error* e)
	{
		// The message string sits at offset 12 and follows the inline-or-heap rule of StringCStr.
		StdString* ptr = (StdString*)((int)e + 12);
		return ((16u <= (uint)(*(int*)((int)ptr + 24))) ? ((sbyte*)(*(int*)((int)ptr + 4))) : ((sbyte*)((int)ptr + 4)));
	}

	public static unsafe void TidyBasicString(StdString* e)
	{
		if (16u <= (uint)(*(int*)((int)e + 24)))
		{
			delete((void*)(*(uint*)((int)e + 4)));
		}
		*(int*)((int)e + 24) = 15;
		*(int*)((int)e + 20) = 0;
		*(sbyte*)((int)e + 4) = 0;
	}
}
