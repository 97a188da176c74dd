using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The programs share one registry, one printer stand-in and the WinForms message loop.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The seed of stubs/seed copied afresh beside the registry folder that tests.runsettings
    /// gives Mono (MONO_REGISTRY_PATH), before the first registry access.
    /// </summary>
    public static class Seed
    {
        public static readonly string home = Path.GetDirectoryName(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"));
        public static readonly string config_xml = Path.Combine(home, "posfornet.xml");
        public static readonly string device_key = @"SOFTWARE\OLEforRetail\ServiceOPOS\FiscalPrinter\";
        public static readonly string seed;

        static Seed()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "seed")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            seed = Path.Combine(root, "stubs", "seed");
            if (Directory.Exists(home))
                Directory.Delete(home, true);
            foreach (string f in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(home, f.Substring(seed.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.WriteAllText(to, File.ReadAllText(f).Replace("@HOME@", home));
            }
            Directory.CreateDirectory(Path.Combine(home, "logs"));
            File.WriteAllText(Path.Combine(home, "logs", "posfornet.log"), "");
        }

        public static void Init() { }

        public static string NewDir(string name)
        {
            string dir = Path.Combine(home, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    public static class Ui
    {
        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(o, args);
        }

        /// <summary>
        /// Runs the message loop until the condition holds; false after the timeout.
        /// </summary>
        public static bool Until(Func<bool> done, int ms = 15000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!done())
            {
                if (sw.ElapsedMilliseconds > ms)
                    return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>
        /// Presses the dialog's button with that text.
        /// </summary>
        public static DialogResult Press(Form f, string text)
        {
            foreach (Button b in All(f).OfType<Button>().Where(b => b.Text.Replace("&", "") == text))
                b.PerformClick();
            return DialogResult.None;
        }

        static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        /// <summary>
        /// The text a message box shows (Mono keeps it in msgbox_text), else the form's title.
        /// </summary>
        public static string TextOf(Form f)
        {
            FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return fi != null ? (string)fi.GetValue(f) : f.Text;
        }
    }

    /// <summary>
    /// Answers every modal dialog that opens, as a user would: the answer gets the dialog and
    /// returns the result to close it with, or None when it pressed a button itself. What each
    /// dialog showed is kept in Seen.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        private readonly HashSet<Form> answered = new HashSet<Form>();

        public Dialogs(Func<Form, DialogResult> answer)
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && !answered.Contains(f)).ToList())
                {
                    answered.Add(f);
                    Seen.Add(Ui.TextOf(f));
                    DialogResult r = answer(f);
                    if (r != DialogResult.None)
                        f.DialogResult = r;
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
