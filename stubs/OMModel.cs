// Stand-in for the host's online-monitoring model (OM.Model) and its stop command: it holds the
// state of the one controller station that Station.Load reads; the host is not available here.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ICommon;
using IDataType;
using IOM;
using IVariable;
using IWorkSpace;

namespace OM.Model
{
    public enum OMEventArgsType
    {
        OMBatchForceVarReset
    }

    /// <summary>
    /// The monitoring document: one shared instance, the one IOMService.GetOMDocInstance returns.
    /// </summary>
    public class OMDoc : IOMDoc
    {
        private static readonly OMDoc instance = new OMDoc();

        /// <summary>
        /// No online adapter process runs beside the stand-in.
        /// </summary>
        private Process onlineAdapterProcess = null;

        /// <summary>
        /// The forced values of each CPU of the redundant pair (slots 7 and 8), by offset.
        /// </summary>
        internal readonly Dictionary<uint, Dictionary<uint, IOMVarBase>> cpuForces = new Dictionary<uint, Dictionary<uint, IOMVarBase>>();

        public static OMDoc GetInstance()
        {
            return instance;
        }

        public AppMode AppMode { get; internal set; }
        public OMStatus OMStatus { get; internal set; }
        public OnlineResut OnlineResut { get; internal set; }
        public OMOnlinePara OMOnlinePara { get; internal set; }
        public IRootOperator RootOperator { get; internal set; }
        public bool ForcingOrUnForcing { get; set; }

        public Dictionary<uint, IOMVarBase> ForceVars
        {
            get { return cpuForces[OMOnlinePara.nCPUSlotNum]; }
        }

        public int DeviceForceCounts
        {
            get { return ForceVars.Count; }
        }

        public Process GetOnlineAdapterProcess()
        {
            return onlineAdapterProcess;
        }

        public bool IsCanForceOrUNForce(object param)
        {
            return OnlineResut == OnlineResut.SUCCESS;
        }

        /// <summary>
        /// The host's views observe the document; the stand-in has none to tell.
        /// </summary>
        public void UpdateObserver(object sender, OMEventArgsType type)
        {
        }
    }

    public class OMVarBase : IOMVarBase
    {
        public string VarFullName { get; set; }
        public uint VarOffset { get; set; }
        public object VarValue { get; set; }
        public OMCCComLib.DataType DataType { get; set; }
        public IOMVar Owner { get; set; }
    }

    /// <summary>
    /// A monitored variable: one base for a plain type, value and status for a signal type.
    /// </summary>
    internal class OMVar : IOMVar
    {
        public OMVar(IVarEntity entity, uint offset)
        {
            RefVarEntity = entity;
            OMBaseList = new List<IOMVarBase>();
            OMCCComLib.DataType dataType;
            Enum.TryParse(entity.VarPropertyDataType, true, out dataType);
            if (DataTypeConst.GetInstance().exType.Contains(entity.VarPropertyDataType))
            {
                AddBase(entity.Name + ".Value", offset, dataType);
                AddBase(entity.Name + ".Status", offset + 1, OMCCComLib.DataType.BOOL);
            }
            else
            {
                AddBase(entity.Name, offset, dataType);
            }
        }

        public IVarEntity RefVarEntity { get; private set; }
        public List<IOMVarBase> OMBaseList { get; private set; }

        private void AddBase(string fullName, uint offset, OMCCComLib.DataType dataType)
        {
            OMBaseList.Add(new OMVarBase { VarFullName = fullName, VarOffset = offset, DataType = dataType, Owner = this });
        }
    }

    internal class VarEntity : IVarEntity
    {
        public VarEntity(string name, VarType varType, string dataType)
        {
            Name = name;
            VarEntityType = varType;
            VarPropertyDataType = dataType;
        }

        public string Name { get; private set; }
        public VarType VarEntityType { get; private set; }
        public string VarPropertyDataType { get; private set; }
        public object Tag { get; set; }
    }

    /// <summary>
    /// The project's root operator, whose variables are the station's root variables.
    /// </summary>
    internal class RootOperator : IRootOperator, IOperatorInstance
    {
        public RootOperator(IOperatorModel project)
        {
            SorceOperator = project;
            Vars = new List<IModel>();
        }

        public IOperatorModel SorceOperator { get; private set; }
        public IOperatorInstance OperatorInstance { get { return this; } }
        public List<IModel> Vars { get; private set; }
    }

    /// <summary>
    /// The project file, which is both the root operator's model and its document.
    /// </summary>
    internal class ProjectDocument : IOperatorModel, IOperatorDoc
    {
        public ProjectDocument(string filePath)
        {
            FilePath = filePath;
        }

        public string Name { get { return "root"; } }
        public string FilePath { get; private set; }

        public IDocument GetOperatorDoc()
        {
            return this;
        }

        /// <summary>
        /// The station file holds no function documents.
        /// </summary>
        public IDocument[] GetSpecialChildrenDocument(DocumentType type)
        {
            return new IDocument[0];
        }
    }
}

namespace OM.Controller.Simulation
{
    using OM.Model;

    /// <summary>
    /// Stops the running online monitoring.
    /// </summary>
    public class StopCmd
    {
        public bool CanExecute(object param)
        {
            return OMDoc.GetInstance().OMStatus != OMStatus.Offline;
        }

        public void Execute(object param)
        {
            OMDoc doc = OMDoc.GetInstance();
            doc.OnlineResut = OnlineResut.NONE;
            doc.OMStatus = OMStatus.Offline;
            Console.WriteLine("Online monitoring stopped.");
        }
    }
}
