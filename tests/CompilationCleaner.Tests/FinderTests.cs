/*
 * Tests MFindFilesByPatternAndSig directly. Find builds the finder from pattern groups and a stop
 * flag, searches a folder with subfolders and collects "name:group id" strings. It sorts them
 * ordinally, so the order in which files are found does not matter. Grp fills one group's id,
 * leading-byte signature (null for none) and patterns. The tests run on Gui.JunkTree files and fix
 * matching by name, matching by signature, group order and the stop flag.
 */
using System.Collections.Generic;
using System.IO;
using garvolix;
using Xunit;
using Group = garvolix.MFindFilesByPatternAndSig.ManagedPatternGroup;

namespace CompilationCleaner.Tests
{
    /// <summary>The finder's rules, as _FinderThread runs it.</summary>
    public class FinderTests
    {
        private static unsafe List<string> Find(string psPath, bool bStop, params Group[] aGrps)
        {
            List<string> aFound = new List<string>();
            bool bStopFlag = bStop;
            // The finder is given the address of a stack local, so it must not be used after Find
            // returns.
            MFindFilesByPatternAndSig pFinder = new MFindFilesByPatternAndSig(aGrps, &bStopFlag);
            // With true the subfolder is searched as well, which is how sub/e.obj is reached.
            pFinder.FindFiles(psPath, true, delegate(MFindFilesByPatternAndSig.ManagedFileData pFD)
            {
                aFound.Add(pFD.psFName + ":" + pFD.uSigGroup);
            });
            aFound.Sort(System.StringComparer.Ordinal);
            return aFound;
        }

        private static Group Grp(uint uSigID, byte[] aSig, params string[] aPatts)
        {
            Group pGrp = new Group();
            pGrp.uSigID = uSigID;
            pGrp.signature = aSig;
            pGrp.aPatts = aPatts;
            return pGrp;
        }

        [Fact]
        public void StopFlagAlreadySetReportsNothing()
        {
            string psRoot = Gui.JunkTree();
            Group pAny = Grp(0, null, "*.pdb");

            // JunkTree holds three *.pdb names (a, b and c); d.pdbx fails the pattern.
            Assert.Equal(3, Find(psRoot, false, pAny).Count);
            Assert.Empty(Find(psRoot, true, pAny));
        }

        [Fact]
        public void PatternsMatchWholeNamesOrOneStarIgnoringCase()
        {
            string psRoot = Gui.JunkTree();

            // Case is ignored in both directions: KEEP.TXT finds keep.txt and *.PDB finds a.pdb,
            // while e* finds sub/e.obj. With no signature every name match counts, so c.pdb is
            // listed too.
            Assert.Equal(new[] { "a.pdb:7", "b.PDB:7", "c.pdb:7", "e.obj:7", "keep.txt:7" },
                Find(psRoot, false, Grp(7, null, "KEEP.TXT", "*.PDB", "e*")).ToArray());
            // A pattern must cover the whole name, so "a.pd" and "pdb" match nothing, and
            // "*.pdbxx" is longer than any name.
            Assert.Empty(Find(psRoot, false, Grp(0, null, "*.pdbxx", "a.pd", "pdb")));
        }

        [Fact]
        public void FirstGroupWhoseSignatureMatchesReportsTheFileOnce()
        {
            string psRoot = Gui.JunkTree();
            Group pWrongSig = Grp(1, new byte[] { 0x4D, 0x00 }, "*.pdb");
            Group pRightSig = Grp(2, System.Text.Encoding.ASCII.GetBytes("Microsoft C/C++"), "a.pdb", "b.pdb");
            Group pNoSig = Grp(3, null, "*.pdb");
            Group pLongSig = Grp(4, new byte[] { 0x4C, 0x01, 0, 0, 0, 0, 0, 0, 0, 0 }, "*.obj");

            // Groups are tried in order. 4D 00 does not start any pdb file, so group 1 reports
            // nothing. "Microsoft C/C++" is a prefix of the header of a.pdb and b.PDB, so group 2
            // reports those two, and c.pdb falls through to group 3, which has no signature. The
            // 10-byte signature of group 4 is longer than the 9-byte e.obj, so e.obj is not
            // reported.
            Assert.Equal(new[] { "a.pdb:2", "b.PDB:2", "c.pdb:3" },
                Find(psRoot, false, pWrongSig, pRightSig, pNoSig, pLongSig).ToArray());
        }

        [Fact]
        public void EmptyOrMissingPathFindsNothing()
        {
            Group pAny = Grp(0, null, "*.pdb");

            Assert.Empty(Find("", false, pAny));
            // The folder was never created, and the search yields nothing rather than an error.
            Assert.Empty(Find(Path.Combine(Gui.NewDir(), "gone"), false, pAny));
        }
    }
}
