// Stand-in for Outlook's Options dialog, the PropertyPageSite of the add-ins' pages: it raises
// OptionsPagesAdd, shows each page added on a tab, enables Apply while a page is Dirty, and has
// OK (Apply when dirty, then close), Apply and Cancel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public class OptionsDialog : Form, PropertyPageSite
    {
        readonly List<PropertyPage> pages = new List<PropertyPage>();
        readonly Button buttonApply = new Button { Name = "buttonApply", Text = "Apply", Enabled = false };

        public OptionsDialog(Microsoft.Office.Interop.Outlook.Application application)
        {
            Application = application;
            Text = "Options";
            ClientSize = new System.Drawing.Size(500, 540);

            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button buttonOK = new Button { Name = "buttonOK", Text = "OK" };
            Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttonOK.Click += (sender, e) => { ApplyPages(); DialogResult = DialogResult.OK; Close(); };
            buttonApply.Click += (sender, e) => ApplyPages();
            buttons.Controls.AddRange(new Control[] { buttonApply, buttonCancel, buttonOK });
            Controls.Add(tabs);
            Controls.Add(buttons);
            CancelButton = buttonCancel;

            PropertyPages added = new PropertyPages();
            // Outlook's Application has no RaiseOptionsPagesAdd: Outlook raises OptionsPagesAdd
            // itself when the user opens its Options dialog. This stub raises it from the dialog's
            // constructor, so each new OptionsDialog fires the event once.
            application.RaiseOptionsPagesAdd(added);
            foreach (KeyValuePair<object, string> page in added.Added)
            {
                TabPage tab = new TabPage(page.Value);
                // Outlook's PropertyPages.Add also accepts a ProgID string as the page. This stub
                // casts each added page to Control and to PropertyPage, so here a page must be a
                // Windows Forms control that implements PropertyPage.
                tab.Controls.Add((Control)page.Key);
                tabs.TabPages.Add(tab);
                pages.Add((PropertyPage)page.Key);
            }
        }

        public Microsoft.Office.Interop.Outlook.Application Application { get; }

        public IEnumerable<object> Pages
        {
            get { return pages; }
        }

        public void OnStatusChange()
        {
            buttonApply.Enabled = pages.Any(p => p.Dirty);
        }

        void ApplyPages()
        {
            foreach (PropertyPage page in pages.Where(p => p.Dirty))
            {
                page.Apply();
            }
            OnStatusChange();
        }
    }
}
