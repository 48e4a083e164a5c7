/*
 * Dialog that runs an import of forced variables from a file and lists the results. The file name
 * comes in through the constructor. On Load the form shows it and hands itself, its list box and
 * the name to OMBatchControl.ImportFun. When the public faild flag is true, closing the dialog
 * runs a StopCmd, provided its CanExecute allows it.
 */
using OM.Controller.Simulation;
using OMBatch.Controller;
using OMBatch.Model;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OMBatch.View
{
    public class ForceVarsImportPanel : Form
    {
        public ForceVarsImportPanel(String fileName)
        {
            // fileName is assigned after this call, but Load only fires when the form is shown, so
            // the handler still reads the given name.
            InitializeComponent();
            this.fileName = fileName;
        }

        public ListBox GetListBox()
        {
            return listBox;
        }

        private String fileName = String.Empty;
        public bool faild = false;

        private void ForceVarsImportPanel_Load(object sender, EventArgs e)
        {
            this.txtB_DataFile.Text = fileName;
            // A new controller is made on each load, and the import runs inside the Load event,
            // before the form first appears.
            OMBatchControl controller = new OMBatchControl();
            controller.ImportFun(this, listBox, fileName);
        }

        private void btn_Stop_Click(object sender, EventArgs e)
        {
            this.Dispose();
            this.Close();
            // The stop command is created and run only after a failed import, and only when
            // CanExecute returns true.
            if (faild)
            {
                StopCmd cmd = new StopCmd();
                if (cmd.CanExecute(null))
                    cmd.Execute(null);
            }
        }

        /// <summary>
        /// Closing the dialog any other way, such as with the title-bar close box, issues the same
        /// stop command after a failed import.
        /// </summary>
        private void ForceVarsImportPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (faild)
            {
                StopCmd cmd = new StopCmd();
                if (cmd.CanExecute(null))
                    cmd.Execute(null);
            }
        }

        #region DESIGN
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Label lbl_ForceMode_value;
        private Label lbl_DataFile;
        public TextBox txtB_DataFile;
        private Label lbl_ForceProgress;
        public ListBox listBox;
        private Button btn_Stop;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a fixed-size dialog with no maximize or minimize box, centered on screen. This is
        /// also where the Load and FormClosing handlers get wired.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_ForceMode_value = new System.Windows.Forms.Label();
            this.lbl_DataFile = new System.Windows.Forms.Label();
            this.txtB_DataFile = new System.Windows.Forms.TextBox();
            this.lbl_ForceProgress = new System.Windows.Forms.Label();
            this.listBox = new System.Windows.Forms.ListBox();
            this.btn_Stop = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_ForceMode_value
            // 
            this.lbl_ForceMode_value.AutoSize = true;
            this.lbl_ForceMode_value.Location = new System.Drawing.Point(79, -16);
            this.lbl_ForceMode_value.Name = "lbl_ForceMode_value";
            this.lbl_ForceMode_value.Size = new System.Drawing.Size(0, 12);
            this.lbl_ForceMode_value.TabIndex = 1;
            // 
            // lbl_DataFile
            // 
            this.lbl_DataFile.AutoSize = true;
            this.lbl_DataFile.Location = new System.Drawing.Point(21, 11);
            this.lbl_DataFile.Name = "lbl_DataFile";
            this.lbl_DataFile.Size = new System.Drawing.Size(65, 12);
            this.lbl_DataFile.TabIndex = 2;
            this.lbl_DataFile.Text = "数据文件：";
            // 
            // txtB_DataFile
            // 
            this.txtB_DataFile.Location = new System.Drawing.Point(81, 7);
            this.txtB_DataFile.Multiline = true;
            this.txtB_DataFile.Name = "txtB_DataFile";
            this.txtB_DataFile.ReadOnly = true;
            this.txtB_DataFile.Size = new System.Drawing.Size(393, 40);
            this.txtB_DataFile.TabIndex = 3;
            // 
            // lbl_ForceProgress
            // 
            this.lbl_ForceProgress.AutoSize = true;
            this.lbl_ForceProgress.Location = new System.Drawing.Point(21, 59);
            this.lbl_ForceProgress.Name = "lbl_ForceProgress";
            this.lbl_ForceProgress.Size = new System.Drawing.Size(65, 12);
            this.lbl_ForceProgress.TabIndex = 4;
            this.lbl_ForceProgress.Text = "导入结果：";
            // 
            // listBox
            // 
            this.listBox.FormattingEnabled = true;
            this.listBox.HorizontalScrollbar = true;
            this.listBox.ItemHeight = 12;
            this.listBox.Location = new System.Drawing.Point(81, 56);
            this.listBox.Name = "listBox";
            this.listBox.ScrollAlwaysVisible = true;
            this.listBox.Size = new System.Drawing.Size(393, 148);
            this.listBox.TabIndex = 5;
            // 
            // btn_Stop
            // 
            this.btn_Stop.Location = new System.Drawing.Point(399, 213);
            this.btn_Stop.Name = "btn_Stop";
            this.btn_Stop.Size = new System.Drawing.Size(75, 23);
            this.btn_Stop.TabIndex = 6;
            this.btn_Stop.Text = "关  闭";
            this.btn_Stop.UseVisualStyleBackColor = true;
            this.btn_Stop.Click += new System.EventHandler(this.btn_Stop_Click);
            // 
            // ForceVarsImportPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(496, 242);
            this.Controls.Add(this.btn_Stop);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.lbl_ForceProgress);
            this.Controls.Add(this.txtB_DataFile);
            this.Controls.Add(this.lbl_DataFile);
            this.Controls.Add(this.lbl_ForceMode_value);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ForceVarsImportPanel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "强制变量导入";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ForceVarsImportPanel_FormClosing);
            this.Load += new System.EventHandler(this.ForceVarsImportPanel_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
