/*
 * Tests the filter-editing dialog without showing it as a modal dialog. Each test builds a
 * FilterDlg over a list of pattern collections (the main window's deep copy, or the defaults),
 * sets private controls through the Gui reflection helpers and calls the handlers itself.
 * CloseWithOK is the commit point: it runs the closing handler, which either lets the dialog close
 * or cancels it. The last two tests call the static parsers directly and check both the returned
 * message and the ref array, including whether a failed parse leaves the array as it was.
 */
using System.Collections;
using System.Windows.Forms;
using Xunit;

namespace CompilationCleaner.Tests
{
    /// <summary>
    /// The Modify Filters dialog, on m_pStorage's deep copy as m_pBtnModFilt_Click hands it over;
    /// its controls and handlers are driven directly, so it is never shown as a modal dialog.
    /// </summary>
    public class FilterDlgTests
    {
        /// <summary>Closes the dialog with OK as FilterDlg_Closing sees it; true if it closes.</summary>
        private static bool CloseWithOK(FilterDlg pDlg)
        {
            System.ComponentModel.CancelEventArgs pArgs = new System.ComponentModel.CancelEventArgs();
            // The closing handler reads DialogResult to tell an OK close from a cancel, so it is
            // set before the handler runs, as the OK button would leave it.
            pDlg.DialogResult = DialogResult.OK;
            Gui.Call(pDlg, "FilterDlg_Closing", null, pArgs);
            // The handler sets Cancel to keep the dialog open; if Cancel is still false, the
            // dialog would close.
            return !pArgs.Cancel;
        }

        /// <summary>
        /// Both ArrayLists are untyped, so this casts the collection and then its group; a wrong
        /// element type gives null, and the caller's next member access throws.
        /// </summary>
        private static MStorage.PattGroup Group(ArrayList pColls, int iColl, int iGrp)
        {
            return (pColls[iColl] as MStorage.PattColl).pGroups[iGrp] as MStorage.PattGroup;
        }

        [Fact]
        public void EditedPatternsReachTheMainWindowAfterOK()
        {
            Gui.NewProfile();
            using (MainFrm pFrm = Gui.NewFrame())
            using (FilterDlg pDlg = new FilterDlg(pFrm.m_pStorage.GetDeepCopyOfPatternsCollection()))
            {
                // Index 1 is the second default collection, so the edit lands in its first group
                // (checked below as group 0 of collection 1).
                Gui.Field<ListBox>(pDlg, "m_pLbxColl").SelectedIndex = 1;
                Gui.Field<TextBox>(pDlg, "m_pTxbPatts").Text = "*.map *.tmp";
                // A fresh dialog starts with OK disabled (see RenameAloneEnablesOK), so this shows
                // that typing patterns counts as a change.
                Assert.True(Gui.Field<Button>(pDlg, "m_pBtnOK").Enabled);
                Assert.True(CloseWithOK(pDlg));

                // What m_pBtnModFilt_Click does once ShowDialog returns OK.
                pFrm.m_pStorage.m_pStore.pColls = pDlg.GetPattCollsPtr();
                // _LoadFiltersCtrl rebuilds the filter combo from pColls, and each entry reads as
                // the collection name followed by its patterns in parentheses.
                Gui.Call(pFrm, "_LoadFiltersCtrl", false);

                ComboBox pFilter = Gui.Field<ComboBox>(pFrm, "m_pCboFilter");
                Assert.Equal("VS Generated ASCII Files (*.map *.tmp)", pFilter.Items[1]);
                Assert.Equal(new[] { "*.map", "*.tmp" }, Group(pFrm.m_pStorage.m_pStore.pColls, 1, 0).aPattStrs);
            }
        }

