/*
 * Runs one read or write session over a serial port behind a small dialog that has a password box
 * and a progress bar. The window title picks the mode: "读频" or "Read" means read, and any other
 * title means write. Start opens the port, saves the password, then starts two threads: one builds
 * a WriFreq and runs its DoIt, the other polls that object's state and eepAddr to move the bar.
 * Both threads pass UI changes through Invoke, and HandleWFResult ends the session by aborting
 * both threads, closing the port and re-enabling the buttons.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

namespace SYNOVEX
{
    public class FormProgressBar : System.Windows.Forms.Form
    {
        /// <summary>
        /// These delegate types are used with Invoke so the worker and polling threads can hand a
        /// bar value, a status text or the final result to methods that run on the UI thread.
        /// </summary>
        private delegate void getWFProgress(int value);
        private delegate void getWFProgressText(string text);
        private delegate void getWriteFreqResult(WRIFREQ_RESULT result);
        /// <summary>
        /// Name of the port to open; ConfigComPort copies it into the SerialPort, so it has to be
        /// set before Start is clicked.
        /// </summary>
        public string portName = null;
        private SerialPort sP;
        /// <summary>
        /// Created on the UI thread inside Task_WriteFreq and read by the polling thread, which
        /// spins until it is non-null; each successful Start replaces it.
        /// </summary>
        private WriFreq wF = null;
        private Thread threadWF;
        private Thread threadProgress;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button pB_btnStart;
        private System.Windows.Forms.Button pB_btnCancel;
        /// <summary>
        /// Read once at construction; the constructor switches labels only for "English", while
        /// messages elsewhere test for "Chinese", so any other value gives Chinese labels with
        /// English messages.
        /// </summary>
        private string language = Properties.Settings.Default.lang;
        private System.Windows.Forms.Label lab_progress;
        /// <summary>
        /// Holds the caller's data, is refreshed from the parent form before each session, and is
        /// replaced by the read buffer after a successful read.
        /// </summary>
        public AppData appData = new AppData();
        private System.Windows.Forms.Label label_Password;
        private System.Windows.Forms.Label label_NewPassword;
        private System.Windows.Forms.TextBox tB_Password;
        private System.Windows.Forms.TextBox tB_NewPassword;
        private string password = "";
        private System.Windows.Forms.CheckBox cB_ModifyPassword;
        /// <summary>
        /// Parent form, which UpdateData casts to FormMain.
        /// </summary>
        private System.Windows.Forms.Form father = null;

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        public FormProgressBar(System.Windows.Forms.Form father,AppData buf)
        {
            InitializeComponent();
            // Set after InitializeComponent, so it overrides the designer's CenterParent.
            this.StartPosition = FormStartPosition.CenterScreen;
            appData = buf;
            // Only constructed here; ConfigComPort configures and opens it on each Start.
            sP = new SerialPort();
            
            // The designer texts are Chinese, so only English needs overriding.
            if (language == "English")
            {
                pB_btnCancel.Text = "Cancel(&C)";
                pB_btnStart.Text = "Start(&S)";
                label_Password.Text = "Password";
                label_NewPassword.Text = "Confirm";

            }
            // Prefills the box with the password saved by the last Start.
            password=Properties.Settings.Default.password;
            tB_Password.Text = password;
            this.father = father;
        }
        private void UpdateData()
        {
            // Pulls the parent's current data; throws InvalidCastException if the parent is not a
            // FormMain.
            appData=((FormMain)this.father).UploadData();
        }
        private void FormProgressBar_Load(object sender, EventArgs e)
        {            
            // A new password can be typed only after the checkbox is ticked, and a read never
            // offers a password change.
            tB_NewPassword.Enabled = false;
            if (this.Text == "读频" || this.Text == "Read")
            {
                cB_ModifyPassword.Enabled = false;
            }
        }
        /// <summary>
        /// 配置COM端口
        /// </summary>
        /// <param name="sP"></param>
        /// <returns></returns>
        private bool ConfigComPort(SerialPort sP)
        {
            // Fixed link settings: 9600 baud, 8 data bits, no parity, one stop bit, with DTR and
            // RTS asserted.
            sP.PortName = this.portName;
            sP.BaudRate = 9600;
            sP.DataBits = 8;
            sP.Parity = Parity.None;
            sP.StopBits = StopBits.One;
            sP.WriteBufferSize = 1024;
            sP.ReadBufferSize = 1024;
            sP.DtrEnable = true;
            sP.RtsEnable = true;
            try
            {
                sP.Open();
                return true;
            }
            catch
            {
                // Any failure to open, such as a port that is in use or absent, is reported and
                // turned into false so the caller can re-enable its buttons.
                if (language == "Chinese")
                {
                    System.Windows.Forms.MessageBox.Show("串口打开失败!");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("The Communication is failure!");
                }
                return false;
            }
        }
        /// <summary>
        /// 关闭COM端口
        /// </summary>
        /// <param name="sP"></param>
        private void CloseComPort(SerialPort sP)
        {
            // The guard lets both HandleWFResult and the closing handler call this without
            // touching a port that is already closed.
            if (sP.IsOpen)
            {
                sP.Close();
            }
        }
        private void pB_btnStart_Click(object sender, EventArgs e)
        {
            // Both buttons stay disabled for the whole session; HandleWFResult or a failed open
            // turns them back on, and the UpdataWF methods treat a disabled Start as a live
            // session.
            this.pB_btnCancel.Enabled = false;
            this.pB_btnStart.Enabled = false;
            this.progressBar.Value = 0;
            if (this.ConfigComPort(this.sP))
            {
                // The password is saved to settings only after the port has opened.
                password = this.tB_Password.Text;
                Properties.Settings.Default.password = password;
                Properties.Settings.Default.Save();
                // Refreshes appData before the worker thread passes it to WriFreq.
                this.UpdateData();
                threadWF = new Thread(Task_WriteFreq);
                threadWF.Start();
                // The poller starts after the worker but waits on its own until wF exists.
                threadProgress = new Thread(Task_GetProgress);
                threadProgress.Start();
            }
            else
            {
                this.pB_btnCancel.Enabled = true;
                this.pB_btnStart.Enabled = true;
             
            }
            
        }

        private void pB_btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

  
        private void FormProgressBar_FormClosing(object sender, FormClosingEventArgs e)
        {
            // threadWF is set only after a successful open, so this stops a running session when
            // the window closes; after a finished session HandleWFResult has already aborted the
            // threads and closed the port.
            if (this.threadWF != null)
            {
                this.threadWF.Abort();
                this.threadProgress.Abort();
                this.CloseComPort(sP);
            }
        }

       
   

        ///***********************线程&&异步处理***************/
        /// <summary>
        /// 写频任务处理
        /// </summary>
        private void Task_WriteFreq()
        {
            WRIFREQ_RESULT result = WRIFREQ_RESULT.FAILURE;
            
            // The title, text boxes and checkbox belong to the UI thread, so they are read there.
            this.Invoke(new MethodInvoker(delegate
            {
                if (this.Text == "读频" || this.Text == "Read")
                {
                    wF = new WriFreq(this.sP,this.tB_Password.Text);
                }
                else
                {
                    wF = new WriFreq(sP, appData, this.tB_Password.Text,this.tB_NewPassword.Text,this.cB_ModifyPassword.Checked);
                }
            }));
            // DoIt runs on this worker thread and blocks it for the whole exchange, which keeps
            // the UI thread free.
            result = wF.DoIt();
            if (result == WRIFREQ_RESULT.PASSWORD_ERROR)
            {
                // A password error is shown here as a message box and again in the status label by
                // HandleWFResult.
                if (language == "Chinese")
                {
                    MessageBox.Show("密码错误!", "提示", MessageBoxButtons.OK);
                }
                else
                {
                    MessageBox.Show("Password is error!", "Tip", MessageBoxButtons.OK);
                }
            }
            // Invoke blocks this thread until HandleWFResult has run on the UI thread.
            this.Invoke(new getWriteFreqResult(HandleWFResult), new object[] { result });
        }
        /// <summary>
        /// 进度条处理任务
        /// </summary>
        private void Task_GetProgress()
        {
            // flag makes each ReadStep3 or WriteStep2 phase count once, even though the loop sees
            // the same state many times; ReadStep1, WriteStep1 and the first three handshake steps
            // reset it.
            bool flag = false;
            int progress = 0;
            // Spins until the UI thread has created wF and then until its transfer has begun.
            while (wF == null)
                ;
            while (!wF.flagTransmitting)
                ;
            // Polls without sleeping for as long as the transfer runs, turning each state into
            // label and bar updates.
            while (wF.flagTransmitting)
            {
                switch (wF.state)
                {
                    // Each of the first three handshake steps shows a handshake message with an
                    // empty bar.
                    case STATE.HandShakeStep1:
                    case STATE.HandShakeStep2:
                    case STATE.HandShakeStep3:
                        string content = null;
                        if (language == "Chinese")
                        {
                            content = "握手...";
                        }
                        else
                        {
                            content = "hand shake...";
                        }
                        flag = false;
                        this.Invoke(new getWFProgressText(this.UpdataWFProgressText), new object[] { content });
                        this.Invoke(new getWFProgress(this.UpdataWFProgress), new object[] { 0 });
                        break;
                    case STATE.HandShakeStep4:
                        // On reaching the fourth handshake step, shows the current percentage
                        // once.
                        if (!flag)
                        {
                            string content1 = null;
                            if (language == "Chinese")
                            {
                                content1 = "进度...";
                            }
                            else
                            {
                                content1 = "progress...";
                            }
                            flag = true;
                            this.Invoke(new getWFProgress(UpdataWFProgress), new object[] { progress });
                            this.Invoke(new getWFProgressText(UpdataWFProgressText), new object[] { content1 + progress.ToString() + "%" });
                        }


                        break;
                    case STATE.ReadStep1:
                    case STATE.WriteStep1:
                        flag = false;
                        break;
                    case STATE.ReadStep3:
                    case STATE.WriteStep2:
                        if (!flag)
                        {
                            string content1 = null;
                            if (language == "Chinese")
                            {
                                content1 = "进度...";
                            }
                            else
                            {
                                content1 = "progress...";
                            }
                            flag = true;
                            // Only phases in which bit 3 of eepAddr is set advance the bar, by 5
                            // up to 100: from 90 it becomes 95, from 95 the test !(95 > 95) passes
                            // and gives 100, and any value above 95 is pinned at 100, so twenty
                            // counted phases fill the bar.
                            if ((wF.eepAddr & 8) == 8)
                            {
                                if (!(progress > 95))
                                    progress += 5;
                                else
                                    progress = 100;
                                this.Invoke(new getWFProgress(UpdataWFProgress), new object[] { progress });
                                this.Invoke(new getWFProgressText(UpdataWFProgressText), new object[] { content1 + progress.ToString() + "%" });

                            }
                        }
                        break;
                }


            }

        }
        private void HandleWFResult(WRIFREQ_RESULT result)
        {
            // In read mode, success hands the read buffer to appData and sets DialogResult to OK,
            // which closes a modal dialog; a successful write leaves the window open showing
            // Success at 100%.
            if (result == WRIFREQ_RESULT.SUCCESS)
            {
                if (this.Text == "读频" || this.Text == "Read")
                {
                    this.appData = wF.BufForAppData;
                    this.DialogResult = DialogResult.OK;
                }
                else
                {
                    if (language == "Chinese")
                        this.lab_progress.Text = "成功!";
                    else
                        this.lab_progress.Text = "Success!";
                    this.progressBar.Value = 100;
                }
                
            }
            else if (result == WRIFREQ_RESULT.PASSWORD_ERROR)
            {
                if (language == "Chinese")
                    this.lab_progress.Text = "密码错误!";
                else
                    this.lab_progress.Text = "Password is error!";
            }
            else
            {
                if (language == "Chinese")
                    this.lab_progress.Text = "失败!";
                else
                    this.lab_progress.Text = "Failure!";
            }
            // Runs for every outcome: both threads are stopped and the port is closed before Start
            // is re-enabled, so the next Start reopens the port from scratch.
            this.threadWF.Abort();
            this.threadProgress.Abort();
            this.CloseComPort(sP);
            this.pB_btnCancel.Enabled = true;
            this.pB_btnStart.Enabled = true;
            

        }
        // An update that the poller sent before it was stopped can arrive after HandleWFResult has
        // re-enabled Start. It is stale then, and would hide the outcome.
        private void UpdataWFProgress(int value)
        {
            if (!this.pB_btnStart.Enabled)
                this.progressBar.Value = value;
        }
        private void UpdataWFProgressText(string text)
        {
            if (!this.pB_btnStart.Enabled)
                this.lab_progress.Text = text;
        }
        /// <summary>
        /// 是否修改密码的逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cB_ModifyPassword_CheckedChanged(object sender, EventArgs e)
        {
            // Only enables the box; for a write, Task_WriteFreq reads its text and the checked
            // state.
            this.tB_NewPassword.Enabled = this.cB_ModifyPassword.Checked;
        }
        /// <summary>
        /// 控制键盘的输入
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tB_Password_KeyPress(object sender, KeyPressEventArgs e)
        {
            
            // Both password boxes share this handler.
            TextBox buf = (TextBox)sender;
            // Allows character codes 48 to 57 and 65 to 122, plus backspace (8); setting Handled
            // swallows every other key.
            if ((e.KeyChar < 48 || e.KeyChar>57) && (e.KeyChar < 65 || e.KeyChar >122) && (e.KeyChar != 8))
            {
                e.Handled = true;
            }
            else
            { 
                // At six characters only backspace gets through, so typing stops at six even
                // though MaxLength is 7.
                if(buf.Text.Length==6)
                {
                    if(e.KeyChar != 8)
                    {
                        e.Handled=true;
                    }
                    
                }
            }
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
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.pB_btnStart = new System.Windows.Forms.Button();
            this.pB_btnCancel = new System.Windows.Forms.Button();
            this.lab_progress = new System.Windows.Forms.Label();
            this.label_Password = new System.Windows.Forms.Label();
            this.label_NewPassword = new System.Windows.Forms.Label();
            this.tB_Password = new System.Windows.Forms.TextBox();
            this.tB_NewPassword = new System.Windows.Forms.TextBox();
            this.cB_ModifyPassword = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.SystemColors.Control;
            this.progressBar.Location = new System.Drawing.Point(29, 38);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(450, 31);
            this.progressBar.TabIndex = 0;
            // 
            // pB_btnStart
            // 
            this.pB_btnStart.AutoSize = true;
            this.pB_btnStart.Location = new System.Drawing.Point(88, 148);
            this.pB_btnStart.Name = "pB_btnStart";
            this.pB_btnStart.Size = new System.Drawing.Size(89, 27);
            this.pB_btnStart.TabIndex = 1;
            this.pB_btnStart.Text = "开始";
            this.pB_btnStart.UseVisualStyleBackColor = true;
            this.pB_btnStart.Click += new System.EventHandler(this.pB_btnStart_Click);
            // 
            // pB_btnCancel
            // 
            this.pB_btnCancel.AutoSize = true;
            this.pB_btnCancel.Location = new System.Drawing.Point(322, 148);
            this.pB_btnCancel.Name = "pB_btnCancel";
            this.pB_btnCancel.Size = new System.Drawing.Size(89, 27);
            this.pB_btnCancel.TabIndex = 2;
            this.pB_btnCancel.Text = "取消";
            this.pB_btnCancel.UseVisualStyleBackColor = true;
            this.pB_btnCancel.Click += new System.EventHandler(this.pB_btnCancel_Click);
            // 
            // lab_progress
            // 
            this.lab_progress.AutoSize = true;
            this.lab_progress.Location = new System.Drawing.Point(29, 17);
            this.lab_progress.Name = "lab_progress";
            this.lab_progress.Size = new System.Drawing.Size(0, 15);
            this.lab_progress.TabIndex = 3;
            // 
            // label_Password
            // 
            this.label_Password.Location = new System.Drawing.Point(82, 83);
            this.label_Password.Name = "label_Password";
            this.label_Password.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.label_Password.Size = new System.Drawing.Size(100, 23);
            this.label_Password.TabIndex = 4;
            this.label_Password.Text = "密码";
            this.label_Password.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label_NewPassword
            // 
            this.label_NewPassword.Location = new System.Drawing.Point(82, 113);
            this.label_NewPassword.Name = "label_NewPassword";
            this.label_NewPassword.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.label_NewPassword.Size = new System.Drawing.Size(100, 23);
            this.label_NewPassword.TabIndex = 5;
            this.label_NewPassword.Text = "新密码";
            this.label_NewPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tB_Password
            // 
            this.tB_Password.Location = new System.Drawing.Point(188, 81);
            this.tB_Password.MaxLength = 7;
            this.tB_Password.Name = "tB_Password";
            this.tB_Password.PasswordChar = '*';
            this.tB_Password.Size = new System.Drawing.Size(131, 25);
            this.tB_Password.TabIndex = 6;
            this.tB_Password.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tB_Password_KeyPress);
            // 
            // tB_NewPassword
            // 
            this.tB_NewPassword.Location = new System.Drawing.Point(188, 111);
            this.tB_NewPassword.MaxLength = 7;
            this.tB_NewPassword.Name = "tB_NewPassword";
            this.tB_NewPassword.PasswordChar = '*';
            this.tB_NewPassword.Size = new System.Drawing.Size(131, 25);
            this.tB_NewPassword.TabIndex = 7;
            this.tB_NewPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tB_Password_KeyPress);
            // 
            // cB_ModifyPassword
            // 
            this.cB_ModifyPassword.AutoSize = true;
            this.cB_ModifyPassword.Location = new System.Drawing.Point(335, 116);
            this.cB_ModifyPassword.Name = "cB_ModifyPassword";
            this.cB_ModifyPassword.Size = new System.Drawing.Size(18, 17);
            this.cB_ModifyPassword.TabIndex = 8;
            this.cB_ModifyPassword.UseVisualStyleBackColor = true;
            this.cB_ModifyPassword.CheckedChanged += new System.EventHandler(this.cB_ModifyPassword_CheckedChanged);
            // 
            // FormProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(499, 197);
            this.Controls.Add(this.cB_ModifyPassword);
            this.Controls.Add(this.tB_NewPassword);
            this.Controls.Add(this.tB_Password);
            this.Controls.Add(this.label_NewPassword);
            this.Controls.Add(this.label_Password);
            this.Controls.Add(this.lab_progress);
            this.Controls.Add(this.pB_btnCancel);
            this.Controls.Add(this.pB_btnStart);
            this.Controls.Add(this.progressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProgressBar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "进度";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormProgressBar_FormClosing);
            this.Load += new System.EventHandler(this.FormProgressBar_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
