/*
 * Lets the user pick a serial port from those the system reports and remembers the choice in the
 * application settings. Load fills the drop-down list and preselects the saved port, OK saves the
 * choice and exposes it through PortName, and ChangeFormLanguage reloads the localized texts for
 * the chosen UI culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace SYNOVEX
{
    public class FormSerialPort : System.Windows.Forms.Form
    {
        /// <summary>
        /// Starts as the saved port so Load can preselect it; after OK it holds the new choice for
        /// the caller.
        /// </summary>
        public string PortName = SYNOVEX.Properties.Settings.Default.port;
        private System.Windows.Forms.Label label_Port;
        private DevComponents.DotNetBar.Controls.ComboBoxEx cbB_Port;
        private System.Windows.Forms.Button btn_OK;
        private System.Windows.Forms.Button btn_Cancel;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FormSerialPort()
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterParent;
        }
        private void FormSerialPort_Load(object sender, EventArgs e)
        {
            string[] buf = SerialPort.GetPortNames();
            // With no ports the list stays empty and nothing is selected.
            if (buf.Length != 0)
            {
                this.cbB_Port.Items.AddRange(buf);
                if (this.PortName != "")
                {
                    // Keeps the saved port only if it is still listed; for example, a saved COM3
                    // with ports COM1 and COM4 falls back to the first entry listed.
                    if (this.cbB_Port.Items.IndexOf(this.PortName) != -1)
                    {
                        this.cbB_Port.Text = this.PortName;
                    }
                    else
                        this.cbB_Port.SelectedIndex = 0;
                }
                else
                    this.cbB_Port.SelectedIndex = 0; 
                
            }
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.PortName = this.cbB_Port.Text;
            // The choice is written to settings and saved at once, so the next form created starts
            // with it as PortName.
            SYNOVEX.Properties.Settings.Default.port = PortName;
            Properties.Settings.Default.Save();
            this.Close();
        }

        private void btn_Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
       
        public void ChangeFormLanguage(string lang)
        {
            this.SuspendLayout();
            // Changes the culture of the whole current thread, not only this form, so later
            // resource lookups on this thread use it too.
            if (lang == "Chinese")
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSerialPort));
            // Reapplies localized resources to the form and three of its controls; the port list
            // is not touched, so the current selection is kept.
            resources.ApplyResources(this, "$this");
            resources.ApplyResources(label_Port, label_Port.Name);
            resources.ApplyResources(btn_Cancel, btn_Cancel.Name);
            resources.ApplyResources(btn_OK, btn_OK.Name);
            // The title is set after ApplyResources on "$this", which would otherwise replace it.
            if (lang == "Chinese")
            {
                this.Text = "端口设置";
            }
            else
            {
                this.Text = " Port Setting";
            }
            this.ResumeLayout();
        }
        #region Windows 窗体设计器生成的代码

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
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSerialPort));
            this.label_Port = new System.Windows.Forms.Label();
            this.cbB_Port = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_Port
            // 
            resources.ApplyResources(this.label_Port, "label_Port");
            this.label_Port.Name = "label_Port";
            // 
            // cbB_Port
            // 
            this.cbB_Port.DisplayMember = "Text";
            this.cbB_Port.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbB_Port.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbB_Port.FormattingEnabled = true;
            resources.ApplyResources(this.cbB_Port, "cbB_Port");
            this.cbB_Port.Name = "cbB_Port";
            this.cbB_Port.Style = (DevComponents.DotNetBar.eDotNetBarStyle)9;
            // 
            // btn_OK
            // 
            this.btn_OK.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.btn_OK, "btn_OK");
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            resources.ApplyResources(this.btn_Cancel, "btn_Cancel");
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // FormSerialPort
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btn_Cancel);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.cbB_Port);
            this.Controls.Add(this.label_Port);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSerialPort";
            this.Load += new System.EventHandler(this.FormSerialPort_Load);
            this.ResumeLayout(false);

        }

        #endregion
     }
}
