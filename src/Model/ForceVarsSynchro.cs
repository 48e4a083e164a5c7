/*
 * Holds the state of one online synchronisation of forced variables: station and slot numbers, an
 * IModel handle, the variable lists, a start time and the project and backup file names. Clear
 * returns every field to its initial value and gives both lists new instances, so the same object
 * can be reused for another run.
 */
using Common.Base;
using System;
using OM.Controller.Simulation;
using ICommon;
using System.Collections.Generic;
using IOM;
using Common.Controller;
using IOutput;
using OMBatch.Controller;
using System.Windows.Forms;

namespace OMBatch.Model
{
    /// <summary>
    /// 在线强制数据源同步模型
    /// </summary>
    public class ForceVarsSynchro
    {
        public UInt32 nStaID = 0;
        public UInt32 uSlot = 0;
        public IModel ope = null;
        public List<OMBatchVar> ForceVarLst = new List<OMBatchVar>();
        public List<IOMVarBase> OMVarBaseLst = new List<IOMVarBase>();
        public String SyncStartTime = "";

        public String ProjectName = "";
        public String ProjectFile = "";
        public String SyncBakupFile = "";

        public virtual void Dispose() { }
        public ForceVarsSynchro() { }

        public void Clear()
        {
            nStaID = 0;
            uSlot = 0;
            ope = null;
            ForceVarLst = new List<OMBatchVar>();
            OMVarBaseLst = new List<IOMVarBase>();
            SyncStartTime = "";

            ProjectName = "";
            ProjectFile = "";
            SyncBakupFile = "";
        }
    }
}
