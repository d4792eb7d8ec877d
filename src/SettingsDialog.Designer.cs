namespace NorviTo
{
    partial class SettingsDialog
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
            this.comboBoxOrientation = new System.Windows.Forms.ComboBox();
            this.checkBoxAutoAccept = new System.Windows.Forms.CheckBox();
            this.buttonDone = new System.Windows.Forms.Button();
            this.labelAutoAcceptDelay = new System.Windows.Forms.Label();
            this.numericUpDownAutoAcceptDelay = new System.Windows.Forms.NumericUpDown();
            this.labelOrientation = new System.Windows.Forms.Label();
            this.groupBoxAutoAccept = new System.Windows.Forms.GroupBox();
            this.groupBoxSensor = new System.Windows.Forms.GroupBox();
            this.buttonLicensing = new System.Windows.Forms.Button();
            this.checkBoxBinned = new System.Windows.Forms.CheckBox();
            this.groupBoxEnhancement = new System.Windows.Forms.GroupBox();
            this.numericUpDownSharpeningStrength = new System.Windows.Forms.NumericUpDown();
            this.labelSharpeningStrength = new System.Windows.Forms.Label();
            this.numericUpDownSharpeningEffect = new System.Windows.Forms.NumericUpDown();
            this.labelSharpeningEffect = new System.Windows.Forms.Label();
            this.checkBoxSharpening = new System.Windows.Forms.CheckBox();
            this.numericUpDownPostSmoothing = new System.Windows.Forms.NumericUpDown();
            this.labelPostSmoothing = new System.Windows.Forms.Label();
            this.checkBoxPostSmoothing = new System.Windows.Forms.CheckBox();
            this.numericUpDownPreSmoothing = new System.Windows.Forms.NumericUpDown();
            this.labelPreSmoothing = new System.Windows.Forms.Label();
            this.checkBoxPreSmoothing = new System.Windows.Forms.CheckBox();
            this.numericUpDownGammaAmount = new System.Windows.Forms.NumericUpDown();
            this.labelGamma = new System.Windows.Forms.Label();
            this.checkBoxGamma = new System.Windows.Forms.CheckBox();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.buttonAdvanced = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAutoAcceptDelay)).BeginInit();
            this.groupBoxAutoAccept.SuspendLayout();
            this.groupBoxSensor.SuspendLayout();
            this.groupBoxEnhancement.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSharpeningStrength)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSharpeningEffect)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPostSmoothing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPreSmoothing)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaAmount)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxOrientation
            // 
            this.comboBoxOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOrientation.FormattingEnabled = true;
            this.comboBoxOrientation.Items.AddRange(new object[] {
            "Cable Down",
            "Cable Right",
            "Cable Up",
            "Cable Left"});
            this.comboBoxOrientation.Location = new System.Drawing.Point(73, 19);
            this.comboBoxOrientation.Name = "comboBoxOrientation";
            this.comboBoxOrientation.Size = new System.Drawing.Size(109, 21);
            this.comboBoxOrientation.TabIndex = 1;
            this.toolTip.SetToolTip(this.comboBoxOrientation, "X-rays will be rotated to match the specified orientation");
            // 
            // checkBoxAutoAccept
            // 
            this.checkBoxAutoAccept.AutoSize = true;
            this.checkBoxAutoAccept.Location = new System.Drawing.Point(6, 19);
            this.checkBoxAutoAccept.Name = "checkBoxAutoAccept";
            this.checkBoxAutoAccept.Size = new System.Drawing.Size(103, 17);
            this.checkBoxAutoAccept.TabIndex = 0;
            this.checkBoxAutoAccept.Text = "Auto Send X-ray";
            this.toolTip.SetToolTip(this.checkBoxAutoAccept, "Automatically send the captured x-ray after acquisition");
            this.checkBoxAutoAccept.UseVisualStyleBackColor = true;
            this.checkBoxAutoAccept.CheckedChanged += new System.EventHandler(this.checkBoxAutoAccept_CheckedChanged);
            // 
            // buttonDone
            // 
            this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonDone.Location = new System.Drawing.Point(150, 263);
            this.buttonDone.Name = "buttonDone";
            this.buttonDone.Size = new System.Drawing.Size(75, 23);
            this.buttonDone.TabIndex = 3;
            this.buttonDone.Text = "Done";
            this.buttonDone.UseVisualStyleBackColor = true;
            // 
            // labelAutoAcceptDelay
            // 
            this.labelAutoAcceptDelay.AutoSize = true;
            this.labelAutoAcceptDelay.Location = new System.Drawing.Point(21, 44);
            this.labelAutoAcceptDelay.Name = "labelAutoAcceptDelay";
            this.labelAutoAcceptDelay.Size = new System.Drawing.Size(91, 13);
            this.labelAutoAcceptDelay.TabIndex = 1;
            this.labelAutoAcceptDelay.Text = "Send Delay (sec):";
            // 
            // numericUpDownAutoAcceptDelay
            // 
            this.numericUpDownAutoAcceptDelay.Enabled = false;
            this.numericUpDownAutoAcceptDelay.Location = new System.Drawing.Point(117, 42);
            this.numericUpDownAutoAcceptDelay.Maximum = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.numericUpDownAutoAcceptDelay.Name = "numericUpDownAutoAcceptDelay";
            this.numericUpDownAutoAcceptDelay.Size = new System.Drawing.Size(35, 20);
            this.numericUpDownAutoAcceptDelay.TabIndex = 2;
            this.toolTip.SetToolTip(this.numericUpDownAutoAcceptDelay, "Send the captured x-ray after the specified time");
            this.numericUpDownAutoAcceptDelay.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // labelOrientation
            // 
            this.labelOrientation.AutoSize = true;
            this.labelOrientation.Location = new System.Drawing.Point(6, 22);
            this.labelOrientation.Name = "labelOrientation";
            this.labelOrientation.Size = new System.Drawing.Size(61, 13);
            this.labelOrientation.TabIndex = 0;
            this.labelOrientation.Text = "Orientation:";
            // 
            // groupBoxAutoAccept
            // 
            this.groupBoxAutoAccept.Controls.Add(this.checkBoxAutoAccept);
            this.groupBoxAutoAccept.Controls.Add(this.numericUpDownAutoAcceptDelay);
            this.groupBoxAutoAccept.Controls.Add(this.labelAutoAcceptDelay);
            this.groupBoxAutoAccept.Location = new System.Drawing.Point(12, 12);
            this.groupBoxAutoAccept.Name = "groupBoxAutoAccept";
            this.groupBoxAutoAccept.Size = new System.Drawing.Size(190, 82);
            this.groupBoxAutoAccept.TabIndex = 0;
            this.groupBoxAutoAccept.TabStop = false;
            this.groupBoxAutoAccept.Text = "Auto Send";
            // 
            // groupBoxSensor
            // 
            this.groupBoxSensor.Controls.Add(this.buttonAdvanced);
            this.groupBoxSensor.Controls.Add(this.buttonLicensing);
            this.groupBoxSensor.Controls.Add(this.checkBoxBinned);
            this.groupBoxSensor.Controls.Add(this.comboBoxOrientation);
            this.groupBoxSensor.Controls.Add(this.labelOrientation);
            this.groupBoxSensor.Location = new System.Drawing.Point(12, 100);
            this.groupBoxSensor.Name = "groupBoxSensor";
            this.groupBoxSensor.Size = new System.Drawing.Size(190, 121);
            this.groupBoxSensor.TabIndex = 1;
            this.groupBoxSensor.TabStop = false;
            this.groupBoxSensor.Text = "Sensor";
            // 
            // buttonLicensing
            // 
            this.buttonLicensing.Location = new System.Drawing.Point(98, 78);
            this.buttonLicensing.Name = "buttonLicensing";
            this.buttonLicensing.Size = new System.Drawing.Size(75, 23);
            this.buttonLicensing.TabIndex = 4;
            this.buttonLicensing.Text = "Licensing";
            this.toolTip.SetToolTip(this.buttonLicensing, "Click here to check on sensor license status or to license a sensor");
            this.buttonLicensing.UseVisualStyleBackColor = true;
            this.buttonLicensing.Click += new System.EventHandler(this.buttonLicensing_Click);
            // 
            // checkBoxBinned
            // 
            this.checkBoxBinned.AutoSize = true;
            this.checkBoxBinned.Location = new System.Drawing.Point(9, 46);
            this.checkBoxBinned.Name = "checkBoxBinned";
            this.checkBoxBinned.Size = new System.Drawing.Size(99, 17);
            this.checkBoxBinned.TabIndex = 2;
            this.checkBoxBinned.Text = "Binned Capture";
            this.toolTip.SetToolTip(this.checkBoxBinned, "Binned capture results in smaller images");
            this.checkBoxBinned.UseVisualStyleBackColor = true;
            // 
            // groupBoxEnhancement
            // 
            this.groupBoxEnhancement.Controls.Add(this.numericUpDownSharpeningStrength);
            this.groupBoxEnhancement.Controls.Add(this.labelSharpeningStrength);
            this.groupBoxEnhancement.Controls.Add(this.numericUpDownSharpeningEffect);
            this.groupBoxEnhancement.Controls.Add(this.labelSharpeningEffect);
            this.groupBoxEnhancement.Controls.Add(this.checkBoxSharpening);
            this.groupBoxEnhancement.Controls.Add(this.numericUpDownPostSmoothing);
            this.groupBoxEnhancement.Controls.Add(this.labelPostSmoothing);
            this.groupBoxEnhancement.Controls.Add(this.checkBoxPostSmoothing);
            this.groupBoxEnhancement.Controls.Add(this.numericUpDownPreSmoothing);
            this.groupBoxEnhancement.Controls.Add(this.labelPreSmoothing);
            this.groupBoxEnhancement.Controls.Add(this.checkBoxPreSmoothing);
            this.groupBoxEnhancement.Controls.Add(this.numericUpDownGammaAmount);
            this.groupBoxEnhancement.Controls.Add(this.labelGamma);
            this.groupBoxEnhancement.Controls.Add(this.checkBoxGamma);
            this.groupBoxEnhancement.Location = new System.Drawing.Point(208, 12);
            this.groupBoxEnhancement.Name = "groupBoxEnhancement";
            this.groupBoxEnhancement.Size = new System.Drawing.Size(150, 245);
            this.groupBoxEnhancement.TabIndex = 2;
            this.groupBoxEnhancement.TabStop = false;
            this.groupBoxEnhancement.Text = "Enhancement";
            // 
            // numericUpDownSharpeningStrength
            // 
            this.numericUpDownSharpeningStrength.Enabled = false;
            this.numericUpDownSharpeningStrength.Location = new System.Drawing.Point(73, 166);
            this.numericUpDownSharpeningStrength.Maximum = new decimal(new int[] {
            40,
            0,
            0,
            0});
            this.numericUpDownSharpeningStrength.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownSharpeningStrength.Name = "numericUpDownSharpeningStrength";
            this.numericUpDownSharpeningStrength.Size = new System.Drawing.Size(35, 20);
            this.numericUpDownSharpeningStrength.TabIndex = 10;
            this.toolTip.SetToolTip(this.numericUpDownSharpeningStrength, "Set the sharpening strength for newly acquired images");
            this.numericUpDownSharpeningStrength.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            // 
            // labelSharpeningStrength
            // 
            this.labelSharpeningStrength.AutoSize = true;
            this.labelSharpeningStrength.Location = new System.Drawing.Point(21, 168);
            this.labelSharpeningStrength.Name = "labelSharpeningStrength";
            this.labelSharpeningStrength.Size = new System.Drawing.Size(50, 13);
            this.labelSharpeningStrength.TabIndex = 9;
            this.labelSharpeningStrength.Text = "Strength:";
            // 
            // numericUpDownSharpeningEffect
            // 
            this.numericUpDownSharpeningEffect.Enabled = false;
            this.numericUpDownSharpeningEffect.Location = new System.Drawing.Point(73, 140);
            this.numericUpDownSharpeningEffect.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.numericUpDownSharpeningEffect.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownSharpeningEffect.Name = "numericUpDownSharpeningEffect";
            this.numericUpDownSharpeningEffect.Size = new System.Drawing.Size(35, 20);
            this.numericUpDownSharpeningEffect.TabIndex = 8;
            this.toolTip.SetToolTip(this.numericUpDownSharpeningEffect, "Set the sharpening effect for newly acquired images");
            this.numericUpDownSharpeningEffect.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // labelSharpeningEffect
            // 
            this.labelSharpeningEffect.AutoSize = true;
            this.labelSharpeningEffect.Location = new System.Drawing.Point(21, 142);
            this.labelSharpeningEffect.Name = "labelSharpeningEffect";
            this.labelSharpeningEffect.Size = new System.Drawing.Size(38, 13);
            this.labelSharpeningEffect.TabIndex = 7;
            this.labelSharpeningEffect.Text = "Effect:";
            // 
            // checkBoxSharpening
            // 
            this.checkBoxSharpening.AutoSize = true;
            this.checkBoxSharpening.Location = new System.Drawing.Point(6, 117);
            this.checkBoxSharpening.Name = "checkBoxSharpening";
            this.checkBoxSharpening.Size = new System.Drawing.Size(109, 17);
            this.checkBoxSharpening.TabIndex = 6;
            this.checkBoxSharpening.Text = "Apply Sharpening";
            this.toolTip.SetToolTip(this.checkBoxSharpening, "Enable sharpening on newly acquired images");
            this.checkBoxSharpening.UseVisualStyleBackColor = true;
            this.checkBoxSharpening.CheckedChanged += new System.EventHandler(this.checkBoxSharpening_CheckedChanged);
            // 
            // numericUpDownPostSmoothing
            // 
            this.numericUpDownPostSmoothing.Enabled = false;
            this.numericUpDownPostSmoothing.Location = new System.Drawing.Point(73, 215);
            this.numericUpDownPostSmoothing.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.numericUpDownPostSmoothing.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownPostSmoothing.Name = "numericUpDownPostSmoothing";
            this.numericUpDownPostSmoothing.Size = new System.Drawing.Size(35, 20);
            this.numericUpDownPostSmoothing.TabIndex = 13;
            this.toolTip.SetToolTip(this.numericUpDownPostSmoothing, "Set the smoothing strength for newly acquired images");
            this.numericUpDownPostSmoothing.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // labelPostSmoothing
            // 
            this.labelPostSmoothing.AutoSize = true;
            this.labelPostSmoothing.Location = new System.Drawing.Point(21, 217);
            this.labelPostSmoothing.Name = "labelPostSmoothing";
            this.labelPostSmoothing.Size = new System.Drawing.Size(50, 13);
            this.labelPostSmoothing.TabIndex = 12;
            this.labelPostSmoothing.Text = "Strength:";
            // 
            // checkBoxPostSmoothing
            // 
            this.checkBoxPostSmoothing.AutoSize = true;
            this.checkBoxPostSmoothing.Location = new System.Drawing.Point(6, 192);
            this.checkBoxPostSmoothing.Name = "checkBoxPostSmoothing";
            this.checkBoxPostSmoothing.Size = new System.Drawing.Size(129, 17);
            this.checkBoxPostSmoothing.TabIndex = 11;
            this.checkBoxPostSmoothing.Text = "Apply Post Smoothing";
            this.toolTip.SetToolTip(this.checkBoxPostSmoothing, "Enable smoothing on newly acquired images after sharpening");
            this.checkBoxPostSmoothing.UseVisualStyleBackColor = true;
            this.checkBoxPostSmoothing.CheckedChanged += new System.EventHandler(this.checkBoxPostSmoothing_CheckedChanged);
            // 
            // numericUpDownPreSmoothing
            // 
            this.numericUpDownPreSmoothing.Enabled = false;
            this.numericUpDownPreSmoothing.Location = new System.Drawing.Point(73, 91);
            this.numericUpDownPreSmoothing.Maximum = new decimal(new int[] {
            9,
            0,
            0,
            0});
            this.numericUpDownPreSmoothing.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownPreSmoothing.Name = "numericUpDownPreSmoothing";
            this.numericUpDownPreSmoothing.Size = new System.Drawing.Size(35, 20);
            this.numericUpDownPreSmoothing.TabIndex = 5;
            this.toolTip.SetToolTip(this.numericUpDownPreSmoothing, "Set the smoothing strength for newly acquired images");
            this.numericUpDownPreSmoothing.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // labelPreSmoothing
            // 
            this.labelPreSmoothing.AutoSize = true;
            this.labelPreSmoothing.Location = new System.Drawing.Point(21, 93);
            this.labelPreSmoothing.Name = "labelPreSmoothing";
            this.labelPreSmoothing.Size = new System.Drawing.Size(50, 13);
            this.labelPreSmoothing.TabIndex = 4;
            this.labelPreSmoothing.Text = "Strength:";
            // 
            // checkBoxPreSmoothing
            // 
            this.checkBoxPreSmoothing.AutoSize = true;
            this.checkBoxPreSmoothing.Location = new System.Drawing.Point(6, 68);
            this.checkBoxPreSmoothing.Name = "checkBoxPreSmoothing";
            this.checkBoxPreSmoothing.Size = new System.Drawing.Size(134, 17);
            this.checkBoxPreSmoothing.TabIndex = 3;
            this.checkBoxPreSmoothing.Text = "Apply Noise Reduction";
            this.toolTip.SetToolTip(this.checkBoxPreSmoothing, "Enable smoothing on newly acquired images");
            this.checkBoxPreSmoothing.UseVisualStyleBackColor = true;
            this.checkBoxPreSmoothing.CheckedChanged += new System.EventHandler(this.checkBoxPreSmoothing_CheckedChanged);
            // 
            // numericUpDownGammaAmount
            // 
            this.numericUpDownGammaAmount.Enabled = false;
            this.numericUpDownGammaAmount.Location = new System.Drawing.Point(73, 42);
            this.numericUpDownGammaAmount.Maximum = new decimal(new int[] {
            500,
            0,
            0,
            0});
            this.numericUpDownGammaAmount.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericUpDownGammaAmount.Name = "numericUpDownGammaAmount";
            this.numericUpDownGammaAmount.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownGammaAmount.TabIndex = 2;
            this.toolTip.SetToolTip(this.numericUpDownGammaAmount, "Set the gamma value for newly acquired images");
            this.numericUpDownGammaAmount.Value = new decimal(new int[] {
            80,
            0,
            0,
            0});
            // 
            // labelGamma
            // 
            this.labelGamma.AutoSize = true;
            this.labelGamma.Location = new System.Drawing.Point(21, 44);
            this.labelGamma.Name = "labelGamma";
            this.labelGamma.Size = new System.Drawing.Size(46, 13);
            this.labelGamma.TabIndex = 1;
            this.labelGamma.Text = "Gamma:";
            // 
            // checkBoxGamma
            // 
            this.checkBoxGamma.AutoSize = true;
            this.checkBoxGamma.Location = new System.Drawing.Point(6, 19);
            this.checkBoxGamma.Name = "checkBoxGamma";
            this.checkBoxGamma.Size = new System.Drawing.Size(142, 17);
            this.checkBoxGamma.TabIndex = 0;
            this.checkBoxGamma.Text = "Apply Gamma Correction";
            this.toolTip.SetToolTip(this.checkBoxGamma, "Enable gamma correction on newly acquired images");
            this.checkBoxGamma.UseVisualStyleBackColor = true;
            this.checkBoxGamma.CheckedChanged += new System.EventHandler(this.checkBoxGamma_CheckedChanged);
            // 
            // buttonAdvanced
            // 
            this.buttonAdvanced.Location = new System.Drawing.Point(17, 78);
            this.buttonAdvanced.Name = "buttonAdvanced";
            this.buttonAdvanced.Size = new System.Drawing.Size(75, 23);
            this.buttonAdvanced.TabIndex = 3;
            this.buttonAdvanced.Text = "Advanced";
            this.toolTip.SetToolTip(this.buttonAdvanced, "Click here to set avanced sesnor options");
            this.buttonAdvanced.UseVisualStyleBackColor = true;
            this.buttonAdvanced.Click += new System.EventHandler(this.buttonAdvanced_Click);
            // 
            // SettingsDialog
            // 
            this.AcceptButton = this.buttonDone;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(374, 301);
            this.Controls.Add(this.groupBoxEnhancement);
            this.Controls.Add(this.groupBoxSensor);
            this.Controls.Add(this.groupBoxAutoAccept);
            this.Controls.Add(this.buttonDone);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Capture Settings";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SettingsDialog_FormClosed);
            this.Load += new System.EventHandler(this.SettingsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownAutoAcceptDelay)).EndInit();
            this.groupBoxAutoAccept.ResumeLayout(false);
            this.groupBoxAutoAccept.PerformLayout();
            this.groupBoxSensor.ResumeLayout(false);
            this.groupBoxSensor.PerformLayout();
            this.groupBoxEnhancement.ResumeLayout(false);
            this.groupBoxEnhancement.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSharpeningStrength)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSharpeningEffect)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPostSmoothing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownPreSmoothing)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownGammaAmount)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxOrientation;
        private System.Windows.Forms.CheckBox checkBoxAutoAccept;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.Label labelAutoAcceptDelay;
        private System.Windows.Forms.NumericUpDown numericUpDownAutoAcceptDelay;
        private System.Windows.Forms.Label labelOrientation;
        private System.Windows.Forms.GroupBox groupBoxAutoAccept;
        private System.Windows.Forms.GroupBox groupBoxSensor;
        private System.Windows.Forms.CheckBox checkBoxBinned;
        private System.Windows.Forms.Button buttonLicensing;
        private System.Windows.Forms.GroupBox groupBoxEnhancement;
        private System.Windows.Forms.NumericUpDown numericUpDownSharpeningStrength;
        private System.Windows.Forms.Label labelSharpeningStrength;
        private System.Windows.Forms.NumericUpDown numericUpDownSharpeningEffect;
        private System.Windows.Forms.Label labelSharpeningEffect;
        private System.Windows.Forms.CheckBox checkBoxSharpening;
        private System.Windows.Forms.NumericUpDown numericUpDownPostSmoothing;
        private System.Windows.Forms.Label labelPostSmoothing;
        private System.Windows.Forms.CheckBox checkBoxPostSmoothing;
        private System.Windows.Forms.NumericUpDown numericUpDownPreSmoothing;
        private System.Windows.Forms.Label labelPreSmoothing;
        private System.Windows.Forms.CheckBox checkBoxPreSmoothing;
        private System.Windows.Forms.NumericUpDown numericUpDownGammaAmount;
        private System.Windows.Forms.Label labelGamma;
        private System.Windows.Forms.CheckBox checkBoxGamma;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button buttonAdvanced;
    }
}
