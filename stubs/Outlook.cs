// Stand-in for Outlook, the host (Microsoft.Office.Interop.Outlook): plain classes where Outlook has
// COM interfaces, only the members that the add-in, the example host and the tests call, Outlook's
// enum values, and what Outlook does that the add-in relies on: folders whose Items raise ItemAdd
// for every item that enters them, Send, Delete, Move, PropertyAccessor, Recipients and accounts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlExchangeStoreType
    {
        olPrimaryExchangeMailbox = 0,
        olExchangeMailbox = 1,
        olExchangePublicFolder = 2,
        olNotExchange = 3,
        olAdditionalExchangeMailbox = 4
    }

    public enum OlAccountType
    {
        olExchange = 0,
        olPop3 = 2
    }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3,
        olFolderSentMail = 5,
        olFolderInbox = 6,
        olFolderDrafts = 16
    }

    public enum OlInspectorClose
    {
        olSave = 0
    }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_OptionsPagesAddEventHandler(PropertyPages Pages);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public interface PropertyPage
    {
        void Apply();
        bool Dirty { get; }
        void GetPageInfo(ref string HelpFile, ref int HelpContext);
    }

    public interface PropertyPageSite
    {
        Application Application { get; }
        void OnStatusChange();
    }

    public class Application
    {
        readonly NameSpace session;

        public Application(NameSpace session)
        {
            this.session = session;
            session.Application = this;
        }

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        public event ApplicationEvents_11_OptionsPagesAddEventHandler OptionsPagesAdd;

        public Explorers Explorers { get; } = new Explorers();
        public Inspectors Inspectors { get; } = new Inspectors();

        public NameSpace GetNamespace(string Type)
        {
            // The Type argument is ignored and this one session is returned, whereas Outlook
            // supports only "MAPI".
            return session;
        }

        internal bool RaiseItemSend(object item)
        {
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return cancel;
        }

        internal void RaiseOptionsPagesAdd(PropertyPages pages)
        {
            OptionsPagesAdd?.Invoke(pages);
        }
    }

    // Outlook's open main windows and item windows: the host sets how many there are.
    public class Explorers
    {
        public int Count { get; set; }
    }

    public class Inspectors
    {
        public int Count { get; set; }
    }

    public class PropertyPages
    {
        internal readonly List<KeyValuePair<object, string>> Added = new List<KeyValuePair<object, string>>();

        /// <summary>
        /// Add only records the page and its title in this stub; Outlook adds the page as a tab in
        /// its Options dialog.
        /// </summary>
        public void Add(object Page, string Title)
        {
            Added.Add(new KeyValuePair<object, string>(Page, Title));
        }
    }

    public class NameSpace
    {
        public NameSpace(string profileName)
        {
            CurrentProfileName = profileName;
        }

        public Application Application { get; internal set; }
        public string CurrentProfileName { get; }
        public Recipient CurrentUser { get; set; }
        public Stores Stores { get; } = new Stores();
        public Accounts Accounts { get; } = new Accounts();
        public Folders Folders { get; } = new Folders();

        public Store DefaultStore
        {
            // This stub treats the first store added as the default store, while Outlook takes the
            // profile's default store.
            get { return Stores.List.FirstOrDefault(); }
        }
    }

    // Outlook's collections are 1-based; enumeration walks a copy, so handlers may change the list.
    public class Collection<T> : IEnumerable
    {
        internal readonly List<T> List = new List<T>();

        public int Count
        {
            get { return List.Count; }
        }

        public T this[int Index]
        {
            get { return List[Index - 1]; }
        }

        public IEnumerator GetEnumerator()
        {
            return List.ToList().GetEnumerator();
        }
    }

    public class Stores : Collection<Store>
    {
    }

    public class Accounts : Collection<Account>
    {
    }

    public class Folders : Collection<MAPIFolder>
    {
    }

    public class Recipients : Collection<Recipient>
    {
        // Resolves a one-off address: "Name <a@b>", "Name [smtp:a@b]" or "Name [smtp:<a@b>]".
        public Recipient Add(string Name)
        {
            int open = Name.IndexOfAny(new[] { '<', '[' });
            string address = open < 0 ? Name : Name.Substring(open + 1, Name.Length - open - 2);
            if (address.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase))
            {
                address = address.Substring(5);
            }
            Recipient recipient = new Recipient { Name = open > 0 ? Name.Substring(0, open).Trim() : address, Address = address };
            List.Add(recipient);
            return recipient;
        }

        public void Remove(int Index)
        {
            List.RemoveAt(Index - 1);
        }
    }

    public class Recipient
    {
        public string Name { get; set; }
        public string Address { get; set; }
        public AddressEntry AddressEntry { get; set; }
    }

    public class AddressEntry
    {
        public string Type { get; set; }
        public ExchangeUser ExchangeUser { get; set; }

        public ExchangeUser GetExchangeUser()
        {
            return ExchangeUser;
        }
    }

    public class ExchangeUser
    {
        public string Name { get; set; }
        public string PrimarySmtpAddress { get; set; }
    }

    public class Account
    {
        public OlAccountType AccountType { get; set; }
        public string DisplayName { get; set; }
        public string UserName { get; set; }
        public string SmtpAddress { get; set; }
        public Store DeliveryStore { get; set; }
        public Recipient CurrentUser { get; set; }
    }

    public class Store
    {
        readonly Dictionary<OlDefaultFolders, MAPIFolder> defaultFolders = new Dictionary<OlDefaultFolders, MAPIFolder>();
        readonly MAPIFolder root;

        public Store(NameSpace session, string displayName, byte[] entryId, OlExchangeStoreType type)
        {
            Session = session;
            DisplayName = displayName;
            StoreID = string.Concat(entryId.Select(b => b.ToString("X2")));
            ExchangeStoreType = type;
            root = new MAPIFolder(this, displayName);
            defaultFolders[OlDefaultFolders.olFolderInbox] = new MAPIFolder(this, "Inbox");
            defaultFolders[OlDefaultFolders.olFolderSentMail] = new MAPIFolder(this, "Sent Items");
            defaultFolders[OlDefaultFolders.olFolderDeletedItems] = new MAPIFolder(this, "Deleted Items");
            defaultFolders[OlDefaultFolders.olFolderDrafts] = new MAPIFolder(this, "Drafts");
            session.Stores.List.Add(this);
            session.Folders.List.Add(root);
        }

        internal NameSpace Session { get; }
        public string DisplayName { get; }
        public string StoreID { get; }
        public OlExchangeStoreType ExchangeStoreType { get; }

        public MAPIFolder GetRootFolder()
        {
            return root;
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            // Only Inbox, Sent Items, Deleted Items and Drafts exist in this stub, so other folder
            // types throw KeyNotFoundException; Outlook returns those folders too.
            return defaultFolders[FolderType];
        }
    }

    public class MAPIFolder
    {
        static int lastFolderNumber;

        internal MAPIFolder(Store store, string name)
        {
            Store = store;
            Name = name;
            EntryID = store.StoreID.Substring(0, 8) + (++lastFolderNumber).ToString("X8");
            Items = new Items(this);
        }

        public string Name { get; }
        public string EntryID { get; }
        public Store Store { get; }
        public Items Items { get; }

        public string StoreID
        {
            get { return Store.StoreID; }
        }
    }

    public class Items : Collection<object>
    {
        readonly MAPIFolder folder;

        internal Items(MAPIFolder folder)
        {
            this.folder = folder;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        // A new item in this folder: "IPM.Note" makes a MailItem, "IPM.Schedule.Meeting…" a MeetingItem.
        public object Add(string Type)
        {
            OutlookItem item = Type.StartsWith("IPM.Schedule.Meeting", StringComparison.OrdinalIgnoreCase)
                ? (OutlookItem)new MeetingItem(folder.Store.Session) : new MailItem(folder.Store.Session);
            item.MoveTo(folder);
            return item;
        }

        internal void Enter(OutlookItem item)
        {
            List.Add(item);
            ItemAdd?.Invoke(item);
        }

        internal void Leave(OutlookItem item)
        {
            List.Remove(item);
        }
    }

    public class PropertyAccessor
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // PT_STRING8 (…001E) and PT_UNICODE (…001F) of one tag are one property.
        static string Key(string name)
        {
            return name.EndsWith("001E", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 4) + "001F" : name;
        }

        public object GetProperty(string SchemaName)
        {
            object value;
            if (!properties.TryGetValue(Key(SchemaName), out value))
            {
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.");
            }
            return value;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            properties[Key(SchemaName)] = Value;
        }

        public void DeleteProperty(string SchemaName)
        {
            properties.Remove(Key(SchemaName));
        }

        public string BinaryToString(object Value)
        {
            return string.Concat(((byte[])Value).Select(b => b.ToString("X2")));
        }
    }

    // What mail and meeting items share: their folder, properties, sending and deleting.
    public abstract class OutlookItem
    {
        readonly NameSpace session;
        MAPIFolder folder;

        internal OutlookItem(NameSpace session)
        {
            this.session = session;
        }

        public object Parent
        {
            get { return folder; }
        }

        public PropertyAccessor PropertyAccessor { get; } = new PropertyAccessor();
        public Account SendUsingAccount { get; set; }
        public bool Sent { get; set; }

        /// <summary>
        /// Save does nothing in this stub; Outlook writes the item to its store.
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// Nothing is transmitted in this stub. Unless ItemSend cancels, the item is only marked
        /// sent and moved to Sent Items of the sending account's delivery store, or of the default
        /// store when no account is set.
        /// </summary>
        public void Send()
        {
            if (!session.Application.RaiseItemSend(this))
            {
                Sent = true;
                Store store = SendUsingAccount == null ? session.DefaultStore : SendUsingAccount.DeliveryStore;
                MoveTo(store.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
            }
        }

        public void Delete()
        {
            Store store = folder == null ? session.DefaultStore : folder.Store;
            MAPIFolder deletedItems = store.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (folder == deletedItems)
            {
                folder.Items.Leave(this);
                folder = null;
            }
            else
            {
                MoveTo(deletedItems);
            }
        }

        public object Move(MAPIFolder DestFldr)
        {
            MoveTo(DestFldr);
            return this;
        }

        internal void MoveTo(MAPIFolder destination)
        {
            if (folder != null)
            {
                folder.Items.Leave(this);
            }
            folder = destination;
            destination.Items.Enter(this);
        }
    }

    public class MailItem : OutlookItem
    {
        internal MailItem(NameSpace session) : base(session)
        {
        }

        public string To { get; set; } = "";
        public string CC { get; set; } = "";
        public string ReceivedByName { get; set; } = "";
        public string SentOnBehalfOfName { get; set; } = "";
        public Recipients ReplyRecipients { get; } = new Recipients();
    }

    public class MeetingItem : OutlookItem
    {
        internal MeetingItem(NameSpace session) : base(session)
        {
        }

        public string BillingInformation { get; set; } = "";

        /// <summary>
        /// Close does nothing in this stub, while Outlook closes the item and saves it as SaveMode
        /// says.
        /// </summary>
        public void Close(OlInspectorClose SaveMode)
        {
        }
    }
}
