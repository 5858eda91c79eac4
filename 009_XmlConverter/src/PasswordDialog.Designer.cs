namespace XmlConverter {
    partial class PasswordDialog {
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordDialog));
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.confirmButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.copyToAllButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.defaultPasswordBox = new System.Windows.Forms.TextBox();
            this.defaultPasswordLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView.Location = new System.Drawing.Point(15, 139);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.Size = new System.Drawing.Size(362, 297);
            this.dataGridView.TabIndex = 2;
            this.dataGridView.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValidated);
            // 
            // confirmButton
            // 
            this.confirmButton.Location = new System.Drawing.Point(302, 442);
            this.confirmButton.Name = "confirmButton";
            this.confirmButton.Size = new System.Drawing.Size(75, 23);
            this.confirmButton.TabIndex = 3;
            this.confirmButton.Text = "Confirmar";
            this.confirmButton.UseVisualStyleBackColor = true;
            this.confirmButton.Click += new System.EventHandler(this.confirmButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(280, 52);
            this.label1.TabIndex = 4;
            this.label1.Text = resources.GetString("label1.Text");
            // 
            // copyToAllButton
            // 
            this.copyToAllButton.Location = new System.Drawing.Point(195, 442);
            this.copyToAllButton.Name = "copyToAllButton";
            this.copyToAllButton.Size = new System.Drawing.Size(101, 23);
            this.copyToAllButton.TabIndex = 3;
            this.copyToAllButton.Text = "Copiar para todos";
            this.copyToAllButton.UseVisualStyleBackColor = true;
            this.copyToAllButton.Click += new System.EventHandler(this.copyToAllButton_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(230, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Senha:";
            // 
            // defaultPasswordBox
            // 
            this.defaultPasswordBox.Location = new System.Drawing.Point(277, 82);
            this.defaultPasswordBox.Name = "defaultPasswordBox";
            this.defaultPasswordBox.Size = new System.Drawing.Size(100, 20);
            this.defaultPasswordBox.TabIndex = 6;
            this.defaultPasswordBox.UseSystemPasswordChar = true;
            this.defaultPasswordBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.defaultPasswordBox_KeyDown);
            this.defaultPasswordBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.defaultPasswordBox_KeyPress);
            this.defaultPasswordBox.Validating += new System.ComponentModel.CancelEventHandler(this.defaultPasswordBox_Validating);
            // 
            // defaultPasswordLabel
            // 
            this.defaultPasswordLabel.AutoSize = true;
            this.defaultPasswordLabel.ForeColor = System.Drawing.Color.Red;
            this.defaultPasswordLabel.Location = new System.Drawing.Point(297, 105);
            this.defaultPasswordLabel.Name = "defaultPasswordLabel";
            this.defaultPasswordLabel.Size = new System.Drawing.Size(80, 13);
            this.defaultPasswordLabel.TabIndex = 7;
            this.defaultPasswordLabel.Text = "Senha inválida.";
            this.defaultPasswordLabel.Visible = false;
            // 
            // PasswordDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 481);
            this.Controls.Add(this.defaultPasswordLabel);
            this.Controls.Add(this.defaultPasswordBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.copyToAllButton);
            this.Controls.Add(this.confirmButton);
            this.Controls.Add(this.dataGridView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PasswordDialog";
            this.Text = "Senha";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.Button confirmButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button copyToAllButton;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox defaultPasswordBox;
        private System.Windows.Forms.Label defaultPasswordLabel;
    }
}
