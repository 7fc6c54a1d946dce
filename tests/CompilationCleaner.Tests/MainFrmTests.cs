/*
 * Tests the main window end to end. Each test points USERPROFILE at an empty folder, so the frame
 * starts from the defaults, and then calls the frame's private handlers through Gui. Gui.Scan
 * waits until the scan button's Tag clears, so the list view holds the final results before any
 * assert runs. The tests check the found list, the status text, the clean and check-all menus, and
 * sorting.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CompilationCleaner.Tests
{
    /// <summary>The main window's jobs, driven through its own handlers.</summary>
    public class MainFrmTests
    {
        [Fact]
        public void StartWithoutDataFileShowsTheDefaultCollections()
        {
            Gui.NewProfile();
            using (MainFrm pFrm = Gui.NewFrame())
            {
                ComboBox pFilter = Gui.Field<ComboBox>(pFrm, "m_pCboFilter");
                ComboBox pPaths = Gui.Field<ComboBox>(pFrm, "m_pCboPaths");

                // No data file exists, so the two default collections load and the first one is
                // selected.
                Assert.Equal(2, pFilter.Items.Count);
                Assert.Equal(0, pFilter.SelectedIndex);
                Assert.StartsWith("VS 7.x Generated Utility Files (*.bsc", pFilter.Text);
                Assert.Empty(pPaths.Items);
                Assert.Equal("", pPaths.Text);
            }
        }

        [Fact]
        public void ScanListsJunkByPatternAndSignature()
        {
            Gui.NewProfile();
            string psRoot = Gui.JunkTree();
            using (MainFrm pFrm = Gui.NewFrame())
            {
                ListView pLV = Gui.Field<ListView>(pFrm, "m_pLV");
                Label pStatus = Gui.Field<Label>(pFrm, "m_pLblStatus");

                Gui.Scan(pFrm, psRoot, true);
                string[] aNames = Gui.Names(pLV);
                Array.Sort(aNames, StringComparer.Ordinal);
                // a.pdb, b.PDB and e.obj match both name and signature; c.pdb has the wrong
                // header, and d.pdbx and keep.txt fail on name.
                Assert.Equal(new[] { "a.pdb", "b.PDB", "e.obj" }, aNames);
                // The total is 1,024 + 100 + 9 = 1,133 bytes. The text is checked in two pieces,
                // so the wording between them is not fixed.
                Assert.StartsWith("Done. Found 3 files, 1,133", pStatus.Text);
                Assert.EndsWith(" bytes of useless junk, 0 empty files.", pStatus.Text);

                ListViewItem pObj = pLV.FindItemWithText("e.obj");
                // Subitem 1 is the folder, 2 is the extension without its dot, and 4 is the last
                // write time in the short "g" format.
                Assert.Equal(Path.Combine(psRoot, "sub"), pObj.SubItems[1].Text);
                Assert.Equal("obj", pObj.SubItems[2].Text);
                Assert.Equal(File.GetLastWriteTime(Path.Combine(psRoot, "sub", "e.obj")).ToString("g"),
                             pObj.SubItems[4].Text);

                // The scanned path goes on the recent list; without subfolders e.obj is left out.
                Assert.Equal(psRoot, Gui.Field<ComboBox>(pFrm, "m_pCboPaths").Items[0]);
                // Without subfolders only a.pdb and b.PDB remain.
                Gui.Scan(pFrm, psRoot, false);
                Assert.Equal(2, pLV.Items.Count);
                Assert.StartsWith("Done. Found 2 files, ", pStatus.Text);
            }
        }

        [Fact]
        public void CleanDeletesTheCheckedFilesOnly()
        {
            Gui.NewProfile();
            string psRoot = Gui.JunkTree();
            using (MainFrm pFrm = Gui.NewFrame())
            {
                ListView pLV = Gui.Field<ListView>(pFrm, "m_pLV");
                Gui.Scan(pFrm, psRoot, true);

                pLV.FindItemWithText("a.pdb").Checked = true;
                pLV.FindItemWithText("e.obj").Checked = true;
                // Checking items is what enables Clean.
                Assert.True(Gui.Field<Button>(pFrm, "m_pBtnClean").Enabled);
                Gui.Click(pFrm, "m_pBtnClean_Click");

                Assert.False(File.Exists(Path.Combine(psRoot, "a.pdb")));
                Assert.False(File.Exists(Path.Combine(psRoot, "sub", "e.obj")));
                Assert.True(File.Exists(Path.Combine(psRoot, "b.PDB")));
                Assert.True(File.Exists(Path.Combine(psRoot, "c.pdb")));
                // Deleted files leave the list; the unchecked b.PDB stays, and so does the file on
                // disk.
                Assert.Equal(new[] { "b.PDB" }, Gui.Names(pLV));
                Assert.Equal("Deleted 2 files.", Gui.Field<Label>(pFrm, "m_pLblStatus").Text);
            }
        }

        [Fact]
        public void CheckAllEnablesCleanAndUncheckAllDisablesIt()
        {
            Gui.NewProfile();
            using (MainFrm pFrm = Gui.NewFrame())
            {
                ListView pLV = Gui.Field<ListView>(pFrm, "m_pLV");
                Button pClean = Gui.Field<Button>(pFrm, "m_pBtnClean");
                Gui.Scan(pFrm, Gui.JunkTree(), true);

                Gui.Click(pFrm, "m_pMnuCheckAll_Click");
                // All three found files are checked.
                Assert.Equal(3, pLV.CheckedItems.Count);
                Assert.True(pClean.Enabled);

                Gui.Click(pFrm, "m_pMnuCheckNone_Click");
                Assert.Empty(pLV.CheckedItems);
                Assert.False(pClean.Enabled);
            }
        }

        [Fact]
        public void BytesColumnSortsAsNumbersAndReversesOnSecondClick()
        {
            Gui.NewProfile();
            using (MainFrm pFrm = Gui.NewFrame())
            {
                ListView pLV = Gui.Field<ListView>(pFrm, "m_pLV");
                Gui.Scan(pFrm, Gui.JunkTree(), true);

                // Column 3 holds the size. Sorted as text, "9" would come after "100", so e.obj
                // coming first (9, 100, 1,024) shows a numeric ascending sort.
                Gui.Call(pFrm, "m_pLV_ColumnClick", null, new ColumnClickEventArgs(3));
                Assert.Equal(new[] { "e.obj", "b.PDB", "a.pdb" }, Gui.Names(pLV));

                // A second click on the same column reverses the order.
                Gui.Call(pFrm, "m_pLV_ColumnClick", null, new ColumnClickEventArgs(3));
                Assert.Equal(new[] { "a.pdb", "b.PDB", "e.obj" }, Gui.Names(pLV));
            }
        }
    }
}
