using System;
using Extensibility;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OutlookStandIn;
using SmartReply2010_shared;

// Windows and the registry are shared: the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SmartReply2010.Tests
{
    // A profile of its own for each test, like the example host's demo profile, with the add-in loaded
    // into the stand-in Outlook as Outlook loads it.
    public class Host : IDisposable
    {
        public const string Dn = "/o=Test/ou=Exchange/cn=Recipients/cn=";
        public readonly Profile Profile = new Profile("Test " + Guid.NewGuid().ToString("N"));
        public readonly Account Alice;
        public readonly Account Bob;
        public readonly Store Support;
        public Application Outlook;
        public NameSpace Session;
        public Connect AddIn;

        public Host()
        {
            Alice = Profile.AddExchangeAccount(1, "alice@test.example", "Alice Smith", Dn + "alice",
                OlExchangeStoreType.olPrimaryExchangeMailbox, "SMTP:alice@test.example", "smtp:sales@test.example");
            Bob = Profile.AddExchangeAccount(2, "bob@test.example", "Bob Jones", Dn + "bob",
                OlExchangeStoreType.olAdditionalExchangeMailbox, "SMTP:bob@test.example");
            Support = Profile.AddMailbox(Dn + "support", "Mailbox - Support Desk", OlExchangeStoreType.olExchangeMailbox, Alice);
        }

        public RegistryKey Accounts
        {
            get { return Registry.CurrentUser.CreateSubKey(Profile.AccountsPath); }
        }

        // Outlook starts with the identities the profile holds, then loads the add-in.
        public Host Start(int explorers = 1)
        {
            Outlook = Profile.Start();
            Outlook.Explorers.Count = explorers;
            Session = Outlook.GetNamespace("MAPI");
            AddIn = new Connect();
            Array custom = new object[0];
            AddIn.OnConnection(Outlook, ext_ConnectMode.ext_cm_Startup, AddIn, ref custom);
            AddIn.OnStartupComplete(ref custom);
            return this;
        }

        public void Unload()
        {
            Array custom = new object[0];
            AddIn.OnBeginShutdown(ref custom);
            AddIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        public Account Account(string displayName)
        {
            foreach (Account account in Session.Accounts)
            {
                if (account.DisplayName == displayName) return account;
            }
            return null;
        }

        public MailItem NewMail(Account sendUsing, string to)
        {
            MailItem mail = (MailItem)Session.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Add("IPM.Note");
            mail.SendUsingAccount = sendUsing;
            mail.To = to;
            return mail;
        }

        public void Dispose()
        {
            Profile.Delete();
        }
    }
}
