/*
 * Converts forced variables between the document's IOMVarBase entries, OMBatchVar records and
 * nine-column CSV text. Export groups ForceVars bases by their owning variable into OMBatchVar
 * records and writes them as rows through the shared CSVDriver. Import checks CSV rows against the
 * root operator's variables and parses them into records. GetNextBatchForceVars slices these
 * records into batches, and PaserBatchVarToOMBase maps each batch onto workspace bases by index,
 * checks the force limits, sets the new values and returns detached copies. Signal data types
 * carry two bases: index 0 holds the value and index 1 the status, which the file shows as Good or
 * Bad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Xml.Linq;
using Common.Base;
using OM.Model;
using OMCCComLib;
using IGraph;
using ICommon;
using IOM;
using OMBatch.Controller;
using IWorkSpace;
using IVariable;
using IDataType;
using OMBatch.Model;
using DataType = OMCCComLib.DataType;

namespace OMBatch.Model
{
    /// <summary>
    /// 批量变量类
    /// </summary>
    public class OMBatchManager
    {
        public RedundantState RedundantState_A;
        public RedundantState RedundantState_B;

        public ForceVarsImport forceVarsImport = new ForceVarsImport();
        public ForceVarsExport forceVarsExport = new ForceVarsExport();
        public ForceVarsSynchro forceVarsSynchro = new ForceVarsSynchro();
        /// <summary>
        /// Created together with the manager; SaveBatchVarsToFile and LoadBatchVarsFile create a
        /// new one if this field has been set to null.
        /// </summary>
        private CSVDriver csvDriver = new CSVDriver();
        /// <summary>
        /// Resolved from the application pool once, when the manager is constructed.
        /// </summary>
        IOM.IOMService omService = OMBatchAppPool.GetInstance().GetIOMService();

        public OMBatchManager()
        {   
        }

        public virtual void Dispose()
        {
        }
        /// <summary>
        /// Returns 0 without reading omDoc.
        /// </summary>
        public int CasheBatchVars(IOM.IOMDoc omDoc)
        {
            return 0;
        }
     
        /// <summary>
        /// Returns 0 whatever file name is passed.
        /// </summary>
        public int CheckBatchVarFileName(string file)
        {
            return 0;
        }
        /// <summary>
        /// 从工作空间获得变量列表
        /// </summary>
        /// <param name="omDoc"></param>
        /// <returns></returns>
        public List<IOMVarBase> GetOMBasesFromDoc(IOMDoc omDoc)//得到的顺序并不像图纸上的那样，加载失败看看导入方式
        {
            // Any exception while reading ForceVars is logged and null is returned, so callers
            // must be ready for a null list.
            try
            {
                ICollection<IOMVarBase> baseCols = omDoc.ForceVars.Values;//得到列表是没有顺序的，得重新排序
                List<IOMVarBase> lstBases = new List<IOMVarBase>();
                foreach (IOMVarBase omBase in baseCols)
                {
                    lstBases.Add(omBase);
                }
                return lstBases;
            }
            catch (Exception e)
            {
                CommonFun.WriteExceptionLog(e);
                return null;
            }
        }


        /// <summary>
        /// Builds the CSV text: a nine-field header, then one row per variable with its name,
        /// lowercase var type, data type, value, status, delay '0', force 'Y' and the first base's
        /// offset followed by a trailing comma, so each row splits into nine fields like the
        /// header. An exception is logged and yields an empty string, which SaveBatchVarsToFile
        /// treats as failure.
        /// </summary>
        private string GetContentFromBatchVars(List<OMBatchVar> lstBatchVar)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("Name").Append(",");
                sb.Append("Type").Append(",");
                sb.Append("DataType").Append(",");
                sb.Append("Value").Append(",");
                sb.Append("Status").Append(",");
                sb.Append("Delay(s)").Append(",");
                sb.Append("Force").Append(",");
                sb.Append("Note1").Append(",");
                sb.AppendLine("Note2");

                // An empty list yields the header line only.
                foreach (OMBatchVar bVar in lstBatchVar)
                {
                    sb.Append(bVar.Name).Append(",");
                    sb.Append(PaserVarTypeToString(bVar.VarType)).Append(",");
                    sb.Append(bVar.DataType).Append(",");

                    //专门处理device类型变量
                    if (bVar.DataType == DataTypeConst.int_signalType
                        || bVar.DataType == DataTypeConst.bool_signalType
                        || bVar.DataType == DataTypeConst.real_signalType
                        || bVar.DataType == DataTypeConst.device_signalType)
                    {
                        // Signal types are expected to hold two bases, as PaserOMBaseToBatchVar
                        // builds them: index 0 for the value and index 1 for the status.
                        OMBatchVarBase batchBase0 = bVar.varBaselst[0];
                        OMBatchVarBase batchBase1 = bVar.varBaselst[1];

                        // Value and status columns are written only when the value base lies at a
                        // lower offset than the status base, and an inactive base leaves its
                        // column empty. If both bases are inactive or the offsets are not
                        // ascending, neither column is written.
                        if (batchBase0.VarOffset < batchBase1.VarOffset && batchBase0.OMVarType == OMVarType.OMVar_WriteVar_Active && batchBase1.OMVarType == OMVarType.OMVar_WriteVar_Active)
                        {
                            sb.Append(batchBase0.VarValue).Append(",");
                            // The status is shown as Good or Bad through ConversionValue; for
                            // example, a status of true becomes 'Bad'.
                            sb.Append(ConversionValue(batchBase1.VarValue.ToString())).Append(",");
                        }
                        if (batchBase0.VarOffset < batchBase1.VarOffset && batchBase0.OMVarType == OMVarType.OMVar_WriteVar_Active && batchBase1.OMVarType != OMVarType.OMVar_WriteVar_Active)
                        {
                            sb.Append(batchBase0.VarValue).Append(",");
                            sb.Append("").Append(",");
                        }
                        if (batchBase0.VarOffset < batchBase1.VarOffset && batchBase0.OMVarType != OMVarType.OMVar_WriteVar_Active && batchBase1.OMVarType == OMVarType.OMVar_WriteVar_Active)
                        {
                            sb.Append("").Append(",");
                            sb.Append(ConversionValue(batchBase1.VarValue.ToString())).Append(",");
                        }
                    }
                    else
                    {
                        string value = bVar.varBaselst[0].VarValue.ToString();
                        if (bVar.DataType == DataTypeConst.realType)
                        {
                            // A real printed in exponent form without a decimal point, such as
                            // '1E+20', becomes '1.0E+20', so the file keeps a real form for it.
                            if ((value.Contains("e") || value.Contains("E")) && !value.Contains("."))
                            {
                                value = value.Replace("e", ".0e");
                                value = value.Replace("E", ".0E");
                            }
                            sb.Append(value).Append(",");
                        }
                        else
                        {
                            sb.Append(bVar.varBaselst[0].VarValue).Append(",");
                        }
                        // Non-signal variables have no status, so their status column stays empty.
                        sb.Append("").Append(",");
                    }
                    sb.Append("0").Append(",");//延时时间，未配置为0
                    sb.Append("Y").Append(",");//默认前两行变量被强制
                    try
                    {
                        // The first base's offset fills the eighth column, and the trailing comma
                        // leaves the ninth column empty.
                        sb.Append(bVar.varBaselst[0].VarOffset).AppendLine(",");
                    }
                    catch (Exception)
                    {
                        //for test invalid ins
                    }
                }
                return sb.ToString();
            }
            catch (Exception e)
            {
                CommonFun.WriteExceptionLog(e);
                return "";
            }
        }




        /// <summary>
        /// 从批量变量文件中加载数据
        /// </summary>
        /// <param name="omDoc"></param>
        /// <param name="strVarfile"></param>
        /// <param name="msg">提示信息</param>
        /// <returns></returns>
        public List<OMBatchVar> LoadBatchVarsFromFile(IOMDoc omDoc, string strVarfile, ref string msg)
        {
            // msg is overwritten when the file cannot be loaded, when the root data is missing, or
            // on an exception. Otherwise it collects one line per rejected row, so a returned list
            // can come with a non-empty msg.
            try
            {
                string impContent;
                string _msg = "";
                if (!LoadBatchVarsFile(strVarfile, ref _msg))
                {
                    msg = _msg;
                    return null;
                }
                // On success the loader leaves the file content in the message string.
                impContent = _msg;
                
                //从OMDoc的根目录下获得变量
                List<OMBatchVar> rootBatchVars = null;
                // Without a document, a root operator and a source operator, the rows cannot be
                // validated, so the import stops here.
                if (omDoc == null || omDoc.RootOperator == null || omDoc.RootOperator.SorceOperator == null)
                {
                    msg = "监视root数据异常!";
                    return null;
                }
                rootBatchVars = GetRootVars(omDoc);
                
                //从OMDoc的文件夹目录下获得变量
                IGraph.IGraphService fsr = OMBatchAppPool.GetInstance().GetIGraphService();
                IDocument[] functionOperators = null;
                IOperatorDoc workspace = omDoc.RootOperator.SorceOperator.GetOperatorDoc() as IOperatorDoc;
                if (workspace != null)
                {
                    functionOperators = (workspace as IDocument).GetSpecialChildrenDocument(DocumentType.FunctionDoc);
                }


                //存储正确强制变量
                List<OMBatchVar> lstForceVars = new List<OMBatchVar>();
                // The loaded content is split into records on '$'. Only records with exactly nine
                // comma-separated fields are processed; the others are skipped without a message.
                string[] importstr = impContent.Split('$');
                int validCount = 0;
                int caseNum = 0;
                foreach (string import in importstr)
                {
                    OMBatchVar batchvar = new OMBatchVar();
                    string[] strs = import.Split(',');
                    caseNum++;
                    string str = null;
                    if (strs.Length == 9)
                    {
                        // The name, var type and data type must all match one root variable.
                        // Otherwise the reason from CheckDataValidity is appended to msg and the
                        // row is dropped.
                        if (CheckDataValidity(rootBatchVars, strs[0], PaserStringToVarType(strs[1]), strs[2], ref str))//checktypevar 根据数据类型和变量名找出根目录或系统目录下有的变量
                        {
                            //未做input，line检察
                            batchvar.Name = strs[0];
                        }
                        else
                        {
                            msg += str;
                            continue;
                        }
                        
                        batchvar.VarType = PaserStringToVarType(strs[1]);
                        // An unsupported data type leaves DataType null, so a value parse below
                        // returns null and the row is rejected as an illegal value.
                        if (CheckIsVaildDtatype(strs[2]))
                        {
                            batchvar.DataType = strs[2];
                        }
                        batchvar.Force = strs[6].ToUpper() == "Y" ? true : false;//默认"Y",在导出时模拟导出了一个值判断变量是否都被强制，若没有则为"N",真正强制的是BatchVar.Force=true的变量,是关键

                        if (!batchvar.Force)//只将被强制的变量添加进去
                        {
                            continue;
                        }

                        OMBatchVarBase valueBase0 = new OMBatchVarBase();
                        // A row with both its value and status fields empty gets a message and is
                        // not added.
                        if (strs[3] == "" && strs[4] == "")
                        {
                            msg += ("变量" + strs[0] + "没有有效值！\n");
                        }
                        else
                        {
                            if (strs[3] != "")
                            {
                                // validCount counts non-empty value and status fields before they
                                // are parsed, so a file whose rows all fail later checks still
                                // passes the empty-file test below.
                                validCount++;
                                valueBase0.OMVarType = OMVarType.OMVar_WriteVar_Active;
                                // A row whose value fails to parse is dropped with a message;
                                // PaserDataValueToBaseValue defines the accepted forms.
                                object o1 = PaserDataValueToBaseValue(batchvar.DataType, strs[3]);
                                if (o1 == null)
                                {
                                    msg += ("变量" + strs[0] + "值" + strs[3] + "非法！\n");
                                    continue;
                                }
                                valueBase0.VarValue = o1;
                            }
                            else
                                valueBase0.OMVarType = OMVarType.OMVar_WriteVar_Invalid;
                            // Each imported record gets two bases, index 0 for the value and index
                            // 1 for the status. An empty field produces an OMVar_WriteVar_Invalid
                            // base, which the later mapping skips.
                            batchvar.varBaselst.Add(valueBase0);

                            OMBatchVarBase valueBase1 = new OMBatchVarBase();
                            if (strs[4] != "")
                            {
                                validCount++;
                                // Passing true selects the status parse, which for signal types
                                // maps 'bad' to true and 'good' to false.
                                object o2 = PaserDataValueToBaseValue(batchvar.DataType, strs[4], true);
                                if (o2 == null)
                                {
                                    msg += ("变量" + strs[0] + "值" + strs[4] + "非法!\n");
                                    continue;
                                }

                                valueBase1.VarValue = o2;
                                valueBase1.OMVarType = OMVarType.OMVar_WriteVar_Active;
                            }
                            else
                                valueBase1.OMVarType = OMVarType.OMVar_WriteVar_Invalid;
                            batchvar.varBaselst.Add(valueBase1);

                            //注意：此时新建的变量值都不用管
                            
                            int delay = 0;
                            try
                            {
                                // Delay must parse as an integer from 0 to 3600 inclusive. For
                                // example, '5' is kept, while '-1' or 'x' drops the row with a
                                // message.
                                delay = int.Parse(strs[5]);
                            }
                            catch
                            {
                                msg += ("变量" + strs[0] + "Delay输入非法\n");
                                continue;
                            }
                            if (delay >= 0 && delay <= 3600)
                            {
                                batchvar.Delay = delay;
                            }
                            else
                            {
                                msg += ("变量" + strs[0] + "Delay" + strs[5] + "超限(1-3600)\n");
                                continue;
                            }
                            batchvar.Note1 = strs[7];
                            batchvar.Note2 = strs[8];
                            
                            // Force is always true at this point, because rows without 'Y' were
                            // skipped earlier.
                            if (batchvar.Force)
                            {
                                lstForceVars.Add(batchvar);
                            }
                        }
                    }
                }
                // If no row had a non-empty value or status field, the whole import is rejected as
                // empty or malformed.
                if (validCount == 0)
                {
                    msg += "导入空文件或数据不符合格式！\n";
                    return null;
                }

                rootBatchVars.Clear();
                return lstForceVars;
            }
            catch (Exception e)
            {
                CommonFun.WriteExceptionLog(e);
                // Any exception is logged, msg is replaced with a generic reason, and null is
                // returned.
                msg = "未知原因!";
                return null;
            }
        }

        /// <summary>
        /// 转换omBase成为BatchVar数组
        /// </summary>
        /// <param name="lstVarBase"></param>
        /// <returns></returns>
        public List<OMBatchVar> PaserOMBaseToBatchVar(List<IOMVarBase> lstVarBase, List<IOMVar> nonsupportDataTypeVar = null)
        {
            try
            {
                List<OMBatchVar> lstBatchVar = new List<OMBatchVar>();
                List<IOMVar> lstVar = new List<IOMVar>();
                // First the distinct owning variables of the given bases are gathered in
                // first-seen order; bases without an owner are ignored.
                foreach (IOMVarBase omBase in lstVarBase)
                {
                    IOMVar var = omBase.Owner;
                    if (var != null && !lstVar.Contains(var))
                    {
                        lstVar.Add(var);
                    }
                }
                foreach (IOMVar v in lstVar)
                {
                    //忽略不支持的数据类型
                    if (v.RefVarEntity != null && CheckIsVaildDtatype(v.RefVarEntity.VarPropertyDataType))
                    {
                        OMBatchVar batchVar = new OMBatchVar();
                        batchVar.Name = v.RefVarEntity.Name;
                        batchVar.VarType = v.RefVarEntity.VarEntityType;
                        batchVar.DataType = v.RefVarEntity.VarPropertyDataType;
                        // Every base of the owner is copied, not only the forced ones. Bases found
                        // in lstVarBase are marked OMVar_WriteVar_Active and the rest
                        // OMVar_ReadVar, so a signal with only its value forced exports a value
                        // and an empty status.
                        foreach (IOMVarBase baseV in v.OMBaseList)
                        {
                            OMBatchVarBase batchbase = new OMBatchVarBase();
                            batchbase.VarName = baseV.VarFullName;
                            if (lstVarBase.Contains(baseV))
                                batchbase.OMVarType = OMVarType.OMVar_WriteVar_Active;
                            else
                                batchbase.OMVarType = OMVarType.OMVar_ReadVar;
                            batchbase.VarOffset = baseV.VarOffset;
                            batchbase.VarValue = baseV.VarValue;

                            // A data type that CheckIsComlibDtatype does not match maps to BOOL.
                            batchbase.VarDataType = CheckIsComlibDtatype(v.RefVarEntity.VarPropertyDataType);
                            
                            batchVar.varBaselst.Add(batchbase);//暂时只支持device类型，其他变量不成问题
                        }
                        lstBatchVar.Add(batchVar);
                    }
                    else if (nonsupportDataTypeVar != null)
                    {
                        nonsupportDataTypeVar.Add(v);
                    }
                }
                return lstBatchVar;
            }
            catch (Exception e)
            {
                // On an exception the error is logged and null is returned instead of a partial
                // list.
                CommonFun.WriteExceptionLog(e);
                return null;
            }
        }
        /// <summary>
        /// A data type is supported when either the baseType or the exType collection of
        /// DataTypeConst contains it.
        /// </summary>
        private bool CheckIsVaildDtatype(string type)
        {
            if (DataTypeConst.GetInstance().baseType.Contains(type)) {
                return true;
            }
            else if (DataTypeConst.GetInstance().exType.Contains(type)) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获得根变量
        /// </summary>
        /// <param name="omDoc"></param>
        /// <returns></returns>
        private List<OMBatchVar> GetRootVars(IOMDoc omDoc)
        {
            // Returns an empty list when the root operator is null.
            List<OMBatchVar> lstBatchVar = new List<OMBatchVar>();
            if (omDoc.RootOperator != null)
            {
                // Entries in Vars that are not variable entities are skipped.
                foreach (IModel mdl in omDoc.RootOperator.OperatorInstance.Vars)//得到根目录的变量
                {
                    IVarEntity vmdl = mdl as IVarEntity;
                    if (vmdl == null)
                        continue;
                    OMBatchVar batchvar = new OMBatchVar();
                    batchvar.Name = mdl.Name;
                    batchvar.VarType = vmdl.VarEntityType;
                    batchvar.DataType = vmdl.VarPropertyDataType;

                    // Only the first entry of each name is kept.
                    if (!lstBatchVar.Exists(v => v.Name == batchvar.Name))//筛选同名问题
                        lstBatchVar.Add(batchvar);
                }
            }
            return lstBatchVar;
        }
        /// <summary>
        /// Walks the root list up to the first entry with the given name and returns true only if
        /// both its var type and data type match; that entry's first mismatch decides which message
        /// is written. GetRootVars keeps one entry per name, so at most one entry can match. With
        /// an empty list no reason is recorded and msg is left as it was.
        /// </summary>
        private bool CheckDataValidity(List<OMBatchVar> tempOMBatchVar, string varName, VarType varType, string dataType, ref string msg)
        {
            bool b = false;
            string str = string.Empty;

            foreach (OMBatchVar v in tempOMBatchVar)
            {
                if (v.Name == varName)
                {
                    if (v.VarType == varType)
                    {
                        if (v.DataType == dataType)
                        {
                            b = true;
                            break;
                        }
                        else
                        {
                            str = "varDataType";
                            break;
                        }

                    }
                    else
                    {
                        str = "varType";
                        break;
                    }
                }
                else
                    str = "VarName";
            }

            if (!b)
            {
                switch (str)
                {
                    case "VarName":
                        msg = "变量名 " + varName + " 不存在!\n";
                        break;
                    case "varType":
                        msg = "变量名 " + varName + " 的类型错误!\n";
                        break;
                    case "varDataType":
                        msg = "变量名 " + varName + " 的数据类型错误!\n";
                        break;
                }
            }
            return b;
        }


        /// <summary>
        /// 转换batchVar为omBase数组
        /// </summary>
        /// <param name="varReady"></param>
        /// <param name="omDoc"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public List<IOMVarBase> PaserBatchVarToOMBase(List<OMBatchVar> varReady, IOMDoc omDoc, ref string message)
        {
            try
            {
                List<IOMVarBase> lstOmBase = new List<IOMVarBase>();
                // The values to write, set on the workspace bases only once the limit checks pass.
                Dictionary<IOMVarBase, object> writeValues = new Dictionary<IOMVarBase, object>();
                // Maps root variables by name; for repeated names the first entry wins.
                Dictionary<string, IVarEntity> dicVars = new Dictionary<string, IVarEntity>();

                //收集工作空间变量
                foreach (IModel mdl in omDoc.RootOperator.OperatorInstance.Vars)
                {
                    IVarEntity vmdl = mdl as IVarEntity;
                    if (vmdl != null && !dicVars.ContainsKey(mdl.Name))
                        dicVars.Add(mdl.Name, vmdl);
                }

                //筛选可转换的批量变量，将不在此范围的批量变量排除
                foreach (OMBatchVar batchVar in varReady)
                {
                    // A name missing from the root makes the lookup throw, and the whole call then
                    // returns null with VarNotExist, so one bad record aborts the entire batch.
                    IVarEntity mdlVar;
                    try
                    {
                        mdlVar = dicVars[batchVar.Name];
                    }
                    catch
                    {
                        message = ConstIdentifier.VarNotExist;
                        return null;
                    }
                    IOMVar var = mdlVar.Tag as IOMVar;
                    if (mdlVar == null)
                    {
                        message = ConstIdentifier.VarNotExist;
                        return null;
                    }
                    // The var type and data type recorded in the batch must equal the workspace
                    // variable's; otherwise the call returns null with the matching message.
                    if (mdlVar.VarEntityType != batchVar.VarType)
                    {
                        message = ConstIdentifier.VarTypeInconsistent;
                        return null;
                    }
                    if (mdlVar.VarPropertyDataType != batchVar.DataType)
                    {
                        message = ConstIdentifier.VarDataTypeInconsistent;
                        return null;
                    }
                    
                    if (batchVar.DataType == DataTypeConst.int_signalType
                        || batchVar.DataType == DataTypeConst.bool_signalType
                        || batchVar.DataType == DataTypeConst.real_signalType
                        || batchVar.DataType == DataTypeConst.device_signalType)
                    {
                        // Batch bases are paired with the workspace variable's OMBaseList by
                        // index, so index 0 is the value and index 1 the status. The workspace
                        // offset is read before the active check, so OMBaseList needs at least as
                        // many entries as varBaselst.
                        for (int i = 0; i < batchVar.varBaselst.Count; i++)
                        {
                            OMBatchVarBase batchbase = batchVar.varBaselst[i];
                            object writeVarValue = batchbase.VarValue;
                            //注意：使用旧偏移量
                            uint offsect = ((IOMVar)mdlVar.Tag).OMBaseList[i].VarOffset;
                            if (batchbase.OMVarType != OMVarType.OMVar_WriteVar_Active)
                            {
                                continue;
                            }
                           
                            // The batch base takes the workspace offset, while its value stays as
                            // parsed from the file.
                            batchbase.VarOffset = offsect;
                            batchbase.VarValue = writeVarValue;

                            IOMVarBase baseInLst = ((IOMVar)mdlVar.Tag).OMBaseList[i];
                            writeValues[baseInLst] = writeVarValue;
                            lstOmBase.Add(baseInLst);
                        }
                    }
                    else
                    {
                        // Non-signal variables use base 0 only; a second base from the import is
                        // ignored.
                        OMBatchVarBase batchbase = batchVar.varBaselst[0];
                        object writeVarValue = batchbase.VarValue;

                        //注意：使用旧偏移量
                        uint offsect = ((IOMVar)mdlVar.Tag).OMBaseList[0].VarOffset;

                        //过滤掉不被强制的变量
                        if (batchbase.OMVarType != OMVarType.OMVar_WriteVar_Active)
                        {
                            continue;
                        }

                        batchbase.VarOffset = offsect;
                        batchbase.VarValue = writeVarValue;

                        IOMVarBase baseInLst = ((IOMVar)mdlVar.Tag).OMBaseList[0];
                        writeValues[baseInLst] = writeVarValue;

                        lstOmBase.Add(baseInLst);
                    }
                }

                // lstOmBase holds one entry per active base, so a signal with both value and
                // status set counts twice against BatchVarOnceMaxCount.
                uint varUnitLimit = ConstIdentifier.BatchVarOnceMaxCount;
                if (lstOmBase.Count > varUnitLimit)
                {
                    message = "单次导入变量条数大于支持的上限！";
                    // Besides setting message, each limit error is also shown to the user in a
                    // message box.
                    MessageBox.Show(message);
                    return null;
                }
                if (!CheckOMBatchVarIsinForceVars(lstOmBase,omDoc.ForceVars.Values,omDoc))
                {
                    
                    message = "导入强制变量个数大于强制变量支持的上限！";
                    MessageBox.Show(message);
                    return null;
                }

                /*
               *   变量影响监视阻塞(Realese版本阻塞未出现，Debug模式SendMessage调用阻塞)，监视和OMDOC通过socket连接，forcevar进入监视变量->会出现变量导入阻塞->往OMDOC监视变量中添加变量->会出现监视阻塞的问题
               *   所以要封装新的IOMVarBase->IOMVarBase
               */
                List<IOMVarBase> omVarBases = new List<IOMVarBase>();

                foreach (IOMVarBase omVarBase in lstOmBase)
                {
                    omVarBase.VarValue = writeValues[omVarBase];
                    // Each copy takes the workspace base's name, offset, data type, owner and new
                    // value, and only the copies are returned.
                    IOMVarBase omVarBase1 = new OM.Model.OMVarBase();
                    omVarBase1.VarFullName = omVarBase.VarFullName;
                    omVarBase1.VarOffset = omVarBase.VarOffset;
                    omVarBase1.DataType = omVarBase.DataType;
                    omVarBase1.Owner = omVarBase.Owner;
                    omVarBase1.VarValue = omVarBase.VarValue;
                    omVarBases.Add(omVarBase1);
                }


                return omVarBases;
           
            }
            catch (Exception e)
            {
                // An exception returns null and passes its message back to the caller.
                message = e.Message;
                CommonFun.WriteExceptionLog(e);
                return null;
            }
        }
        //检查Work区对应根目录下变量块大小是否大于等于Force区大小
        private bool CheckOMBatchVarIsinForceVars(List<IOMVarBase> batchOMVarBase, ICollection<IOMVarBase> lstForceVars, IOMDoc omDoc)
        {
            try
            {
                List<uint> list1 = new List<uint>();
                foreach (IOMVarBase mvar in batchOMVarBase)
                {
                    list1.Add(mvar.VarOffset);
                }
                List<IOMVarBase> list2 = new List<IOMVarBase>();
                foreach (object o in lstForceVars)
                {
                    IOMVarBase var = o as IOMVarBase;
                    if (var == null) continue;
                    // Existing force entries are matched to the batch by offset alone.
                    if (list1.Contains(var.VarOffset))
                        list2.Add(var);
                }
                // The projected total is the batch's offsets plus omDoc.DeviceForceCounts, minus
                // the already forced bases at those offsets, so those are counted only once. For
                // example, 10 offsets, DeviceForceCounts of 50 and 3 already forced give 57, which
                // must not exceed BatchVarOnceMaxCount.
                int counts = (int)(list1.Count + omDoc.DeviceForceCounts - list2.Count);
                if (counts > ConstIdentifier.BatchVarOnceMaxCount)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // If the check itself throws, it returns true and lets the import continue.
                return true;
            }
        }
        /// <summary>
        /// batchVar转换为omVarBase时的值转换
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public object PaserDataValueToBaseValue(string dataType, string value,bool status=false)
        {
            // Returns null for a null value, an unrecognised data type or text that does not
            // parse, and callers read null as an illegal value.
            object rObj = null;
            if (value == null)
                return null;
            if (dataType == DataTypeConst.boolType)
            {
                // Booleans accept only 'true' or 'false', in any letter case.
                if (value.ToLower() == "true")
                {
                    rObj = true;
                }
                if (value.ToLower() == "false")
                {
                    rObj = false;
                }
            }
            else if (dataType == DataTypeConst.realType || dataType == DataTypeConst.floatType)
            {
                // Real text without a decimal point gets one before parsing: '5' becomes '5.0' and
                // '1e5' becomes '1.0e5'.
                if (!value.Contains(".") && !value.Contains("e") && !value.Contains("E"))
                {
                    value += ".0";
                }
                else if (!value.Contains(".") && value.Contains("e"))
                {
                    value = value.Replace("e", ".0e");
                }
                else if (!value.Contains(".") && value.Contains("E"))
                {
                    value = value.Replace("E", ".0E");
                }
                try
                {
                    
                    // The text must first pass CommonFun.CheckRealForLustre, and the result is a
                    // 32-bit float.
                    if (CommonFun.CheckRealForLustre(value))//严格模式
                        rObj = Convert.ToSingle(value);
                    else
                        rObj = null;
                }
                catch (Exception)
                {
                    rObj = null;
                }
            }
            else if (dataType == DataTypeConst.ushortType || dataType == DataTypeConst.uintType)
            {
                ushort st = 0;
                try
                {
                    // Both ushort and uint text are parsed as a 16-bit unsigned value, so only 0
                    // to 65535 is accepted; for example, '70000' or '-1' yields null.
                    st = Convert.ToUInt16(value);
                    rObj = st;
                }
                catch (Exception)
                {
                    rObj = null;
                }
            }
            else if (dataType == DataTypeConst.shortType || dataType == DataTypeConst.intType)
            {
                short st = 0;
                try
                {
                    // Both short and int text are parsed as a 16-bit signed value, so only -32768
                    // to 32767 is accepted; for example, '40000' yields null.
                    st = Convert.ToInt16(value);
                    rObj = st;
                }
                catch (Exception)
                {
                    rObj = null;
                }
            }
            else if (dataType == DataTypeConst.bool_signalType)
            {
                // With status set, a signal accepts only 'bad' (true) or 'good' (false). Without
                // it, the value is parsed as the plain base type.
                if (status)
                {
                    if (value.ToLower() == "bad")
                    {
                        rObj = true;
                    }
                    else if (value.ToLower() == "good")
                    {
                        rObj = false;
                    }
                }
                else
                    rObj = PaserDataValueToBaseValue(DataTypeConst.boolType, value, false);
            } 
            else if (dataType == DataTypeConst.int_signalType)
            {
                if (status)
                {
                    if (value.ToLower() == "bad")
                    {
                        rObj = true;
                    }
                    else if (value.ToLower() == "good")
                    {
                        rObj = false;
                    }
                }
                else
                    rObj = PaserDataValueToBaseValue(DataTypeConst.intType, value, false);
            }
            //device类型注意：不存在status
            else if (dataType == DataTypeConst.device_signalType)
            {
                // Device signals are always parsed as int, whatever status says.
                rObj = PaserDataValueToBaseValue(DataTypeConst.intType, value, false);
            }
            else if (dataType == DataTypeConst.real_signalType)
            {
                if (status)
                {
                    if (value.ToLower() == "bad")
                    {
                        rObj = true;
                    }
                    else if (value.ToLower() == "good")
                    {
                        rObj = false;
                    }
                }
                else
                    rObj = PaserDataValueToBaseValue(DataTypeConst.realType, value, false);
            }
            return rObj;
        }
        /// <summary>
        /// 保存批量变量到文件
        /// </summary>
        /// <param name="lstBatchVar"></param>
        /// <param name="filePath"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public bool SaveBatchVarsToFile(List<OMBatchVar> lstBatchVar, string filePath, ref string msg)
        {
            string content = GetContentFromBatchVars(lstBatchVar);
            // An empty content means that building it failed: even no variables give a header.
            if (content == "")
            {
                msg = "无法保存CSV文件!";
                return false;
            }
            try
            {
                if (csvDriver == null)
                {
                    csvDriver = new CSVDriver();
                }
            }
            catch (Exception)
            {
                msg = "无法保存CSV文件!";
                return false;
            }
            // The CSVDriver's result and message are passed straight back to the caller.
            return csvDriver.SaveCSV(filePath, content, ref msg);
        }

        /// <summary>
        /// 读取批量变量文号
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool LoadBatchVarsFile(string filePath, ref string msg)
        {
            if (csvDriver == null)
            {
                csvDriver = new CSVDriver();
            }
            // On success msg carries the loaded content back to LoadBatchVarsFromFile; on failure
            // it carries the driver's error text.
            if (csvDriver.LoadCSV(filePath, ref msg))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Matching ignores case. Anything other than input, output, local or line gives
        /// VarType_NullType, for example the header word 'Type'.
        /// </summary>
        private VarType PaserStringToVarType(string fieldName)
        {
            VarType varType = VarType.VarType_NullType;
            switch (fieldName.ToLower())
            {
                case "input":
                    varType = VarType.VarType_Input;
                    break;
                case "output":
                    varType = VarType.VarType_Output;
                    break;
                case "local":
                    varType = VarType.VarType_Local;
                    break;
                case "line":
                    varType = VarType.VarType_Line;
                    break;
                default:
                    varType = VarType.VarType_NullType;
                    break;
            }
            return varType;
        }
        private string PaserVarTypeToString(VarType varType)
        {
            if (varType == VarType.VarType_Line)
                return "line";
            // Other types drop the 'VarType_' prefix and are lowercased; for example,
            // VarType_Output becomes 'output', which PaserStringToVarType reads back.
            return varType.ToString().Replace("VarType_", "").ToLower();
        }
       
        /// <summary>
        /// Maps both ways between stored status values and file text, ignoring case: 'false' and
        /// 'Good', 'true' and 'Bad'. Any other text is returned unchanged.
        /// </summary>
        private string ConversionValue(string VarValue)
        {
            if (VarValue.ToLower() == "false")
                return "Good";
            else if (VarValue.ToLower() == "true")
                return "Bad";
            else if (VarValue.ToLower() == "good")
                return "false";
            else if (VarValue.ToLower() == "bad")
                return "true";
            else
                return VarValue;
        }

        
        //底层接口支持转换
        private OMCCComLib.DataType CheckIsComlibDtatype(string type)  
        {
            // Any type not matched by a case keeps the BOOL default.
            OMCCComLib.DataType rDtype = OMCCComLib.DataType.BOOL;
            switch (type)
            {
                case DataTypeConst.boolType:
                    rDtype = OMCCComLib.DataType.BOOL;
                    break;
                case DataTypeConst.intType:
                    rDtype = OMCCComLib.DataType.INT;
                    break;
                case DataTypeConst.realType:
                    rDtype = OMCCComLib.DataType.REAL;
                    break;
                case DataTypeConst.bool_signalType:
                    rDtype = OMCCComLib.DataType.BOOL_SIGNAL;
                    break;
                case DataTypeConst.int_signalType:
                    rDtype = OMCCComLib.DataType.INT_SIGNAL;
                    break;
                case DataTypeConst.real_signalType:
                    rDtype = OMCCComLib.DataType.REAL_SIGNAL;
                    break;
                case DataTypeConst.device_signalType:
                    rDtype = OMCCComLib.DataType.DEVICE_SIGNAL;
                    break;
            }
            return rDtype;
        }

        /// <summary>
        /// Takes records from the front of lstBatchVarsTemp, removing them from the caller's list,
        /// to form the next batch. The batch ends at BatchVarOnceMaxCount records, before a name
        /// already in it, or right after a record with a positive Delay, whose delay and name are
        /// passed back; otherwise delay and varName keep their incoming values. For example, A(0),
        /// B(0), C(5), D(0) gives [A, B, C] with delay 5 and varName C, and the next call starts at
        /// D.
        /// </summary>
        public List<OMBatchVar> GetNextBatchForceVars(IOMDoc omDoc,ref List<OMBatchVar> lstBatchVarsTemp,ref int delay ,ref string varName)
        {
            try
            {
                List<OMBatchVar> lstBatchVars = new List<OMBatchVar>();
                List<string> lstNames = new List<string>();
                while (lstBatchVarsTemp.Count > 0)
                {
                    // The count is checked before each record is taken, so a batch never exceeds
                    // BatchVarOnceMaxCount.
                    if (lstBatchVars.Count >= ConstIdentifier.BatchVarOnceMaxCount)
                    {
                        break;
                    }
                    OMBatchVar bVar = lstBatchVarsTemp[0];
                    // Stopping at a repeated name leaves later rows of the same variable for a
                    // following batch, in file order; for example, A, A gives [A] and then [A].
                    if (lstNames.Contains(bVar.Name))
                    {
                        break;
                    }
                    if (bVar.Delay > 0)//暂时设置变量块的延时
                    {
                        lstBatchVars.Add(bVar);
                        lstNames.Add(bVar.Name);
                        lstBatchVarsTemp.Remove(bVar);
                        delay = bVar.Delay;
                        varName = bVar.Name;
                        break;
                    }
                    lstBatchVars.Add(bVar);
                    lstNames.Add(bVar.Name);
                    lstBatchVarsTemp.Remove(bVar);
                }
                return lstBatchVars;
            }
            catch (Exception e)
            {
                // On an exception null is returned, and any records already removed from
                // lstBatchVarsTemp stay removed.
                CommonFun.WriteExceptionLog(e);
                return null;
            }
        }
    }
   /// <summary>
   /// 批量变量类
   /// </summary>
    public class OMBatchVar
    {
        public string Name;             //变量名
        public string DataType;         //dataType
        public VarType VarType;         //varType 类型
        /// <summary>
        /// On import, only rows with Force 'Y' are kept.
        /// </summary>
        public bool Force;              //强制
        public string Note1;            //备注1
        public string Note2;            //备注2
        public int Delay;              //延时
        /// <summary>
        /// For signal data types index 0 holds the value and index 1 the status; other types use
        /// index 0 only.
        /// </summary>
        public List<OMBatchVarBase> varBaselst = new List<OMBatchVarBase>();//babbase类型
    }
