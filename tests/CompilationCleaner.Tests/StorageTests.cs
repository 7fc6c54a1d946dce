/*
 * Tests persistence. A MainFrm or an MStorage writes CompClean1.dat in the USERPROFILE folder, and
 * a new MainFrm reads it back. The tests cover what closing the window saves, how a stored
 * collection with no groups is replaced by the defaults, and how choosing a path reorders the
 * recent paths list.
 */
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace CompilationCleaner.Tests
{
    /// <summary>The data file in USERPROFILE and the recent paths list.</summary>
    public class StorageTests
    {
        [Fact]
        public void ClosingSavesPathsFilterAndCollectionsForTheNextStart()
        {
            string psProfile = Gui.NewProfile();
            MainFrm pFrm = Gui.NewFrame();
            ComboBox pPaths = Gui.Field<ComboBox>(pFrm, "m_pCboPaths");
            // Ten paths go in, /src/p1 first. The reload shows the newest first and keeps only
            // eight, so p1 and p2 drop off.
            for (int i = 1; i <= 10; i++)
                Gui.Call(pFrm, "_AddPathToCboBox", "/src/p" + i);
            // The chosen filter index is saved. The renamed collection comes back in the filter
            // text as the new name followed by its patterns.
            Gui.Field<ComboBox>(pFrm, "m_pCboFilter").SelectedIndex = 1;
            (pFrm.m_pStorage.m_pStore.pColls[1] as MStorage.PattColl).psName = "Mine";
            // Closing the frame writes the data file; this frame is not disposed here.
            pFrm.Close();

            Assert.True(File.Exists(Path.Combine(psProfile, "CompClean1.dat")));

            using (MainFrm pNext = Gui.NewFrame())
            {
                pPaths = Gui.Field<ComboBox>(pNext, "m_pCboPaths");
                Assert.Equal(new[] { "/src/p10", "/src/p9", "/src/p8", "/src/p7", "/src/p6", "/src/p5", "/src/p4", "/src/p3" },
                             new ArrayList(pPaths.Items).ToArray());
                // The newest path also fills the combo's text.
                Assert.Equal("/src/p10", pPaths.Text);
                ComboBox pFilter = Gui.Field<ComboBox>(pNext, "m_pCboFilter");
                Assert.Equal(1, pFilter.SelectedIndex);
                Assert.Equal("Mine (*.i *.map *.cod *.tlh *.tli)", pFilter.Text);
            }
        }

        [Fact]
        public void StoredCollectionWithoutGroupsLoadsTheDefaults()
        {
            Gui.NewProfile();
            // The file is written through MStorage alone, with one collection whose group list is
            // empty, before any frame loads it.
            MStorage pStorage = new MStorage();
            MStorage.PattColl pColl = new MStorage.PattColl();
            pColl.psName = "Empty";
            pColl.psAllPatts = "*.x";
            pColl.pGroups = new ArrayList();
            pStorage.m_pStore.pColls = new ArrayList();
            pStorage.m_pStore.pColls.Add(pColl);
            pStorage.SaveToDisk();

            using (MainFrm pFrm = Gui.NewFrame())
            {
                ArrayList pColls = pFrm.m_pStorage.m_pStore.pColls;
                // The stored list is not kept; the two default collections replace it.
                Assert.Equal(2, pColls.Count);
                Assert.Equal("VS 7.x Generated Utility Files", (pColls[0] as MStorage.PattColl).psName);
            }
        }

        [Fact]
        public void ChoosingAnOlderPathMovesItToTheTop()
        {
            Gui.NewProfile();
            using (MainFrm pFrm = Gui.NewFrame())
            {
                ComboBox pPaths = Gui.Field<ComboBox>(pFrm, "m_pCboPaths");
                // Paths are added straight to Items, not through _AddPathToCboBox.
                pPaths.Items.AddRange(new object[] { "/a", "/b", "/c" });

                // Choosing /c moves it to the front and selects it at index 0; /a and /b keep
                // their order.
                pPaths.SelectedIndex = 2;
                Assert.Equal(new object[] { "/c", "/a", "/b" }, new ArrayList(pPaths.Items).ToArray());
                Assert.Equal(0, pPaths.SelectedIndex);
            }
        }
    }
}
