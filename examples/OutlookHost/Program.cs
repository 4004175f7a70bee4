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
        const string Dn = "/o=Demo/ou=Exchange Administrative Group/cn=Recipients/cn=";

        [STAThread]
        static int Main(string[] args)
        {
            // The demo profile: Alice's primary mailbox (with an alias), Bob's account and mailbox,
            // and the Support delegate mailbox that Alice's account opens.
            Profile profile = new Profile("Outlook");
            Account alice = profile.AddExchangeAccount(1, "alice@demo.example", "Alice Smith", Dn + "alice",
                OlExchangeStoreType.olPrimaryExchangeMailbox, "SMTP:alice@demo.example", "smtp:sales@demo.example");
            profile.AddExchangeAccount(2, "bob@demo.example", "Bob Jones", Dn + "bob",
                OlExchangeStoreType.olAdditionalExchangeMailbox, "SMTP:bob@demo.example");
            profile.AddMailbox(Dn + "support", "Mailbox - Support Desk", OlExchangeStoreType.olExchangeMailbox, alice);
            Application outlook = profile.Start();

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

            string verb = args.Length > 0 ? args[0] : "";
            if (verb == "options")
            {
                // Tools > Options: the add-in's page is there; Apply or OK writes the identities into the profile.
                using (OptionsDialog options = new OptionsDialog(outlook))
                {
                    options.ShowDialog();
                }
            }

            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            return 0;
        }
    }
}