/// <summary>
/// 批量变量单个IO类
/// </summary>
    public class OMBatchVarBase
    {
        public string VarName;//变量IO
        public OMCCComLib.DataType VarDataType;//变量IO数据类型
        /// <summary>
        /// Filled from the workspace base's offset on export and in PaserBatchVarToOMBase; import
        /// from a file leaves it 0.
        /// </summary>
        public long VarOffset;//变量IO偏移量
        public object VarValue;//变量IO value
        /// <summary>
        /// OMVar_WriteVar_Active marks a base to be written or forced. Inactive bases are skipped
        /// when columns are exported and when batches are mapped to workspace bases.
        /// </summary>
        public OMVarType OMVarType;

        /// <summary>
        /// 重试次数
        /// </summary>
        public int Retry = 0; // 存储每个强制点的重试次数
        
        /// <summary>
        /// 超时次数
        /// </summary>
        public int OutTime = 0;

        public virtual void Dispose()
        {
        }

        public bool IsOK = true;//标识
    }

    /// <summary>
    /// omBatchService供omBatchadd的DLL初始化
    /// </summary>
    public class OMBatchService : IService
    {
        #region
        /// <summary>
        /// 暂时无用-创建document
        /// </summary>
        /// <param name="documentData"></param>
        /// <param name="parentDocument"></param>
        /// <returns></returns>
        public IDocument CreateDocument(object documentData, IDocument parentDocument)
        {
            // This method and every other member of OMBatchService return null or false, or do
            // nothing, so the service creates, finds or changes no documents or models.
            return null;
        }
        public IDocumentFolder CreateDocumentFolder(IDocument parentDoc, FolderType folderType)
        {
            return null;
        }
        public IModel CreateModel(IDocument parentDoc)
        {
            return null;
        }

        public bool DeleteModel(IModel mdl)
        {
            return false;
        }
        public bool DeleteDocument(IDocument doc)
        {
            return false;
        }

        public IModel FindModel(string oid)
        {
            return null;
        }

        public void Close(IDocument doc)//doc为工作空间的work
        {
            return;
        }
        /// <summary>
        /// 隐藏界面
        /// </summary>
        /// <param name="isShowOrHide"></param>
        /// <returns></returns>
        public bool ShowResources(bool isShowOrHide)
        {
            return false;
        }
        public void ShowModel(IModel md)
        {
        }

        public List<IModel> GetCloneModels(List<IModel> models)
        {
            return null;
        }
        public bool PasteModels(IDocument doc)
        {
            return false;
        }
        
        public bool ReNameModel(IModel mdl, string NewName)
        {
            return false;
        }

        public void ShowProperty(IModel md, bool activatePanel)
        {
        }
        #endregion
    }
    
  
}
