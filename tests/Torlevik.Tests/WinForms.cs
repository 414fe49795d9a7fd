using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using App.Menus;

namespace Torlevik.Tests
{
    static class WinForms
    {
        // Answers the next modal window that opens while the returned timer lives (the next one showing the text
        // `shown`, when given): types the text into its text boxes (when given) and clicks the first button that matches.
        internal static Timer ClickLater(Func<Button, bool> button, string typed = null, string shown = null)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal
                    && (shown == null || f.Text == shown || All(f).Any(c => c.Text == shown)));
                if (dialog == null)
                    return;
                timer.Dispose();
                if (typed != null)
                    foreach (TextBox box in All(dialog).OfType<TextBox>())
                        box.Text = typed;
                All(dialog).OfType<Button>().First(button).PerformClick();
            };
            timer.Start();
            return timer;
        }

        // The control's children, theirs, and so on.
        internal static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        // The main window as the ribbon's items and the notification server reach it (GlobalSettings.ItemHost): its
        // ribbon and its command timer only, without the start-up work and the timers of the whole window.
        internal static StarterMainForm Host(DevComponents.DotNetBar.RibbonControl ribbon)
        {
            StarterMainForm host = (StarterMainForm)FormatterServices.GetUninitializedObject(typeof(StarterMainForm));
            GC.SuppressFinalize(host);
            host.MainRibbon = ribbon;
            host.ActivationTimer = new Timer();
            return host;
        }
    }
}
