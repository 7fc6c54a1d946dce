// Stand-in: extern declarations of the C++ library routines that Module.cs (the native part,
// written as unsafe C#) calls, in the form of the extern block at the top of Module.cs. They cannot
// run under Mono and no job reaches them; these only let Module.cs compile.
using System.Runtime.CompilerServices;
using System.Security;
using std;
using Pattern = garvolix._CFilePatternMatcher.Pattern;

internal partial class Module {
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void de(d* p0, uint p1, uint p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ch(d* p0, uint p1, char p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe bool cp(d* p0, uint p1, bool p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void co(d* p0, uint p1);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ef(g* p0, sbyte* p1, uint p2);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ef(g* p0, g* p1, uint p2, uint p3);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ea(Pattern* p0, uint p1, Pattern* p2, h* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void eb(b* p0, uint p1, b* p2, j* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe Pattern* ed(Pattern* p0, Pattern* p1, Pattern* p2, h* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe b* ee(b* p0, b* p1, b* p2, j* p3, _Nonscalar_ptr_iterator_tag p4);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void dp(b* p0, b* p1, uint p2, uint p3);
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity]
    public static extern unsafe void cl(Pattern* p0);
}
