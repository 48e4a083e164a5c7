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
            // Always disabled, so Execute is reachable only when it is called directly. Run does
            // nothing.
            return false;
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
