// Stand-in for the host's side of a MAPI profile: what Outlook's profile set-up writes into the
// registry for an Exchange account and its mailboxes (layout in ../shared/NOTES.md), the matching
// Store and Account objects, and, when Outlook starts, one olPop3 Account for each identity the
// profile holds, as Outlook lists them. Writing the same profile again leaves it as it was.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace OutlookStandIn
{
    public class Profile
    {
        public const string ProfilesKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\";
        public const string AccountsKey = "9375CFF0413111d3B88A00104B2A6676";
        const string AccountListValue = "{ED475418-B0D6-11D2-8C3B-00104B2A6676}";

        public Profile(string name)
        {
            Name = name;
            Session = new NameSpace(name);
        }

        public string Name { get; }
        public NameSpace Session { get; }

        public string AccountsPath
        {
            get { return ProfilesKey + Name + "\\" + AccountsKey; }
        }

        // An Exchange account (subkey id) and its own mailbox with its proxy addresses ("SMTP:" primary, "smtp:" alias).
        public Account AddExchangeAccount(int id, string accountName, string userName, string legacyDN,
            OlExchangeStoreType storeType, params string[] proxyAddresses)
        {
            byte[] serviceUid = Hash("uid:" + accountName);
            Store store = AddMailbox(legacyDN, "Mailbox - " + userName, storeType, serviceUid);
            string primarySmtp = proxyAddresses.First(a => a.StartsWith("SMTP:", StringComparison.Ordinal)).Substring(5);

            using (RegistryKey section = Registry.CurrentUser.CreateSubKey(ProfilesKey + Name + "\\" + Hex(Hash("addr:" + legacyDN))))
            {
                section.SetValue("101f6637", Utf16(string.Join("\0", proxyAddresses) + "\0"), RegistryValueKind.Binary);
            }
            using (RegistryKey section = Registry.CurrentUser.CreateSubKey(ProfilesKey + Name + "\\" + Hex(Hash("store:" + legacyDN))))
            {
                section.SetValue("01023d15", Hash("addr:" + legacyDN), RegistryValueKind.Binary);
            }
            using (RegistryKey accounts = Registry.CurrentUser.CreateSubKey(AccountsPath))
            {
                using (RegistryKey account = accounts.CreateSubKey(id.ToString("X8")))
                {
                    account.SetValue("clsid", "{ED475414-B0D6-11D2-8C3B-00104B2A6676}", RegistryValueKind.String);
                    account.SetValue("Service Name", Utf16("MSEMS\0"), RegistryValueKind.Binary);
                    account.SetValue("Account Name", Utf16(accountName + "\0"), RegistryValueKind.Binary);
                    account.SetValue("Delivery Store EntryID", EntryId(legacyDN), RegistryValueKind.Binary);
                    account.SetValue("Service UID", serviceUid, RegistryValueKind.Binary);
                }
                byte[] list = accounts.GetValue(AccountListValue) as byte[] ?? new byte[0];
                byte[] idBytes = BitConverter.GetBytes(id);
                bool listed = Enumerable.Range(0, list.Length / 4).Any(i => BitConverter.ToInt32(list, i * 4) == id);
                if (!listed)
                {
                    accounts.SetValue(AccountListValue, list.Concat(idBytes).ToArray(), RegistryValueKind.Binary);
                }
                if ((accounts.GetValue("NextAccountID") as int? ?? 0) <= id)
                {
                    accounts.SetValue("NextAccountID", id + 1, RegistryValueKind.DWord);
                }
            }

            ExchangeUser user = new ExchangeUser { Name = userName, PrimarySmtpAddress = primarySmtp };
            Account exchange = new Account
            {
                AccountType = OlAccountType.olExchange,
                DisplayName = accountName,
                UserName = userName,
                SmtpAddress = primarySmtp,
                DeliveryStore = store,
                CurrentUser = new Recipient { Name = userName, Address = legacyDN, AddressEntry = new AddressEntry { Type = "EX", ExchangeUser = user } }
            };
            Session.Accounts.List.Add(exchange);
            if (Session.CurrentUser == null)
            {
                Session.CurrentUser = exchange.CurrentUser;
            }
            return exchange;
        }

        // Another mailbox (a delegate's) that the profile opens with an Exchange account.
        public Store AddMailbox(string legacyDN, string displayName, OlExchangeStoreType storeType, Account openedWith)
        {
            return AddMailbox(legacyDN, displayName, storeType, Hash("uid:" + openedWith.DisplayName));
        }

        Store AddMailbox(string legacyDN, string displayName, OlExchangeStoreType storeType, byte[] serviceUid)
        {
            using (RegistryKey section = Registry.CurrentUser.CreateSubKey(ProfilesKey + Name + "\\" + Hex(Hash("store:" + legacyDN))))
            {
                section.SetValue("01020fff", EntryId(legacyDN), RegistryValueKind.Binary);
                section.SetValue("001f3001", Utf16(displayName + "\0"), RegistryValueKind.Binary);
                section.SetValue("01023d0c", serviceUid, RegistryValueKind.Binary);
            }
            return new Store(Session, displayName, EntryId(legacyDN), storeType);
        }

        // Outlook starts: each identity in the profile becomes an olPop3 account; one main window is open.
        public Application Start()
        {
            // Outlook builds every account from the profile when it starts. Start reads back only
            // the subkeys with this clsid; the Exchange accounts are the objects
            // AddExchangeAccount already placed in Session.
            using (RegistryKey accounts = Registry.CurrentUser.OpenSubKey(AccountsPath))
            {
                foreach (string id in accounts.GetSubKeyNames().OrderBy(n => n))
                {
                    using (RegistryKey account = accounts.OpenSubKey(id))
                    {
                        if (string.Equals(account.GetValue("clsid") as string, "{ED475411-B0D6-11D2-8C3B-00104B2A6676}", StringComparison.OrdinalIgnoreCase))
                        {
                            Session.Accounts.List.Add(new Account
                            {
                                AccountType = OlAccountType.olPop3,
                                DisplayName = Text(account, "Account Name"),
                                UserName = Text(account, "Display Name"),
                                SmtpAddress = Text(account, "Email"),
                                DeliveryStore = Session.DefaultStore
                            });
                        }
                    }
                }
            }
            Application application = new Application(Session);
            // Outlook counts its open windows itself; this stub fixes one main window and no item
            // windows.
            application.Explorers.Count = 1;
            return application;
        }

        public void Delete()
        {
            Registry.CurrentUser.DeleteSubKeyTree(ProfilesKey + Name, false);
        }

        // A store entry ID: a short prefix, a 0 byte, the ASCII legacy DN, a 0 byte.
        public static byte[] EntryId(string legacyDN)
        {
            return new byte[] { 0x38, 0xA1, 0xBB, 0x12, 0 }.Concat(Encoding.ASCII.GetBytes(legacyDN)).Concat(new byte[] { 0 }).ToArray();
        }

        public static string Text(RegistryKey key, string name)
        {
            return Encoding.Unicode.GetString(key.GetValue(name) as byte[] ?? new byte[0]).TrimEnd('\0');
        }

        static byte[] Utf16(string text)
        {
            return Encoding.Unicode.GetBytes(text);
        }

        static byte[] Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }
    }
}
