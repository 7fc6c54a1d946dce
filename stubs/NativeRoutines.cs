// Stand-in: extern declarations of the C++ library routines that Module.cs (the native part,
// written as unsafe C#) calls, in the form of the extern block at the top of Module.cs. They cannot
// run under Mono and no job reaches them; these only let Module.cs compile.
using System.Runtime.CompilerServices;
using System.Security;
using std;
using Pattern = garvolix._CFilePatternMatcher.Pattern;

internal partial class Module {
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void WStringErase(StdWString* p0, uint p1, uint p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void WStringAppend(StdWString* p0, uint p1, char p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe bool WStringGrow(StdWString* p0, uint p1, bool p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void WStringSetLength(StdWString* p0, uint p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AssignString(StdString* p0, sbyte* p1, uint p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AssignString(StdString* p0, StdString* p1, uint p2, uint p3);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void UninitFillPatterns(Pattern* p0, uint p1, Pattern* p2, PatternAllocator* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void UninitFillStrings(StdString* p0, uint p1, StdString* p2, StringAllocator* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe Pattern* UninitCopyPatterns(Pattern* p0, Pattern* p1, Pattern* p2, PatternAllocator* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe StdString* UninitCopyStrings(StdString* p0, StdString* p1, StdString* p2, StringAllocator* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DestroyPattern(Pattern* p0);
}
