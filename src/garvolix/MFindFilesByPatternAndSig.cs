/*
 * Walks a folder tree and reports each file whose name fits a pattern group and whose opening
 * bytes equal that group's signature. FindFiles stores the callback and starts _FindIn, which
 * recurses into subfolders when asked and passes each file to _CheckFile. _CheckFile tries groups
 * in array order and reports the first match through the shared ManagedFileData. The stop flag is
 * a caller-owned bool read through a pointer before every entry, so its memory must stay valid and
 * fixed until the search returns.
 */
namespace garvolix {
    using Microsoft.VisualC;
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security.Permissions;

    public class MFindFilesByPatternAndSig {
        // Fields
        private unsafe _CFilePatternMatcher* m_pFPM;
        private MFindFilesByPatternAndSig.DelFileCB m_pDelFileCB;
        private MFindFilesByPatternAndSig.ManagedFileData m_pFileData;
        private volatile IAsyncResult m_pRes;
        private unsafe bool* m_pbStop;
        private MFindFilesByPatternAndSig.ManagedPatternGroup[] m_aGrps;

        // Methods
        public unsafe MFindFilesByPatternAndSig(MFindFilesByPatternAndSig.ManagedPatternGroup[] aGrps, bool* pbStop)
        {
            this.m_aGrps = aGrps;
            this.m_pbStop = pbStop;
            // One ManagedFileData is reused for every report, so a callback that keeps the object
            // sees its fields replaced by the next match and must copy what it needs.
            this.m_pFileData = new MFindFilesByPatternAndSig.ManagedFileData();
        }

        /// <summary>
        /// Reports through pDelFileCB each file under psPath whose name matches a pattern of a group
        /// and whose first bytes equal that group's signature, if it has one; the first matching
        /// group reports it. Stops as soon as *m_pbStop is true. A missing path finds nothing.
        /// </summary>
        public void FindFiles(string psPath, bool bSrchSubDirs, MFindFilesByPatternAndSig.DelFileCB pDelFileCB)
        {
            this.m_pDelFileCB = pDelFileCB;
            try
            {
                this._FindIn(new DirectoryInfo(psPath.Trim()), bSrchSubDirs);
            }
            catch (Exception)
            {
                // Nothing may leave the finder thread: an unusable path or a failed report ends
                // this path's search.
            }
        }

        private unsafe void _FindIn(DirectoryInfo pDir, bool bSrchSubDirs)
        {
            FileSystemInfo[] aEntries;
            try
            {
                aEntries = pDir.GetFileSystemInfos();
            }
            catch (Exception)
            {
                // An unreadable folder is passed over; the walk goes on with the rest.
                return;
            }

            foreach (FileSystemInfo pEntry in aEntries)
            {
                // A stop set mid-walk returns from this level, and each enclosing level returns at
                // its next entry, unwinding the recursion.
                if (*this.m_pbStop)
                    return;

                if (pEntry is DirectoryInfo)
                {
                    if (bSrchSubDirs)
                        this._FindIn((DirectoryInfo)pEntry, true);
                }
                else
                {
                    this._CheckFile((FileInfo)pEntry);
                }
            }
        }

        private void _CheckFile(FileInfo pFile)
        {
            foreach (MFindFilesByPatternAndSig.ManagedPatternGroup pGrp in this.m_aGrps)
            {
                // Names are tested first, so a file is opened for its signature only when a
                // pattern already fits.
                if (_NameMatches(pFile.Name, pGrp.aPatts) && _SigMatches(pFile, pGrp.signature))
                {
                    this.m_pFileData.psFName = pFile.Name;
                    this.m_pFileData.psPath = pFile.DirectoryName;
                    this.m_pFileData.uSize = (ulong)pFile.Length;
                    this.m_pFileData.ftMod = (ulong)pFile.LastWriteTimeUtc.ToFileTimeUtc();
                    this.m_pFileData.uSigGroup = pGrp.uSigID;
                    this.m_pFileData.uAttribs = (uint)pFile.Attributes;
                    this.m_pDelFileCB(this.m_pFileData);
                    return;
                }
            }
        }

        /// <summary>
        /// A pattern is a whole name or holds one '*' for any run of characters; names compare
        /// ignoring case, as Windows names do.
        /// </summary>
        private static bool _NameMatches(string psName, string[] aPatts)
        {
            foreach (string psPatt in aPatts)
            {
                // Only the first '*' splits the pattern; any later one is compared as a literal
                // character in the suffix.
                int iStar = psPatt.IndexOf('*');
                if (iStar < 0)
                {
                    if (string.Compare(psName, psPatt, true) == 0)
                        return true;
                }
                else if (psName.Length >= psPatt.Length - 1 &&
                    psName.StartsWith(psPatt.Substring(0, iStar), StringComparison.OrdinalIgnoreCase) &&
                    psName.EndsWith(psPatt.Substring(iStar + 1), StringComparison.OrdinalIgnoreCase))
                {
                    // The length test keeps prefix and suffix from sharing characters: 'ab*ba'
                    // against 'aba' passes both StartsWith and EndsWith, but 3 < 4 rejects it.
                    return true;
                }
            }
            return false;
        }

        private static bool _SigMatches(FileInfo pFile, byte[] aSig)
        {
            // A null signature matches without opening the file; an empty one still opens it and
            // matches when that succeeds.
            if (aSig == null)
                return true;

            byte[] aHead = new byte[aSig.Length];
            int iRead = 0, n;
            try
            {
                using (FileStream pStream = pFile.OpenRead())
                {
                    // Read may return fewer bytes than asked, so the loop repeats until the buffer
                    // is full or the stream returns 0.
                    while (iRead < aHead.Length && (n = pStream.Read(aHead, iRead, aHead.Length - iRead)) > 0)
                        iRead += n;
                }
            }
            catch (Exception)
            {
                // A file that cannot be opened counts as not matching rather than ending the walk.
                return false;
            }

            for (n = 0; n < iRead; n++)
            {
                if (aHead[n] != aSig[n])
                    return false;
            }
            // A file shorter than the signature fails here even when its bytes matched: 2 bytes
            // read against a 4-byte signature gives false.
            return iRead == aSig.Length;
        }

        private static unsafe string _StringFromLPCTSTR(sbyte* ptzStr)
        {
            IntPtr ptr;
            ptr = new IntPtr((void*)ptzStr);
            // PtrToStringAnsi reads up to the first nul using the system ANSI code page and
            // returns null for a null pointer.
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
            public uint uSigGroup;
            public uint uAttribs;
        }

        [MiscellaneousBits(1)]
        public class ManagedPatternGroup {
            // Fields
            public uint uSigID;
            public byte[] signature;
            public string[] aPatts;
        }

        public delegate void DelFileCB(MFindFilesByPatternAndSig.ManagedFileData pFD);
    }
}
