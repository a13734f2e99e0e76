using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

// A modal dialog disables every open window, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Designer.Tests
{
    /// <summary>Finds controls and drives menus and modal dialogs the way a user would.</summary>
    internal static class UiHelpers
    {
        private static readonly BlockingCollection<Action> UiWork = StartUiThread();

        /// <summary>
        /// Mono's Windows Forms posts every await's continuation to the thread that made the first
        /// control, so all window work runs on one thread of its own, with awaits resuming through
        /// its message loop as they do in the program.
        /// </summary>
        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        /// <summary>Runs a test that makes controls on the window thread and rethrows what fails there.</summary>
        public static void OnUiThread(Action test)
        {
            ExceptionDispatchInfo? failure = null;
            using var done = new ManualResetEventSlim();
            UiWork.Add(() =>
            {
                try { test(); }
                catch (Exception ex) { failure = ExceptionDispatchInfo.Capture(ex); }
                finally { done.Set(); }
            });
            done.Wait();
            failure?.Throw();
        }

        /// <summary>Pumps the window thread's messages until the condition holds.</summary>
        public static void WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("The condition did not hold within 30 seconds.");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Find<T>(Control root, Func<T, bool>? match = null) where T : Control =>
            FindAll<T>(root).First(c => match == null || match(c));

        public static IEnumerable<T> FindAll<T>(Control root) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T found)
                    yield return found;
                foreach (var nested in FindAll<T>(child))
                    yield return nested;
            }
        }

        public static void ClickMenu(Form form, string menu, string item) =>
            form.MainMenuStrip!.Items.OfType<ToolStripMenuItem>().First(m => m.Text == menu)
                .DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == item).PerformClick();

        /// <summary>
        /// Calls open, which shows a modal dialog of that type, and runs inDialog on the dialog from
        /// inside its modal loop. A failure in inDialog closes the dialog and is thrown here.
        /// </summary>
        public static void DriveDialog<TForm>(Action open, Action<TForm> inDialog) where TForm : Form
        {
            Exception? failure = null;
            using var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (_, _) =>
            {
                var dialog = Application.OpenForms.OfType<TForm>().FirstOrDefault(f => f.Visible && f.Modal);
                if (dialog == null)
                    return;
                timer.Stop();
                try { inDialog(dialog); }
                catch (Exception ex) { failure = ex; dialog.Close(); }
            };
            timer.Start();
            open();
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        public static void ClickButton(Control root, string text)
        {
            Application.DoEvents();
            var button = Find<Button>(root, b => b.Text == text);
            if (!button.Visible || !button.Enabled)
                throw new InvalidOperationException($"The button '{text}' can't be clicked now.");
            button.PerformClick();
        }

        /// <summary>A project folder in the temp directory with one station holding the named controllers.</summary>
        public static string CreateProjectFolder(params string[] controllers)
        {
            string folder = Path.Combine(Path.GetTempPath(), "designer-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string names = string.Join(",", controllers.Select(c => $"\"{c}\""));
            File.WriteAllText(Path.Combine(folder, "project.json"), $"{{\"Stations\":[{{\"Name\":\"Station1\",\"Controllers\":[{names}]}}]}}");
            return folder;
        }
    }
}
