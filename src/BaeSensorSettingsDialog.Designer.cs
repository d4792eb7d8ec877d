namespace NorviTo
{
    partial class BaeSensorSettingsDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBoxSensor = new System.Windows.Forms.GroupBox();
            this.labelGain = new System.Windows.Forms.Label();
            this.numericUpDownGain = new System.Windows.Forms.NumericUpDown();
            this.labelIntegrationTime = new System.Windows.Forms.Label();
            this.numericUpDownIntegrationTime = new System.Windows.Forms.NumericUpDown();
            this.labelTriggeringLevel = new System.Windows.Forms.Label();
            this.numericUpDownTriggeringLevel = new System.Windows.Forms.NumericUpDown();
            this.groupBoxCorrection = new System.Windows.Forms.GroupBox();
            this.checkBoxUseCorrectionFiles = new System.Windows.Forms.CheckBox();
            this.labelCorrectionFilesFolder = new System.Windows.Forms.Label();
            this.textBoxCorrectionFilesFolder = new System.Windows.Forms.TextBox();
            this.buttonDone = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxSensor.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIntegrationTime)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTriggeringLevel)).BeginInit();
            this.groupBoxCorrection.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSensor
            // 
            this.groupBoxSensor.Controls.Add(this.labelGain);
            this.groupBoxSensor.Controls.Add(this.numericUpDownGain);
            this.groupBoxSensor.Controls.Add(this.labelIntegrationTime);
            this.groupBoxSensor.Controls.Add(this.numericUpDownIntegrationTime);
            this.groupBoxSensor.Controls.Add(this.labelTriggeringLevel);
            this.groupBoxSensor.Controls.Add(this.numericUpDownTriggeringLevel);
            this.groupBoxSensor.Location = new System.Drawing.Point(12, 12);
            this.groupBoxSensor.Name = "groupBoxSensor";
            this.groupBoxSensor.Size = new System.Drawing.Size(260, 100);
            this.groupBoxSensor.TabIndex = 0;
            this.groupBoxSensor.TabStop = false;
            this.groupBoxSensor.Text = "Sensor";
            // 
            // labelGain
            // 
            this.labelGain.AutoSize = true;
            this.labelGain.Location = new System.Drawing.Point(6, 21);
            this.labelGain.Name = "labelGain";
            this.labelGain.Size = new System.Drawing.Size(32, 13);
            this.labelGain.TabIndex = 0;
            this.labelGain.Text = "Gain:";
            // 
            // numericUpDownGain
            // 
            this.numericUpDownGain.Location = new System.Drawing.Point(140, 19);
            this.numericUpDownGain.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numericUpDownGain.Name = "numericUpDownGain";
            this.numericUpDownGain.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownGain.TabIndex = 1;
            this.toolTip.SetToolTip(this.numericUpDownGain, "Set the sensor gain setting (0 to 6)");
            // 
            // labelIntegrationTime
            // 
            this.labelIntegrationTime.AutoSize = true;
            this.labelIntegrationTime.Location = new System.Drawing.Point(6, 47);
            this.labelIntegrationTime.Name = "labelIntegrationTime";
            this.labelIntegrationTime.Size = new System.Drawing.Size(108, 13);
            this.labelIntegrationTime.TabIndex = 2;
            this.labelIntegrationTime.Text = "Integration Time (ms):";
            // 
            // numericUpDownIntegrationTime
            // 
            this.numericUpDownIntegrationTime.Location = new System.Drawing.Point(140, 45);
            this.numericUpDownIntegrationTime.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numericUpDownIntegrationTime.Name = "numericUpDownIntegrationTime";
            this.numericUpDownIntegrationTime.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownIntegrationTime.TabIndex = 3;
            this.toolTip.SetToolTip(this.numericUpDownIntegrationTime, "Set the sensor integration time in milliseconds");
            // 
            // labelTriggeringLevel
            // 
            this.labelTriggeringLevel.AutoSize = true;
            this.labelTriggeringLevel.Location = new System.Drawing.Point(6, 73);
            this.labelTriggeringLevel.Name = "labelTriggeringLevel";
            this.labelTriggeringLevel.Size = new System.Drawing.Size(87, 13);
            this.labelTriggeringLevel.TabIndex = 4;
            this.labelTriggeringLevel.Text = "Triggering Level:";
            // 
            // numericUpDownTriggeringLevel
            // 
            this.numericUpDownTriggeringLevel.Location = new System.Drawing.Point(140, 71);
            this.numericUpDownTriggeringLevel.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownTriggeringLevel.Name = "numericUpDownTriggeringLevel";
            this.numericUpDownTriggeringLevel.Size = new System.Drawing.Size(56, 20);
            this.numericUpDownTriggeringLevel.TabIndex = 5;
            this.toolTip.SetToolTip(this.numericUpDownTriggeringLevel, "Set the x-ray level at which the sensor triggers");
            // 
            // groupBoxCorrection
            // 
            this.groupBoxCorrection.Controls.Add(this.checkBoxUseCorrectionFiles);
            this.groupBoxCorrection.Controls.Add(this.labelCorrectionFilesFolder);
            this.groupBoxCorrection.Controls.Add(this.textBoxCorrectionFilesFolder);
            this.groupBoxCorrection.Location = new System.Drawing.Point(12, 118);
            this.groupBoxCorrection.Name = "groupBoxCorrection";
            this.groupBoxCorrection.Size = new System.Drawing.Size(260, 72);
            this.groupBoxCorrection.TabIndex = 1;
            this.groupBoxCorrection.TabStop = false;
            this.groupBoxCorrection.Text = "Correction Files";
            // 
            // checkBoxUseCorrectionFiles
            // 
            this.checkBoxUseCorrectionFiles.AutoSize = true;
            this.checkBoxUseCorrectionFiles.Location = new System.Drawing.Point(6, 19);
            this.checkBoxUseCorrectionFiles.Name = "checkBoxUseCorrectionFiles";
            this.checkBoxUseCorrectionFiles.Size = new System.Drawing.Size(121, 17);
            this.checkBoxUseCorrectionFiles.TabIndex = 0;
            this.checkBoxUseCorrectionFiles.Text = "Use Correction Files";
            this.toolTip.SetToolTip(this.checkBoxUseCorrectionFiles, "Load each sensor\'s correction file when the sensor is armed");
            this.checkBoxUseCorrectionFiles.UseVisualStyleBackColor = true;
            this.checkBoxUseCorrectionFiles.CheckedChanged += new System.EventHandler(this.checkBoxUseCorrectionFiles_CheckedChanged);
            // 
            // labelCorrectionFilesFolder
            // 
            this.labelCorrectionFilesFolder.AutoSize = true;
            this.labelCorrectionFilesFolder.Location = new System.Drawing.Point(21, 44);
            this.labelCorrectionFilesFolder.Name = "labelCorrectionFilesFolder";
            this.labelCorrectionFilesFolder.Size = new System.Drawing.Size(39, 13);
            this.labelCorrectionFilesFolder.TabIndex = 1;
            this.labelCorrectionFilesFolder.Text = "Folder:";
            // 
            // textBoxCorrectionFilesFolder
            // 
            this.textBoxCorrectionFilesFolder.Enabled = false;
            this.textBoxCorrectionFilesFolder.Location = new System.Drawing.Point(66, 41);
            this.textBoxCorrectionFilesFolder.Name = "textBoxCorrectionFilesFolder";
            this.textBoxCorrectionFilesFolder.Size = new System.Drawing.Size(182, 20);
            this.textBoxCorrectionFilesFolder.TabIndex = 2;
            this.toolTip.SetToolTip(this.textBoxCorrectionFilesFolder, "The folder that holds one <serial number>.raw correction file per sensor");
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(105, 200);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(75, 23);
            this.buttonDone.TabIndex = 2;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // BaeSensorSettingsDialog
            // 
            this.AcceptButton = this.buttonDone;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(284, 235);
            this.Controls.Add(this.groupBoxCorrection);
            this.Controls.Add(this.groupBoxSensor);
            this.Controls.Add(this.buttonDone);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaeSensorSettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Advanced Sensor Settings";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BaeSensorSettingsDialog_FormClosed);
            this.Load += new System.EventHandler(this.BaeSensorSettingsDialog_Load);
            this.groupBoxSensor.ResumeLayout(false);
            this.groupBoxSensor.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownIntegrationTime)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTriggeringLevel)).EndInit();
            this.groupBoxCorrection.ResumeLayout(false);
            this.groupBoxCorrection.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxSensor;
        private System.Windows.Forms.Label labelGain;
        private System.Windows.Forms.NumericUpDown numericUpDownGain;
        private System.Windows.Forms.Label labelIntegrationTime;
        private System.Windows.Forms.NumericUpDown numericUpDownIntegrationTime;
        private System.Windows.Forms.Label labelTriggeringLevel;
        private System.Windows.Forms.NumericUpDown numericUpDownTriggeringLevel;
        private System.Windows.Forms.GroupBox groupBoxCorrection;
        private System.Windows.Forms.CheckBox checkBoxUseCorrectionFiles;
        private System.Windows.Forms.Label labelCorrectionFilesFolder;
        private System.Windows.Forms.TextBox textBoxCorrectionFilesFolder;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
