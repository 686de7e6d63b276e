using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObleDex.Forms;
using Xunit;

// The program keeps its state in statics (FormMain.Instance, Program's language lists).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObleDex.Tests
{
    /// <summary>
    /// Base of the tests that open windows: they are all closed after each test.
    /// </summary>
    public abstract class WindowTests : IDisposable
    {
        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            App.ReleaseProject();
            Application.DoEvents();
        }
    }

    /// <summary>
    /// Opens copies of the sample project the way Program.Main and FormMain do, calls the
    /// program's own event handlers, and answers the modal dialogs they open.
    /// </summary>
    internal static class App
    {
        private static int _copies;

        /// <summary>
        /// Copies stubs/sample into a new folder, the project named <paramref name="name"/> plus a
        /// running number (FormMain holds a mutex per project file name). Returns the project file.
        /// </summary>
        public static string CopySample(string name, bool withVisualization = true, bool withDcp = true)
        {
            name += ++_copies;
            string folder = Path.Combine(Path.GetTempPath(), "obledex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample")))
            {
                string fileName = Path.GetFileName(file);
                if (fileName == "Demo.xml" || fileName == "Demo.dcp" || fileName == "Demo-visualization.xml")
                    fileName = fileName.Replace("Demo", name);
                if ((withVisualization || !fileName.EndsWith("-visualization.xml")) && (withDcp || !fileName.EndsWith(".dcp")))
                    File.Copy(file, Path.Combine(folder, fileName));
            }
            return Path.Combine(folder, name + ".xml");
        }

        /// <summary>
        /// Shows the main window on the project file as Program.Main does.
        /// </summary>
        public static FormMain Open(string projectFile)
        {
            Program.__projectFilePath = projectFile;
            FormMain form = new FormMain(projectFile);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Opens the project again as a new run would, after the last one was left.
        /// </summary>
        public static FormMain Reopen(FormMain form)
        {
            string projectFile = Program.__projectFilePath;
            form.Dispose();
            ReleaseProject();
            return Open(projectFile);
        }

        /// <summary>
        /// Lets go of the mutex by which FormMain marks its project file as open, as the end of
        /// the process would.
        /// </summary>
        public static void ReleaseProject()
        {
            FieldInfo field = typeof(FormMain).GetField("projectMutex", BindingFlags.Static | BindingFlags.NonPublic);
            var mutex = (System.Threading.Mutex)field.GetValue(null);
            if (mutex != null)
            {
                try
                {
                    mutex.ReleaseMutex();
                }
                catch (ApplicationException)
                {
                    // Held by the thread of another test, which has ended.
                }
                mutex.Dispose();
                field.SetValue(null, null);
            }
        }

        /// <summary>
        /// Opens the display or frame of the tree branch (0 displays, 1 frames) from its context
        /// menu and waits until the editor has drawn it.
        /// </summary>
        public static FormDisplay OpenDisplay(FormMain form, int branch, int index)
        {
            TreeView tree = Get<TreeView>(form, "treProject");
            tree.SelectedNode = tree.Nodes[0].Nodes[branch].Nodes[index];
            Call(form, branch == 0 ? "CmnuDisplayOpen_Click" : "CmnuFrameOpen_Click", null, EventArgs.Empty);
            FormDisplay display = form.MdiChildren.Cast<FormDisplay>().First(f => f.Display == tree.SelectedNode.Tag);
            WaitFor(() => display.GetDisplayImage() != null);
            return display;
        }

        /// <summary>
        /// Lets the window messages run until the condition holds, at most ten seconds.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        /// <summary>
        /// Paints the editor again and returns the canvas at display size.
        /// </summary>
        public static System.Drawing.Bitmap Canvas(FormDisplay display)
        {
            display.RefreshPanel();
            Application.DoEvents();
            return (System.Drawing.Bitmap)display.GetDisplayImage();
        }

        public static FormMain OpenSample(string name)
        {
            return Open(CopySample(name));
        }

        /// <summary>
        /// Calls a method of the program, private ones included.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            MethodInfo info = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == method && m.GetParameters().Length == args.Length);
            try
            {
                return info.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        public static T Get<T>(object target, string field)
        {
            Type type = target.GetType();
            while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
                type = type.BaseType;
            return (T)type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        /// <summary>
        /// Runs the action; each modal dialog it opens is handed, in order, to the next answer,
        /// which fills it in and closes it. Returns the dialogs that were shown.
        /// </summary>
        public static List<Form> WithDialogs(Action action, params Action<Form>[] answers)
        {
            var shown = new List<Form>();
            var queue = new Queue<Action<Form>>(answers);
            Exception failure = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !shown.Contains(f));
                if (dialog != null && queue.Count > 0 && failure == null)
                {
                    shown.Add(dialog);
                    try
                    {
                        queue.Dequeue()(dialog);
                    }
                    catch (Exception ex)
                    {
                        // A failed answer closes the dialogs, so the test fails instead of waiting.
                        failure = ex;
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                            open.DialogResult = DialogResult.Cancel;
                    }
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
            }
            if (failure != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            Assert.Empty(queue);
            return shown;
        }

        /// <summary>
        /// Closes a dialog (a message box included) with the given result.
        /// </summary>
        public static Action<Form> Answer(DialogResult result)
        {
            return dialog => dialog.DialogResult = result;
        }

        /// <summary>
        /// A control of the form or of its children, by name.
        /// </summary>
        public static T Control<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).First();
        }

        public static IEnumerable<T> Controls<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    yield return (T)c;
                foreach (T inner in Controls<T>(c))
                    yield return inner;
            }
        }

        /// <summary>
        /// Whether the bytes hold the part anywhere.
        /// </summary>
        public static bool Contains(byte[] data, params byte[] part)
        {
            for (int i = 0; i + part.Length <= data.Length; i++)
                if (part.SequenceEqual(data.Skip(i).Take(part.Length)))
                    return true;
            return false;
        }

        /// <summary>
        /// A branch of the project tree: 0 displays, 1 frames, 2 libraries.
        /// </summary>
        public static TreeNode Branch(FormMain form, int index)
        {
            return Get<TreeView>(form, "treProject").Nodes[0].Nodes[index];
        }

        public static List<string> Notifications(FormMain form)
        {
            return Get<ListView>(form, "lsvNotifications").Items.Cast<ListViewItem>().Select(i => i.Text).ToList();
        }
    }
}
