using OM.Model;
using System.Windows.Forms;

namespace OMBatch.Controller
{
    /// <summary>
    /// 同步强制点的值
    /// </summary>
    public class ForceVarsSynchroCmd : Common.Controller.CommandBase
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
        public ForceVarsSynchroCmd()
        {
        }

        /// <summary>
        /// 判断命令是否可用
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public override bool CanExecute(object param)
        {
            // ForceVarsSynchro checks every condition itself and tells the user why it refuses.
            return true;
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="param"></param>
        public override void Execute(object param)
        {
            OMBatchControl.GetInstance().ForceVarsSynchro();
        }
    }
}
