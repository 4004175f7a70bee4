using System;
using System.Linq;
using System.Text;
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
        /// <summary>
        /// Exchange DN prefix: a mailbox's cn is appended to it, as in Dn + "support". MailTests
        /// also uses it for the Support identity's e-mail and for entry ids.
        /// </summary>
        public const string Dn = "/o=Test/ou=Exchange/cn=Recipients/cn=";
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each Host gets its own profile
        /// name and its own registry path. Dispose deletes that profile.
        /// </summary>
        public readonly Profile Profile = new Profile("Test " + Guid.NewGuid().ToString("N"));
        public readonly Account Alice;
        public readonly Account Bob;
        public readonly Store Support;
        public Application Outlook;
        public NameSpace Session;
        public Connect AddIn;

        /// <summary>
        /// aliceCn only changes the end of Alice's DN. MailTests passes "alice10" to reach a DN
        /// whose last character has a hex code ending in 0. The leading 1 and 2 match the Send
        /// Using Account IDs "00000001" and "00000002" that MailTests writes, and its tests expect
        /// 2 to send with Bob.
        /// </summary>
        public Host(string aliceCn = "alice")
        {
            Alice = Profile.AddExchangeAccount(1, "alice@test.example", "Alice Smith", Dn + aliceCn,
                OlExchangeStoreType.olPrimaryExchangeMailbox, "SMTP:alice@test.example", "smtp:sales@test.example");
            Bob = Profile.AddExchangeAccount(2, "bob@test.example", "Bob Jones", Dn + "bob",
                OlExchangeStoreType.olAdditionalExchangeMailbox, "SMTP:bob@test.example", "smtp:jobs@test.example");
            Support = Profile.AddMailbox(Dn + "support", "Mailbox - Support Desk", OlExchangeStoreType.olExchangeMailbox, Alice);
        }

        public RegistryKey Accounts
        {
            // CreateSubKey opens the key, creating it if absent. Each read returns a new
            // RegistryKey, which the caller must dispose, as the using blocks below do.
            get { return Registry.CurrentUser.CreateSubKey(Profile.AccountsPath); }
        }

        // An identity as the page's Apply writes it: a disabled POP3 account that sends using an Exchange account.
        public void AddIdentity(int id, string accountName, string displayName, string email, string type, string sendUsingId)
        {
            using (RegistryKey accounts = Accounts)
            {
                // The subkey is the id as eight hex digits, so id 3 gives "00000003".
                using (RegistryKey identity = accounts.CreateSubKey(id.ToString("X8")))
                {
                    identity.SetValue("clsid", "{ED475411-B0D6-11D2-8C3B-00104B2A6676}");
                    identity.SetValue("Is Account Disabled", 1, RegistryValueKind.DWord);
                    // Names are stored as UTF-16 bytes with a closing null. VirtualAccountType and
                    // Send Using Account ID are written without one.
                    identity.SetValue("Account Name", Encoding.Unicode.GetBytes(accountName + "\0"), RegistryValueKind.Binary);
                    identity.SetValue("Display Name", Encoding.Unicode.GetBytes(displayName + "\0"), RegistryValueKind.Binary);
                    identity.SetValue("Email", Encoding.Unicode.GetBytes(email + "\0"), RegistryValueKind.Binary);
                    identity.SetValue("VirtualAccountType", Encoding.Unicode.GetBytes(type), RegistryValueKind.Binary);
                    identity.SetValue("Send Using Account ID", Encoding.Unicode.GetBytes(sendUsingId), RegistryValueKind.Binary);
                }
                // The list value must already exist, because a null from GetValue would make
                // Concat throw. The id is appended as the four bytes BitConverter gives: on
                // little-endian Windows, 3 becomes 03 00 00 00.
                byte[] list = (byte[])accounts.GetValue(ListValue);
                accounts.SetValue(ListValue, list.Concat(BitConverter.GetBytes(id)).ToArray(), RegistryValueKind.Binary);
                // NextAccountID is set to one past this id, so identities added in rising order
                // (3, 4, 5) leave it at 6.
                accounts.SetValue("NextAccountID", id + 1, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Name of the binary value that holds the profile's account ids, four bytes each.
        /// AddIdentity extends it.
        /// </summary>
        public const string ListValue = "{ED475418-B0D6-11D2-8C3B-00104B2A6676}";

        public void SetReplyAddressFormat(int format)
        {
            using (RegistryKey accounts = Accounts)
            {
                accounts.SetValue("ReplyAddressFormat", format, RegistryValueKind.DWord);
            }
        }

        // Outlook starts with the identities the profile holds, then loads the add-in.
        public Host Start(int explorers = 1)
        {
            Outlook = Profile.Start();
            // The explorer count is set before the add-in loads. LoadTests shows that with 0
            // explorers the add-in neither adds its page nor changes sends.
            Outlook.Explorers.Count = explorers;
            Session = Outlook.GetNamespace("MAPI");
            AddIn = new Connect();
            Array custom = new object[0];
            // OnConnection and then OnStartupComplete is the order Outlook uses at startup.
            // Connect hooks ItemSend, OptionsPagesAdd and the folders' ItemAdd only in
            // OnStartupComplete, so without that call no send or folder event would reach it.
            AddIn.OnConnection(Outlook, ext_ConnectMode.ext_cm_Startup, AddIn, ref custom);
            AddIn.OnStartupComplete(ref custom);
            // Returning this lets a test write using (Host host = new Host().Start()).
            return this;
        }

        public void Unload()
        {
            Array custom = new object[0];
            // Shutdown order as at host shutdown. OnDisconnection unhooks every event and clears
            // Connect's fields, so afterwards sends and the Options dialog go on without the
            // add-in.
            AddIn.OnBeginShutdown(ref custom);
            AddIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        /// <summary>
        /// Returns the first account whose DisplayName matches, or null. MailTests finds identities
        /// by their Account Name this way, such as "CUST [Helpdesk]".
        /// </summary>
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
            // The mail is created in the default store's Drafts and is not saved or sent here. The
            // tests call Send or Move on it.
            MailItem mail = (MailItem)Session.DefaultStore.GetDefaultFolder(OlDefaultFolders.olFolderDrafts).Items.Add("IPM.Note");
            mail.SendUsingAccount = sendUsing;
            mail.To = to;
            return mail;
        }

        public void Dispose()
        {
            // Only the profile is deleted: the add-in is not unloaded here.
            Profile.Delete();
        }
    }
}
