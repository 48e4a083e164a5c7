/*
 * Holds shared user-facing message strings for the checks made before exporting, importing or
 * synchronising forced variables, plus a count limit and a thread name. Every member is a public
 * static field, so callers read them without creating an instance. Since none is readonly, a
 * change made by any caller is seen by all.
 */
using System;

namespace OMBatch.Model
{
    /// <summary>
    /// 常量标识符
    /// </summary>
    public class ConstIdentifier
    {
        public ConstIdentifier()
        {
        }
        public static string VarNotExist = "变量不存在！";
        public static string VarTypeInconsistent = "变量类别不一致！";
        public static string VarDataTypeInconsistent = "变量数据类型不一致！";

        public static String SystemHints = "系统提示";
        public static String IsExportCompulsoryVar = "是否导出强制变量？";
        public static String UnNeedExportVars = "没有需要导出的变量！";
        public static String IsSyncCompulsoryVar = "是否同步强制变量？";
        public static String ForcedCariableExportSuccess = "强制变量导出成功！";
        public static String ForcedCariableExportFail = "强制变量导出失败！";
        public static String FileNameNotRequirement = "文件名不符合要求或非本站数据！";
        public static String NoVarNotExport = "强制变量导入导出个数应大于0小于允许强制上限！";
        public static String NoVarNotSynchro = "当前没有强制变量，不能同步！";
        public static String NotMasterNotExport = "当前监视冗余从站，不能导出！";
        public static String NotMasterNotSynchro = "当前监视非冗余主站，或者监视站对应冗余从站故障，不能同步！";
        public static String NotMasterNotImport = "当前监视冗余从站，不能导入！";
        public static String NotStartOnlineNotExport = "未启动在线监视，不能导出！";
        public static String NotStartOnlineNotSynchro = "未启动在线监视，不能同步！";
        public static String NotStartOnlineNotImport = "未启动在线监视，不能导入！";
        public static String FileContentNotRequirement = "文件存在非法内容！";

        /// <summary>
        /// A count limit of 600. It is static and not readonly, so changing it changes it for every
        /// caller at once.
        /// </summary>
        public static UInt32 BatchVarOnceMaxCount = 600;

        public static String BatchVarThread = "BatchVarThread";
    }
}
