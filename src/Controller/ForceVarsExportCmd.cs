/*
 * Menu command that hands the export of forced-point values to the shared OMBatchControl
 * singleton. Run and Execute both end in that single call and ignore their argument. CanExecute
 * decides availability from the workspace document's mode and status and from the tab the main
 * add-in reports as selected.
 */
using OM.Model;
using System.Windows.Forms;
using IWorkSpace;
using OMBatch.Model;
using IOM;

namespace OMBatch.Controller
{
    /// <summary>
    /// 导出强制点的值
    /// </summary>
    public class ForceVarsExportCmd : Common.Controller.CommandBase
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
        public ForceVarsExportCmd()
        {
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {

        }
        /// <summary>
        /// 判断命令是否可用
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public override bool CanExecute(object param)
        {
            // The command is offered only in online or simulator mode, and not while that mode's
            // own monitoring tab ('在线监视' or '仿真调试') is selected; any other mode falls through to
            // false.
            IMainAddIn.IMainAddInService addInService = OMBatchAppPool.GetInstance().GetMainAddInService();
            if ((OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.OnLine) && "在线监视" == addInService.GetSelectTabData())
                return false;
            else if ((OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.Simulator) && "仿真调试" == addInService.GetSelectTabData())
                return false;
            else if (OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.OnLine || OMDoc.GetInstance().AppMode == IWorkSpace.AppMode.Simulator)
            {
                // Even in an allowed mode, it is refused while the status is AutoErr, while an
                // online adapter process exists, or while the online result is OnlineRun.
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
            OMBatchControl.GetInstance().ForceVarsExport();
        }
    }
}
