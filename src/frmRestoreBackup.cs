/*
 * Main window with one button. Clicking it reads the POSDB connection string from the
 * application's configuration and shows the Drop Database dialog for that server, modal over this
 * window.
 */
using System;
using System.Configuration;
using System.Windows.Forms;

namespace DBRestore
{
    /// <summary>
    /// Main window of the tool; it opens the Drop Database dialog against the server whose
    /// connection string GinApps.config holds.
    /// </summary>
    public class frmRestoreBackup : Form
    {
        private DevExpress.XtraEditors.SimpleButton btnDropDatabase;
        private System.ComponentModel.IContainer components = null;

        public frmRestoreBackup()
        {
            InitializeComponent();
        }

        private void btnDropDatabase_Click(object sender, EventArgs e)
        {
            // ConnectionStrings gives null for a name it lacks, so a configuration without a POSDB
            // entry throws here before any dialog opens.
            string connectionString = ConfigurationManager.ConnectionStrings["POSDB"].ConnectionString;
            // A form shown with ShowDialog is not disposed when it closes, so the using block
            // releases it once the dialog returns.
            using (DropDatabase dropDatabase = new DropDatabase(connectionString))
            {
                dropDatabase.ShowDialog(this);
            }
        }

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
            this.btnDropDatabase = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            this.btnDropDatabase.Location = new System.Drawing.Point(12, 12);
            this.btnDropDatabase.Name = "btnDropDatabase";
            this.btnDropDatabase.Size = new System.Drawing.Size(150, 32);
            this.btnDropDatabase.TabIndex = 0;
            this.btnDropDatabase.Text = "Drop Database...";
            this.btnDropDatabase.Click += new System.EventHandler(this.btnDropDatabase_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(274, 56);
            this.Controls.Add(this.btnDropDatabase);
            this.MaximizeBox = false;
            this.Name = "frmRestoreBackup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TORDARIX Data Restore";
            this.ResumeLayout(false);

        }
    }
}
