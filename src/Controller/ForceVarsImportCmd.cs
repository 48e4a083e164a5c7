/*
 * Menu command that imports forced-point values and forces them, through OMBatchControl's import
 * on its singleton. CanExecute applies the same mode, tab and status gates as the export command,
 * so both commands are offered under the same conditions.
 */
using OM.Model;
using System.Windows.Forms;
using IWorkSpace;
using OMBatch.Model;
using IOM;

namespace OMBatch.Controller
{
    /// <summary>
    /// 导入强制点的值并强制
    /// </summary>
    public class ForceVarsImportCmd : Common.Controller.CommandBase
    {

        /// <summary>
        /// 执行命令
        /// </summary>
        public override void Run()
        {
            Execute(null);
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        public ForceVarsImportCmd()
        {
        }
        /// <summary>
        /// 判断命令是否可用
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public override bool CanExecute(object param)
        {
            // The command is allowed only in online or simulator mode, and only when the tab
            // matching that mode is not selected, the status is not AutoErr, no online adapter
            // process exists and the online result is not OnlineRun.
            IMainAddIn.IMainAddInService addInService = OMBatchAppPool.GetInstance().GetMainAddInService();
            if ((OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.OnLine) && "在线监视" == addInService.GetSelectTabData())
                return false;
            else if ((OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.Simulator) && "仿真调试" == addInService.GetSelectTabData())
                return false;
            else if (OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.OnLine || OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.Simulator)
            {
                if (OMDoc.GetInstance().OMStatus == OMStatus.AutoErr)
                {
                    return false;
                }
                if (OMDoc.GetInstance().GetOnlineAdapterProcess() != null)
                    return false;
                if (OMDoc.GetInstance().OnlineResut == OnlineResut.OnlineRun)
                    return false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="param"></param>
        public override void Execute(object param)
        {
            // ForcingOrUnForcing on the shared document is raised only for the duration of the
            // import call and cleared as soon as the call returns.
            OMDoc.GetInstance().ForcingOrUnForcing = true;
            OMBatchControl.GetInstance().ForceVarsImport();
            OMDoc.GetInstance().ForcingOrUnForcing = false;
        }
    }
}
