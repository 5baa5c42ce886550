using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RALRALIO.Tests
{
    /// <summary>
    /// Answers the dialogs that a call opens, as a person would: each newly shown window with a
    /// title gets the next step, run on the window's own thread. A step that fails, and a window shown
    /// beyond the steps, close the window at once and fail the call.
    /// </summary>
    static class Dialogs
    {
        public static T Answer<T>(Func<T> run, params Action<Form>[] steps)
        {
            var seen = new HashSet<Form>();
            var failures = new List<Exception>();
            int next = 0;
            using (var timer = new Timer { Interval = 150 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                        if (form.Visible && form.Text != "" && seen.Add(form))
                            try
                            {
                                if (next == steps.Length)
                                    throw new Exception("Shown beyond the steps: " + form.Text);
                                steps[next++](form);
                            }
                            catch (Exception failure)
                            {
                                failures.Add(failure);
                                form.Close();
                            }
                };
                timer.Start();
                var result = run();
                if (failures.Any())
                    throw failures[0];
                if (next != steps.Length)
                    throw new Exception("Only " + next + " of " + steps.Length + " dialogs were shown");
                return result;
            }
        }

        public static void Answer(Action run, params Action<Form>[] steps)
        {
            Answer<object>(() => { run(); return null; }, steps);
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// The message of a MessageBox (Mono's message box form keeps it in a field).
        /// </summary>
        public static string MessageText(Form box)
        {
            return (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
        }

        public static void Click(Form form, string buttonText)
        {
            Descendants(form).OfType<Button>().Single(b => b.Text == buttonText).PerformClick();
        }

        public static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>
        /// The lines that the power stand-ins logged while the action ran.
        /// </summary>
        public static string[] PowerCalls(Action action)
        {
            var log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("RALRALIO_POWER_LOG", log);
            try
            {
                action();
                return File.ReadAllLines(log);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RALRALIO_POWER_LOG", null);
                File.Delete(log);
            }
        }
    }
}
