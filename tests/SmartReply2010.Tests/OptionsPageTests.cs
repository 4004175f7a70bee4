/*
 * Drives the options page through the test host: each test registers identities or mailboxes on a
 * `Host`, calls `Start`, then builds an `OptionsPage` over it and acts only through its named
 * controls. Each row in `Rows` holds five columns: account name, type, display name, email and
 * Send Using address. The first two rows are always the host's own mailboxes, and custom rows go
 * below them. Dialogs opened by a button are answered by the action handed to `Press`. Apply
 * results are checked in two ways: by building a second page over the same host, or by reading the
 * host's `Accounts` registry key directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using OutlookStandIn;
using Xunit;

namespace SmartReply2010.Tests
{
    public class OptionsPageTests
    {
        /// <summary>
        /// These are the Type column values of the two mailbox rows the host starts with. Clear and
        /// Up are expected to leave exactly these rows in front.
        /// </summary>
        static readonly string[] Mailboxes = { "Primary Mbx", "Secondary Mbx" };

        [Fact]
        public void PageListsMailboxesIdentitiesAndSavedFormat_SelectionFillsParametersAndSetsButtons()
        {
            using (Host host = new Host())
            {
                // Identities and the address format are registered before `Start`, and the page is
                // built after it, so the page sees them on its first load.
                host.AddIdentity(3, "CUST [Helpdesk]", "Help Desk", "help@test.example", "Custom address", "00000002");
                // Its Send Using account was removed from the profile.
                host.AddIdentity(4, "CUST [Archive]", "Archive", "archive@test.example", "Custom address", "00000009");
                host.SetReplyAddressFormat(2);
                host.Start();
                using (OptionsPage options = new OptionsPage(host))
                {
                    // The Send Using column follows each identity's stored account id. Helpdesk is
                    // expected to show bob's address, and Archive an empty string because no
                    // account matches its id.
                    Assert.Equal(new[]
                    {
                        new[] { "alice@test.example", "Primary Mbx", "Alice Smith", "alice@test.example", "alice@test.example" },
                        new[] { "bob@test.example", "Secondary Mbx", "Bob Jones", "bob@test.example", "bob@test.example" },
                        new[] { "CUST [Helpdesk]", "Custom address", "Help Desk", "help@test.example", "bob@test.example" },
                        new[] { "CUST [Archive]", "Custom address", "Archive", "archive@test.example", "" }
                    }, options.Rows);
                    // The saved format value 2 should come back as the checked radio button with
                    // the same number.
                    Assert.True(options.Find<RadioButton>("radioAddressFormat2").Checked);

                    // The row labels match `Rows` columns 0, 1, 3 and 4 of the selected row.
                    options.Select(2);
                    Assert.Equal("CUST [Helpdesk]", options.Find<Label>("labelAccountName").Text);
                    Assert.Equal("Custom address", options.Find<Label>("labelType").Text);
                    Assert.Equal("help@test.example", options.Find<Label>("labelEmailAddress").Text);
                    Assert.Equal("bob@test.example", options.Find<Label>("labelSendUsingAccount").Text);
                    // Row 2 is the first custom row, right under the mailboxes, so Up is the only
                    // button off there.
                    Assert.Equal(new[] { true, true, true, false, true },
                        new[] { "buttonEdit", "buttonDel", "buttonClear", "buttonUp", "buttonDown" }.Select(options.Enabled));

                    options.Select(0);
                    Assert.Equal("Primary Mbx", options.Find<Label>("labelType").Text);
                    // A mailbox row can be neither edited, deleted nor moved, but Clear stays
                    // available.
                    Assert.Equal(new[] { false, false, true, false, false },
                        new[] { "buttonEdit", "buttonDel", "buttonClear", "buttonUp", "buttonDown" }.Select(options.Enabled));
                }
            }
        }

        [Fact]
        public void AddAndEditThroughForm1_EmptyEmailTakesTheDisplayName_CancelChangesNothing()
        {
            using (Host host = new Host().Start())
            using (OptionsPage options = new OptionsPage(host))
            {
                // `Identity` builds a form action that fills account name, display name, email and
                // Send Using, in that order.
                options.Press("buttonAdd", OptionsPage.Identity("Helpdesk", "Help Desk", "help@test.example", "bob@test.example"));
                options.Press("buttonAdd", OptionsPage.Identity("Night", "Night Shift", "", "alice@test.example"));
                Assert.Equal(new[] { "CUST [Helpdesk]", "Custom address", "Help Desk", "help@test.example", "bob@test.example" }, options.Rows[2]);
                // An empty email is expected to take the display name, so "Night Shift" shows in
                // both columns 2 and 3. The bare name "Night" is shown wrapped as "CUST [Night]".
                Assert.Equal(new[] { "CUST [Night]", "Custom address", "Night Shift", "Night Shift", "alice@test.example" }, options.Rows[3]);
                // Any unsaved change should enable Apply.
                Assert.True(options.Enabled("buttonApply"));

                options.Select(2);
                options.Press("buttonEdit", form =>
                {
                    // The edit form is expected to open with the bare name, without the "CUST [ ]"
                    // wrapper shown in the list.
                    Assert.Equal("Helpdesk", ((SmartReply2010_shared.Form1)form).textBoxAccountName.Text);
                    OptionsPage.Identity("Service", "Service Desk", "service@test.example", "alice@test.example")(form);
                });
                // After the edit, the renamed identity is expected last, below Night, not in its
                // old row 2.
                Assert.Equal(new[] { "CUST [Night]", "CUST [Service]" }, options.Rows.Skip(2).Select(r => r[0]));
                Assert.Equal(new[] { "CUST [Service]", "Custom address", "Service Desk", "service@test.example", "alice@test.example" }, options.Rows[3]);

                // Up moves the selection to row 2; Edit takes the selected identity.
                options.Press("buttonUp");
                options.Press("buttonEdit", OptionsPage.Identity("Desk", "Service Desk", "service@test.example", "alice@test.example"));
                // As after the first edit, the renamed identity is again expected below Night.
                Assert.Equal(new[] { "CUST [Night]", "CUST [Desk]" }, options.Rows.Skip(2).Select(r => r[0]));

                // Cancelling both the Add and the Edit forms must leave every row equal to this
                // snapshot.
                string[][] before = options.Rows;
                options.Press("buttonAdd", form => form.CancelButton.PerformClick());
                options.Select(3);
                options.Press("buttonEdit", form => form.CancelButton.PerformClick());
                Assert.Equal(before, options.Rows);
            }
        }

        [Fact]
        public void DeleteAndClear_AskFirst_AndLeaveTheMailboxRows()
        {
            using (Host host = new Host())
            {
                host.AddIdentity(3, "CUST [One]", "One", "one@test.example", "Custom address", "00000001");
                host.AddIdentity(4, "CUST [Two]", "Two", "two@test.example", "Custom address", "00000001");
                host.AddIdentity(5, "CUST [Three]", "Three", "three@test.example", "Custom address", "00000001");
                host.Start();
                using (OptionsPage options = new OptionsPage(host))
                {
                    options.Select(2);
                    // Answering No to the confirmation keeps all five rows: the 2 mailboxes plus
                    // the 3 custom identities.
                    options.Press("buttonDel", OptionsPage.Answer("No"));
                    Assert.Equal(5, options.Rows.Length);

                    // The account name is read before the delete, because after it row 2 holds a
                    // different identity.
                    string deleted = options.Rows[2][0];
                    options.Select(2);
                    options.Press("buttonDel", OptionsPage.Answer("Yes"));
                    Assert.Equal(4, options.Rows.Length);
                    Assert.DoesNotContain(options.Rows, r => r[0] == deleted);

                    // Clear with Yes should drop every custom row, leaving only the two mailbox
                    // types checked through `Types`.
                    options.Press("buttonClear", OptionsPage.Answer("Yes"));
                    Assert.Equal(Mailboxes, options.Types);
                }
            }
        }

        [Fact]
        public void UpAndDown_MoveACustomIdentity_UpStopsUnderTheMailboxRows_ApplyKeepsTheOrder()
        {
            using (Host host = new Host())
            {
                host.AddIdentity(3, "CUST [One]", "One", "one@test.example", "Custom address", "00000001");
                host.AddIdentity(4, "CUST [Two]", "Two", "two@test.example", "Custom address", "00000001");
                host.AddIdentity(5, "CUST [Three]", "Three", "three@test.example", "Custom address", "00000001");
                host.Start();
                string[][] saved;
                using (OptionsPage options = new OptionsPage(host))
                {
                    // Up on row 3 swaps it with row 2, and the selection follows it to row 2.
                    string moved = options.Rows[3][0];
                    options.Select(3);
                    options.Press("buttonUp");
                    Assert.Equal(moved, options.Rows[2][0]);

                    options.Select(2);
                    // At row 2, Up is disabled, and a forced press must neither move the row nor
                    // push it above the mailboxes.
                    Assert.False(options.Enabled("buttonUp"));
                    options.Press("buttonUp");
                    Assert.Equal(moved, options.Rows[2][0]);
                    Assert.Equal(Mailboxes, options.Types.Take(2));

                    // Down from row 2 is expected to put the same identity back at row 3.
                    options.Press("buttonDown");
                    Assert.Equal(moved, options.Rows[3][0]);

                    options.Select(4);
                    options.Press("buttonUp");
                    // Apply shows a message, answered OK, before it saves.
                    options.Press("buttonApply", OptionsPage.Answer("OK"));
                    saved = options.Rows;
                }

                // A fresh page over the same host reads back what Apply saved, so the order must
                // match the order left on the first page.
                using (OptionsPage options = new OptionsPage(host))
                {
                    Assert.Equal(saved.Select(r => r[0]), options.Rows.Select(r => r[0]));
                }
            }
        }

        [Fact]
        public void PopulateButtons_AddProxyAndDelegateMailboxRows_OnceEach()
        {
            using (Host host = new Host())
            using (OptionsPage options = new OptionsPage(host.Start()))
            {
                // The mailbox is added after the page exists and is owned by Bob. It is expected
                // to get bob's address as its Send Using.
                host.Profile.AddMailbox(Host.Dn + "room10", "Mailbox - Room 10", Microsoft.Office.Interop.Outlook.OlExchangeStoreType.olExchangeMailbox, host.Bob);
                // Each button is pressed twice. The expected list still holds every row once, so a
                // second press must add no duplicates.
                for (int press = 0; press < 2; press++)
                {
                    options.Press("buttonAdAddresses");
                    options.Press("buttonAdditionalMailboxes");
                }

                // Proxy rows take the form "Display <address>" and use the owner's primary address
                // as Send Using. Mailbox rows take the form "EX MBX [name]" and use the mailbox DN
                // as their email.
                Assert.Equal(new[]
                {
                    new[] { "Alice Smith <sales@test.example>", "Non-default SMTP address", "Alice Smith", "sales@test.example", "alice@test.example" },
                    new[] { "Bob Jones <jobs@test.example>", "Non-default SMTP address", "Bob Jones", "jobs@test.example", "bob@test.example" },
                    new[] { "EX MBX [Mailbox - Support Desk]", "Additional Mbx", "Mailbox - Support Desk", Host.Dn + "support", "alice@test.example" },
                    new[] { "EX MBX [Mailbox - Room 10]", "Additional Mbx", "Mailbox - Room 10", Host.Dn + "room10", "bob@test.example" }
                }, options.Rows.Skip(2));
            }
        }

        [Fact]
        public void Apply_WritesTheListedIdentitiesAsVirtualAccounts_AndTheAddressFormat()
        {
            using (Host host = new Host())
            {
                host.AddIdentity(3, "CUST [Old]", "Old", "old@test.example", "Custom address", "00000001");
                // An id past 255: its bytes 00 02 00 00 also stand across ids 1 and 2 in the account list.
                host.AddIdentity(0x200, "CUST [Kept]", "Kept", "kept@test.example", "Custom address", "00000001");
                host.Start();
                using (OptionsPage options = new OptionsPage(host))
                {
                    options.Select(2);
                    // Row 2 is "CUST [Old]", so deleting it should also remove its registry subkey
                    // on Apply.
                    options.Press("buttonDel", OptionsPage.Answer("Yes"));
                    options.Press("buttonAdd", OptionsPage.Identity("Helpdesk", "Help Desk", "help@test.example", "bob@test.example"));
                    options.Press("buttonAdditionalMailboxes");
                    // Setting the radio button directly is expected to be saved as
                    // ReplyAddressFormat 1.
                    options.Find<RadioButton>("radioAddressFormat1").Checked = true;
                    options.Press("buttonApply", OptionsPage.Answer("OK"));
                    // Apply turns itself off once nothing is left unsaved.
                    Assert.False(options.Enabled("buttonApply"));
                }

                using (RegistryKey accounts = host.Accounts)
                {
                    Assert.Equal(1, accounts.GetValue("ReplyAddressFormat"));
                    // The written identities get fresh ids counting up past 0x200, the highest id
                    // stored before: 0x201, 0x202 and 0x203. NextAccountID is then expected to be
                    // 0x204, one past the last.
                    Assert.Equal(0x204, accounts.GetValue("NextAccountID"));
                    byte[] list = (byte[])accounts.GetValue(Host.ListValue);
                    // The list is read as 4-byte little-endian integers, so 20 bytes give five
                    // ids: 1, 2, then the three new ones.
                    Assert.Equal(new[] { 1, 2, 0x201, 0x202, 0x203 }, Enumerable.Range(0, list.Length / 4).Select(i => BitConverter.ToInt32(list, i * 4)));
                    Assert.Null(accounts.OpenSubKey("00000003"));
                    // Kept's old subkey must also be gone, since Kept is rewritten under 0x201.
                    Assert.Null(accounts.OpenSubKey("00000200"));

                    Assert.Equal(new[] { "CUST [Kept]", "Kept", "kept@test.example", "Custom address", "00000001" }, Identity(accounts, "00000201"));
                    Assert.Equal(new[] { "CUST [Helpdesk]", "Help Desk", "help@test.example", "Custom address", "00000002" }, Identity(accounts, "00000202"));
                    Assert.Equal(new[] { "EX MBX [Mailbox - Support Desk]", "Mailbox - Support Desk", Host.Dn + "support", "Additional Mbx", "00000001" },
                        Identity(accounts, "00000203"));
                }
            }
        }

        /// <summary>
        /// Opens one identity subkey, checks that it is stored disabled, and returns its five
        /// values in a fixed order so that one array comparison checks the whole identity.
        /// </summary>
        static string[] Identity(RegistryKey accounts, string id)
        {
            using (RegistryKey identity = accounts.OpenSubKey(id))
            {
                Assert.Equal(1, identity.GetValue("Is Account Disabled"));
                return new[] { "Account Name", "Display Name", "Email", "VirtualAccountType", "Send Using Account ID" }
                    .Select(name => Profile.Text(identity, name)).ToArray();
            }
        }

        [Fact]
        public void VendorLink_OpensTheVendorSiteThroughIExplore()
        {
            // A unique temp folder keeps the stub browser and its output file apart from other
            // runs.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string opened = Path.Combine(folder, "opened");
            string browser = Path.Combine(folder, "IExplore");
            // The stub named IExplore writes its arguments to `opened`, so the test can see which
            // URL the page launched without opening a browser.
            File.WriteAllText(browser, "#!/bin/sh\necho \"$@\" > '" + opened + "'\n");
            System.Diagnostics.Process.Start("chmod", "+x " + browser).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // The folder is put first on PATH, with the `:` separator, so that a launch of
            // IExplore resolves to the stub.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                using (Host host = new Host().Start())
                using (OptionsPage options = new OptionsPage(host))
                {
                    LinkLabel link = options.Find<LinkLabel>("linkLabel1");
                    // `OnLinkClicked` is protected, so it is invoked by reflection on the first
                    // link to raise LinkClicked as a click would.
                    typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    // The launched process runs on its own, so the test polls up to 100 times
                    // every 50 ms, about 5 seconds in all, for the output file.
                    for (int wait = 0; wait < 100 && !File.Exists(opened); wait++) System.Threading.Thread.Sleep(50);
                    Assert.Equal("http://www.vendor.example", File.ReadAllText(opened).Trim());
                }
            }
            finally
            {
                // PATH is restored and the temp folder removed even when an assertion fails, so
                // later tests see the normal environment.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }
    }
}
