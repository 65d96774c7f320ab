/*
 * Starts the Windows Forms restore tool. Main finds the folder of the running assembly, passes a
 * config file path from there to AppConfig.Change, sets up rendering and runs the restore form
 * until it closes. The two ShowMessage helpers give every message box the same caption.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.SqlClient;



namespace DBRestore
{
    static class Program
    {
        private static string _dbName;
        private static SqlDatabase POSDB;
        private static string userMode;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            string Myfolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string GinAppsConfig = Path.Combine(Myfolder, "GinApps.config");
            // The path is built from the assembly location rather than the working directory, so
            // launching from another folder still finds the file; this runs before the form is
            // constructed.
            AppConfig.Change(GinAppsConfig);
            Application.EnableVisualStyles();
            // Must run before the first window is created, which is why it precedes
            // Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);           
            Application.Run(new frmRestoreBackup());
        }
        #region UTILITY METHODS
        public static void ShowMessage(string message, MessageBoxIcon icon)
        {
            MessageBox.Show(message, "TORDARIX Data Restore", MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Returns the DialogResult so callers can act on the user's choice.
        /// </summary>
        public static DialogResult ShowMessage(string message, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            return MessageBox.Show(message, "TORDARIX Data Restore", buttons, icon);
        }

        public static string GetDatabaseUserMode()
        {
            return null;

        }
        #endregion
    }
}
