// The example host: does Outlook's part on a demo profile and loads SmartReply as Outlook does.
using System;
using Extensibility;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using SmartReply2010_shared;

namespace OutlookHost
{
    static class Program
    {
        /// <summary>
        /// Legacy DN prefix for the demo mailboxes, which append a name to it. Profile derives its
        /// registry section names and store entry IDs from the full DN, so Receive must build
        /// Alice's entry ID from the same Dn + "alice".
        /// </summary>
        const string Dn = "/o=Demo/ou=Exchange Administrative Group/cn=Recipients/cn=";

        [STAThread]
        static int Main(string[] args)
        {
            // The demo profile: Alice's primary mailbox (with an alias), Bob's account and mailbox,
            // and the Support delegate mailbox that Alice's account opens.
            Profile profile = new Profile("Outlook");
            // Alice is added first, so her mailbox is the first store and the stub's DefaultStore.
            // Since no current user is set yet, her account's recipient also becomes
            // Session.CurrentUser. The stores end up in the order Alice, Bob, Support.
            Account alice = profile.AddExchangeAccount(1, "alice@demo.example", "Alice Smith", Dn + "alice",
                OlExchangeStoreType.olPrimaryExchangeMailbox, "SMTP:alice@demo.example", "smtp:sales@demo.example");
            profile.AddExchangeAccount(2, "bob@demo.example", "Bob Jones", Dn + "bob",
                OlExchangeStoreType.olAdditionalExchangeMailbox, "SMTP:bob@demo.example");
            profile.AddMailbox(Dn + "support", "Mailbox - Support Desk", OlExchangeStoreType.olExchangeMailbox, alice);
            // Start also turns any identity subkeys already under this profile's accounts key into
            // olPop3 accounts. HKCU keeps those keys between runs, and re-adding the Exchange
            // accounts above rewrites the same keys.
            Application outlook = profile.Start();

            // Outlook's startup order is OnConnection, then OnStartupComplete. OnStartupComplete
            // hooks ItemSend and OptionsPagesAdd, plus the Inbox, Sent Items and Deleted Items of
            // Exchange mailbox stores; it stops after ten such stores, and all three demo stores
            // qualify.
            Connect addIn = new Connect();
            Array custom = new object[0];
            addIn.OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
            addIn.OnStartupComplete(ref custom);

            NameSpace session = outlook.GetNamespace("MAPI");
            Console.WriteLine("Profile: " + session.CurrentProfileName);
            foreach (Account account in session.Accounts)
            {
                Console.WriteLine("Account: " + account.DisplayName + " (" + account.AccountType + ", " + account.UserName + " <" + account.SmtpAddress + ">)");
            }
            foreach (Store store in session.Stores)
            {
                Console.WriteLine("Store: " + store.DisplayName + " (" + store.ExchangeStoreType + ")");
            }

            // With no arguments the verb is "", so the host only lists the profile and shuts down.
            // Wrong argument counts fall through the same way and still return 0.
            string verb = args.Length > 0 ? args[0] : "";
            if (verb == "options")
            {
                // Tools > Options: the add-in's page is there; Apply or OK writes the identities into the profile.
                using (OptionsDialog options = new OptionsDialog(outlook))
                {
                    options.ShowDialog();
                }
            }

            else if (verb == "send" && args.Length == 3)
            {
                Send(session, args[1], args[2]);
            }
            else if (verb == "receive" && args.Length == 2)
            {
                Receive(session, alice, args[1]);
            }

            // Shutdown mirrors startup. OnDisconnection unhooks every event joined above and drops
            // the add-in's Outlook references.
            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            return 0;
        }

        // A new mail in the default store's Drafts, sent with the named account (an identity is an olPop3 account).
        static void Send(NameSpace session, string accountName, string to)
        {
            // Items.Add moves the new mail into Drafts, which the add-in does not watch, so no
            // handler runs yet.
            MailItem mail = (MailItem)session.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Add("IPM.Note");
            foreach (Account account in session.Accounts)
            {
                if (account.DisplayName == accountName) mail.SendUsingAccount = account;
            }
            // Returning here leaves the unsent draft in Drafts.
            if (mail.SendUsingAccount == null)
            {
                Console.WriteLine("No account " + accountName);
                return;
            }
            mail.To = to;
            // Send raises ItemSend through the add-in. If the add-in does not cancel, the mail
            // moves to Sent Items of the account's delivery store; for identity accounts that is
            // Alice's mailbox, whose Sent Items raises a hooked ItemAdd.
            mail.Send();

            MAPIFolder folder = (MAPIFolder)mail.Parent;
            // Drafts here means ItemSend cancelled the send.
            Console.WriteLine("Folder: " + (folder == null ? "(none)" : folder.Store.DisplayName + " / " + folder.Name));
            Console.WriteLine("SendUsingAccount: " + mail.SendUsingAccount.DisplayName);
            Console.WriteLine("SentOnBehalfOfName: " + mail.SentOnBehalfOfName);
            foreach (Recipient recipient in mail.ReplyRecipients)
            {
                Console.WriteLine("Reply to: " + recipient.Name + " <" + recipient.Address + ">");
            }
        }

        // Exchange delivers a message to Alice's Inbox; the header line names its To or CC recipient.
        static void Receive(NameSpace session, Account owner, string headerLine)
        {
            // The mail is built in Drafts and moved afterwards. That way it enters the Inbox as
            // one ItemAdd with every property already set for the add-in's handler.
            MailItem mail = (MailItem)session.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Add("IPM.Note");
            mail.Sent = true;
            mail.To = owner.UserName;
            if (headerLine.StartsWith("CC:", StringComparison.OrdinalIgnoreCase)) mail.CC = owner.UserName;
            mail.ReceivedByName = owner.UserName;
            mail.SendUsingAccount = owner;
            // This binary property holds the same entry ID that Profile wrote for Alice's mailbox.
            mail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x003F0102", Profile.EntryId(Dn + "alice"));
            // These are the transport headers: a Received line, then the given header line, each
            // ending in CRLF.
            mail.PropertyAccessor.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x007D001F",
                "Received: from mail.demo.example by exchange.demo.example\r\n" + headerLine + "\r\n");
            // Entering Alice's Inbox raises the ItemAdd that the add-in hooked. The To and CC
            // printed below show what its handler left.
            mail.Move(owner.DeliveryStore.GetDefaultFolder(OlDefaultFolders.olFolderInbox));

            Console.WriteLine("To: " + mail.To);
            Console.WriteLine("CC: " + mail.CC);
        }
    }
}
