/*
 * Checks when the export and import commands may run, given the station state that Host.Start sets
 * up for each test. Both commands must give the same answer through CanExecute. The sync command
 * is kept apart because it has its own checks, and the unforce confirmation is refused in
 * Simulator mode. The reflection test puts the adapter field back in a finally block, because
 * OMDoc is one shared instance and a leftover process would carry into later tests.
 */
using System.Diagnostics;
using System.Reflection;
using Common.Controller;
using OM.Model;
using OMBatch.Controller;
using Xunit;

namespace OMBatch.Tests
{
    /// <summary>
    /// When the host may run the commands, and the licence check in front of a monitoring import.
    /// </summary>
    public class CommandTests
    {
        /// <summary>
        /// The first argument is the answer expected from both commands, and the rest are settings
        /// for Host.Start. The tab caption 在线监视 is allowed with mode=Simulator but refused with the
        /// default mode. Simulator with the tab 仿真调试 is refused. A mode of 0, which names no
        /// AppMode member, is refused, and so are an AutoErr status and an OnlineRun result.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(true, "mode=Simulator")]
        [InlineData(true, "mode=Simulator", "tab=在线监视")]
        [InlineData(false, "tab=在线监视")]
        [InlineData(false, "mode=Simulator", "tab=仿真调试")]
        [InlineData(false, "mode=0")]
        [InlineData(false, "status=AutoErr")]
        [InlineData(false, "online=OnlineRun")]
        public void ExportAndImportRunOnlyOutsideTheMonitorTabsWhenMonitoringIsFree(bool expected, params string[] settings)
        {
            Host.Start(settings);
            Assert.Equal(expected, new ForceVarsExportCmd().CanExecute(null));
            Assert.Equal(expected, new ForceVarsImportCmd().CanExecute(null));
        }

        [Fact]
        public void ExportAndImportWaitForTheOnlineAdapter()
        {
            Host.Start();
            // Puts the test's own running process into the private onlineAdapterProcess field, so
            // both commands see an adapter that is still alive and must answer false.
            FieldInfo adapter = typeof(OMDoc).GetField("onlineAdapterProcess", BindingFlags.NonPublic | BindingFlags.Instance);
            adapter.SetValue(OMDoc.GetInstance(), Process.GetCurrentProcess());
            try
            {
                Assert.False(new ForceVarsExportCmd().CanExecute(null));
                Assert.False(new ForceVarsImportCmd().CanExecute(null));
            }
            finally
            {
                // The field is reset even when an assertion fails, so later tests start with no
                // adapter.
                adapter.SetValue(OMDoc.GetInstance(), null);
            }
        }

        [Fact]
        public void SyncIsLeftToItsOwnChecks()
        {
            Host.Start("mode=Simulator");
            // Typed as CommandBase, so CanExecute is called through the base class.
            CommandBase sync = new ForceVarsSynchroCmd();
            Assert.True(sync.CanExecute(null));
        }

        [Fact]
        public void TheLicenceCheckRefusesTheUnforceConfirmation()
        {
            Host.Start("mode=Simulator");
            Assert.False(OMBatchControl.GetInstance().UnForceAllConfirmationForUser());
        }
    }
}