        [Fact]
        public void WithNoActiveFilterStoredScanDoesNothingAndOKSelectsTheFirst()
        {
            Gui.NewProfile();
            // The data file is written before the frame exists, so the frame loads an active
            // filter of -1 and starts with nothing selected.
            MStorage pStorage = new MStorage();
            pStorage.LoadFromDisk();
            pStorage.m_pStore.iActiveFilter = -1;
            pStorage.SaveToDisk();

            using (MainFrm pFrm = Gui.NewFrame())
            {
                ComboBox pFilter = Gui.Field<ComboBox>(pFrm, "m_pCboFilter");
                Assert.Equal(-1, pFilter.SelectedIndex);
                // The junk tree holds files that match, yet with no filter chosen the scan lists
                // nothing.
                Gui.Scan(pFrm, Gui.JunkTree(), true);
                Assert.Empty(Gui.Field<ListView>(pFrm, "m_pLV").Items);

                // Swapping in a list and reloading follows the OK path of m_pBtnModFilt_Click;
                // afterwards the combo falls back to index 0.
                pFrm.m_pStorage.m_pStore.pColls = pFrm.m_pStorage.GetDeepCopyOfPatternsCollection();
                Gui.Call(pFrm, "_LoadFiltersCtrl", false);
                Assert.Equal(0, pFilter.SelectedIndex);
            }
        }

        [Fact]
        public void RenameAloneEnablesOK()
        {
            using (FilterDlg pDlg = new FilterDlg(MStorage.CreateDefaultPatterns()))
            {
                Assert.False(Gui.Field<Button>(pDlg, "m_pBtnOK").Enabled);

                // The rename handler asks for the name in an AddDlg; a timer answers it at once.
                Timer pTimer = new Timer();
                // The WinForms timer ticks on this thread's message loop, which the AddDlg's modal
                // ShowDialog keeps pumping, so the tick runs while the Click below is still
                // blocked.
                pTimer.Interval = 50;
                pTimer.Tick += delegate
                {
                    foreach (Form pForm in Application.OpenForms)
                    {
                        if (pForm is AddDlg)
                        {
                            Gui.Field<TextBox>(pForm, "m_pTxbName1").Text = "Renamed";
                            // Setting DialogResult on a modal form closes it, which hands control
                            // back to the rename handler.
                            pForm.DialogResult = DialogResult.OK;
                            // The timer is stopped before returning so that a later tick cannot
                            // answer another dialog.
                            pTimer.Stop();
                            return;
                        }
                    }
                };
                pTimer.Start();
                Gui.Click(pDlg, "m_pBtnRenameColl_Click");
                // Click returns only after the AddDlg has closed, so disposing the timer here
                // cannot cut the answer short.
                pTimer.Dispose();

                Assert.Equal("Renamed", Gui.Field<ListBox>(pDlg, "m_pLbxColl").Items[0]);
                Assert.True(Gui.Field<Button>(pDlg, "m_pBtnOK").Enabled);
                Assert.True(CloseWithOK(pDlg));
                // OK copies the new name into the collection objects that GetPattCollsPtr returns,
                // not just into the list box.
                Assert.Equal("Renamed", (pDlg.GetPattCollsPtr()[0] as MStorage.PattColl).psName);
            }
        }

        [Fact]
        public void HexFlagOfASignatureIsStored()
        {
            // The dialog edits the groups of this list in place, so the result is read from pColls
            // after the dialog has been disposed.
            ArrayList pColls = MStorage.CreateDefaultPatterns();
            using (FilterDlg pDlg = new FilterDlg(pColls))
            {
                CheckBox pChkBin = Gui.Field<CheckBox>(pDlg, "m_pChkBinSig");
                Assert.False(pChkBin.Checked);
                pChkBin.Checked = true;
                // Setting Checked in code raises CheckedChanged, not Click, so the Click handler
                // is called by hand to switch the signature box to hex entry.
                Gui.Click(pDlg, "m_pChkBinSig_Click");
                Gui.Field<TextBox>(pDlg, "m_pTxbSig").Text = "00 02 00 07";
                Assert.True(CloseWithOK(pDlg));
            }

            Assert.True(Group(pColls, 0, 0).bBinSig);
            // The four hex pairs become four bytes, stored together with the hex flag.
            Assert.Equal(new byte[] { 0, 2, 0, 7 }, Group(pColls, 0, 0).aSig);

            // Opened again, the group shows its signature as hex.
            using (FilterDlg pDlg = new FilterDlg(pColls))
            {
                Assert.True(Gui.Field<CheckBox>(pDlg, "m_pChkBinSig").Checked);
                Assert.Equal("00 02 00 07", Gui.Field<TextBox>(pDlg, "m_pTxbSig").Text);
            }
        }

