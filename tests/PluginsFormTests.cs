/*
 * Drives the main window's plugins dialog through its real controls and menu items, and checks
 * what the user and the shared settings see. WhenModal queues an action on a one-shot timer before
 * a modal window opens, so the action runs inside that window's message loop. OpenDialog and
 * InDialog pair it with a click on the main window's plugins menu item; the queued action closes
 * the window, so the click can return. StartAndLook runs the program's entry point in a separate
 * application domain and passes its results back as domain data. The tests share state through
 * GlobalMemory and SimpleBibleReader.getInstance().
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Simple_Bible_Reader;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The program's windows, driven through their own controls and menu items. They need a
    /// display: the test script runs under xvfb-run.
    /// </summary>
    public class PluginsFormTests
    {
        // Runs Action on the next turn of the message loop that a modal window is running.
        static void WhenModal(Action Action)
        {
            // A Windows Forms timer ticks only on a running message loop, which ShowDialog or the
            // program's own loop supplies after this call.
            Timer Timer = new Timer { Interval = 200 };
            // Stopping and disposing before the action makes it run once, even if the action opens
            // another modal window whose loop would keep ticking.
            Timer.Tick += delegate { Timer.Stop(); Timer.Dispose(); Action(); };
            Timer.Start();
        }

        static PluginsFrm OpenDialog()
        {
            PluginsFrm Dialog = null;
            // The dialog is captured before it is closed so that the caller can compare instances.
            // Closing it inside the tick is what lets PerformClick return.
            WhenModal(() => { Dialog = Application.OpenForms.OfType<PluginsFrm>().Single(); Dialog.Close(); });
            SimpleBibleReader.getInstance().pluginsToolStripMenuItem.PerformClick();
            return Dialog;
        }

        // Runs the program's start in this (new) domain and records what a user would see.
        static void StartAndLook()
        {
            // This is queued before the entry point runs, so it fires on the program's main loop.
            // ExitThread then ends that loop and lets Invoke return.
            WhenModal(() =>
            {
                // Results go into domain data because the test reads them from the other domain
                // with GetData.
                AppDomain.CurrentDomain.SetData("Shown", SimpleBibleReader.getInstance().Visible);
                PluginsFrm First = OpenDialog();
                // This is true only if two openings give back the same PluginsFrm object, rather
                // than a new dialog each time.
                AppDomain.CurrentDomain.SetData("Kept", First != null && First == OpenDialog());
                Application.ExitThread();
            });
            // Invoke blocks for as long as the program runs, which is until the queued action
            // calls ExitThread.
            typeof(SimpleBibleReader).Assembly.EntryPoint.Invoke(null, null);
        }

        [Fact]
        public void Start_OpensTheMainWindowWhosePluginsItemOpensOneKeptDialog()
        {
            // A domain of its own, since closing the program disposes its one main window.
            AppDomain Domain = AppDomain.CreateDomain("Start", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // DoCallBack runs the static StartAndLook in the new domain, which was given this
                // domain's setup so it loads the same assemblies.
                Domain.DoCallBack(StartAndLook);
                Assert.Equal(true, Domain.GetData("Shown"));
                Assert.Equal(true, Domain.GetData("Kept"));
            }
            finally
            {
                // Unloading in finally drops the program's state even when an assertion fails.
                AppDomain.Unload(Domain);
            }
        }

        static T Find<T>(Form Form, string Name) where T : Control
        {
            // Searches all nested controls; Single throws unless exactly one control has the name.
            return (T)Form.Controls.Find(Name, true).Single();
        }

        static void InDialog(Action<PluginsFrm> Action)
        {
            WhenModal(() =>
            {
                // This runs inside the dialog's own modal loop; closing the dialog afterwards lets
                // the click that opened it return.
                PluginsFrm Dialog = Application.OpenForms.OfType<PluginsFrm>().Single();
                Action(Dialog);
                Dialog.Close();
            });
            SimpleBibleReader.getInstance().pluginsToolStripMenuItem.PerformClick();
        }

        [Fact]
        public void EnableBox_SetsTheSettingTheGridAndTheMenuCheck()
        {
            bool[] Seen = new bool[6];
            InDialog(Dialog =>
            {
                CheckBox Box = Find<CheckBox>(Dialog, "cbEnablePlugins");
                DataGridView Grid = Find<DataGridView>(Dialog, "dgvPlugins");
                // Each reading is taken straight after the assignment, so the expected values show
                // the setting, the grid and the menu check all change at once.
                Box.Checked = true;
                Seen[0] = GlobalMemory.getInstance().EnablePlugins;
                Seen[1] = Grid.Enabled;
                Seen[2] = SimpleBibleReader.getInstance().pluginsToolStripMenuItem.Checked;
                Box.Checked = false;
                Seen[3] = GlobalMemory.getInstance().EnablePlugins;
                Seen[4] = Grid.Enabled;
                Seen[5] = SimpleBibleReader.getInstance().pluginsToolStripMenuItem.Checked;
            });
            Assert.Equal(new[] { true, true, true, false, false, false }, Seen);
        }

        [Fact]
        public void Closing_KeepsTheTickedRowsPathsInOrder()
        {
            // The list lives in GlobalMemory for the whole run, so it is reset before the check.
            GlobalMemory.getInstance().PluginsList.Clear();
            GlobalMemory.getInstance().PluginsList.Add("stale.rxp");
            // A dialog opened for the first time shows the stored list, so closing it keeps it.
            using (PluginsFrm Fresh = new PluginsFrm())
            {
                // Fresh is a separate dialog from the one the main window keeps, which the later
                // steps use.
                WhenModal(() => Fresh.Close());
                Fresh.ShowDialog();
            }
            Assert.Equal(new[] { "stale.rxp" }, GlobalMemory.getInstance().PluginsList);
            int RowsAfterDelete = 0;
            InDialog(Dialog =>
            {
                DataGridView Grid = Find<DataGridView>(Dialog, "dgvPlugins");
                ToolStripItemCollection Menu = Grid.ContextMenuStrip.Items;
                // The rows are replaced with a known set: column 0 holds the tick and column 1 the
                // path; one and three start unticked, and two starts ticked.
                Grid.Rows.Clear();
                Grid.Rows.Add(null, "one.rxp");
                Grid.Rows.Add("true", "two.rxp");
                Grid.Rows.Add(null, "three.rxp");
                Grid.Rows.Add(null, "four.rxp");
                Grid.CurrentCell = Grid.Rows[0].Cells[1];
                // The enable item acts on the current row, so one becomes ticked; three is then
                // ticked and deleted.
                Menu["enablePluginToolStripMenuItem"].PerformClick();
                Grid.CurrentCell = Grid.Rows[2].Cells[1];
                Menu["enablePluginToolStripMenuItem"].PerformClick();
                Menu["deletePluginToolStripMenuItem"].PerformClick();
                // The new-row placeholder is neither ticked nor deleted.
                Grid.CurrentCell = Grid.Rows[Grid.Rows.Count - 1].Cells[1];
                Menu["enablePluginToolStripMenuItem"].PerformClick();
                Menu["deletePluginToolStripMenuItem"].PerformClick();
                // Three data rows remain, plus the new-row placeholder, giving 4.
                RowsAfterDelete = Grid.Rows.Count;
            });
            Assert.Equal(4, RowsAfterDelete);
            // On close, the list takes only the ticked rows in grid order, so the unticked four is
            // left out.
            Assert.Equal(new[] { "one.rxp", "two.rxp" }, GlobalMemory.getInstance().PluginsList);
            string[] Reopened = null;
            InDialog(Dialog => Reopened = Find<DataGridView>(Dialog, "dgvPlugins").Rows.Cast<DataGridViewRow>()
                .Where(Row => !Row.IsNewRow).Select(Row => (string)Row.Cells[1].Value).ToArray());
            // The reopened dialog still shows four, since its rows outlive the close, while the
            // stored list holds only the ticked two.
            Assert.Equal(new[] { "one.rxp", "two.rxp", "four.rxp" }, Reopened);
        }

        [Fact]
        public void HelpButton_ShowsTheHelpText()
        {
            string Caption = null, Text = null;
            InDialog(Dialog =>
            {
                // This timer is queued before the button opens its message box, so it fires inside
                // the box's loop, which is nested in the dialog's loop.
                WhenModal(() =>
                {
                    // The message box is the most recently opened form, after the main window and
                    // the dialog.
                    Form Box = Application.OpenForms.Cast<Form>().Last();
                    Caption = Box.Text;
                    // Mono's message box keeps its text in this field.
                    Text = (string)Box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Box);
                    Box.Close();
                });
                Find<Button>(Dialog, "button1").PerformClick();
            });
            Assert.Equal("Plugin Help", Caption);
            Assert.Equal(Localization.MainPage_PluginHelpText, Text);
        }
    }
}
