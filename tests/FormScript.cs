using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs a form under its own message loop (on Xvfb) and plays a script on it: each timer tick first closes any
    /// message box, keeping its text, then tries the current step until it says it is done.
    /// </summary>
    public class FormScript
    {
        private readonly List<Func<bool>> m_Steps = new List<Func<bool>>();
        public List<string> Messages { get; private set; }

        public FormScript()
        {
            Messages = new List<string>();
        }

        /// <summary>A step done once inAction has run on the open form of type T, one tick after it was first seen shown.</summary>
        public FormScript On<T>(Action<T> inAction) where T : Form
        {
            T seen = null;
            m_Steps.Add(() =>
            {
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible);
                if (form == null || form != seen)
                {
                    seen = form;
                    return false;
                }
                inAction(form);
                return true;
            });
            return this;
        }

        /// <summary>A step that clicks a button; a dialog it opens runs while the script goes on.</summary>
        public FormScript Click<T>(string inButtonName) where T : Form
        {
            return On<T>(form => Control<Button>(form, inButtonName).PerformClick());
        }

        public static C Control<C>(Form inForm, string inName) where C : Control
        {
            return (C)inForm.Controls.Find(inName, true).Single();
        }

        public void Run(Func<Form> inCreateMain)
        {
            Exception failure = null;
            int step = 0;
            DateTime limit = DateTime.UtcNow.AddSeconds(60);
            Action tick = () =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                    box.Close();
                }
                if (DateTime.UtcNow > limit)
                {
                    failure = new TimeoutException("script step " + step + " did not finish; messages: " + string.Join(" / ", Messages));
                    foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToArray())
                    {
                        form.Close();
                    }
                    return;
                }
                // The index moves first, so a step that opens a dialog (a nested loop) lets the next steps run.
                if (step < m_Steps.Count)
                {
                    int current = step++;
                    if (!m_Steps[current]())
                    {
                        step = current;
                    }
                }
            };
            Form main = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    main = inCreateMain();
                    Application.Run(main);
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Ticks are posted to the form's thread, so they also run inside the message loop of a modal dialog.
            while (!thread.Join(150))
            {
                try
                {
                    if (main != null && main.IsHandleCreated && !main.IsDisposed)
                    {
                        main.BeginInvoke(tick);
                    }
                }
                catch (InvalidOperationException)
                {
                }
            }
            if (failure != null)
            {
                throw new Exception("form script failed", failure);
            }
        }
    }
}
