/*
 * Carries the settings of one export of forced variables: path, file name, project name, the
 * variables and a time string. Clear empties every field and gives ForceVarLst a new list, so
 * anyone still holding the old list keeps its items.
 */
using Common.Base;
using Common.Controller;
using System;
using System.Collections.Generic;
using OMCCComLib;
using OM.Controller.Simulation;

namespace OMBatch.Model
{
    public class ForceVarsExport
    {
        public String ExportFilePath = "";
        public String ExportFileName = "";
        public String curProjectName = "";
        public List<OMBatchVar> ForceVarLst = new List<OMBatchVar>();
        public String Time = "";

        public virtual void Dispose() { }

        public ForceVarsExport() { }

        public void Clear()
        {
            ExportFilePath = "";
            ExportFileName = "";
            curProjectName = "";
            ForceVarLst = new List<OMBatchVar>();
            Time = "";
        }
    }
}
