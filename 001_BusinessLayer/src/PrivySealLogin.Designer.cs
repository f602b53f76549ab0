namespace BusinessLayer
{
    partial class PrivySealLogin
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
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblMemberNr = new System.Windows.Forms.Label();
            this.txtMemberNr = new System.Windows.Forms.TextBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(12, 15);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Text = "Email";
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(120, 12);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(200, 20);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 45);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(120, 42);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(200, 20);
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // lblMemberNr
            // 
            this.lblMemberNr.AutoSize = true;
            this.lblMemberNr.Location = new System.Drawing.Point(12, 75);
            this.lblMemberNr.Name = "lblMemberNr";
            this.lblMemberNr.Text = "Membership number";
            // 
            // txtMemberNr
            // 
            this.txtMemberNr.Location = new System.Drawing.Point(120, 72);
            this.txtMemberNr.Name = "txtMemberNr";
            this.txtMemberNr.Size = new System.Drawing.Size(200, 20);
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(120, 105);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(100, 25);
            this.btnLogin.Text = "Login";
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(12, 140);
            this.lblStatus.Name = "lblStatus";
            // 
            // PrivySealLogin
            // 
            this.ClientSize = new System.Drawing.Size(340, 170);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblMemberNr);
            this.Controls.Add(this.txtMemberNr);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.lblStatus);
            this.Name = "PrivySealLogin";
            this.Text = "PrivySeal Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal System.Windows.Forms.Label lblEmail;
        internal System.Windows.Forms.TextBox txtEmail;
        internal System.Windows.Forms.Label lblPassword;
        internal System.Windows.Forms.TextBox txtPassword;
        internal System.Windows.Forms.Label lblMemberNr;
        internal System.Windows.Forms.TextBox txtMemberNr;
        internal System.Windows.Forms.Button btnLogin;
        internal System.Windows.Forms.Label lblStatus;
    }
}
