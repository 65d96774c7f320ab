/*
 * Checks that the main window reads the POSDB connection string from GinApps.config. It points the
 * configuration at that file, opens the dialog by clicking the button, and compares the string the
 * dialog received with the file's own.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

namespace DBRestore.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheMainWindowOpensDropDatabaseOnTheConfiguredServer()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GinApps.config");
            // The file must hold exactly one add element, or Single throws.
            string configured = XDocument.Load(config).Descendants("add").Single().Attribute("connectionString").Value;
            // This must run before the button is clicked, since the click reads ConnectionStrings
            // at that moment.
            AppConfig.Change(config);
            string opened = null;

            using (frmRestoreBackup main = new frmRestoreBackup())
            {
                main.Show();
                DropDatabaseTests.WhileModal(() => ((Button)main.Controls["btnDropDatabase"]).PerformClick(), () =>
                {
                    DropDatabase dialog = Application.OpenForms.OfType<DropDatabase>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    // The dialog keeps the string in a private field, read here by reflection
                    // before the timer closes the dialog.
                    opened = (string)typeof(DropDatabase).GetField("_connectionString", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    dialog.Close();
                });
            }

            Assert.Equal(configured, opened);
        }
    }
}
