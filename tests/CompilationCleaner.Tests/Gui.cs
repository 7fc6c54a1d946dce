using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The tests share USERPROFILE and drive forms; they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CompilationCleaner.Tests
{
    /// <summary>
    /// Reaches the program's private controls and handlers by reflection, and builds the folders
    /// the scans run on.
    /// </summary>
    internal static class Gui
    {
        private const BindingFlags kAll = BindingFlags.Public | BindingFlags.NonPublic |
                                          BindingFlags.Instance | BindingFlags.Static;

        /// <summary>Points USERPROFILE, where the data file lives, at a new empty folder.</summary>
        public static string NewProfile()
        {
            string psDir = NewDir();
            Environment.SetEnvironmentVariable("USERPROFILE", psDir);
            return psDir;
        }

        public static string NewDir()
        {
            string psDir = Path.Combine(Path.GetTempPath(), "cc-" + Path.GetRandomFileName());
            Directory.CreateDirectory(psDir);
            return psDir;
        }

        public static T Field<T>(object pObj, string psName)
        {
            return (T)pObj.GetType().GetField(psName, kAll).GetValue(pObj);
        }

        public static object Call(object pObj, string psName, params object[] aArgs)
        {
            return CallOn(pObj.GetType(), pObj, psName, aArgs);
        }

        /// <summary>Calls a private method; ref arguments come back in aArgs.</summary>
        public static object CallOn(Type pType, object pObj, string psName, object[] aArgs)
        {
            return pType.GetMethod(psName, kAll).Invoke(pObj, aArgs);
        }

        public static void Click(object pObj, string psHandler)
        {
            Call(pObj, psHandler, null, EventArgs.Empty);
        }

        /// <summary>A main window as the program starts it, on the data file of USERPROFILE.</summary>
        public static MainFrm NewFrame()
        {
            MainFrm pFrm = new MainFrm();
            pFrm.Show();
            return pFrm;
        }

        /// <summary>Types the path, sets Search SubDirs, presses Scan and waits for the end.</summary>
        public static void Scan(MainFrm pFrm, string psPath, bool bSubDirs)
        {
            Field<ComboBox>(pFrm, "m_pCboPaths").Text = psPath;
            Field<CheckBox>(pFrm, "m_chkSubDirs").Checked = bSubDirs;
            Click(pFrm, "btnScan_Click");

            Button pBtnScan = Field<Button>(pFrm, "m_pBtnScan");
            Stopwatch pWatch = Stopwatch.StartNew();
            while (pBtnScan.Tag != null && pWatch.ElapsedMilliseconds < 30000)
                Application.DoEvents();
            Assert.Null(pBtnScan.Tag);
        }

        public static void Write(string psDir, string psName, byte[] aHead, int iSize)
        {
            byte[] aData = new byte[iSize];
            Array.Copy(aHead, aData, aHead.Length);
            File.WriteAllBytes(Path.Combine(psDir, psName), aData);
        }

        /// <summary>
        /// Junk for the first default collection: a.pdb (1,024 bytes) and b.PDB with its signature,
        /// sub/e.obj (9 bytes) with its own; c.pdb with a wrong signature, d.pdbx and keep.txt are
        /// not junk.
        /// </summary>
        public static string JunkTree()
        {
            byte[] aPdbSig = System.Text.Encoding.ASCII.GetBytes("Microsoft C/C++ MSF 7.00");
            string psRoot = NewDir();
            string psSub = Path.Combine(psRoot, "sub");
            Directory.CreateDirectory(psSub);

            Write(psRoot, "a.pdb", aPdbSig, 1024);
            Write(psRoot, "b.PDB", aPdbSig, 100);
            Write(psRoot, "c.pdb", System.Text.Encoding.ASCII.GetBytes("not a database"), 50);
            Write(psRoot, "d.pdbx", aPdbSig, 50);
            Write(psRoot, "keep.txt", aPdbSig, 50);
            Write(psSub, "e.obj", new byte[] { 0x4C, 0x01 }, 9);
            return psRoot;
        }

        public static string[] Names(ListView pLV)
        {
            string[] aNames = new string[pLV.Items.Count];
            for (int i = 0; i < aNames.Length; i++)
                aNames[i] = pLV.Items[i].Text;
            return aNames;
        }
    }
}
