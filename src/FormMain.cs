/*
 * Shows one AppData in two views, its channels in the grid and its settings in the property grid,
 * and edits it in place. Opening a file or reading the radio replaces the whole object, and
 * ShowData then rebinds both views to the new one. Writing the radio and saving a file take the
 * live object through UploadData, so an open cell edit goes out with it. The language is kept in
 * Settings.Default.lang and read again whenever a text is chosen.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace SYNOVEX
{
    /// <summary>
    /// Main window: the channels of one AppData in a grid and its settings in a property grid, with
    /// the menus that open and save data files, read and write the radio, pick the port and the
    /// language.
    /// </summary>
    public class FormMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Both views are bound to this object, so whenever it is replaced, ShowData must run again
        /// or the views keep showing and editing the old one.
        /// </summary>
        private AppData appData = new AppData();
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menu_File;
        private System.Windows.Forms.ToolStripMenuItem menu_Open;
        private System.Windows.Forms.ToolStripMenuItem menu_Save;
        private System.Windows.Forms.ToolStripMenuItem menu_Exit;
        private System.Windows.Forms.ToolStripMenuItem menu_Read;
        private System.Windows.Forms.ToolStripMenuItem menu_Write;
        private System.Windows.Forms.ToolStripMenuItem menu_Port;
        private System.Windows.Forms.ToolStripMenuItem menu_Language;
        private System.Windows.Forms.ToolStripMenuItem menu_Chinese;
        private System.Windows.Forms.ToolStripMenuItem menu_English;
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.PropertyGrid propertyGrid;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public FormMain()
        {
            // Must run first, because ChangeFormLanguage and ShowData use the menu items and grids
            // created here.
            InitializeComponent();
            ChangeFormLanguage(Properties.Settings.Default.lang);
            ShowData();
        }

        /// <summary>
        /// Called by FormProgressBar before a transfer: a cell still being edited is committed first.
        /// </summary>
        public AppData UploadData()
        {
            this.dataGridView.EndEdit();
            return appData;
        }

        private void ShowData()
        {
            // Through a BindingSource, since Mono makes the columns of a bare array read-only.
            this.dataGridView.DataSource = new BindingSource(appData.ChannelInfos, null);
            this.propertyGrid.SelectedObject = appData;
        }

        /// <summary>
        /// Any stored value other than "English", an empty one included, gives the Chinese texts.
        /// </summary>
        private bool English
        {
            get { return Properties.Settings.Default.lang == "English"; }
        }

        /// <summary>
        /// Returns false, and keeps the data shown, when the file is not one that AppData accepts.
        /// </summary>
        public bool OpenFile(string fileName)
        {
            try
            {
                // appData is assigned only if CreatObjFromFile returns; if it throws, the catch
                // below leaves the current object and its bindings as they were.
                using (FileStream s = File.OpenRead(fileName))
                {
                    appData = AppData.CreatObjFromFile(s);
                }
            }
            catch (Exception)
            {
                return false;
            }
            // Reached only after a successful load, so the views move to the new object.
            ShowData();
            return true;
        }

        public void SaveFile(string fileName)
        {
            // Unlike OpenFile, this catches nothing, so an error creating or writing the file
            // reaches the caller.
            using (FileStream s = File.Create(fileName))
            {
                UploadData().SaveToFile(s);
            }
        }

        private void menu_Open_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // The open dialog also offers all files, while the save dialog offers only .dat.
            dialog.Filter = "*.dat|*.dat|*.*|*.*";
            // OpenFile runs only when the user confirms, and the message appears only when it
            // returns false.
            if (dialog.ShowDialog(this) == DialogResult.OK && !OpenFile(dialog.FileName))
            {
                if (English)
                    MessageBox.Show("The file is not a data file of this program!", "Tip", MessageBoxButtons.OK);
                else
                    MessageBox.Show("文件格式错误!", "提示", MessageBoxButtons.OK);
            }
        }

        private void menu_Save_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "*.dat|*.dat";
            if (dialog.ShowDialog(this) == DialogResult.OK)
                SaveFile(dialog.FileName);
        }

        private void menu_Exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void menu_Read_Click(object sender, EventArgs e)
        {
            FormProgressBar form = new FormProgressBar(this, appData);
            form.Text = English ? "Read" : "读频";
            form.portName = Properties.Settings.Default.port;
            // The data read from the radio is taken only on OK; on any other result the grid keeps
            // the data it had.
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                appData = form.appData;
                ShowData();
            }
        }

        private void menu_Write_Click(object sender, EventArgs e)
        {
            FormProgressBar form = new FormProgressBar(this, appData);
            form.Text = English ? "Write" : "写频";
            form.portName = Properties.Settings.Default.port;
            // The dialog's result is ignored, because writing changes nothing on this side.
            form.ShowDialog(this);
        }

        private void menu_Port_Click(object sender, EventArgs e)
        {
            FormSerialPort form = new FormSerialPort();
            form.ChangeFormLanguage(Properties.Settings.Default.lang);
            form.ShowDialog(this);
        }

        private void menu_Language_Click(object sender, EventArgs e)
        {
            // menu_Chinese and menu_English share this handler, so any sender other than
            // menu_English selects Chinese.
            Properties.Settings.Default.lang = sender == menu_English ? "English" : "Chinese";
            // The setting is saved before the texts change, so the choice holds on the next start
            // and for dialogs opened later.
            Properties.Settings.Default.Save();
            ChangeFormLanguage(Properties.Settings.Default.lang);
        }

        private void ChangeFormLanguage(string lang)
        {
            bool english = lang == "English";
            this.Text = english ? "Radio Programming" : "对讲机写频";
            this.menu_File.Text = english ? "File(&F)" : "文件(&F)";
            this.menu_Open.Text = english ? "Open(&O)" : "打开(&O)";
            this.menu_Save.Text = english ? "Save(&S)" : "保存(&S)";
            this.menu_Exit.Text = english ? "Exit(&X)" : "退出(&X)";
            this.menu_Read.Text = english ? "Read(&R)" : "读频(&R)";
            this.menu_Write.Text = english ? "Write(&W)" : "写频(&W)";
            this.menu_Port.Text = english ? "Port(&P)" : "端口(&P)";
            this.menu_Language.Text = english ? "Language(&L)" : "语言(&L)";
            // Exactly one of the two language items is checked, and it is the one matching lang.
            this.menu_Chinese.Checked = !english;
            this.menu_English.Checked = english;
        }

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

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menu_File = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Open = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Save = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Exit = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Read = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Write = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Port = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Language = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_Chinese = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_English = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.menuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_File,
            this.menu_Read,
            this.menu_Write,
            this.menu_Port,
            this.menu_Language});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(984, 28);
            this.menuStrip.TabIndex = 0;
            // 
            // menu_File
            // 
            this.menu_File.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Open,
            this.menu_Save,
            this.menu_Exit});
            this.menu_File.Name = "menu_File";
            this.menu_File.Text = "文件(&F)";
            // 
            // menu_Open
            // 
            this.menu_Open.Name = "menu_Open";
            this.menu_Open.Text = "打开(&O)";
            this.menu_Open.Click += new System.EventHandler(this.menu_Open_Click);
            // 
            // menu_Save
            // 
            this.menu_Save.Name = "menu_Save";
            this.menu_Save.Text = "保存(&S)";
            this.menu_Save.Click += new System.EventHandler(this.menu_Save_Click);
            // 
            // menu_Exit
            // 
            this.menu_Exit.Name = "menu_Exit";
            this.menu_Exit.Text = "退出(&X)";
            this.menu_Exit.Click += new System.EventHandler(this.menu_Exit_Click);
            // 
            // menu_Read
            // 
            this.menu_Read.Name = "menu_Read";
            this.menu_Read.Text = "读频(&R)";
            this.menu_Read.Click += new System.EventHandler(this.menu_Read_Click);
            // 
            // menu_Write
            // 
            this.menu_Write.Name = "menu_Write";
            this.menu_Write.Text = "写频(&W)";
            this.menu_Write.Click += new System.EventHandler(this.menu_Write_Click);
            // 
            // menu_Port
            // 
            this.menu_Port.Name = "menu_Port";
            this.menu_Port.Text = "端口(&P)";
            this.menu_Port.Click += new System.EventHandler(this.menu_Port_Click);
            // 
            // menu_Language
            // 
            this.menu_Language.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_Chinese,
            this.menu_English});
            this.menu_Language.Name = "menu_Language";
            this.menu_Language.Text = "语言(&L)";
            // 
            // menu_Chinese
            // 
            this.menu_Chinese.Name = "menu_Chinese";
            this.menu_Chinese.Text = "中文";
            this.menu_Chinese.Click += new System.EventHandler(this.menu_Language_Click);
            // 
            // menu_English
            // 
            this.menu_English.Name = "menu_English";
            this.menu_English.Text = "English";
            this.menu_English.Click += new System.EventHandler(this.menu_Language_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView.Location = new System.Drawing.Point(0, 28);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.Size = new System.Drawing.Size(704, 525);
            this.dataGridView.TabIndex = 1;
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Right;
            this.propertyGrid.Location = new System.Drawing.Point(704, 28);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(280, 525);
            this.propertyGrid.TabIndex = 2;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 553);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "对讲机写频";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
