/*
 * Shows a login form where the user enters a public key and a password. On OK, the password is
 * compared with three values derived from the key, and only the first level closes the form with
 * LoginOK set to true. Every outcome is reported through iResult, which the caller can read after
 * the form closes. If the application already holds a public key, the key field is filled in and
 * hidden, so only the password is typed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime;
using FirmwareTool;

namespace FirmwareTool.BIOS
{
	/// <summary>
	/// Login dialog checking a password against a public key.
	/// </summary>
	public class BIOSLogin : Form
	{
        private System.ComponentModel.IContainer components = null;
		private Button button_cancel;
        private Button button_ok;
        private Label label_pk;
        private Label label_pwd;
        private TextBox textBox_pk;
        private TextBox textBox_pwd;

        public int iResult { get; set; }
        public bool LoginOK { get; set; }

		public BIOSLogin()
		{
            InitializeComponent();
            // -1 means the application holds no public key, so both fields stay visible and the
            // user must type the key.
            if (FormFirmwareTool.MyApp.iRetrievePublicKey != -1)
            {
                label_pk.Hide();
                textBox_pk.Hide();

                textBox_pk.Text = FormFirmwareTool.MyApp.iRetrievePublicKey.ToString();
            }

            // 0 is also the value Cancel leaves, so a caller cannot tell a cancel apart from a
            // form that was never confirmed.
            iResult = 0;
        }

        /// <summary>
        /// Own implementation of the mod operator
        /// to garantee that numbers will always be
        /// positive, independent of algorithm used in
        /// FW.
        /// </summary>
        /// <param name="a">Numerator.</param>
        /// <param name="b">Denominator.</param>
        static int MathMod(int a, int b)
        {
            // Adding a to |a*b| keeps the sum non-negative while leaving it congruent to a modulo
            // b, assuming b is positive. For example, a=-3 and b=10 gives 30-3=27, and 27%10=7,
            // where C# -3%10 would be -3. The long multiply keeps a*b from overflowing int.
            return (int)((Math.Abs((long)a * b) + a) % b);
        }

        /// <summary>
        /// Checks password input.
        /// Output -1 if the public key is empty, -2 if the password is empty.
        /// Output -3 / -4 if the public key / password is not a number.
        /// Output 1 if correct password for developer level.
        /// Output -5 / -6 if the password is valid for a lower level.
        /// Output -7 if wrong password.
        /// </summary>
        private bool CheckPasswords()
        {
            String sPK = textBox_pk.Text;
            String sPwd = textBox_pwd.Text;

            // -1
            if ((sPK == null) || (sPK == ""))
            {
                LoginOK = false;
                iResult = -1;
                return false;
            }

            // -2
            if ((sPwd == null) || (sPwd == ""))
            {
                LoginOK = false;
                iResult = -2;
                return false;
            }

            // Both -1 values are overwritten by TryParse before use.
            long public_key = -1;
            long password   = -1;

            if (!Int64.TryParse(sPK, out public_key))
            {
                LoginOK = false;
                iResult = -3;
                return false;
            }

            if (!Int64.TryParse(sPwd, out password))
            {
                LoginOK = false;
                iResult = -4;
                return false;
            }

            // Ready for computation of correct password
            // %10000 to maximum use of last 4 digits
            //         since password allways is a positive int.
            int developer_kernel     = (int)public_key;

            // Each level XORs the key with its own constant and reduces the result through MathMod
            // to the range 0..9999. Because of this, an entered password above 9999 can never
            // match any level.
            int developer_password      = MathMod(38231 ^ developer_kernel, 10000);
            int adjustment_password     = MathMod(84531 ^ developer_kernel, 10000);
            int third_level_password    = MathMod(97453 ^ developer_kernel, 10000);

            // The levels are checked in order. If two derived values are equal, the developer
            // level wins.
            if (password == developer_password)
            {
                LoginOK = true;
                iResult = 1;
                return true;
            }
            
            // The lower levels are recognised but still rejected here. They only change which
            // error message is shown.
            if (password == adjustment_password)
            {
                //set BIOS Level To ADJUSTMENT - ID = 2
                LoginOK = false;
                iResult = -5;
                return false;
            }

            if (password == third_level_password)
            {
                //set BIOS Level To SERVICE - ID = 3
                LoginOK = false;
                iResult = -6;
                return false;
            }

            LoginOK = false;
            iResult = -7;
            return false;
        }

        private void button_ok_Click(object sender, EventArgs e)
        {
            // The bool result is ignored, because the outcome is read back from LoginOK and
            // iResult.
            CheckPasswords();

            if (LoginOK)
            {
                Close();
            }
            else
            {
                String sErrorMessage = "";
                // Each failure code CheckPasswords can set has a case here, so the message is
                // never left empty.
                switch (iResult)
                {
                    case -1:
                    case -3:
                    {
                        sErrorMessage = "No Valid Input in Public Key Field";
                        break;
                    }

                    case -2:
                    case -4:
                    {
                        sErrorMessage = "No Valid Input in Password Field";
                        break;
                    }

                    case -5:
                    case -6:
                    {
                        sErrorMessage = "Password allowed, but to low for this level";
                        break;
                    }

                    case -7:
                    {
                        sErrorMessage = "Password Incorrect";
                        break;
                    }
                }

                // The form stays open after the error, so the user can correct the input and press
                // OK again.
                MessageBox.Show(sErrorMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            // Cancel does not touch LoginOK, so it keeps whatever value it already had.
            iResult = 0;
            Close();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_ok = new System.Windows.Forms.Button();
            this.label_pk = new System.Windows.Forms.Label();
            this.label_pwd = new System.Windows.Forms.Label();
            this.textBox_pk = new System.Windows.Forms.TextBox();
            this.textBox_pwd = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // button_cancel
            // 
            this.button_cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.button_cancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.button_cancel.Location = new System.Drawing.Point(298, 40);
            this.button_cancel.Margin = new System.Windows.Forms.Padding(4);
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.Size = new System.Drawing.Size(100, 28);
            this.button_cancel.TabIndex = 3;
            this.button_cancel.Text = "Cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.UseWaitCursor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // button_ok
            // 
            this.button_ok.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.button_ok.Location = new System.Drawing.Point(298, 76);
            this.button_ok.Margin = new System.Windows.Forms.Padding(4);
            this.button_ok.Name = "button_ok";
            this.button_ok.Size = new System.Drawing.Size(100, 28);
            this.button_ok.TabIndex = 2;
            this.button_ok.Text = "OK";
            this.button_ok.UseVisualStyleBackColor = true;
            this.button_ok.Click += new System.EventHandler(this.button_ok_Click);
            // 
            // label_pk
            // 
            this.label_pk.AutoSize = true;
            this.label_pk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.label_pk.Location = new System.Drawing.Point(33, 49);
            this.label_pk.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_pk.Name = "label_pk";
            this.label_pk.Size = new System.Drawing.Size(77, 16);
            this.label_pk.TabIndex = 2;
            this.label_pk.Text = "Public Key :";
            // 
            // label_pwd
            // 
            this.label_pwd.AutoSize = true;
            this.label_pwd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.label_pwd.Location = new System.Drawing.Point(33, 82);
            this.label_pwd.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label_pwd.Name = "label_pwd";
            this.label_pwd.Size = new System.Drawing.Size(74, 16);
            this.label_pwd.TabIndex = 3;
            this.label_pwd.Text = "Password :";
            // 
            // textBox_pk
            // 
            this.textBox_pk.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.textBox_pk.Location = new System.Drawing.Point(148, 47);
            this.textBox_pk.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_pk.MaxLength = 8;
            this.textBox_pk.Name = "textBox_pk";
            this.textBox_pk.PasswordChar = '*';
            this.textBox_pk.Size = new System.Drawing.Size(101, 22);
            this.textBox_pk.TabIndex = 0;
            // 
            // textBox_pwd
            // 
            this.textBox_pwd.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.textBox_pwd.Location = new System.Drawing.Point(148, 79);
            this.textBox_pwd.Margin = new System.Windows.Forms.Padding(4);
            this.textBox_pwd.MaxLength = 8;
            this.textBox_pwd.Name = "textBox_pwd";
            this.textBox_pwd.PasswordChar = '*';
            this.textBox_pwd.Size = new System.Drawing.Size(101, 22);
            this.textBox_pwd.TabIndex = 1;
            // 
            // BIOSLogin
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(427, 145);
            this.ControlBox = false;
            this.Controls.Add(this.textBox_pwd);
            this.Controls.Add(this.textBox_pk);
            this.Controls.Add(this.label_pwd);
            this.Controls.Add(this.label_pk);
            this.Controls.Add(this.button_ok);
            this.Controls.Add(this.button_cancel);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "BIOSLogin";
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
