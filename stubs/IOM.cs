// Stand-in for the host's online-monitoring contracts (IOM); the host is not available here.
using System.Collections.Generic;
using ICommon;
using IVariable;
using IWorkSpace;

namespace IOM
{
    public enum RedundantState
    {
        RD_STATE_MASTER,
        RD_STATE_SLAVER,
        RD_STATE_NON,
        RD_STATE_INVALID,
        RD_STATE_NOTSET
    }

    public enum OMStatus
    {
        Offline,
        Running,
        AutoErr
    }

    public enum OnlineResut
    {
        NONE,
        SUCCESS,
        FAIL,
        OnlineRun
    }

    /// <summary>
    /// The monitored station: its id and type, the CPU slot being monitored, and the redundancy
    /// state of that CPU and of its partner.
    /// </summary>
    public class OMOnlinePara
    {
        public uint nStaID;
        public uint nStaType;
        public uint nCPUSlotNum;
        internal RedundantState curState;
        internal RedundantState partnerState;

        public RedundantState GetCurRedundantState()
        {
            return curState;
        }

        public RedundantState GetRedundantState()
        {
            return partnerState;
        }
    }

    /// <summary>
    /// One monitored value (a plain variable's value, or a signal's value or status).
    /// </summary>
    public interface IOMVarBase
    {
        string VarFullName { get; set; }
        uint VarOffset { get; set; }
        object VarValue { get; set; }
        OMCCComLib.DataType DataType { get; set; }
        IOMVar Owner { get; set; }
    }

    public interface IOMVar
    {
        IVarEntity RefVarEntity { get; }
        List<IOMVarBase> OMBaseList { get; }
    }

    public interface IOperatorModel : IModel
    {
        string FilePath { get; }
        IDocument GetOperatorDoc();
    }

    public interface IOperatorInstance
    {
        List<IModel> Vars { get; }
    }

    public interface IRootOperator
    {
        IOperatorModel SorceOperator { get; }
        IOperatorInstance OperatorInstance { get; }
    }

    public interface IOMDoc
    {
        AppMode AppMode { get; }
        OMStatus OMStatus { get; }
        OnlineResut OnlineResut { get; }
        OMOnlinePara OMOnlinePara { get; }
        /// <summary>
        /// The forced values of the CPU being monitored, by offset.
        /// </summary>
        Dictionary<uint, IOMVarBase> ForceVars { get; }
        IRootOperator RootOperator { get; }
        int DeviceForceCounts { get; }
    }

    public interface IOMService
    {
        IOMDoc GetOMDocInstance(bool refresh);
        void InitialOMVars(IOperatorInstance operatorInstance);
        /// <summary>
        /// Forces the values on the monitored CPU and returns the offsets that failed; linkBroken
        /// tells that the connection to the controller is down.
        /// </summary>
        List<uint> BatchForceVars(List<IOMVarBase> vars, int total, int start, out bool linkBroken);
        void BatchUnForceVars();
        void StopForBatch(AppMode mode);
        bool RunForBatch(IModel model, AppMode mode, int slot, List<uint> offsets);
        void Refresh();
    }
}
