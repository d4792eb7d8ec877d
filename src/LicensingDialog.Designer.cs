namespace NorviTo
{
    partial class LicensingDialog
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
            this.labelSerialNumberCaption = new System.Windows.Forms.Label();
            this.labelSerialNumber = new System.Windows.Forms.Label();
            this.labelLicenseStateCaption = new System.Windows.Forms.Label();
            this.labelLicenseState = new System.Windows.Forms.Label();
            this.labelLicenseKey = new System.Windows.Forms.Label();
            this.textBoxLicenseKey = new System.Windows.Forms.TextBox();
            this.buttonApply = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.buttonDone = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxSensor.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxSensor
            // 
            this.groupBoxSensor.Controls.Add(this.labelSerialNumberCaption);
            this.groupBoxSensor.Controls.Add(this.labelSerialNumber);
            this.groupBoxSensor.Controls.Add(this.labelLicenseStateCaption);
            this.groupBoxSensor.Controls.Add(this.labelLicenseState);
            this.groupBoxSensor.Location = new System.Drawing.Point(12, 12);
            this.groupBoxSensor.Name = "groupBoxSensor";
            this.groupBoxSensor.Size = new System.Drawing.Size(336, 68);
            this.groupBoxSensor.TabIndex = 0;
            this.groupBoxSensor.TabStop = false;
            this.groupBoxSensor.Text = "Sensor";
            // 
            // labelSerialNumberCaption
            // 
            this.labelSerialNumberCaption.AutoSize = true;
            this.labelSerialNumberCaption.Location = new System.Drawing.Point(6, 21);
            this.labelSerialNumberCaption.Name = "labelSerialNumberCaption";
            this.labelSerialNumberCaption.Size = new System.Drawing.Size(76, 13);
            this.labelSerialNumberCaption.TabIndex = 0;
            this.labelSerialNumberCaption.Text = "Serial Number:";
            // 
            // labelSerialNumber
            // 
            this.labelSerialNumber.AutoSize = true;
            this.labelSerialNumber.Location = new System.Drawing.Point(100, 21);
            this.labelSerialNumber.Name = "labelSerialNumber";
            this.labelSerialNumber.Size = new System.Drawing.Size(10, 13);
            this.labelSerialNumber.TabIndex = 1;
            this.labelSerialNumber.Text = "-";
            // 
            // labelLicenseStateCaption
            // 
            this.labelLicenseStateCaption.AutoSize = true;
            this.labelLicenseStateCaption.Location = new System.Drawing.Point(6, 44);
            this.labelLicenseStateCaption.Name = "labelLicenseStateCaption";
            this.labelLicenseStateCaption.Size = new System.Drawing.Size(47, 13);
            this.labelLicenseStateCaption.TabIndex = 2;
            this.labelLicenseStateCaption.Text = "License:";
            // 
            // labelLicenseState
            // 
            this.labelLicenseState.AutoSize = true;
            this.labelLicenseState.Location = new System.Drawing.Point(100, 44);
            this.labelLicenseState.Name = "labelLicenseState";
            this.labelLicenseState.Size = new System.Drawing.Size(10, 13);
            this.labelLicenseState.TabIndex = 3;
            this.labelLicenseState.Text = "-";
            // 
            // labelLicenseKey
            // 
            this.labelLicenseKey.AutoSize = true;
            this.labelLicenseKey.Location = new System.Drawing.Point(12, 92);
            this.labelLicenseKey.Name = "labelLicenseKey";
            this.labelLicenseKey.Size = new System.Drawing.Size(68, 13);
            this.labelLicenseKey.TabIndex = 1;
            this.labelLicenseKey.Text = "License Key:";
            // 
            // textBoxLicenseKey
            // 
            this.textBoxLicenseKey.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.textBoxLicenseKey.Enabled = false;
            this.textBoxLicenseKey.Location = new System.Drawing.Point(12, 110);
            this.textBoxLicenseKey.Name = "textBoxLicenseKey";
            this.textBoxLicenseKey.Size = new System.Drawing.Size(255, 20);
            this.textBoxLicenseKey.TabIndex = 2;
            this.toolTip.SetToolTip(this.textBoxLicenseKey, "Enter the 32 digit hexadecimal license key for the sensor");
            // 
            // buttonApply
            // 
            this.buttonApply.Enabled = false;
            this.buttonApply.Location = new System.Drawing.Point(273, 108);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 3;
            this.buttonApply.Text = "Apply";
            this.toolTip.SetToolTip(this.buttonApply, "Write the license key to the sensor");
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 140);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(336, 26);
            this.labelStatus.TabIndex = 4;
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(143, 172);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(75, 23);
            this.buttonDone.TabIndex = 5;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // LicensingDialog
            // 
            this.AcceptButton = this.buttonDone;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(360, 207);
            this.Controls.Add(this.buttonDone);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.textBoxLicenseKey);
            this.Controls.Add(this.labelLicenseKey);
            this.Controls.Add(this.groupBoxSensor);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicensingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sensor Licensing";
            this.Load += new System.EventHandler(this.LicensingDialog_Load);
            this.groupBoxSensor.ResumeLayout(false);
            this.groupBoxSensor.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxSensor;
        private System.Windows.Forms.Label labelSerialNumberCaption;
        private System.Windows.Forms.Label labelSerialNumber;
        private System.Windows.Forms.Label labelLicenseStateCaption;
        private System.Windows.Forms.Label labelLicenseState;
        private System.Windows.Forms.Label labelLicenseKey;
        private System.Windows.Forms.TextBox textBoxLicenseKey;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
