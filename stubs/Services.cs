// Stand-in for the host's services that the add-in looks up through AppPoolBase; the host and
// the controller are not available here, so these act on the station that Station.Load reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ICommon;
using IOM;
using IWorkSpace;

namespace OM.Model
{
    /// <summary>
    /// The monitoring service: forces values on the monitored CPU of the station.
    /// </summary>
    public class OMService : IOMService
    {
        public IOMDoc GetOMDocInstance(bool refresh)
        {
            return OMDoc.GetInstance();
        }

        /// <summary>
        /// Builds each root variable's monitored variable, at offsets that follow the variables'
        /// order, and hangs it on the variable's Tag; variables built before are kept.
        /// </summary>
        public void InitialOMVars(IOperatorInstance operatorInstance)
        {
            uint offset = 0;
            foreach (IModel model in operatorInstance.Vars)
            {
                VarEntity entity = (VarEntity)model;
                if (entity.Tag == null)
                    entity.Tag = new OMVar(entity, offset);
                offset += (uint)((IOMVar)entity.Tag).OMBaseList.Count;
            }
        }

        public List<uint> BatchForceVars(List<IOMVarBase> vars, int total, int start, out bool linkBroken)
        {
            OMDoc doc = OMDoc.GetInstance();
            linkBroken = doc.OnlineResut != OnlineResut.SUCCESS;
            List<uint> failed = new List<uint>();
            foreach (IOMVarBase var in vars)
            {
                IOMVarBase stationBase = linkBroken ? null : FindBase(doc, var.VarOffset);
                if (stationBase == null)
                {
                    failed.Add(var.VarOffset);
                    continue;
                }
                stationBase.VarValue = var.VarValue;
                doc.ForceVars[var.VarOffset] = stationBase;
            }
            return failed;
        }

        public void BatchUnForceVars()
        {
            OMDoc.GetInstance().ForceVars.Clear();
        }

        public void StopForBatch(AppMode mode)
        {
            OMDoc.GetInstance().OnlineResut = OnlineResut.NONE;
        }

        /// <summary>
        /// Starts monitoring the CPU in the given slot of the redundant pair.
        /// </summary>
        public bool RunForBatch(IModel model, AppMode mode, int slot, List<uint> offsets)
        {
            if (slot != 7 && slot != 8)
                return false;
            OMDoc doc = OMDoc.GetInstance();
            OMOnlinePara para = doc.OMOnlinePara;
            if (para.nCPUSlotNum != slot)
            {
                RedundantState state = para.curState;
                para.curState = para.partnerState;
                para.partnerState = state;
                para.nCPUSlotNum = (uint)slot;
            }
            doc.AppMode = mode;
            doc.OnlineResut = OnlineResut.SUCCESS;
            return true;
        }

        /// <summary>
        /// The host's force view: prints the monitored CPU's forced values.
        /// </summary>
        public void Refresh()
        {
            OMDoc doc = OMDoc.GetInstance();
            Console.WriteLine("Forced variables of the CPU in slot " + doc.OMOnlinePara.nCPUSlotNum + ": " + doc.ForceVars.Count);
            foreach (IOMVarBase forced in doc.ForceVars.Values.OrderBy(b => b.VarOffset))
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0} = {1}", forced.VarFullName, forced.VarValue));
        }

        private static IOMVarBase FindBase(OMDoc doc, uint offset)
        {
            return doc.RootOperator.OperatorInstance.Vars
                .Select(model => ((IVariable.IVarEntity)model).Tag as IOMVar)
                .Where(var => var != null)
                .SelectMany(var => var.OMBaseList)
                .FirstOrDefault(b => b.VarOffset == offset);
        }
    }
}

namespace IWorkSpace
{
    using OM.Model;

    public class WorkSpaceService : IWorkSpaceService
    {
        public IDocument GetProjectDoc(IModel model)
        {
            return OMDoc.GetInstance().RootOperator.SorceOperator.GetOperatorDoc();
        }
    }
}

namespace IOutput
{
    /// <summary>
    /// The host's output panel is the console here.
    /// </summary>
    public class OutputPanelService : IOutputPanelService
    {
        public void ActivatePanel(OutputType type)
        {
        }

        public void SendOutputMessage(string message)
        {
            Console.WriteLine(message);
        }
    }
}

namespace IAuthorization
{
    /// <summary>
    /// The host's licence check for module functions. No licence can be had here: it always
    /// refuses.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        public bool HasAuthority(RuleDetail rule)
        {
            return false;
        }
    }
}

namespace IMainAddIn
{
    public class MainAddInService : IMainAddInService
    {
        public string GetSelectTabData()
        {
            return OM.Model.Station.SelectedTab;
        }
    }
}

namespace IGraph
{
    public class GraphService : IGraphService
    {
    }
}
