/*
 * Dialog that shows the progress of a forced-variable synchronisation. It won't close while its
 * worker thread is alive. It keeps the ForceVarsSynchro model and file name from the constructor,
 * plus a public SynchroThread set by other code. ControlBox is false, so there is no title-bar
 * close box. The close button starts disabled and is handed out through GetCloseBtn.
 */
using OMBatch.Model;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Common.Controller;
using OM.Controller.Simulation;
using OMBatch.Controller;

namespace OMBatch.View
{
    public class ForceVarsSynchroPanel : Form
    {
        public ForceVarsSynchroPanel(ForceVarsSynchro _sync, String _fileName)
        {
            sync = _sync;
            fileName = _fileName;
            InitializeComponent();
        }

        public Button GetCloseBtn()
        {
            return btn_Stop;
        }

        public ForceVarsSynchro sync = null;
        public String fileName = String.Empty;
        public System.Threading.Thread SynchroThread = null;

        private void btn_Stop_Click(object sender, EventArgs e)
        {
            // While the thread is alive, the click only shows a message and the form stays open.
            // With no thread assigned, it goes straight on to close.
            if (SynchroThread != null && SynchroThread.IsAlive)
            {
                MessageBox.Show("同步操作还未完成，不能关闭！");
                return;
            }
            this.Dispose();
            try
            {
                // Thread.Abort throws on runtimes that don't support it. The empty catch discards
                // any such exception so closing still goes ahead.
                if (SynchroThread != null)
                    SynchroThread.Abort();
            }
            catch { }
            this.Close();
        }

        /// <summary>
        /// Runs on every close request, including the one raised by Close in the click handler, so
        /// this cleanup may run twice. Like the close button, it refuses while the thread runs.
        /// </summary>
        private void ForceVarsSynchroPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (SynchroThread != null && SynchroThread.IsAlive)
            {
                // Setting Cancel keeps the form open. Unlike the button, this path shows no
                // message.
                e.Cancel = true;
                return;
            }
            this.Dispose();
            try
            {
                if (SynchroThread != null)
                    SynchroThread.Abort();
            }
            catch { }
            this.Close();
        }

        #region DESIGN
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public Label lbl_ForceMode_value;
        private Label lbl_ForceMode_text;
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
        /// Unlike the import dialog, no Load handler is wired here, only FormClosing. The close
        /// button is created disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.lbl_ForceMode_text = new System.Windows.Forms.Label();
            this.lbl_ForceMode_value = new System.Windows.Forms.Label();
            this.lbl_ForceProgress = new System.Windows.Forms.Label();
            this.listBox = new System.Windows.Forms.ListBox();
            this.btn_Stop = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbl_ForceMode_text
            // 
            this.lbl_ForceMode_text.AutoSize = true;
            this.lbl_ForceMode_text.Location = new System.Drawing.Point(28, 9);
            this.lbl_ForceMode_text.Name = "lbl_ForceMode_text";
            this.lbl_ForceMode_text.Size = new System.Drawing.Size(65, 12);
            this.lbl_ForceMode_text.TabIndex = 0;
            this.lbl_ForceMode_text.Text = "强制模式：";
            // 
            // lbl_ForceMode_value
            // 
            this.lbl_ForceMode_value.AutoSize = true;
            this.lbl_ForceMode_value.Location = new System.Drawing.Point(87, 9);
            this.lbl_ForceMode_value.Name = "lbl_ForceMode_value";
            this.lbl_ForceMode_value.Size = new System.Drawing.Size(0, 12);
            this.lbl_ForceMode_value.TabIndex = 1;
            // 
            // lbl_ForceProgress
            // 
            this.lbl_ForceProgress.AutoSize = true;
            this.lbl_ForceProgress.Location = new System.Drawing.Point(28, 37);
            this.lbl_ForceProgress.Name = "lbl_ForceProgress";
            this.lbl_ForceProgress.Size = new System.Drawing.Size(65, 12);
            this.lbl_ForceProgress.TabIndex = 4;
            this.lbl_ForceProgress.Text = "强制进展：";
            // 
            // listBox
            // 
            this.listBox.FormattingEnabled = true;
            this.listBox.ItemHeight = 12;
            this.listBox.Location = new System.Drawing.Point(88, 34);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(393, 148);
            this.listBox.TabIndex = 5;
            // 
            // btn_Stop
            // 
            this.btn_Stop.Enabled = false;
            this.btn_Stop.Location = new System.Drawing.Point(406, 190);
            this.btn_Stop.Name = "btn_Stop";
            this.btn_Stop.Size = new System.Drawing.Size(75, 23);
            this.btn_Stop.TabIndex = 6;
            this.btn_Stop.Text = "关  闭";
            this.btn_Stop.UseVisualStyleBackColor = true;
            this.btn_Stop.Click += new System.EventHandler(this.btn_Stop_Click);
            // 
            // ForceVarsSynchroPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(496, 225);
            this.ControlBox = false;
            this.Controls.Add(this.btn_Stop);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.lbl_ForceProgress);
            this.Controls.Add(this.lbl_ForceMode_value);
            this.Controls.Add(this.lbl_ForceMode_text);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ForceVarsSynchroPanel";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "强制变量同步";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ForceVarsSynchroPanel_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
