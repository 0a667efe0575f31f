using System.Windows.Forms;
namespace CurrencyX {
    partial class CMainForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private Button m_btnSend;
        private ComboBox m_cmbBase;
        private ComboBox m_cmbTarget;
        private NumericUpDown m_numAmount;
        private Label m_lblValue;
        private Button m_btnChange;
        private Button m_btnExit;
        private ImageList m_imageList;
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMainForm));
            this.m_cmbBase = new System.Windows.Forms.ComboBox();
            this.m_cmbTarget = new System.Windows.Forms.ComboBox();
            this.m_numAmount = new System.Windows.Forms.NumericUpDown();
            this.m_lblValue = new System.Windows.Forms.Label();
            this.m_imageList = new System.Windows.Forms.ImageList(this.components);
            this.m_btnExit = new System.Windows.Forms.Button();
            this.m_btnChange = new System.Windows.Forms.Button();
            this.m_btnSend = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_numAmount)).BeginInit();
            this.SuspendLayout();
            // 
            // m_cmbBase
            // 
            this.m_cmbBase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbBase.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_cmbBase.FormattingEnabled = true;
            this.m_cmbBase.Location = new System.Drawing.Point(13, 13);
            this.m_cmbBase.Name = "m_cmbBase";
            this.m_cmbBase.Size = new System.Drawing.Size(140, 21);
            this.m_cmbBase.TabIndex = 1;
            // 
            // m_cmbTarget
            // 
            this.m_cmbTarget.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cmbTarget.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_cmbTarget.FormattingEnabled = true;
            this.m_cmbTarget.Location = new System.Drawing.Point(13, 41);
            this.m_cmbTarget.Name = "m_cmbTarget";
            this.m_cmbTarget.Size = new System.Drawing.Size(140, 21);
            this.m_cmbTarget.TabIndex = 2;
            // 
            // m_numAmount
            // 
            this.m_numAmount.DecimalPlaces = 1;
            this.m_numAmount.Location = new System.Drawing.Point(14, 74);
            this.m_numAmount.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.m_numAmount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_numAmount.Name = "m_numAmount";
            this.m_numAmount.Size = new System.Drawing.Size(139, 20);
            this.m_numAmount.TabIndex = 3;
            this.m_numAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.m_numAmount.ThousandsSeparator = true;
            this.m_numAmount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // m_lblValue
            // 
            this.m_lblValue.AutoSize = true;
            this.m_lblValue.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.m_lblValue.Location = new System.Drawing.Point(47, 106);
            this.m_lblValue.Name = "m_lblValue";
            this.m_lblValue.Size = new System.Drawing.Size(58, 13);
            this.m_lblValue.TabIndex = 7;
            this.m_lblValue.Text = "-----------------";
            // 
            // m_imageList
            // 
            this.m_imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("m_imageList.ImageStream")));
            this.m_imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.m_imageList.Images.SetKeyName(0, "usd.png");
            this.m_imageList.Images.SetKeyName(1, "eur.png");
            this.m_imageList.Images.SetKeyName(2, "gbp.png");
            this.m_imageList.Images.SetKeyName(3, "aud.png");
            this.m_imageList.Images.SetKeyName(4, "jpy.png");
            this.m_imageList.Images.SetKeyName(5, "chf.png");
            this.m_imageList.Images.SetKeyName(6, "cad.png");
            this.m_imageList.Images.SetKeyName(7, "hkd.png");
            this.m_imageList.Images.SetKeyName(8, "cny.png");
            // 
            // m_btnExit
            // 
            this.m_btnExit.Image = global::CurrencyX.Properties.Resources.exit;
            this.m_btnExit.Location = new System.Drawing.Point(108, 131);
            this.m_btnExit.Name = "m_btnExit";
            this.m_btnExit.Size = new System.Drawing.Size(45, 50);
            this.m_btnExit.TabIndex = 6;
            this.m_btnExit.UseVisualStyleBackColor = true;
            this.m_btnExit.Click += new System.EventHandler(this.m_btnExit_Click);
            // 
            // m_btnChange
            // 
            this.m_btnChange.Image = global::CurrencyX.Properties.Resources.exchange;
            this.m_btnChange.Location = new System.Drawing.Point(12, 131);
            this.m_btnChange.Name = "m_btnChange";
            this.m_btnChange.Size = new System.Drawing.Size(46, 50);
            this.m_btnChange.TabIndex = 4;
            this.m_btnChange.UseVisualStyleBackColor = true;
            this.m_btnChange.Click += new System.EventHandler(this.m_btnChange_Click);
            // 
            // m_btnSend
            // 
            this.m_btnSend.Image = global::CurrencyX.Properties.Resources.ok;
            this.m_btnSend.Location = new System.Drawing.Point(59, 131);
            this.m_btnSend.Name = "m_btnSend";
            this.m_btnSend.Size = new System.Drawing.Size(46, 50);
            this.m_btnSend.TabIndex = 5;
            this.m_btnSend.UseVisualStyleBackColor = true;
            this.m_btnSend.Click += new System.EventHandler(this.m_btnSend_Click);
            // 
            // CMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(159, 182);
            this.Controls.Add(this.m_btnExit);
            this.Controls.Add(this.m_btnChange);
            this.Controls.Add(this.m_lblValue);
            this.Controls.Add(this.m_numAmount);
            this.Controls.Add(this.m_cmbTarget);
            this.Controls.Add(this.m_cmbBase);
            this.Controls.Add(this.m_btnSend);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "CMainForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CurrencyX";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.m_numAmount)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
