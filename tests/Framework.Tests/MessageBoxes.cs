/*
 * Runs the action while a WinForms timer looks every 100 ms for open MessageBoxForm windows,
 * records each one's text and closes it. The Tick only fires while the action pumps messages, as a
 * modal message box does.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Framework.Tests
{
    /// <summary>Answers the message boxes that an action shows (Mono's MessageBoxForm), and gives their texts.</summary>
    public static class MessageBoxes
    {
        public static List<string> Answer(Action action)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // Copies the list first, because closing a form changes Application.OpenForms
                // during the loop.
                foreach (Form form in new List<Form>(EnumerateForms()))
                {
                    if (form.GetType().Name != "MessageBoxForm") continue;
                    texts.Add(Private.Field<string>(form, "msgbox_text"));
                    form.Close();
                }
            };
            timer.Start();
            // The timer is disposed even when the action throws, so it stops closing boxes
            // afterwards.
            try { action(); }
            finally { timer.Dispose(); }
            return texts;
        }

        private static IEnumerable<Form> EnumerateForms()
        {
            foreach (Form form in Application.OpenForms) yield return form;
        }
    }
}
