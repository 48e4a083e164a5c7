/*
 * Holds the fields of one forced-variable import. None is initialized, so all start null, and
 * neither Clear nor Dispose changes any of them.
 */
using Common.Base;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IOM;

namespace OMBatch.Model
{
    public class ForceVarsImport
    {
        public String ImportFilePath;
        public String ImportFileName;
        public List<OMBatchVar> ForceVarLst;
        public List<IOMVarBase> OMVarBaseLst;
        public String Time;
        public OMBatchVar m_OMBatchVar;


        public virtual void Dispose() { }
        public ForceVarsImport() { }

        public void Clear() { }
    }
}
