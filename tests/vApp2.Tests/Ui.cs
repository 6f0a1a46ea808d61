using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace vApp2.Tests
{
    /// <summary>
    /// Runs window code on one long-lived UI thread (Mono's WinForms wants one), answers the modal
    /// windows that open meanwhile, and reaches the forms' private members.
    /// </summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static Ui()
        {
            var thread = new Thread(() => { foreach (var a in queue.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs action on the UI thread; each modal window that opens is handed to answer, which must close it.
        /// </summary>
        public static void Run(Action action, Action<Form> answer = null)
        {
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                queue.Add(() =>
                {
                    var seen = new HashSet<Form>();
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                            if (f.Modal && f.Visible && seen.Add(f))
                            {
                                if (answer == null) throw new InvalidOperationException("unexpected window " + f.Name);
                                answer(f);
                            }
                    };
                    timer.Start();
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { timer.Dispose(); done.Set(); }
                });
                if (!done.Wait(TimeSpan.FromMinutes(2))) throw new TimeoutException("UI action did not end");
            }
            if (error != null) throw new TargetInvocationException(error);
        }

        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            var flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            var type = o as Type ?? o.GetType();
            return type.GetMethod(name, flags).Invoke(o is Type ? null : o, args);
        }

        /// <summary>Clicks a button of the window by its field name.</summary>
        public static void Click(Form f, string button)
        {
            Get<Button>(f, button).PerformClick();
        }

        /// <summary>The message of an alert or confirmation window, or of a MessageBox (Mono keeps it in msgbox_text).</summary>
        public static string Message(Form f)
        {
            var label = f.GetType().GetField("lblMessage", BindingFlags.Instance | BindingFlags.NonPublic);
            return label != null ? ((Label)label.GetValue(f)).Text : Get<string>(f, "msgbox_text");
        }
    }
}
