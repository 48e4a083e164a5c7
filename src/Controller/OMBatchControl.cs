/*
 * Exports, imports and synchronizes forced variables for an online monitoring session. Each public
 * entry point checks the document's app mode, station type and redundancy state, then asks the
 * user through message boxes and file dialogs. It hands file conversion to the OMBatchManager and
 * the forcing itself to the IOM service. Import runs inside a modal ForceVarsImportPanel, and
 * ImportFun writes its results to a list box. Synchronization runs SynchroThreadFun on a worker
 * thread that starts when its panel is shown, and that thread posts progress through
 * AddProgressMessage and asks the user on the WPF dispatcher. All CSV files go to a vars\force
 * folder beside the project file.
 */
using Common.Base;
using IAuthorization;
using IOM;
using IOutput;
using IVariable;
using IWorkSpace;
using OM.Model;
using OMBatch.Model;
using OMBatch.View;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace OMBatch.Controller
{
	/// <summary>
	/// Reached through the singleton from GetInstance. Its fields are captured once when the
	/// instance is built, but export and synchronization look up the IOM service again before they
	/// use it.
	/// </summary>
	public class OMBatchControl
	{
		/// <summary>
		/// Converts between document variable bases, batch rows and CSV files. Each entry point
		/// creates a new one if this field has been set to null.
		/// </summary>
		private OMBatchManager batchManager = new OMBatchManager();

		/// <summary>
		/// Captured when the instance is built. ForceVarsExport and ForceVarsSynchro replace it
		/// with a fresh lookup, while import and the sync worker use whatever it holds at that
		/// moment.
		/// </summary>
		private IOM.IOMService omService = OMBatchAppPool.GetInstance().GetIOMService();

		/// <summary>
		/// Supplies the project document whose file path GetOpenFilePath uses.
		/// </summary>
		private IWorkSpaceService workService = OMBatchAppPool.GetInstance().GetIWorkSpaceService();

		/// <summary>
		/// Holds the answer to the switch-to-master question. AskSwitchToMaster writes it on the
		/// dispatcher thread, and MessageBoxFun reads it right after the blocking Invoke returns.
		/// </summary>
		private bool bMain = false;

		private static OMBatchControl moniControl;

		/// <summary>
		/// Looked up from the app pool on every access rather than cached.
		/// </summary>
		public IOutputPanelService OutputService
		{
			get
			{
				return OMBatchAppPool.GetInstance().GetIOutputPanelService();
			}
		}

		/// <summary>
		/// Creates the shared instance on the first call and returns that same instance on later
		/// calls.
		/// </summary>
		public static OMBatchControl GetInstance()
		{
			if (moniControl == null)
			{
				moniControl = new OMBatchControl();
			}
			return moniControl;
		}

		/// <summary>
		/// Writes the document's forced variables to a CSV file named after the station. In
		/// monitoring mode the export goes ahead only for station types 3 or 5, or for type 0 when
		/// this side is master or not redundant; otherwise the redundancy state picks the refusal
		/// message. Outside monitoring mode only master mode may export. Any exception is logged
		/// and swallowed.
		/// </summary>
		public void ForceVarsExport()
		{
			try
			{
				if (batchManager == null)
				{
					batchManager = new OMBatchManager();
				}
				// Fetched again here so the export uses the service currently registered in the
				// pool.
				this.omService = OMBatchAppPool.GetInstance().GetIOMService();
				IOM.IOMDoc iOMDocInstance = this.omService.GetOMDocInstance(false);
				if (iOMDocInstance.AppMode == IWorkSpace.AppMode.monitoringMode)
				{
					if ((iOMDocInstance.OMOnlinePara.nStaType == 3 || iOMDocInstance.OMOnlinePara.nStaType == 5) || (iOMDocInstance.OMOnlinePara.nStaType == 0 && (iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_MASTER || iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_NON)))
					{
						// Export needs at least one forced variable and no more than
						// BatchVarOnceMaxCount of them. Both a count of zero and a count above the
						// limit show NoVarNotExport.
						if (iOMDocInstance.ForceVars.Count > 0 && iOMDocInstance.ForceVars.Count <= ConstIdentifier.BatchVarOnceMaxCount)
						{
							// The default button is No, so pressing Enter cancels the export.
							if (System.Windows.Forms.MessageBox.Show(ConstIdentifier.IsExportCompulsoryVar, ConstIdentifier.SystemHints, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
							{
								uint nStaID = iOMDocInstance.OMOnlinePara.nStaID;
								if (iOMDocInstance.RootOperator != null)
								{
									// Stored on the export helper together with the chosen file
									// name below. It is left unchanged when there is no root
									// operator.
									batchManager.forceVarsExport.curProjectName = iOMDocInstance.RootOperator.SorceOperator.FilePath;
								}
								System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
								saveFileDialog.InitialDirectory = this.GetOpenFilePath();
								saveFileDialog.Filter = "Csv File(*.csv)|*.csv";
								saveFileDialog.RestoreDirectory = true;
								// The suggested name embeds the station ID, e.g. station 12 gives
								// _root_12.csv.
								saveFileDialog.FileName = "_root_" + nStaID + ".csv";
								if (saveFileDialog.ShowDialog() == DialogResult.OK)
								{
									// This is only a substring test. With station 12, both a path
									// ending in _root_12.csv and one ending in copy_root_12.csv
									// pass, while _root_13.csv is rejected with
									// FileNameNotRequirement.
									if (saveFileDialog.FileName.Contains("_root_" + nStaID + ".csv"))
									{
										batchManager.forceVarsExport.ExportFileName = saveFileDialog.FileName;
										List<IOM.IOMVarBase> omBasesFromDoc = batchManager.GetOMBasesFromDoc(iOMDocInstance);
										List<IOMVar> lstNotInclude = new List<IOMVar>();
										// Variables the manager cannot convert are put into
										// lstNotInclude. Each one is reported with its type and
										// name in the debug output panel, and the export continues
										// without them.
										List<OMBatchVar> oMBatchVars = batchManager.PaserOMBaseToBatchVar(omBasesFromDoc, lstNotInclude);
										string msg = "";
										if (lstNotInclude.Count > 0)
										{
											foreach (IOMVar notIncludedVar in lstNotInclude)
											{
												OutputService.ActivatePanel(OutputType.ORTSim_DEBUG);
												OutputService.SendOutputMessage("不支持导出" + notIncludedVar.RefVarEntity.VarPropertyDataType + "类型变量:" + notIncludedVar.RefVarEntity.Name);
											}
										}
										// If nothing convertible remains, no file is written and
										// the method returns.
										if (oMBatchVars.Count <= 0)
										{
											System.Windows.Forms.MessageBox.Show(ConstIdentifier.UnNeedExportVars);
											this.OutputService.SendOutputMessage(ConstIdentifier.UnNeedExportVars);
											return;
										}
										// On failure the manager fills msg, which is appended to
										// the failure message box.
										if (this.batchManager.SaveBatchVarsToFile(oMBatchVars, saveFileDialog.FileName, ref msg))
										{
											System.Windows.Forms.MessageBox.Show(ConstIdentifier.ForcedCariableExportSuccess);
											this.OutputService.SendOutputMessage(ConstIdentifier.ForcedCariableExportSuccess);
											return;
										}
										System.Windows.Forms.MessageBox.Show(string.Concat(ConstIdentifier.ForcedCariableExportFail, msg));
										this.OutputService.SendOutputMessage(ConstIdentifier.ForcedCariableExportFail);
									}
									else
									{
										System.Windows.Forms.MessageBox.Show(ConstIdentifier.FileNameNotRequirement);
									}
								}
							}
						}
						else
						{
							System.Windows.Forms.MessageBox.Show(ConstIdentifier.NoVarNotExport);
						}
					}
					else if (iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_INVALID)
					{
						System.Windows.Forms.MessageBox.Show("未获取到冗余状态，请稍后再试！");
					}
					else if (iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_NOTSET)
					{
						System.Windows.Forms.MessageBox.Show("未获取到设备或信息通信连接中，不能导出，请稍后再试！");
					}
					else
					{
						System.Windows.Forms.MessageBox.Show(ConstIdentifier.NotMasterNotExport);
					}
				}
				else if (OMDoc.GetInstance().AppMode != IWorkSpace.AppMode.masterMode)
				{
					System.Windows.Forms.MessageBox.Show(ConstIdentifier.NotStartOnlineNotExport);
				}
				else if (iOMDocInstance.ForceVars.Count > 0 && iOMDocInstance.ForceVars.Count <= ConstIdentifier.BatchVarOnceMaxCount && System.Windows.Forms.MessageBox.Show(ConstIdentifier.IsExportCompulsoryVar, ConstIdentifier.SystemHints, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					uint nStaID = iOMDocInstance.OMOnlinePara.nStaID;
					if (iOMDocInstance.RootOperator != null)
					{
						batchManager.forceVarsExport.curProjectName = iOMDocInstance.RootOperator.SorceOperator.FilePath;
					}
					System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
					saveFileDialog.InitialDirectory = this.GetOpenFilePath();
					saveFileDialog.Filter = "Csv File(*.csv)|*.csv";
					saveFileDialog.RestoreDirectory = true;
					saveFileDialog.FileName = "_root_" + nStaID + ".csv";
					if (saveFileDialog.ShowDialog() == DialogResult.OK)
					{
						if (saveFileDialog.FileName.Contains("_root_" + nStaID + ".csv"))
						{
							batchManager.forceVarsExport.ExportFileName = saveFileDialog.FileName;
							List<IOM.IOMVarBase> omBasesFromDoc = batchManager.GetOMBasesFromDoc(iOMDocInstance);
							List<IOMVar> lstNotInclude = new List<IOMVar>();
							List<OMBatchVar> oMBatchVars = batchManager.PaserOMBaseToBatchVar(omBasesFromDoc, lstNotInclude);
							string msg = "";
							if (lstNotInclude.Count > 0)
							{
								foreach (IOMVar notIncludedVar in lstNotInclude)
								{
									this.OutputService.ActivatePanel(OutputType.ORTSim_DEBUG);
									this.OutputService.SendOutputMessage("不支持导出" + notIncludedVar.RefVarEntity.VarPropertyDataType + "类型变量:" + notIncludedVar.RefVarEntity.Name);
								}
							}
							if (oMBatchVars.Count <= 0)
							{
								System.Windows.Forms.MessageBox.Show(ConstIdentifier.UnNeedExportVars);
								this.OutputService.SendOutputMessage(ConstIdentifier.UnNeedExportVars);
								return;
							}
							if (this.batchManager.SaveBatchVarsToFile(oMBatchVars, saveFileDialog.FileName, ref msg))
							{
								System.Windows.Forms.MessageBox.Show(ConstIdentifier.ForcedCariableExportSuccess);
								this.OutputService.SendOutputMessage(ConstIdentifier.ForcedCariableExportSuccess);
								return;
							}
							System.Windows.Forms.MessageBox.Show(string.Concat(ConstIdentifier.ForcedCariableExportFail, msg));
							this.OutputService.SendOutputMessage(ConstIdentifier.ForcedCariableExportFail);
						}
						else
						{
							System.Windows.Forms.MessageBox.Show(ConstIdentifier.FileNameNotRequirement);
						}
					}
				}
			}
			catch (Exception exception)
			{
				CommonFun.WriteExceptionLog(exception);
			}
		}

		/// <summary>
		/// Picks a CSV file and opens the import panel for it. When the document is not in
		/// monitoring mode or is offline, only master mode may import, and any file name is
		/// accepted. When monitoring online, the station must be type 3 or 5, or type 0 as master
		/// or non-redundant. In that case the user must also pass UnForceAllConfirmationForUser,
		/// and the file name must contain _root_&lt;station&gt;.csv.
		/// </summary>
		public void ForceVarsImport()
		{
			try
			{
				if (batchManager == null)
				{
					batchManager = new OMBatchManager();
				}
				IOM.IOMDoc iOMDocInstance = this.omService.GetOMDocInstance(false);
				if (iOMDocInstance.AppMode != IWorkSpace.AppMode.monitoringMode || iOMDocInstance.OMStatus == IOM.OMStatus.Offline)
				{
					if (iOMDocInstance.AppMode != IWorkSpace.AppMode.masterMode)
					{
						System.Windows.Forms.MessageBox.Show(ConstIdentifier.NotStartOnlineNotImport);
						return;
					}
					System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
					openFileDialog.Filter = "Csv File(*.csv)|*.csv";
					openFileDialog.InitialDirectory = this.GetOpenFilePath();
					openFileDialog.RestoreDirectory = true;
					openFileDialog.FilterIndex = 1;
					if (openFileDialog.ShowDialog() == DialogResult.OK)
					{
						ImportThreadFun(openFileDialog.FileName);
					}
				}
				else if (iOMDocInstance.OMOnlinePara.nStaType != 3 && iOMDocInstance.OMOnlinePara.nStaType != 5 && (iOMDocInstance.OMOnlinePara.nStaType != 0 || iOMDocInstance.OMOnlinePara.GetCurRedundantState() != IOM.RedundantState.RD_STATE_MASTER && iOMDocInstance.OMOnlinePara.GetCurRedundantState() != IOM.RedundantState.RD_STATE_NON))
				{
					// The station failed the monitoring-mode test, so the current redundancy state
					// chooses which message explains why.
					if (iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_INVALID)
					{
						System.Windows.Forms.MessageBox.Show("未获取到冗余状态，请稍后再试！");
					}
					else if (iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_NOTSET)
					{
						System.Windows.Forms.MessageBox.Show("未获取到设备或信息通信连接中，不能导入，请稍后再试！");
					}
					else
					{
						System.Windows.Forms.MessageBox.Show(ConstIdentifier.NotMasterNotImport);
					}
				}
				else if (this.UnForceAllConfirmationForUser())
				{
					uint nStaID = iOMDocInstance.OMOnlinePara.nStaID;
					System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
					openFileDialog.Filter = "Csv File(*.csv)|*.csv";
					openFileDialog.InitialDirectory = this.GetOpenFilePath();
					openFileDialog.RestoreDirectory = true;
					openFileDialog.FilterIndex = 1;
					if (openFileDialog.ShowDialog() == DialogResult.OK)
					{
						// Uses the same substring rule as export. A mismatch shows the file name
						// message prefixed with the word for import.
						if (openFileDialog.FileName.Contains("_root_" + nStaID + ".csv"))
						{
							ImportThreadFun(openFileDialog.FileName);
						}
						else
						{
							System.Windows.Forms.MessageBox.Show(string.Concat("导入", ConstIdentifier.FileNameNotRequirement));
						}
					}
				}
			}
			catch (Exception exception)
			{
				CommonFun.WriteExceptionLog(exception);
			}
		}

		/// <summary>
		/// Returns false when the user lacks ModuleFunc6 authority. Otherwise it returns true
		/// without asking when the OMDoc singleton is not in monitoring mode, or when
		/// IsCanForceOrUNForce(null) reports false. Only in the remaining case does it warn that
		/// the import will force the variables, with No as the default answer.
		/// </summary>
		public bool UnForceAllConfirmationForUser()
		{
			IAuthorization.IAuthorizationService iAuthorizationService = OMBatchAppPool.GetInstance().GetIAuthorizationService();
			bool flag = (!iAuthorizationService.HasAuthority(RuleDetail.ModuleFunc6) ? false : true);
			bool flag1 = flag;
			bool flag2 = (OMDoc.GetInstance().AppMode != IWorkSpace.AppMode.monitoringMode ? true : false);
			bool flag3 = flag2;
			bool flag4 = (OMDoc.GetInstance().IsCanForceOrUNForce(null) ? false : true);
			bool flag5 = flag4;
			if (!flag1)
			{
				return false;
			}
			if (flag3)
			{
				return true;
			}
			if (flag5)
			{
				return true;
			}
			DialogResult dialogResult = System.Windows.Forms.MessageBox.Show("批量导入会将导入的变量强制，是否继续？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
			if (dialogResult == DialogResult.No)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Shows the import panel modally for the chosen file. The caller blocks until the panel is
		/// closed.
		/// </summary>
		private void ImportThreadFun(string strFileName)
		{
			ForceVarsImportPanel forceVarsImportPanel = new ForceVarsImportPanel(strFileName);            
            forceVarsImportPanel.ShowDialog();
		}

		/// <summary>
		/// Loads the CSV, converts its rows into variable bases and forces them batch by batch,
		/// writing the outcome into listBox. A non-null loadMsg after loading means the file was
		/// rejected, and its lines are listed instead. GetNextBatchForceVars takes the remaining
		/// list by reference and must shrink it, or the collection loop never ends. Any exception
		/// is logged and ends the message loop on the calling thread.
		/// </summary>
		public void ImportFun(ForceVarsImportPanel importPanel, System.Windows.Forms.ListBox listBox, string strFileName)
		{
			try
			{
				IOM.IOMDoc iOMDocInstance = this.omService.GetOMDocInstance(false);
				string batchMsg = string.Empty;
				this.OutputService.ActivatePanel(OutputType.ORTSim_DEBUG);
				this.OutputService.SendOutputMessage("正在加载数据文件");
				string loadMsg = null;
				List<OMBatchVar> oMBatchVars = this.batchManager.LoadBatchVarsFromFile(iOMDocInstance, strFileName, ref loadMsg);
				if (loadMsg == null)
				{
					this.OutputService.SendOutputMessage("正在解析数据文件..");
					// Monitored variables are initialized from the root operator's instance before
					// the file's rows are parsed against the document.
					this.omService.InitialOMVars(iOMDocInstance.RootOperator.OperatorInstance);
					this.OutputService.SendOutputMessage("正在初始化监视变量..");
					string parseMsg = "";
					// This first parse of the whole list only decides whether forcing goes ahead.
					// If it returns null or the list is empty, parseMsg goes to the list box
					// instead.
					List<IOMVarBase> parsedBases = this.batchManager.PaserBatchVarToOMBase(oMBatchVars, iOMDocInstance, ref parseMsg);
					if (parsedBases != null && oMBatchVars != null && oMBatchVars.Count > 0)
					{
						this.OutputService.SendOutputMessage("正在强制变量....");
						List<uint> failedOffsets = new List<uint>();
						List<IOMVarBase> allBases = new List<IOMVarBase>();
						bool linkFailed = false;
						// Keyed by the list instance, so every batch is a separate key that
						// carries its own delay in seconds.
						Dictionary<List<IOMVarBase>, int> batchDelays = new Dictionary<List<IOMVarBase>, int>();
						while (oMBatchVars.Count > 0)
						{
							int delay = 0;
							string delayVarName = "";
							// Fetched with true on every pass. The last instance fetched here is
							// the one whose mode is checked while forcing.
							iOMDocInstance = this.omService.GetOMDocInstance(true);
							List<OMBatchVar> nextBatchForceVars = this.batchManager.GetNextBatchForceVars(iOMDocInstance, ref oMBatchVars, ref delay, ref delayVarName);
							if (nextBatchForceVars != null)
							{
								// Every batch's parse messages go into the shared batchMsg, which
								// is listed once after the failure details.
								List<IOMVarBase> batchBases = this.batchManager.PaserBatchVarToOMBase(nextBatchForceVars, iOMDocInstance, ref batchMsg);
								if (batchBases != null && batchBases.Count > 0)
								{
									// A batch that parses to nothing is dropped and never forced.
									batchDelays.Add(batchBases, delay);
									allBases.AddRange(batchBases);
								}
							}
						}
						// The total and the running start index are passed with every
						// batch. This lets the service relate each batch to the whole run: with
						// batches of 50 and 30, the starts are 0 and 50 and the total is 80.
						int total = allBases.Count;
						int start = 0;
						foreach (List<IOMVarBase> batch in batchDelays.Keys)
						{
							int delay = batchDelays[batch];
							List<uint> failed = this.omService.BatchForceVars(batch, total, start, out linkFailed);
							// A sticky flag: one link failure in any batch marks the whole import
							// on the panel.
							importPanel.faild |= linkFailed;
							if (batch != null && batch.Count > 0)
							{
								failedOffsets.AddRange(failed);
							}
							// If the session has left both monitoring and master mode in the
							// meantime, the remaining batches are abandoned and the panel is
							// closed.
							if (iOMDocInstance.AppMode != IWorkSpace.AppMode.monitoringMode && iOMDocInstance.AppMode != IWorkSpace.AppMode.masterMode)
							{
								this.OutputService.SendOutputMessage("导入强制变量异常结束");
								importPanel.Close();
								return;
							}
							if (delay > 0)
							{
								// delay is in seconds, e.g. 3 waits 3000 ms before the next batch.
								Thread.Sleep(delay * 1000);
							}
							start += batch.Count;
						}
						if (iOMDocInstance.AppMode != IWorkSpace.AppMode.monitoringMode && iOMDocInstance.AppMode != IWorkSpace.AppMode.masterMode)
						{
							this.OutputService.SendOutputMessage("导入强制变量中监视模式异常");
							importPanel.Close();
							return;
						}
						// Failed entries are offsets, so they are mapped back to variable names
						// through the collected bases.
						List<string> failedVarsInfo = this.GetFailedVarsInfo(allBases, failedOffsets);
						foreach (string info in failedVarsInfo)
						{
							listBox.Items.Add(info);
						}
						if (!string.IsNullOrEmpty(batchMsg))
						{
							listBox.Items.Add(batchMsg);
						}
						// An empty line separates this run's output from whatever follows.
						listBox.Items.Add("");
					}
					else
					{
						if (!string.IsNullOrEmpty(parseMsg))
						{
							listBox.Items.Add(parseMsg);
						}
						listBox.Items.Add("导入强制变量结束");
					}
					this.OutputService.SendOutputMessage("导入强制变量结束");
					// Observers are told that batch forcing was reset and the service is
					// refreshed. This happens both when variables were forced and when nothing
					// was.
					OMDoc.GetInstance().UpdateObserver(null, OMEventArgsType.OMBatchForceVarReset);
					this.omService.Refresh();
				}
				else
				{
					this.OutputService.SendOutputMessage("选择的导入数据文件有错误，错误为：");
					// Each line of the load error becomes its own output message and list entry.
					string[] lines = loadMsg.Split(new char[] { '\n' });
					if (lines != null)
					{
						listBox.Items.Add("导入错误,原因是：");
						for (int i = 0; i < lines.Length; i++)
						{
							string line = lines[i];
							this.OutputService.SendOutputMessage(line);
							listBox.Items.Add(line);
						}
					}
					else
					{
						listBox.Items.Add(loadMsg);
					}
					this.OutputService.SendOutputMessage("强制数据导入结束！");
				}
			}
			catch (Exception exception)
			{
				CommonFun.WriteExceptionLog(exception);
				// After logging, the message loop on the calling thread is ended.
				System.Windows.Forms.Application.ExitThread();
			}
		}

		/// <summary>
		/// Builds a summary line followed by one name per failed offset. With 80 bases and 2 failed
		/// offsets, the summary reads 80 total, 78 succeeded and 2 failed, followed by the two
		/// names. Null inputs yield an empty list.
		/// </summary>
		private List<string> GetFailedVarsInfo(List<IOMVarBase> totalVars, List<uint> failedVars)
		{
			List<string> infos = new List<string>();
			if (totalVars == null || failedVars == null)
			{
				return infos;
			}
			int succeeded = totalVars.Count - failedVars.Count;
			string summary = string.Concat(new string[] { "批量强制变量", totalVars.Count.ToString(), "条，成功", succeeded.ToString(), "条，失败", failedVars.Count.ToString(), "条。" });
			if (failedVars.Count > 0)
			{
				summary = string.Concat(summary, "失败变量：");
			}
			infos.Add(summary);
			foreach (uint failedVar in failedVars)
			{
				string name = "";
				// Only the first base that has this offset and a resolvable owner entity is used.
				// An offset with no such base adds no name, though it still counts as failed in
				// the summary.
				foreach (IOMVarBase totalVar in totalVars)
				{
					if (totalVar.VarOffset != failedVar || totalVar.Owner == null || totalVar.Owner.RefVarEntity == null)
					{
						continue;
					}
					IVarEntity refVarEntity = totalVar.Owner.RefVarEntity;
					name = totalVar.Owner.RefVarEntity.Name;
					// A signal variable owns several bases. The base matching the first entry of
					// OMBaseList is reported as .Value, and any other as .Status.
					if ((refVarEntity.VarPropertyDataType == "real_signal" || refVarEntity.VarPropertyDataType == "int_signal" || refVarEntity.VarPropertyDataType == "bool_signal") && totalVar.Owner.OMBaseList != null && totalVar.Owner.OMBaseList.Count > 0)
					{
						if (totalVar.VarOffset != totalVar.Owner.OMBaseList[0].VarOffset)
						{
							name = name + ".Status";
						}
						else
						{
							name = name + ".Value";
						}
					}
					infos.Add(name);
					break;
				}
			}
			return infos;
		}

		/// <summary>
		/// Copies the master's forced variables onto the standby CPU. It requires an online
		/// monitoring session with a root operator, and a type 0 station whose current side is
		/// master while GetRedundantState reports slave. It also requires at least one forced
		/// variable. After confirmation it fills the shared forceVarsSynchro record and shows the
		/// sync panel, whose worker thread performs the transfer.
		/// </summary>
		public void ForceVarsSynchro()
		{
			try
			{
				if (this.batchManager == null)
				{
					this.batchManager = new OMBatchManager();
				}
				// Cleared first so nothing from an earlier sync carries over into this record.
				this.batchManager.forceVarsSynchro.Clear();
				this.omService = OMBatchAppPool.GetInstance().GetIOMService();
				IOM.IOMDoc iOMDocInstance = this.omService.GetOMDocInstance(false);
				if (iOMDocInstance.AppMode != IWorkSpace.AppMode.monitoringMode || iOMDocInstance.OMStatus == IOM.OMStatus.Offline || this.omService.GetOMDocInstance(false).RootOperator == null)
				{
					System.Windows.Forms.MessageBox.Show(ConstIdentifier.NotStartOnlineNotSynchro);
				}
				else if (iOMDocInstance.OMOnlinePara.nStaType != 0 || iOMDocInstance.OMOnlinePara.GetCurRedundantState() != IOM.RedundantState.RD_STATE_MASTER || iOMDocInstance.OMOnlinePara.GetRedundantState() != IOM.RedundantState.RD_STATE_SLAVER)
				{
					if (iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_INVALID)
					{
						System.Windows.Forms.MessageBox.Show("未获取到冗余状态，请稍后再试！");
					}
					else if (iOMDocInstance.OMOnlinePara.GetCurRedundantState() == IOM.RedundantState.RD_STATE_NOTSET)
					{
						System.Windows.Forms.MessageBox.Show("未获取到设备或信息通信连接中，不能同步，请稍后再试！");
					}
					else
					{
						System.Windows.Forms.MessageBox.Show(ConstIdentifier.NotMasterNotSynchro);
					}
				}
				else if (iOMDocInstance.ForceVars.Count <= 0)
				{
					System.Windows.Forms.MessageBox.Show(ConstIdentifier.NoVarNotSynchro);
				}
				else if (System.Windows.Forms.MessageBox.Show(ConstIdentifier.IsSyncCompulsoryVar, ConstIdentifier.SystemHints, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					ForceVarsSynchro forceVarsSynchro = this.batchManager.forceVarsSynchro;
					forceVarsSynchro.nStaID = iOMDocInstance.OMOnlinePara.nStaID;
					forceVarsSynchro.uSlot = iOMDocInstance.OMOnlinePara.nCPUSlotNum;
					forceVarsSynchro.ope = iOMDocInstance.RootOperator.SorceOperator;
					// The timestamp makes each backup name unique, e.g. station 12 gives
					// root_12_<year_month_day_hour_minute_second>.csv in the force folder.
					forceVarsSynchro.SyncStartTime = DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
					string openFilePath = string.Concat(this.GetOpenFilePath(), "root_", forceVarsSynchro.nStaID.ToString(), "_", forceVarsSynchro.SyncStartTime, ".csv");
					forceVarsSynchro.SyncBakupFile = openFilePath;
					forceVarsSynchro.ProjectName = "";
					forceVarsSynchro.ProjectFile = "";
					// Holds the master's current forced bases, kept on the record so the worker
					// can cache them and send them again.
					List<IOM.IOMVarBase> omBasesFromDoc = this.batchManager.GetOMBasesFromDoc(iOMDocInstance);
					forceVarsSynchro.OMVarBaseLst = omBasesFromDoc;
					ForceVarsSynchroPanel forceVarsSynchroPanel = new ForceVarsSynchroPanel(forceVarsSynchro, openFilePath)
					{
						SynchroThread = new Thread(new ParameterizedThreadStart(this.SynchroThreadFun))
						{
							Name = ConstIdentifier.BatchVarThread
						}
					};
					// The worker thread starts once the modal panel is shown, so the controls it
					// updates through Invoke exist, and the panel receives its own instance as the
					// parameter. The close button is enabled again only when the thread finishes,
					// whether it succeeds or throws.
					forceVarsSynchroPanel.Shown += delegate { forceVarsSynchroPanel.SynchroThread.Start(forceVarsSynchroPanel); };
					forceVarsSynchroPanel.ShowDialog();
				}
			}
			catch (Exception exception)
			{
				CommonFun.WriteExceptionLog(exception);
			}
		}

		/// <summary>
		/// Runs on the worker thread. It saves the master's forced variables to the backup file,
		/// stops monitoring and waits for the document to report NONE. It then restarts monitoring
		/// on the partner slot, clears every force there and forces the saved list. Finally
		/// MessageBoxFun reports the result and offers to return to the master. If the session is
		/// not SUCCESS at the start, the method goes straight to enabling the close button.
		/// </summary>
		private void SynchroThreadFun(object para)
		{
			ForceVarsSynchroPanel forceVarsSynchroPanel = para as ForceVarsSynchroPanel;
			try
			{
				this.AddProgressMessage(forceVarsSynchroPanel.listBox, "正在缓存强制变量数据！");
				// Any existing file with that name is removed before the fresh copy is written.
				CommonFun.DeleteTmpFile(forceVarsSynchroPanel.fileName);
				// Passing null for the excluded list means unconvertible variables are not
				// collected here.
				List<OMBatchVar> oMBatchVars = this.batchManager.PaserOMBaseToBatchVar(forceVarsSynchroPanel.sync.OMVarBaseLst, null);
				List<uint> masterOffsets = new List<uint>();
				// These offsets of the master's bases are passed to RunForBatch on both restarts,
				// the standby one here and the master one in MessageBoxFun.
				foreach (OMVarBase oMVarBase in forceVarsSynchroPanel.sync.OMVarBaseLst)
				{
					masterOffsets.Add(oMVarBase.VarOffset);
				}
				// The number of variables sent, later compared with the standby's force count.
				int sendCount = forceVarsSynchroPanel.sync.OMVarBaseLst.Count;
				string msg = "";
				this.batchManager.SaveBatchVarsToFile(oMBatchVars, forceVarsSynchroPanel.fileName, ref msg);
				forceVarsSynchroPanel.Invoke(new MethodInvoker(delegate { forceVarsSynchroPanel.lbl_ForceMode_value.Text = "主站到从站"; }));
				IOM.IOMDoc iOMDocInstance = this.omService.GetOMDocInstance(false);
				if (iOMDocInstance.OnlineResut == OnlineResut.SUCCESS)
				{
					this.omService.StopForBatch(IWorkSpace.AppMode.monitoringMode);
					while (true)
					{
						// Spins while pumping messages until the stop completes. The wait has no
						// timeout.
						System.Windows.Forms.Application.DoEvents();
						if (iOMDocInstance.OnlineResut == OnlineResut.NONE)
						{
							this.AddProgressMessage(forceVarsSynchroPanel.listBox, "正在启动从站在线监视！");
							int standbySlot = 0;
							// Slots 7 and 8 form the pair: master slot 7 targets 8, and master
							// slot 8 targets 7. Any other slot leaves 0.
							if (forceVarsSynchroPanel.sync.uSlot == 7)
							{
								standbySlot = 8;
							}
							if (forceVarsSynchroPanel.sync.uSlot == 8)
							{
								standbySlot = 7;
							}
							bool started = this.omService.RunForBatch(forceVarsSynchroPanel.sync.ope, IWorkSpace.AppMode.monitoringMode, standbySlot, masterOffsets);
							if (started)
							{
								while (true)
								{
									System.Windows.Forms.Application.DoEvents();
									if (iOMDocInstance.OnlineResut == OnlineResut.SUCCESS)
									{
										this.AddProgressMessage(forceVarsSynchroPanel.listBox, "在线监视启动成功！");
										break;
									}
									else if (iOMDocInstance.OnlineResut == OnlineResut.FAIL)
									{
										this.AddProgressMessage(forceVarsSynchroPanel.listBox, "在线监视启动失败！");
										break;
									}
								}
								// Leaves the outer wait once the start attempt has an outcome.
								break;
							}
							else
							{
								this.AddProgressMessage(forceVarsSynchroPanel.listBox, "在线监视启动失败！");
								break;
							}
						}
					}
					List<OMBatchVar> standbyBatchVars = new List<OMBatchVar>();
					if (iOMDocInstance.OnlineResut == OnlineResut.SUCCESS)
					{
						this.AddProgressMessage(forceVarsSynchroPanel.listBox, "初始化监视变量!");
						// Fixed pauses separate the steps. BatchUnForceVars clears the standby's
						// forces, and two seconds pass before the master list is applied.
						Thread.Sleep(300);
						this.AddProgressMessage(forceVarsSynchroPanel.listBox, "获取从站强制变量!");
						Thread.Sleep(300);
						this.AddProgressMessage(forceVarsSynchroPanel.listBox, "清除从站强制变量!");
						Thread.Sleep(1000);
						this.omService.BatchUnForceVars();
						Thread.Sleep(2000);
						this.AddProgressMessage(forceVarsSynchroPanel.listBox, "开始同步强制数据！");
						bool linkFailed = false;
						if (oMBatchVars != null && oMBatchVars.Count > 0)
						{
							// A copy of the master list is parsed against the standby session's
							// document.
							foreach (OMBatchVar oMBatchVar in oMBatchVars)
							{
								standbyBatchVars.Add(oMBatchVar);
							}
							string parseMsg = "";
							List<IOMVarBase> parsedBases = this.batchManager.PaserBatchVarToOMBase(standbyBatchVars, iOMDocInstance, ref parseMsg);
							if (parsedBases != null && parsedBases.Count > 0)
							{
								// Passing 0 for total and start sends the whole list as one call
								// instead of the counted batches used by import. linkFailed being true
								// means the network failed, and the count message is replaced
								// below.
								this.omService.BatchForceVars(parsedBases, 0, 0, out linkFailed);
							}
						}
						// Built from the document's force count after the sync, unless the link
						// failed.
						string batchVarCountMsg = this.GetBatchVarCountMsg(sendCount);
						if (linkFailed)
						{
							batchVarCountMsg = "网络异常，同步变量个数请恢复链接后查看!";
						}
						this.MessageBoxFun(forceVarsSynchroPanel, iOMDocInstance, batchVarCountMsg, masterOffsets);
					}
				}
				// On success the close button is enabled and the thread's message loop exits. The
				// catch block does the same after logging.
				forceVarsSynchroPanel.Invoke(new MethodInvoker(delegate { forceVarsSynchroPanel.GetCloseBtn().Enabled = true; }));
				System.Windows.Forms.Application.ExitThread();
			}
			catch (Exception exception)
			{
				CommonFun.WriteExceptionLog(exception);
				forceVarsSynchroPanel.Invoke(new MethodInvoker(delegate { forceVarsSynchroPanel.GetCloseBtn().Enabled = true; }));
				System.Windows.Forms.Application.ExitThread();
			}
		}

		/// <summary>
		/// Asks on the UI thread whether to return to the master. On No it only lists msg. On Yes
		/// it stops monitoring, waits for NONE and restarts on the original slot with the master
		/// offsets. It then polls once a second until SUCCESS or FAIL, listing msg in either case.
		/// </summary>
		private void MessageBoxFun(ForceVarsSynchroPanel param, IOM.IOMDoc omDoc, string msg, List<uint> masterOfffset)
		{
			this.bMain = false;
			// A blocking Invoke on the WPF dispatcher, so bMain is already set when the next line
			// reads it. bMain is reset first so that no earlier answer carries over.
			System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new OMBatchControl.delegateAskSwitchToMaster(this.AskSwitchToMaster));
			if (!this.bMain)
			{
				this.AddProgressMessage(param.listBox, msg);
				this.AddProgressMessage(param.listBox, "");
				return;
			}
			else
			{
				this.AddProgressMessage(param.listBox, "停止从站监视，切换到主站!");
				this.omService.StopForBatch(IWorkSpace.AppMode.monitoringMode);
				// The master slot is the uSlot recorded before the switch to the standby.
				int masterSlot = (int)param.sync.uSlot;
				// The stop completes asynchronously, as in SynchroThreadFun: the master is
				// restarted once the document reports NONE.
				while (omDoc.OnlineResut != OnlineResut.NONE)
				{
					Thread.Sleep(100);
				}
				if (omDoc.OnlineResut == OnlineResut.NONE)
				{
					this.omService.RunForBatch(param.sync.ope, IWorkSpace.AppMode.monitoringMode, masterSlot, masterOfffset);
					this.AddProgressMessage(param.listBox, "正在启动主站在线监视...");
				}
				// No timeout: the loop waits until the start reports SUCCESS or FAIL.
				while (true)
				{
					Thread.Sleep(1000);
					if (omDoc.OnlineResut == OnlineResut.SUCCESS)
					{
						this.AddProgressMessage(param.listBox, "启动主站在线监视完成！");
						this.AddProgressMessage(param.listBox, msg);
						this.AddProgressMessage(param.listBox, "");
						break;
					}
					else if (omDoc.OnlineResut == OnlineResut.FAIL)
					{
						this.AddProgressMessage(param.listBox, "启动主站在线监视失败！");
						this.AddProgressMessage(param.listBox, msg);
						this.AddProgressMessage(param.listBox, "");
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs on the dispatcher thread. The default button is No.
		/// </summary>
		private void AskSwitchToMaster()
		{
			DialogResult dialogResult = System.Windows.Forms.MessageBox.Show("变量同步完成，切换到主站?", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
			if (dialogResult == DialogResult.No)
			{
				this.bMain = false;
				return;
			}
			else
			{
				this.bMain = true;
				return;
			}
		}

		/// <summary>
		/// Reads the force count the document now holds after the standby sync. For example, 50
		/// sent and 48 present gives 48 succeeded and 2 failed. With 52 present the difference
		/// would be -2, which is clamped to 0.
		/// </summary>
		private string GetBatchVarCountMsg(int sendCount)
		{
			int count = this.omService.GetOMDocInstance(false).ForceVars.Count;
			int failed = sendCount - count;
			if (failed < 0)
			{
				failed = 0;
			}
			string str = string.Concat(new string[] { "变量同步完成!,成功同步强制变量", count.ToString(), "个，失败", failed.ToString(), "个" });
			return str;
		}

		/// <summary>
		/// Drops the last backslash-separated part of the project file path and appends
		/// vars\force\, creating the folder if needed. For example, C:\work\plant.proj gives
		/// C:\work\vars\force\. A path with no backslash yields only vars\force\.
		/// </summary>
		private string GetOpenFilePath()
		{
			string[] parts = this.workService.GetProjectDoc(null).FilePath.Split(new char[] { '\\' });
			string folder = string.Empty;
			for (int i = 0; i < parts.Length - 1; i++)
			{
				string str = parts[i];
				folder = string.Concat(folder, str, "\\");
			}
			folder = string.Concat(folder, "vars\\force\\");
			if (!Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
			return folder;
		}

		public void AddProgressMessage(System.Windows.Forms.ListBox lstB_ForceProgress, string message)
		{
			try
			{
				if (lstB_ForceProgress != null)
				{
					// The sync worker thread calls this too: the list box is then updated on the
					// thread that owns it.
					if (lstB_ForceProgress.InvokeRequired)
					{
						lstB_ForceProgress.Invoke(new Action<System.Windows.Forms.ListBox, string>(this.AddProgressMessage), lstB_ForceProgress, message);
						return;
					}
					lstB_ForceProgress.Items.Add(message);
					// Selecting the new last item scrolls it into view, and clearing the selection
					// then leaves no row highlighted.
					lstB_ForceProgress.SelectedIndex = lstB_ForceProgress.Items.Count - 1;
					lstB_ForceProgress.SelectedIndex = -1;
				}
			}
			catch (Exception exception)
			{
				// Exceptions are passed back to the caller, such as the sync worker, whose catch
				// block logs them.
				throw exception;
			}
		}

		/// <summary>
		/// The signature used to marshal AskSwitchToMaster through the WPF dispatcher in
		/// MessageBoxFun.
		/// </summary>
		private delegate void delegateAskSwitchToMaster();
	}
}