        /// <summary>
        /// ParsePattStrings is static and takes its array by ref; reflection writes the new value
        /// back into aArgs[1]. The seed {"old"} shows whether a failed parse left the array
        /// untouched.
        /// </summary>
        private static string ParsePatts(string psPatts, out string[] aPatts)
        {
            object[] aArgs = { psPatts, new[] { "old" } };
            string psMsg = (string)Gui.CallOn(typeof(FilterDlg), null, "ParsePattStrings", aArgs);
            aPatts = (string[])aArgs[1];
            return psMsg;
        }

        [Fact]
        public void ParsePattStringsRules()
        {
            string[] aPatts;

            // Spaces, commas and tabs all separate patterns, and blanks at either end are dropped;
            // a null message means success.
            Assert.Null(ParsePatts(" *.obj,a*b\tmake.log ", out aPatts));
            Assert.Equal(new[] { "*.obj", "a*b", "make.log" }, aPatts);

            // '?' counts as an illegal filename character here. On this error the array keeps its
            // previous {"old"}.
            Assert.EndsWith("contains an illegal filename character.", ParsePatts("*.obj a?.pdb", out aPatts));
            Assert.Equal(new[] { "old" }, aPatts);
            // "*.*" holds two stars, and each pattern may hold only one.
            Assert.EndsWith("contains more than one '*' wildcard, which is not allowed.", ParsePatts("*.*", out aPatts));
            // A lone "*" is refused even next to a valid pattern.
            Assert.EndsWith("contains only a wild character, which is invalid", ParsePatts("*.obj *", out aPatts));

            // Blank input is the one case shown that also sets the array to null.
            Assert.Equal("At least 1 pattern must be specified", ParsePatts("  ", out aPatts));
            Assert.Null(aPatts);
        }

        private static string ParseSig(string psSig, bool bHex, out byte[] aSig)
        {
            // The array seed {0xEE} plays the same role as {"old"} in ParsePatts: it shows whether
            // a failed parse leaves the array untouched.
            object[] aArgs = { psSig, bHex, new byte[] { 0xEE } };
            string psMsg = (string)Gui.CallOn(typeof(FilterDlg), null, "ParseSignature", aArgs);
            aSig = (byte[])aArgs[2];
            return psMsg;
        }

        [Fact]
        public void ParseSignatureRules()
        {
            byte[] aSig;

            // Hex digits are case-insensitive, pairs may be separated by a space, comma or colon,
            // and a single digit "0" gives 0x00.
            Assert.Null(ParseSig("4d 5A,0:ff", true, out aSig));
            Assert.Equal(new byte[] { 0x4D, 0x5A, 0x00, 0xFF }, aSig);

            // "ZZ" is not hex; the message quotes the input, and the array stays {0xEE}.
            Assert.StartsWith("Error parsing signature \"4D ZZ\"", ParseSig("4D ZZ", true, out aSig));
            Assert.Equal(new byte[] { 0xEE }, aSig);
            // "100" has three digits, so it cannot be one byte.
            Assert.EndsWith("is not composed of hex byte sequences", ParseSig("4D 100", true, out aSig));
            Assert.EndsWith("is not all printable ASCII. To enter non-printables, use the hex entry method",
                ParseSig("VC\u0001PCH", false, out aSig));

            // The 256-byte limit is inclusive: 256 characters pass and 257 fail.
            Assert.Null(ParseSig(new string('x', 256), false, out aSig));
            Assert.Equal(256, aSig.Length);
            Assert.EndsWith("is longer than 256-byte maximum allowed", ParseSig(new string('x', 257), false, out aSig));
        }
    }
}
