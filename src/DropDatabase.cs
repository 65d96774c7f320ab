/*
 * Lets the user drop a SQL Server database by name, using the connection string passed to the
 * constructor. Clicking Drop checks that a name was entered, then asks IsDatabaseExists to look
 * the name up in sys.databases, and then asks for a Yes/No confirmation. Only after that does it
 * open a new connection and run DROP DATABASE. Each step that fails shows a message and returns,
 * which leaves the form open, and a successful drop closes the form.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace DBRestore
{
    public class DropDatabase : Form
    {
        /// <summary>
        /// Kept for the form's lifetime; each query opens and disposes its own connection from this
        /// string rather than holding one open.
        /// </summary>
        private string _connectionString;
        private DevExpress.XtraEditors.TextEdit txtDropDB;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.SimpleButton btnDrop;
        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private System.ComponentModel.IContainer components = null;

        public DropDatabase(string connectionString)
        {
            InitializeComponent();

            _connectionString = connectionString;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnDrop_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(txtDropDB.Text))
            {
                Program.ShowMessage("Please enter the name of the database to drop.", MessageBoxIcon.Exclamation);
                return;
            }
            // A null result means the lookup itself failed and its error was already shown, so the
            // handler returns without a second message instead of reporting the database as
            // missing.
            bool? exists = this.IsDatabaseExists();
            if (exists == null)
                return;
            if (exists == false)
            {
                Program.ShowMessage(string.Format("Specified database '{0}' does not exist.", txtDropDB.Text), MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult response = Program.ShowMessage(string.Format("Database once dropped cannot be recovered. Are you sure you want to proceed to drop '{0}'?", txtDropDB.Text),
                                            MessageBoxIcon.Question,
                                            MessageBoxButtons.YesNo);
            // Only an explicit No stops here; any other answer goes on to the drop.
            if (response == DialogResult.No)
                return;

            using (SqlConnection conn = new SqlConnection(_connectionString))
            {
                try
                {
                    conn.Open();
                    // DROP DATABASE takes the name as an identifier, not a parameter, so the name
                    // is bracket-quoted with each closing bracket doubled. For example, input "
                    // my]db " becomes DROP DATABASE [my]]db]. Trimming matches the name used by
                    // the lookup in IsDatabaseExists.
                    string sql = "DROP DATABASE [" + txtDropDB.Text.Trim().Replace("]", "]]") + "]";
                    SqlCommand cmd = new SqlCommand(sql, conn);
                    cmd.ExecuteNonQuery();
                    Program.ShowMessage("Database dropped successfully.", MessageBoxIcon.Asterisk);
                    this.Close();
                }
                catch (Exception ex)
                {
                    // Any exception type lands here, not only SqlException, and the form stays
                    // open so the user can correct the name or cancel.
                    Program.ShowMessage(string.Format("Error while attempting to drop database.\n\nError:\n{0}", ex.Message), MessageBoxIcon.Error);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Looks up the trimmed name in sys.databases as a parameter. Any SqlException, including
        /// failure to connect, is shown and yields null, so the caller stops without calling the
        /// database missing.
        /// </summary>
        private bool? IsDatabaseExists()
        {
            DataSet myDataSet = null;
            bool result = false;
            using (SqlConnection myConn = new SqlConnection(_connectionString))
            {
                try
                {
                    myConn.Open();
                    myDataSet = new DataSet();
                    string sql = "SELECT name, database_id, create_date FROM sys.databases where name = @name";

                    SqlCommand myCommand = new SqlCommand(sql, myConn);
                    myCommand.Parameters.AddWithValue("@name", txtDropDB.Text.Trim());
                    SqlDataAdapter myADO = new SqlDataAdapter(myCommand);
                    myADO.Fill(myDataSet);
                    // Any matching row counts as existing; an empty result leaves result false.
                    if (myDataSet.Tables[0].Rows.Count > 0)
                    {
                        result = true;
                    }
                    return result;
                }
                catch (SqlException ex)
                {
                    Program.ShowMessage(string.Format("Error while attempting to drop database.\n\nError:\n{0}", ex.Message), MessageBoxIcon.Error);
                    return null;
                }
                finally
                {
                    myConn.Close();
                }
            }
        }

        /// <summary>
        /// Disposes the designer component container, if one was created, before the base form
        /// disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, places them, and wires the Drop and Cancel clicks to their
        /// handlers; the name box has tab index 0, so it comes first in tab order.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtDropDB = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.btnDrop = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.txtDropDB.Properties)).BeginInit();
            this.SuspendLayout();
            this.txtDropDB.Location = new System.Drawing.Point(12, 31);
            this.txtDropDB.Name = "txtDropDB";
            this.txtDropDB.Size = new System.Drawing.Size(244, 20);
            this.txtDropDB.TabIndex = 0;
            this.labelControl1.Location = new System.Drawing.Point(12, 12);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(244, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Enter the name of the database you want to drop:";
            this.btnDrop.Location = new System.Drawing.Point(50, 69);
            this.btnDrop.Name = "btnDrop";
            this.btnDrop.Size = new System.Drawing.Size(100, 32);
            this.btnDrop.TabIndex = 1;
            this.btnDrop.Text = "Drop";
            this.btnDrop.Click += new System.EventHandler(this.btnDrop_Click);
            this.btnCancel.Location = new System.Drawing.Point(156, 69);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 32);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(274, 126);
            this.Controls.Add(this.btnDrop);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.txtDropDB);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DropDatabase";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Drop Database";
            ((System.ComponentModel.ISupportInitialize)(this.txtDropDB.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
