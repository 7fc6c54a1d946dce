namespace garvolix {
    using Microsoft.VisualC;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    public class MFindFilesByPatternAndSig {
        // Fields
        private unsafe _CFilePatternMatcher* m_pFPM;
        private MFindFilesByPatternAndSig.DelFileCB m_pDelFileCB;
        private MFindFilesByPatternAndSig.ManagedFileData m_pFileData;
        /// <summary>
        /// Marked volatile because the asynchronous search result is written and read from
        /// different threads.
        /// </summary>
        private volatile IAsyncResult m_pRes;
        /// <summary>
        /// Points to a native flag that the search checks to stop early.
        /// </summary>
        private unsafe bool* m_pbStop;

        // Methods
        private static unsafe string _StringFromLPCTSTR(sbyte* ptzStr)
        {
            IntPtr ptr;
            ptr = new IntPtr((void*)ptzStr);
            // Reads the pointer as a zero-terminated ANSI string in the system code page.
            return Marshal.PtrToStringAnsi(ptr);
        }

        // Nested Types
        [MiscellaneousBits(1)]
        public class ManagedFileData {
            // Fields
            public string psFName;
            public string psPath;
            public ulong uSize;
            public ulong ftMod;
            /// <summary>
            /// Identifies which signature group matched the file.
            /// </summary>
            public uint uSigGroup;
            public uint uAttribs;
        }

        [MiscellaneousBits(1)]
        public class ManagedPatternGroup {
            // Fields
            public uint uSigID;
            /// <summary>
            /// The raw bytes to compare against file contents, alongside the name patterns in
            /// aPatts.
            /// </summary>
            public byte[] signature;
            public string[] aPatts;
        }

        public delegate void DelFileCB(MFindFilesByPatternAndSig.ManagedFileData pFD);
    }
}
