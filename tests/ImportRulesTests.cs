/*
 * Feeds small CSV files to OMBatchManager and OMBatchControl to fix the import rules. Rows use the
 * export's columns: name, type, data type, value, status, delay, force flag and two notes. Each
 * rejected row adds one newline-ended line to the message and is dropped. A file with no rows
 * gives null and a single message. A repeated name or a delayed row ends a batch. The panel lists
 * either the errors or the variables that failed.
 */
using System.Collections.Generic;
using System.Linq;
using IOM;
using OM.Model;
using OMBatch.Controller;
using OMBatch.Model;
using OMBatch.View;
using Xunit;

namespace OMBatch.Tests
{
    /// <summary>
    /// How an import file is checked, split into batches and reported.
    /// </summary>
    public class ImportRulesTests
    {
        [Fact]
        public void EachBadRowIsReportedAndLeftOut()
        {
            Host.Start();
            string msg = null;
            // Seven rows each break one rule, in order: an unknown name, a type that does not
            // match, a data type that does not match, a value that cannot be parsed, a delay of
            // 3601, a delay of -1, and an empty value. The Setpoint row marked N is dropped with
            // no message. Delay 0 is never reported, although the message gives the range as
            // 1-3600.
            List<OMBatchVar> vars = new OMBatchManager().LoadBatchVarsFromFile(OMDoc.GetInstance(), Host.Csv(
                "NoSuch,local,int,1,,0,Y,,",
                "PumpRun,output,bool,true,,0,Y,,",
                "Setpoint,output,int,1,,0,Y,,",
                "Counter,local,int,abc,,0,Y,,",
                "Counter,local,int,1,,3601,Y,,",
                "Counter,local,int,1,,-1,Y,,",
                "Setpoint,output,real,2.5,,0,N,,",
                "PumpRun,input,bool,,,0,Y,,",
                "Level,input,real_signal,1.5,Good,3600,Y,a,b"), ref msg);
            // Every message ends in a newline, so splitting leaves an empty last element.
            Assert.Equal(new[]
            {
                "变量名 NoSuch 不存在!",
                "变量名 PumpRun 的类型错误!",
                "变量名 Setpoint 的数据类型错误!",
                "变量Counter值abc非法！",
                "变量CounterDelay3601超限(1-3600)",
                "变量CounterDelay-1超限(1-3600)",
                "变量PumpRun没有有效值！",
                ""
            }, msg.Split('\n'));
            OMBatchVar level = Assert.Single(vars);
            Assert.Equal("Level", level.Name);
            Assert.Equal(3600, level.Delay);
            // The real_signal row gives two bases: the value 1.5 as a float, and the status Good
            // as false.
            Assert.Equal(new object[] { 1.5f, false }, level.varBaselst.Select(b => b.VarValue));
        }

        [Fact]
        public void AFileWithNoRowsIsRefused()
        {
            Host.Start();
            string msg = null;
            // With no rows at all, the result is null rather than an empty list, and the message
            // is a single line with no newline.
            Assert.Null(new OMBatchManager().LoadBatchVarsFromFile(OMDoc.GetInstance(), Host.Csv(), ref msg));
            Assert.Equal("文件格式非法或无有效强制数据!", msg);
        }

        [Fact]
        public void ARepeatedNameAndADelayedRowEachCloseABatch()
        {
            // Names A B A C D, with a 5 second delay on C only. Each call takes its batch off
            // rows: A B stops before the second A, A C ends at C and includes it, and D is left.
            List<OMBatchVar> rows = new[] { "A", "B", "A", "C", "D" }
                .Select(name => new OMBatchVar { Name = name, Delay = name == "C" ? 5 : 0 }).ToList();
            OMBatchManager manager = new OMBatchManager();
            int delay = 0;
            string varName = "";
            Assert.Equal("A B", string.Join(" ", manager.GetNextBatchForceVars(null, ref rows, ref delay, ref varName).Select(v => v.Name)));
            // delay stays 0 when no delayed row ended the batch.
            Assert.Equal(0, delay);
            Assert.Equal("A C", string.Join(" ", manager.GetNextBatchForceVars(null, ref rows, ref delay, ref varName).Select(v => v.Name)));
            Assert.Equal(5, delay);
            // The delayed row's delay and name are passed back through the ref arguments.
            Assert.Equal("C", varName);
            Assert.Equal("D", Assert.Single(manager.GetNextBatchForceVars(null, ref rows, ref delay, ref varName)).Name);
        }

        [Fact]
        public void AFileWithErrorsIsListedAndNothingIsForced()
        {
            Host.Start("mode=Simulator");
            ForceVarsImportPanel panel = new ForceVarsImportPanel("");
            // One good row and one bad row: the whole file is refused. The list shows the heading,
            // the one error and a blank line. Offset 2, which is Counter's (see JobTests), is not
            // forced.
            new OMBatchControl().ImportFun(panel, panel.listBox, Host.Csv("Counter,local,int,1,,0,Y,,", "NoSuch,local,int,1,,0,Y,,"));
            Assert.Equal(new object[] { "导入错误,原因是：", "变量名 NoSuch 不存在!", "" }, panel.listBox.Items.Cast<object>());
            Assert.DoesNotContain(2u, OMDoc.GetInstance().ForceVars.Keys);
        }

        [Fact]
        public void FailedForcesAreNamedAndClosingThePanelStopsMonitoring()
        {
            // With online=FAIL every force fails. The list names all three bases, and Level
            // appears twice, as Level.Value and Level.Status.
            Host.Start("mode=Simulator", "online=FAIL");
            ForceVarsImportPanel panel = new ForceVarsImportPanel(Host.Csv("Counter,local,int,1,,0,Y,,", "Level,input,real_signal,1.5,Good,0,Y,,"));
            // Here the file goes to the constructor, and showing the panel alone produces the
            // listing.
            panel.Show();
            Assert.Equal(new object[] { "批量强制变量3条，成功0条，失败3条。失败变量：", "Counter", "Level.Value", "Level.Status", "" },
                panel.listBox.Items.Cast<object>());
            Assert.True(panel.faild);
            // As the title-bar close box does.
            panel.Close();
            // Closing the panel after a failed import leaves the shared OMDoc status at Offline.
            Assert.Equal(OMStatus.Offline, OMDoc.GetInstance().OMStatus);
        }
    }
}
