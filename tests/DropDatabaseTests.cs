using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SqlServerStandIn;
using Xunit;

// The windows of these tests run modal loops of their own; one test at a time keeps them apart.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DBRestore.Tests
{
    public class DropDatabaseTests : IDisposable
    {
        readonly Server _server = new Server(0, new[] { "Sales", "Stock" });

        public DropDatabaseTests()
        {
            _server.Start();
        }

        public void Dispose()
        {
            _server.Stop();
        }

        // Types the name into a shown dialog and clicks Drop; each message box that opens is
        // answered with the given answer. Returns the number of boxes shown.
        int Drop(DropDatabase dialog, string name, DialogResult answer)
        {
            dialog.Show();
            dialog.Controls["txtDropDB"].Text = name;
            List<Form> boxes = new List<Form>();
            WhileModal(() => ((Button)dialog.Controls["btnDrop"]).PerformClick(), () =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != dialog && f.Visible && !boxes.Contains(f)).ToList())
                {
                    boxes.Add(box);
                    box.DialogResult = answer;
                }
            });
            return boxes.Count;
        }

        // Runs an action that opens modal windows while a timer calls onTick from their loop.
        internal static void WhileModal(Action action, Action onTick)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => onTick();
                timer.Start();
                action();
            }
        }

        string ConnectionString
        {
            get { return "Data Source=127.0.0.1," + _server.Port + ";Initial Catalog=master;User ID=sa;Password=sa"; }
        }

        [Fact]
        public void AConfirmedNameIsDroppedAndTheDialogCloses()
        {
            using (DropDatabase dialog = new DropDatabase(ConnectionString))
            {
                Assert.Equal(2, Drop(dialog, "Sales", DialogResult.Yes)); // the question, then the success
                Assert.False(_server.Holds("Sales"));
                Assert.True(_server.Holds("Stock"));
                Assert.False(dialog.Visible);
            }
        }

        [Fact]
        public void ANameAnsweredNoIsKeptAndTheDialogStaysOpen()
        {
            using (DropDatabase dialog = new DropDatabase(ConnectionString))
            {
                Assert.Equal(1, Drop(dialog, "Sales", DialogResult.No));
                Assert.True(_server.Holds("Sales"));
                Assert.True(dialog.Visible);
            }
        }

        [Fact]
        public void AnEmptyOrUnknownNameDropsNothing()
        {
            using (DropDatabase dialog = new DropDatabase(ConnectionString))
            {
                Assert.Equal(1, Drop(dialog, "", DialogResult.Yes)); // the warning alone
                Assert.Equal(1, Drop(dialog, "Nowhere", DialogResult.Yes)); // "does not exist", no question
                Assert.True(_server.Holds("Sales") && _server.Holds("Stock"));
                Assert.True(dialog.Visible);
            }
        }
    }
}
