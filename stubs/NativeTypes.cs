// Stand-in: opaque declarations of the Windows SDK and C++ library types that Module.cs (the native
// part, written as unsafe C#) names. That code cannot run under Mono and no job reaches it; these
// only let it compile.
internal struct StdString { }
internal struct StdWString { }
internal struct PatternAllocator { }
internal struct PatternVector { }
internal struct StringAllocator { }
internal struct StringVector { }
internal struct exception { }
internal struct logic_error { }
internal struct HINSTANCE__ { }
internal struct _SHFILEINFOA { }
internal struct _s__ThrowInfo { }
internal struct _FILETIME { }
internal struct _OVERLAPPED { }
internal struct _SECURITY_ATTRIBUTES { }
internal struct _WIN32_FIND_DATAA { }

namespace std {
    internal struct _String_base { }
    internal struct _Nonscalar_ptr_iterator_tag { }
}
