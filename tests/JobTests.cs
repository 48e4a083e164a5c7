/*
 * Runs the export, import and sync jobs from start to end against the host's station, then
 * compares the CSV lines written, the list box lines, and OMDoc's forced variables keyed by
 * offset. Export and Import are shared first steps. Sync copies the sync command's threading: a
 * worker thread, a WinForms timer that sends close messages while the worker runs, and a check
 * that every control change ran on the panel's thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IOM;
using OM.Model;
using OMBatch.Controller;
using OMBatch.Model;
using OMBatch.View;
using Xunit;

namespace OMBatch.Tests
{
    /// <summary>
    /// Each job from the first step behind its question.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Gathers the document's bases and turns them into rows, collecting the variables that
        /// cannot be exported. It then writes the file and returns the name of the one unsupported
        /// variable.
        /// </summary>
        private static string Export(string file)
        {
            OMBatchManager manager = new OMBatchManager();
            List<IOMVar> unsupported = new List<IOMVar>();
            List<OMBatchVar> vars = manager.PaserOMBaseToBatchVar(manager.GetOMBasesFromDoc(OMDoc.GetInstance()), unsupported);
            string msg = "";
            Assert.True(manager.SaveBatchVarsToFile(vars, file, ref msg));
            return Assert.Single(unsupported).RefVarEntity.Name;
        }

        /// <summary>
        /// Calls ImportFun with the panel's own list box, so the import runs without showing the
        /// panel.
        /// </summary>
        private static ForceVarsImportPanel Import(string file)
        {
            ForceVarsImportPanel panel = new ForceVarsImportPanel(file);
            new OMBatchControl().ImportFun(panel, panel.listBox, file);
            return panel;
        }

        [Fact]
        public void ExportWritesTheForcedVariablesAndReturnsTheUnsupported()
        {
            Host.Start();
            string file = Path.Combine(Host.Folder, "_root_12.csv");
            // Comment is the one variable left out as unsupported. Counter is not exported either.
            // Each row carries its value, the status for a signal, delay 0, force flag Y and, in
            // Note1, the offset of its first base: 0, 1 and 3. Level's status base follows at 4.
            Assert.Equal("Comment", Export(file));
            Assert.Equal(new[]
            {
                "Name,Type,DataType,Value,Status,Delay(s),Force,Note1,Note2",
                "PumpRun,input,bool,True,,0,Y,0,",
                "Setpoint,output,real,12.5,,0,Y,1,",
                "Level,input,real_signal,3.75,Bad,0,Y,3,",
                ""
            }, File.ReadAllLines(file));
        }

        [Fact]
        public void ImportForcesTheRowsAndListsTheResult()
        {
            Host.Start("mode=Simulator");
            // Clears every force first, so the forced set afterwards holds only what the import
            // forced.
            new OMService().BatchUnForceVars();
            ForceVarsImportPanel panel = Import(Host.Csv(
                "Counter,local,int,-7,,0,Y,,",
                "Level,input,real_signal,1.5,Good,0,Y,,"));
            // Two rows give three forces, because the real_signal row forces its value and its
            // status separately.
            Assert.Equal("批量强制变量3条，成功3条，失败0条。", panel.listBox.Items[0]);
            Dictionary<uint, IOMVarBase> forced = OMDoc.GetInstance().ForceVars;
            Assert.Equal(new uint[] { 2, 3, 4 }, forced.Keys.OrderBy(k => k));
            // Ordered by offset: Counter's -7 as a short at 2, Level's 1.5 as a float at 3, and
            // its status Good as false at 4.
            Assert.Equal(new object[] { (short)-7, 1.5f, false }, forced.Values.OrderBy(b => b.VarOffset).Select(b => b.VarValue));
            Assert.False(panel.faild);
        }

        [Fact]
        public void AnUneditedExportImportsBackWithEveryRowForced()
        {
            Host.Start("mode=Simulator");
            string file = Path.Combine(Host.Folder, "_root_12.csv");
            Export(file);
            new OMService().BatchUnForceVars();
            ForceVarsImportPanel panel = Import(file);
            // Round trip: the three exported rows come back as four forces on offsets 0, 1, 3 and
            // 4, the signal row counting twice.
            Assert.Equal("批量强制变量4条，成功4条，失败0条。", panel.listBox.Items[0]);
            Assert.Equal(new uint[] { 0, 1, 3, 4 }, OMDoc.GetInstance().ForceVars.Keys.OrderBy(k => k));
        }

        /// <summary>
        /// Runs the sync as ForceVarsSynchro does after its question: the worker starts once the
        /// modal panel is shown. Only the panel's thread may change its controls; close requests
        /// come while the worker runs, and the panel is let go once the worker has ended.
        /// </summary>
        private static ForceVarsSynchroPanel Sync(params string[] settings)
        {
            Host.Start(settings);
            OMDoc doc = OMDoc.GetInstance();
            // Syncs station 12 from slot 7, using the bases the document holds now.
            ForceVarsSynchro sync = new ForceVarsSynchro
            {
                nStaID = 12,
                uSlot = 7,
                ope = doc.RootOperator.SorceOperator,
                OMVarBaseLst = new OMBatchManager().GetOMBasesFromDoc(doc)
            };
            // The backup path is fixed, so the tests can read the file back through
            // panel.fileName.
            ForceVarsSynchroPanel panel = new ForceVarsSynchroPanel(sync, Path.Combine(Host.Folder, "root_12_2026_01_31_08_05_00.csv"));
            // SynchroThreadFun is private, so reflection binds it to the OMBatchControl instance
            // as a ParameterizedThreadStart. The panel is passed to it when the thread starts.
            panel.SynchroThread = new Thread((ParameterizedThreadStart)typeof(OMBatchControl)
                .GetMethod("SynchroThreadFun", BindingFlags.NonPublic | BindingFlags.Instance)
                .CreateDelegate(typeof(ParameterizedThreadStart), OMBatchControl.GetInstance()));
            // Ticks on the panel's thread every 50 ms. While the worker lives, it sends a close
            // message straight into the form's WndProc. Once the worker has ended, it disposes the
            // panel, which lets ShowDialog return.
            System.Windows.Forms.Timer ended = new System.Windows.Forms.Timer { Interval = 50 };
            MethodInfo windowProcedure = typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            ended.Tick += delegate
            {
                // WM_CLOSE, as Alt+F4 or a window manager's close box sends it.
                if (panel.SynchroThread.IsAlive)
                    windowProcedure.Invoke(panel, new object[] { Message.Create(panel.Handle, 0x10, IntPtr.Zero, IntPtr.Zero) });
                else
                    panel.Dispose();
            };
            // The worker starts only after the panel is shown, so the panel's window exists before
            // any change reaches it.
            panel.Shown += delegate
            {
                panel.SynchroThread.Start(panel);
                ended.Start();
            };
            // The threads that change the panel's controls: the label, the progress list (its
            // selection follows each new line) and the close button.
            List<Thread> updaters = new List<Thread>();
            // Records the thread behind each change event. The lock is there because a change made
            // on the worker would add to the list from another thread.
            EventHandler changed = delegate { lock (updaters) updaters.Add(Thread.CurrentThread); };
            panel.lbl_ForceMode_value.TextChanged += changed;
            panel.listBox.SelectedIndexChanged += changed;
            panel.GetCloseBtn().EnabledChanged += changed;
            panel.ShowDialog();
            // Keeps pumping messages until the worker has ended, so changes it still sends to the
            // panel's thread arrive before the check.
            while (!panel.SynchroThread.Join(50))
                Application.DoEvents();
            ended.Dispose();
            // Every recorded change must have run on this thread, the one that owns the panel.
            Assert.All(updaters, updater => Assert.Same(Thread.CurrentThread, updater));
            return panel;
        }

        [Fact]
        public void SyncBacksTheMasterUpAndForcesItsValuesOnTheStandby()
        {
            ForceVarsSynchroPanel panel = Sync();
            OMDoc doc = OMDoc.GetInstance();
            // The backup holds the Level row as exported, with status Bad.
            Assert.Contains("Level,input,real_signal,3.75,Bad,0,Y,3,", File.ReadAllLines(panel.fileName));
            // After the sync the slot is 8, and the forced set holds the same offsets 0, 1, 3 and
            // 4.
            Assert.Equal(8u, doc.OMOnlinePara.nCPUSlotNum);
            Assert.Equal(new uint[] { 0, 1, 3, 4 }, doc.ForceVars.Keys.OrderBy(k => k));
            Assert.Equal("主站到从站", panel.lbl_ForceMode_value.Text);
            Assert.Contains("在线监视启动成功！", panel.listBox.Items.Cast<object>());
            Assert.True(panel.GetCloseBtn().Enabled);
        }

        [Fact]
        public void SyncWithoutRunningMonitoringStillEnablesTheCloseButton()
        {
            // With online=FAIL the backup is still written and the slot stays 7, yet the close
            // button is enabled.
            ForceVarsSynchroPanel panel = Sync("online=FAIL");
            Assert.True(File.Exists(panel.fileName));
            Assert.Equal(7u, OMDoc.GetInstance().OMOnlinePara.nCPUSlotNum);
            Assert.True(panel.GetCloseBtn().Enabled);
        }
    }
}
