using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
        private static string Export(string file)
        {
            OMBatchManager manager = new OMBatchManager();
            List<IOMVar> unsupported = new List<IOMVar>();
            List<OMBatchVar> vars = manager.PaserOMBaseToBatchVar(manager.GetOMBasesFromDoc(OMDoc.GetInstance()), unsupported);
            string msg = "";
            Assert.True(manager.SaveBatchVarsToFile(vars, file, ref msg));
            return Assert.Single(unsupported).RefVarEntity.Name;
        }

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
            new OMService().BatchUnForceVars();
            ForceVarsImportPanel panel = Import(Host.Csv(
                "Counter,local,int,-7,,0,Y,,",
                "Level,input,real_signal,1.5,Good,0,Y,,"));
            Assert.Equal("批量强制变量3条，成功3条，失败0条。", panel.listBox.Items[0]);
            Dictionary<uint, IOMVarBase> forced = OMDoc.GetInstance().ForceVars;
            Assert.Equal(new uint[] { 2, 3, 4 }, forced.Keys.OrderBy(k => k));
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
            Assert.Equal("批量强制变量4条，成功4条，失败0条。", panel.listBox.Items[0]);
            Assert.Equal(new uint[] { 0, 1, 3, 4 }, OMDoc.GetInstance().ForceVars.Keys.OrderBy(k => k));
        }

        [Fact]
        public void SyncBacksTheMasterUpAndForcesItsValuesOnTheStandby()
        {
            Host.Start();
            OMDoc doc = OMDoc.GetInstance();
            ForceVarsSynchro sync = new ForceVarsSynchro
            {
                nStaID = 12,
                uSlot = 7,
                ope = doc.RootOperator.SorceOperator,
                OMVarBaseLst = new OMBatchManager().GetOMBasesFromDoc(doc)
            };
            string backup = Path.Combine(Host.Folder, "root_12_2026_01_31_08_05_00.csv");
            ForceVarsSynchroPanel panel = new ForceVarsSynchroPanel(sync, backup);
            typeof(OMBatchControl).GetMethod("SynchroThreadFun", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(OMBatchControl.GetInstance(), new object[] { panel });
            Assert.Contains("Level,input,real_signal,3.75,Bad,0,Y,3,", File.ReadAllLines(backup));
            Assert.Equal(8u, doc.OMOnlinePara.nCPUSlotNum);
            Assert.Equal(new uint[] { 0, 1, 3, 4 }, doc.ForceVars.Keys.OrderBy(k => k));
            Assert.True(panel.GetCloseBtn().Enabled);
        }
    }
}
