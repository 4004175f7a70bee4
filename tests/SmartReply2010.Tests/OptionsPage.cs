using System;
using System.Linq;
using System.Windows.Forms;
using OutlookStandIn;
using SmartReply2010_shared;

namespace SmartReply2010.Tests
{
    // The SmartReply page in the host's Options dialog, used as a user uses it: rows selected,
    // buttons pressed, and the MessageBox or Form1 that a button opens answered.
    public class OptionsPage : IDisposable
    {
        public readonly OptionsDialog Dialog;
        public readonly SmartReply2010PropertyPage Page;

        public OptionsPage(Host host)
        {
            Dialog = new OptionsDialog(host.Outlook);
            // The dialog is shown and events are pumped so the page's load handlers fill the list
            // before it is read.
            Dialog.Show();
            System.Windows.Forms.Application.DoEvents();
            // Single fails if the page was added zero times or more than once.
            Page = Dialog.Pages.OfType<SmartReply2010PropertyPage>().Single();
        }

        public T Find<T>(string name) where T : Control
        {
            // The search covers nested controls, and Single throws when the name is missing or
            // repeated.
            return (T)Page.Controls.Find(name, true).Single();
        }

        public ListView List
        {
            get { return Find<ListView>("listView1"); }
        }

        // Each row: Account Name, Type, Display Name, E-mail Address, Send Using.
        public string[][] Rows
        {
            get { return List.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray(); }
        }

        public string[] Types
        {
            get { return Rows.Select(r => r[1]).ToArray(); }
        }

        public void Select(int row)
        {
            // Both focus and selection are set. DoEvents then runs the selection handlers that
            // fill the labels and set the buttons.
            List.Items[row].Focused = true;
            List.Items[row].Selected = true;
            System.Windows.Forms.Application.DoEvents();
        }

        // A button of the page, or else of the dialog.
        public Button Button(string name)
        {
            // The page is searched first. Apply and OK exist only on the dialog.
            return (Button)(Page.Controls.Find(name, true).SingleOrDefault() ?? Dialog.Controls.Find(name, true).Single());
        }

        public bool Enabled(string button)
        {
            return Button(button).Enabled;
        }

        // Presses a button of the page or of the dialog; answer handles the modal window it opens.
        public void Press(string button, Action<Form> answer = null)
        {
            // PerformClick blocks inside the modal window's message loop. That loop still delivers
            // timer ticks, so the answer runs from within it every 50 ms until a modal form
            // appears.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                // The newest visible modal form other than the dialog is the one the button
                // opened.
                Form modal = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f != Dialog && f.Modal && f.Visible);
                if (modal != null)
                {
                    // The timer stops before answering so a later tick cannot answer a second
                    // time.
                    timer.Stop();
                    answer(modal);
                }
            };
            // Without an answer, a button that opens a modal window would block the test.
            if (answer != null) timer.Start();
            Button(button).PerformClick();
            timer.Dispose();
            System.Windows.Forms.Application.DoEvents();
        }

        // Answers a MessageBox with the button of that text.
        public static Action<Form> Answer(string text)
        {
            // The '&' mnemonic markers are stripped, so "&Yes" matches "Yes".
            return form => form.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == text).PerformClick();
        }

        public static Action<Form> Identity(string accountName, string displayName, string email, string sendUsing)
        {
            return form =>
            {
                Form1 identity = (Form1)form;
                identity.textBoxAccountName.Text = accountName;
                identity.textBoxDisplayName.Text = displayName;
                identity.textBoxEmailAddress.Text = email;
                // The value must equal one of the combo's items, which are account SMTP addresses
                // here.
                identity.comboBoxSendUsing.SelectedItem = sendUsing;
                identity.AcceptButton.PerformClick();
            };
        }

        public void Dispose()
        {
            Dialog.Dispose();
        }
    }
}
