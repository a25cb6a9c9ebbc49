namespace TerminalManager.Views
{
    partial class InstallationForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.installButton = new System.Windows.Forms.Button();
            this.resetButton = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.TerminalsTab = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.clientidTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.branchcountNumericText = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.apiaddressTextBox = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.apiversionComboBox = new System.Windows.Forms.ComboBox();
            this.label10 = new System.Windows.Forms.Label();
            this.ftpaddressTextBox = new System.Windows.Forms.TextBox();
            this.ftppasswordTextBox = new System.Windows.Forms.TextBox();
            this.ftpusernameTextBox = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.TerminalsTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.branchcountNumericText)).BeginInit();
            this.SuspendLayout();
            // 
            // installButton
            // 
            this.installButton.Location = new System.Drawing.Point(222, 204);
            this.installButton.Name = "installButton";
            this.installButton.Size = new System.Drawing.Size(97, 34);
            this.installButton.TabIndex = 20;
            this.installButton.Text = "Install";
            this.installButton.UseVisualStyleBackColor = true;
            this.installButton.Click += new System.EventHandler(this.installButton_Click);
            // 
            // resetButton
            // 
            this.resetButton.Location = new System.Drawing.Point(119, 204);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(97, 34);
            this.resetButton.TabIndex = 21;
            this.resetButton.Text = "Reset";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(13, 15);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(75, 13);
            this.label6.TabIndex = 22;
            this.label6.Text = "Branch Count:";
            // 
            // TerminalsTab
            // 
            this.TerminalsTab.Controls.Add(this.tabPage1);
            this.TerminalsTab.Location = new System.Drawing.Point(347, 12);
            this.TerminalsTab.Name = "TerminalsTab";
            this.TerminalsTab.SelectedIndex = 0;
            this.TerminalsTab.Size = new System.Drawing.Size(365, 230);
            this.TerminalsTab.TabIndex = 23;
            // 
            // tabPage1
            // 
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(357, 204);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // clientidTextBox
            // 
            this.clientidTextBox.Location = new System.Drawing.Point(121, 39);
            this.clientidTextBox.Name = "clientidTextBox";
            this.clientidTextBox.Size = new System.Drawing.Size(153, 20);
            this.clientidTextBox.TabIndex = 7;
            this.clientidTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NumericTextBox_OnKeyPress);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Client ID:";
            // 
            // branchcountNumericText
            // 
            this.branchcountNumericText.Location = new System.Drawing.Point(121, 12);
            this.branchcountNumericText.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.branchcountNumericText.Name = "branchcountNumericText";
            this.branchcountNumericText.Size = new System.Drawing.Size(120, 20);
            this.branchcountNumericText.TabIndex = 24;
            this.branchcountNumericText.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.branchcountNumericText.ValueChanged += new System.EventHandler(this.branchcountNumericText_ValueChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(13, 69);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(62, 13);
            this.label9.TabIndex = 31;
            this.label9.Text = "API Version";
            // 
            // apiaddressTextBox
            // 
            this.apiaddressTextBox.Location = new System.Drawing.Point(121, 92);
            this.apiaddressTextBox.Name = "apiaddressTextBox";
            this.apiaddressTextBox.Size = new System.Drawing.Size(198, 20);
            this.apiaddressTextBox.TabIndex = 34;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(13, 95);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(102, 13);
            this.label13.TabIndex = 33;
            this.label13.Text = "API Server Address:";
            // 
            // apiversionComboBox
            // 
            this.apiversionComboBox.FormattingEnabled = true;
            this.apiversionComboBox.Items.AddRange(new object[] { "1" });
            this.apiversionComboBox.Location = new System.Drawing.Point(121, 65);
            this.apiversionComboBox.Name = "apiversionComboBox";
            this.apiversionComboBox.Size = new System.Drawing.Size(53, 21);
            this.apiversionComboBox.TabIndex = 22;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(13, 148);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(81, 13);
            this.label10.TabIndex = 36;
            this.label10.Text = "FTP Username:";
            // 
            // ftpaddressTextBox
            // 
            this.ftpaddressTextBox.Location = new System.Drawing.Point(121, 118);
            this.ftpaddressTextBox.Name = "ftpaddressTextBox";
            this.ftpaddressTextBox.Size = new System.Drawing.Size(198, 20);
            this.ftpaddressTextBox.TabIndex = 37;
            // 
            // ftppasswordTextBox
            // 
            this.ftppasswordTextBox.Location = new System.Drawing.Point(121, 170);
            this.ftppasswordTextBox.Name = "ftppasswordTextBox";
            this.ftppasswordTextBox.Size = new System.Drawing.Size(198, 20);
            this.ftppasswordTextBox.TabIndex = 41;
            // 
            // ftpusernameTextBox
            // 
            this.ftpusernameTextBox.Location = new System.Drawing.Point(121, 144);
            this.ftpusernameTextBox.Name = "ftpusernameTextBox";
            this.ftpusernameTextBox.Size = new System.Drawing.Size(198, 20);
            this.ftpusernameTextBox.TabIndex = 39;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(13, 174);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(79, 13);
            this.label12.TabIndex = 38;
            this.label12.Text = "FTP Password:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(13, 122);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(71, 13);
            this.label11.TabIndex = 42;
            this.label11.Text = "FTP Address:";
            // 
            // InstallationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(724, 255);
            this.Controls.Add(this.label11);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.ftpaddressTextBox);
            this.Controls.Add(this.ftppasswordTextBox);
            this.Controls.Add(this.ftpusernameTextBox);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.apiversionComboBox);
            this.Controls.Add(this.apiaddressTextBox);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.branchcountNumericText);
            this.Controls.Add(this.TerminalsTab);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.installButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.clientidTextBox);
            this.MaximumSize = new System.Drawing.Size(740, 294);
            this.MinimumSize = new System.Drawing.Size(740, 294);
            this.Name = "InstallationForm";
            this.Text = "Installation";
            this.TerminalsTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.branchcountNumericText)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button installButton;
        private System.Windows.Forms.Button resetButton;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TabControl TerminalsTab;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox clientidTextBox;
        private System.Windows.Forms.NumericUpDown branchcountNumericText;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox ftpaddressTextBox;
        private System.Windows.Forms.TextBox ftppasswordTextBox;
        private System.Windows.Forms.TextBox ftpusernameTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TabPage tabPage1;
        public System.Windows.Forms.TextBox apiaddressTextBox;
        public System.Windows.Forms.ComboBox apiversionComboBox;
    }
}
