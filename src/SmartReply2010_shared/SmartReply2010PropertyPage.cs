/*
 * Implements an Outlook options property page that lists sending identities and saves custom ones
 * as extra account records under the current mail profile's registry key in HKEY_CURRENT_USER. On
 * Load the page finds its host site, gets the MAPI namespace, lists Exchange mailboxes from the
 * Outlook object model, then reads back saved identity records and the reply address format from
 * the registry. The buttons change only the list in memory and raise the dirty flag through
 * SetIsDirty. Nothing reaches the registry until the host calls Apply, which deletes the saved
 * records and writes one for each savable row. The list's Type column decides which rows may be
 * edited, moved, deleted or saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Extensibility;

namespace SmartReply2010_shared {
    [ComVisible(true)]
    public partial class SmartReply2010PropertyPage : UserControl, PropertyPage {
        private const string sNone = "(none)";

        //property page caption DispatchId
        private const int captionDispID = -518;
        /// <summary>
        /// The host reads this through PropertyPage.Dirty. Change it only through SetIsDirty so
        /// that the host is told of the change.
        /// </summary>
        private bool isDirty = false;
        /// <summary>
        /// The host site, set in Load by InitializePropertyPageSite. SetIsDirty and InitSub both
        /// dereference it, so neither may run before Load.
        /// </summary>
        private PropertyPageSite propertyPageSite;

        /// <summary>
        /// The current profile name, set in InitSub. Every registry path below is built from it,
        /// and most registry helpers return empty results or do nothing while it is empty.
        /// </summary>
        private string sProfileName = "";
        /// <summary>
        /// These three hold the results of GetOLInfoByDeliveryStoreEntryID, which resets all three
        /// before it searches. GetVirtualAccounts also uses OlFrom and OlAccount as scratch, so
        /// read them right after the call that filled them.
        /// </summary>
        private string OlFrom = "";
        private string OlAccount = "";
        private string OlSendUsing = "";

        /// <summary>
        /// GetLVIMouse uses these two when no row lies under the pointer.
        /// </summary>
        private int intLastSelectedItemIndex = -1;
        private int intLastSelectedItemsCount = 0;

        /// <summary>
        /// Configured in Load. It also shows the full text of the detail labels, which have a fixed
        /// width of 260 and may clip long values.
        /// </summary>
        private System.Windows.Forms.ToolTip toolTip1 = new System.Windows.Forms.ToolTip();
        /// <summary>
        /// These are the values written into the Type column (subitem 1). The first three mark
        /// custom rows, which the page can edit, move, delete and save in Apply. The last two mark
        /// mailbox rows, which are rebuilt from the Outlook accounts at each load and never saved.
        /// Most checks compare these values ignoring case, but buttonClear_Click and the edit check
        /// in listView1_ItemSelectionChanged use exact equality.
        /// </summary>
        private string sType1 = "Additional Mbx";
        private string sType2 = "Non-default SMTP address";
        private string sType3 = "Custom address";
        private string sType4 = "Primary Mbx";
        private string sType5 = "Secondary Mbx";

        /// <summary>
        /// The MAPI namespace, kept from InitSub for the two populate buttons. It stays null when
        /// the host gives no Application; those buttons then only refresh the button states.
        /// </summary>
        private NameSpace oNS = null;

        /// <summary>
        /// Only builds the controls. The site lookup and list loading wait for the Load event, so
        /// nothing reached from here may call SetIsDirty.
        /// </summary>
        public SmartReply2010PropertyPage() {
            InitializeComponent();

            this.Load += new System.EventHandler(this.SmartReply2010PropertyPage_Load);
        }

        #region IPropertyPage Members
        /// <summary>
        /// The host calls this to save. The notice is shown modally before any write. Saving is a
        /// full rewrite: DeleteVirtualAccounts removes every record that carries the marker values
        /// CreateVirtualAccount writes, then each savable row is written again in list order. Rows
        /// deleted from the list therefore disappear from the registry, and no row is stored twice.
        /// </summary>
        void PropertyPage.Apply() {
            MessageBox.Show("The operation you selected will not complete until you quit and restart Microsoft Outlook", "SmartReply",
                            MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

            DeleteVirtualAccounts();

            string sType;
            string sAcctN;
            string sDN;
            int iPos;

            // Mailbox rows (sType4, sType5) match neither branch below. They keep empty strings
            // and are skipped by the check that follows.
            foreach (ListViewItem lvi in listView1.Items) {
                sType = lvi.SubItems[1].Text;
                sAcctN = "";
                sDN = "";
                if (string.Compare(sType, sType1, true) == 0) {
                    sAcctN = lvi.SubItems[2].Text.Trim();
                    sDN = lvi.SubItems[3].Text.Trim();
                } else
                    if ((string.Compare(sType, sType2, true) == 0) || (string.Compare(sType, sType3, true) == 0)) {
                        sAcctN = lvi.SubItems[2].Text.Trim();
                        sDN = lvi.SubItems[3].Text.Trim();
                        if (sDN.Contains("@")) {
                            iPos = sDN.LastIndexOf(" <");
                            // When " <" is not found after the first character, iPos is -1 or 0
                            // and the text is kept as it is.
                            if (iPos > 0) {
                                sDN = sDN.Substring(iPos + 2).Trim();
                                if (sDN.Substring(sDN.Length - 1) == ">")
                                    sDN = sDN.Substring(0, sDN.Length - 1).Trim();
                            }
                        }
                    }

                // A row is saved only if it has both a display name (column 2) and an address
                // (column 3). The row text becomes the account name and column 4 the send-using
                // account. Both signature arguments are empty, so CreateVirtualAccount writes no
                // signature values.
                if (!string.IsNullOrEmpty(sAcctN) && !string.IsNullOrEmpty(sDN)) {
                    CreateVirtualAccount(lvi.Text, sAcctN, sDN, sType, lvi.SubItems[4].Text, "", "");
                }
            }

            // Save Email Address Format
            int iFormatCode = 3;
            // Code 3 is the default when neither of the first two radios is checked. The codes
            // match the Tag values set on the radios in the designer and the values
            // GetEmailAddressFormat maps back to radios.
            if (radioAddressFormat1.Checked) {
                iFormatCode = 1;
            } else
                if (radioAddressFormat2.Checked) {
                iFormatCode = 2;
            }

            SetEmailAddressFormat(iFormatCode);

            // The flag is cleared last, so the host sees a clean page only after every write has
            // been attempted.
            SetIsDirty(false);
        }

        /// <summary>
        /// Returns isDirty, which SetIsDirty keeps in step with the OnStatusChange notification
        /// sent to the site.
        /// </summary>
        bool PropertyPage.Dirty {
            get { return isDirty; }
        }

        /// <summary>
        /// Leaves both arguments unchanged, so the page offers no help file or help context.
        /// </summary>
        void PropertyPage.GetPageInfo(ref string helpFile, ref int helpContext) {
        }
        #endregion

        #region Dispatch IDs
        /// <summary>
        /// Exposed to COM under captionDispID. It always returns the same text.
        /// </summary>
        [DispId(captionDispID)]
        public string Caption {
            get { return "SmartReply"; }
        }

        #endregion

        #region Implementation
        //set Dirty flag, and report
        //the change to the property page  site
        private void SetIsDirty(bool value) {
            isDirty = value;
            // Throws a NullReferenceException if called before InitializePropertyPageSite has set
            // the site, or if that lookup found no site.
            propertyPageSite.OnStatusChange();
        }

        /// <summary>
        /// Order matters here. The site must be found before InitSub runs, because InitSub reads
        /// the host Application from the site and ends by calling SetIsDirty.
        /// </summary>
        private void SmartReply2010PropertyPage_Load(object sender, EventArgs e) {
            InitializePropertyPageSite();

            // Delays are in milliseconds: a tip appears after 1 s, stays for 5 s, and reappears
            // after 0.5 s when the pointer moves between controls. ShowAlways keeps tips working
            // while the page is not the active window.
            toolTip1.AutoPopDelay = 5000;
            toolTip1.InitialDelay = 1000;
            toolTip1.ReshowDelay = 500;
            toolTip1.ShowAlways = true;
            toolTip1.SetToolTip(this.buttonClear, "Delete all custom Identities");
            toolTip1.SetToolTip(this.buttonUp, "Move selected item Up");
            toolTip1.SetToolTip(this.buttonDown, "Move selected item Down");


            InitSub();
        }

        /// <summary>
        /// Finds the object the host placed this control in and casts it to PropertyPageSite. It
        /// looks up the internal UnsafeNativeMethods type by its assembly-qualified name in the
        /// Windows Forms assembly, takes that type's nested IOleObject interface, and invokes
        /// GetClientSite on this control through reflection.
        /// </summary>
        private void InitializePropertyPageSite() {
            //invoke hidden native method get_ClientSite() to retrieve
            //this UserControl's  property page  site.
            string sysWFAssemblyName = typeof(System.Windows.Forms.Form).Assembly.FullName;
            Type nativeType = Type.GetType(
                    System.Reflection.Assembly.CreateQualifiedName(sysWFAssemblyName,
                                        "System.Windows.Forms.UnsafeNativeMethods")
            );
            // Type.GetType returns null instead of throwing when the type is absent. In that case
            // the parent form is tried instead, and propertyPageSite stays null if that form is
            // not a PropertyPageSite.
            if (nativeType == null) {
                propertyPageSite = FindForm() as PropertyPageSite;
                return;
            }

            Type nativeIOleObject = nativeType.GetNestedType("IOleObject");
            System.Reflection.MethodInfo methodinfo = nativeIOleObject.GetMethod("GetClientSite");

            // The direct cast throws InvalidCastException if the returned site does not implement
            // PropertyPageSite.
            propertyPageSite = (PropertyPageSite)methodinfo.Invoke(this, null);
        }


        /// <summary>
        /// Adds the five columns that every row must fill, in this order: account name (item text),
        /// type, display name, e-mail address and send-using account. Code throughout reads them by
        /// position as SubItems[0] to SubItems[4], so this order must match CreateLVString.
        /// </summary>
        private void CreateHeaders(ListView lv) {
            System.Windows.Forms.ColumnHeader headerAcctName = new System.Windows.Forms.ColumnHeader();
            headerAcctName.Text = "Account Name";
            headerAcctName.Width = 200;
            lv.Columns.Add(headerAcctName);

            System.Windows.Forms.ColumnHeader headerType = new System.Windows.Forms.ColumnHeader();
            headerType.Text = "Type";
            headerType.Width = 50;
            lv.Columns.Add(headerType);

            System.Windows.Forms.ColumnHeader headerDisplayName = new System.Windows.Forms.ColumnHeader();
            headerDisplayName.Text = "Display Name";
            headerDisplayName.Width = 50;
            lv.Columns.Add(headerDisplayName);

            System.Windows.Forms.ColumnHeader headerEmailAddress = new System.Windows.Forms.ColumnHeader();
            headerEmailAddress.Text = "E-mail Address";
            headerEmailAddress.Width = 50;
            lv.Columns.Add(headerEmailAddress);

            System.Windows.Forms.ColumnHeader headerSendUsing = new System.Windows.Forms.ColumnHeader();
            headerSendUsing.Text = "Send Using";
            headerSendUsing.Width = 50;
            lv.Columns.Add(headerSendUsing);
        }

        /// <summary>
        /// Rebuilds the list from scratch. ListView.Clear removes the columns as well as the items,
        /// which is why the headers are recreated straight after it.
        /// </summary>
        private void InitSub() {
            listView1.Clear();

            CreateHeaders(listView1);

            Microsoft.Office.Interop.Outlook.Application OlApp = null;
            // Any failure in reaching the host Application is swallowed. With no Application the
            // page keeps an empty list, and oNS keeps whatever value it had.
            try {
                OlApp = propertyPageSite.Application;
            } catch { }

            if (OlApp != null) {
                // Keeping the namespace in oNS lets the populate buttons query stores and accounts
                // later.
                oNS = OlApp.GetNamespace("MAPI");
                OlApp = null;
            }

            if (oNS != null) {
                sProfileName = oNS.CurrentProfileName;

                // Stores is needed to match each account to its delivery store. If it cannot be
                // read, nothing further is loaded, including the saved identities and the address
                // format.
                Stores objStores = null;
                try {
                    objStores = oNS.Stores;
                } catch { }

                if (objStores != null) {
                    // Collect Mailboxes
                    Accounts objAccounts = null;
                    try {
                        objAccounts = oNS.Accounts;
                    } catch { }

                    if (objAccounts != null) {
                        listView1.BeginUpdate();
                        // Each account has its own try block, so an account that throws is skipped
                        // without stopping the loop.
                        foreach (Account objAccount in objAccounts) {
                            try {
                                // Only Exchange accounts whose current user resolves to an "EX"
                                // address entry are listed. The user name and primary SMTP address
                                // come from the Exchange user, and they stay empty if that lookup
                                // throws.
                                if (objAccount.AccountType == OlAccountType.olExchange) {
                                    AddressEntry objAE = null;
                                    try {
                                        objAE = objAccount.CurrentUser.AddressEntry;
                                    } catch { }

                                    if (objAE != null) {
                                        if (objAE.Type == "EX") {
                                            string sUserName = "";
                                            string sPrimarySmtpAddress = "";

                                            try {
                                                ExchangeUser eUser = objAE.GetExchangeUser();
                                                sUserName = eUser.Name;
                                                sPrimarySmtpAddress = eUser.PrimarySmtpAddress;
                                            } catch { }

                                            // Find the corr. Store
                                            foreach (Store objStore in objStores) {
                                                // Store IDs are compared ignoring case. The first
                                                // matching store decides the row type: primary when
                                                // its Exchange store type is the primary mailbox,
                                                // secondary otherwise. The loop stops there.
                                                if (objStore != null
                                                 && string.Compare(objAccount.DeliveryStore.StoreID, objStore.StoreID, true) == 0) {
                                                    string sStoreType = sType5; //"Secondary";
                                                    if (objStore.ExchangeStoreType == OlExchangeStoreType.olPrimaryExchangeMailbox) {
                                                        sStoreType = sType4; //"Primary";
                                                    }

                                                    // Passing true gives the row the page background
                                                    // instead of white, which marks it as a mailbox row.
                                                    // The account display name goes into the send-using
                                                    // column, where GetDisplayName later looks it up.
                                                    CreateLVString(listView1, objAccount.DisplayName, sStoreType, sUserName, sPrimarySmtpAddress, objAccount.DisplayName, true);

                                                    break;
                                                }
                                            }
                                        }
                                        objAE = null;
                                    }
                                }
                            } catch { }
                        }

                        objAccounts = null;
                    }

                    listView1.EndUpdate();
                    listView1.View = System.Windows.Forms.View.Details;

                    objStores = null;

                    // Additional Mailboxes
                    GetVirtualAccounts();

                    // Checking a radio here raises its CheckedChanged handler, which sets the
                    // dirty flag. The SetIsDirty(false) at the end undoes this, so a freshly
                    // loaded page starts clean.
                    GetEmailAddressFormat();

                    string sVer = "SmartReply 2010 ver. " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    sVer = sVer + " (DEMO)";
                    label4.Text = sVer;

                    // Selecting the first row raises ItemSelectionChanged when the selection
                    // changes, which sets the button states and the detail labels.
                    if (listView1.Items.Count > 0) {
                        listView1.Items[0].Selected = true;
                        listView1.Items[0].EnsureVisible();
                    }

                    // Must stay after every step above that can raise the dirty flag.
                    SetIsDirty(false);
                }
            }
        }

        /// <summary>
        /// Appends one row at the end of lv, with lviText as the item text and the four strings as
        /// columns 1 to 4, then focuses, selects and scrolls to it. Because new rows always go to
        /// the end, rows that are re-added or edited appear at the bottom. blnDisabled changes only
        /// the background colour: the control's own colour for mailbox rows, white for custom rows.
        /// </summary>
        private void CreateLVString(ListView lv, string lviText, string lvsi1Text, string lvsi2Text, string lvsi3Text, string lvsi4Text, bool blnDisabled) {
            ListViewItem objLVI;
            ListViewItem.ListViewSubItem objLVSI;

            objLVI = new ListViewItem(lviText);

            objLVSI = new ListViewItem.ListViewSubItem();
            objLVSI.Text = lvsi1Text;
            objLVI.SubItems.Add(objLVSI);

            objLVSI = new ListViewItem.ListViewSubItem();
            objLVSI.Text = lvsi2Text;
            objLVI.SubItems.Add(objLVSI);

            objLVSI = new ListViewItem.ListViewSubItem();
            objLVSI.Text = lvsi3Text;
            objLVI.SubItems.Add(objLVSI);

            objLVSI = new ListViewItem.ListViewSubItem();
            objLVSI.Text = lvsi4Text;
            objLVI.SubItems.Add(objLVSI);

            if (blnDisabled) {
                objLVI.BackColor = this.BackColor;
            } else {
                objLVI.BackColor = System.Drawing.Color.White;
            }

            lv.Items.Add(objLVI);
            // Index is read back after the add. If reading it throws, the row is still added but
            // not selected.
            int iSelectedItemIdx = -1;
            try {
                iSelectedItemIdx = objLVI.Index;
            } catch { }

            objLVI.Focused = true;

            objLVSI = null;
            objLVI = null;

            // MultiSelect is off in the designer, so selecting the new row replaces any earlier
            // selection and raises ItemSelectionChanged.
            if (iSelectedItemIdx > -1) {
                lv.Items[iSelectedItemIdx].Selected = true;
                lv.Items[iSelectedItemIdx].EnsureVisible();
            }
        }

        /// <summary>
        /// Fills OlFrom, OlAccount and OlSendUsing for the given store, leaving all three empty if
        /// nothing matches. It scans the subkeys of the profile key, hex-encodes each subkey's
        /// 01020fff binary value and compares the result with the store ID, ignoring case. On the
        /// first match it derives the address from the ID and reads the account name. It then
        /// follows the 01023d0c value to the account subkey whose Service UID has the same hex
        /// form, and reads the send-using account name there.
        /// </summary>
        private void GetOLInfoByDeliveryStoreEntryID(string sDeliveryStoreEntryID) {
            OlFrom = "";
            OlAccount = "";
            OlSendUsing = "";
            if (!string.IsNullOrEmpty(sProfileName)) {
                bool blnFound = false;

                string sMyMailKey = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\" + sProfileName;
                Microsoft.Win32.RegistryKey regHKCU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKeyProfile = null;
                try {
                    regSubKeyProfile = regHKCU.OpenSubKey(sMyMailKey);
                } catch { }

                if (regSubKeyProfile != null) {
                    string[] ssubkeyS1Names = regSubKeyProfile.GetSubKeyNames();

                    foreach (string sSubkeyS1 in ssubkeyS1Names) {
                        Microsoft.Win32.RegistryKey regSubKeyS1 = null;
                        try {
                            regSubKeyS1 = regSubKeyProfile.OpenSubKey(sSubkeyS1);
                        } catch { }

                        if (regSubKeyS1 != null) {
                            // Compare
                            string sPK = "";
                            byte[] bs8 = null;
                            try {
                                bs8 = (byte[])regSubKeyS1.GetValue("01020fff");
                            } catch { }

                            if (bs8 != null) {
                                // Each byte becomes two uppercase hex digits, so bytes 0A FF give
                                // "0AFF". The store ID passed in is compared in this form.
                                for (int i8 = 0; i8 < bs8.Count(); i8++) {
                                    sPK = sPK + string.Format("{0:X2}", bs8[i8]);
                                }

                                if (string.Compare(sPK, sDeliveryStoreEntryID, true) == 0) {
                                    blnFound = true;
                                    // The address is derived from the store ID string itself, not
                                    // read from the registry.
                                    OlFrom = GetAddressFromID(sDeliveryStoreEntryID);

                                    string sPrefKName = GetStrValueFromRegistry("001f3001", regSubKeyS1);
                                    if (!string.IsNullOrEmpty(sPrefKName)) {
                                        OlAccount = sPrefKName.Trim();
                                    }

                                    // Find default SendUsing account
                                    string sSendAccountID = "";
                                    bs8 = null;
                                    try {
                                        bs8 = (byte[])regSubKeyS1.GetValue("01023d0c");
                                    } catch { }

                                    if (bs8 != null) {
                                        for (int i8 = 0; i8 < bs8.Count(); i8++) {
                                            sSendAccountID = sSendAccountID + string.Format("{0:X2}", bs8[i8]);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(sSendAccountID)) {
                                        bool blnSendAccountNameFound = false;
                                        // From here the search moves to the account subkey of the
                                        // same profile key, reusing sMyMailKey to hold that
                                        // subkey's name.
                                        sMyMailKey = "9375CFF0413111d3B88A00104B2A6676";

                                        Microsoft.Win32.RegistryKey regSubKeyS1Svc = null;
                                        try {
                                            regSubKeyS1Svc = regSubKeyProfile.OpenSubKey(sMyMailKey);
                                        } catch { }

                                        if (regSubKeyS1Svc != null) {
                                            string[] ssubkeyS1SvcNames = regSubKeyS1Svc.GetSubKeyNames();
                                            foreach (string sSubkeyS1Svc in ssubkeyS1SvcNames) {
                                                Microsoft.Win32.RegistryKey regSubKeyS1SvcAcc = null;
                                                try {
                                                    regSubKeyS1SvcAcc = regSubKeyS1Svc.OpenSubKey(sSubkeyS1Svc);
                                                } catch { }

                                                if (regSubKeyS1SvcAcc != null) {
                                                    sPK = "";
                                                    bs8 = null;
                                                    try {
                                                        bs8 = (byte[])regSubKeyS1SvcAcc.GetValue("Service UID");
                                                    } catch { }

                                                    if (bs8 != null) {
                                                        for (int i8 = 0; i8 < bs8.Count(); i8++) {
                                                            sPK = sPK + string.Format("{0:X2}", bs8[i8]);
                                                        }

                                                        // Only the first account with a matching Service UID
                                                        // is used; the check below ends the loop once it is
                                                        // found.
                                                        if (string.Compare(sPK, sSendAccountID, true) == 0) {
                                                            blnSendAccountNameFound = true;
                                                            OlSendUsing = GetStrValueFromRegistry("Account Name", regSubKeyS1SvcAcc);
                                                        }
                                                    }

                                                    regSubKeyS1SvcAcc.Close();
                                                }

                                                if (blnSendAccountNameFound) {
                                                    break;
                                                }
                                            }

                                            regSubKeyS1Svc.Close();
                                        }
                                    }
                                }
                            }

                            regSubKeyS1.Close();
                        }

                        // Stops at the first profile subkey whose ID matches.
                        if (blnFound) {
                            break;
                        }
                    }

                    regSubKeyProfile.Close();
                }
            }
        }

        /// <summary>
        /// Reads value sV of rkey as UTF-16 bytes and returns the text with trailing NULs and
        /// surrounding spaces removed. A missing value, or one that is not binary and so fails the
        /// cast, gives an empty string. Example: bytes 41 00 42 00 00 00 decode to "AB" followed by
        /// a NUL, and the method returns "AB".
        /// </summary>
        private string GetStrValueFromRegistry(string sV, Microsoft.Win32.RegistryKey rkey) {
            string sResult = "";

            byte[] bs8 = null;
            try {
                bs8 = (byte[])rkey.GetValue(sV);
            } catch { }

            if (bs8 != null) {
                sResult = System.Text.Encoding.Unicode.GetString(bs8).TrimEnd('\0');
            }

            return sResult.Trim();
        }

        /// <summary>
        /// Turns the hex ID back into bytes and reads them as ASCII. It then splits the text at NUL
        /// characters, drops empty pieces, and returns the last piece trimmed, or an empty string
        /// if there is none. Example: "41420043440000" becomes bytes 41 42 00 43 44 00 00, which
        /// split into "AB" and "CD", so the result is "CD". The ASCII decoder turns bytes above 7F
        /// into '?'.
        /// </summary>
        private string GetAddressFromID(string sID) {
            string sResult = "";

            string[] seps = new string[] { "\0" };
            string[] sIDVals = System.Text.Encoding.ASCII.GetString(StringToByteArray(sID)).Split(seps, StringSplitOptions.RemoveEmptyEntries);
            if (sIDVals.Length > 0) {
                string sPart = sIDVals[sIDVals.Length - 1].Trim();
                sIDVals = null;

                if (sPart.Length > 0)
                    sResult = sPart;
            }

            return sResult;
        }

        /// <summary>
        /// Parses pairs of hex digits, in either case, into bytes: "0AFF" gives {10, 255}. The
        /// input must be an even-length string of hex digits. A non-hex pair makes Convert.ToByte
        /// throw, and an odd length makes the last Substring run past the end.
        /// </summary>
        private static byte[] StringToByteArray(string hex) {
            int NumberChars = hex.Length;

            byte[] bytes = new byte[NumberChars / 2];

            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);

            return bytes;
        }

        #endregion

        /// <summary>
        /// Starts a browser process by name, passing the page's link as the argument.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start("IExplore", " http://www.vendor.example");
        }

        /// <summary>
        /// Returns the row under the mouse position. When no row is there and the list is not
        /// empty, it falls back to the last row if the remembered selection count is below one, and
        /// otherwise to the row at the remembered index. It returns null when the list is empty or
        /// the remembered index is negative. The remembered index must still lie within the list.
        /// </summary>
        private ListViewItem GetLVIMouse(ListView lv, MouseEventArgs e) {
            ListViewItem lvi = lv.GetItemAt(e.X, e.Y);
            if (lvi == null && lv.Items.Count > 0) {
                if (intLastSelectedItemsCount < 1) {
                    if (lv.Items.Count > 0) {
                        lvi = lv.Items[lv.Items.Count - 1];
                    }
                } else if (intLastSelectedItemIndex >= 0) {
                    lvi = lv.Items[intLastSelectedItemIndex];
                }
            }

            return lvi;
        }

        /// <summary>
        /// Clears every current selection, then selects lvi if it is not null. Passing null leaves
        /// nothing selected.
        /// </summary>
        private void selListViewItem(ListView lv, ListViewItem lvi) {
            foreach (ListViewItem lviS in lv.SelectedItems) {
                lviS.Selected = false;
            }

            if (lvi != null) {
                lvi.Selected = true;
            }
        }

        /// <summary>
        /// Replaces all non-default SMTP address rows with rows read from the profile. For each
        /// Exchange account it finds the delivery store, reads that store's address list through
        /// GetAddresses, and adds one row per entry that starts with lowercase "smtp:".
        /// </summary>
        private void buttonAdAddresses_Click(object sender, EventArgs e) {
            if (oNS != null) {
                Stores objStores = null;
                try {
                    objStores = oNS.Stores;
                } catch { }

                if (objStores != null) {
                    string sType = sType2;

                    // Clear LV
                    listView1.BeginUpdate();

                    // Walking backwards means each removal does not shift the rows still to be
                    // visited.
                    for (int i = listView1.Items.Count - 1; i >= 0; i--) {
                        string s = listView1.Items[i].SubItems[1].Text;
                        if (string.Compare(s, sType, true) == 0) {
                            listView1.Items[i].Remove();
                        }
                    }

                    Accounts objAccounts = null;
                    try {
                        objAccounts = oNS.Accounts;
                    } catch { }

                    if (objAccounts != null) {
                        foreach (Account objAccount in objAccounts) {
                            try {
                                if (objAccount.AccountType == OlAccountType.olExchange) {
                                    foreach (Store objStore in objStores) {
                                        if (objStore != null
                                         && string.Compare(objAccount.DeliveryStore.StoreID, objStore.StoreID, true) == 0) {
                                            // GetAddresses returns the entries separated by NUL
                                            // characters. An empty result ends the search for this
                                            // account.
                                            string sAddrs = GetAddresses(objStore.StoreID);
                                            string[] sep3 = new string[] { "\0" };
                                            string[] sep = sAddrs.Split(sep3, StringSplitOptions.RemoveEmptyEntries);
                                            if (sep.Length <= 0)
                                                break;
                                            foreach (string sInd in sep) {
                                                // StartsWith is case-sensitive here, so entries
                                                // beginning with uppercase "SMTP:" are not taken.
                                                if (sInd.StartsWith("smtp:")) {
                                                    string sDN = GetDisplayName(objAccount.DisplayName).Trim();

                                                    string sEmail = sInd.Substring(5).Trim();

                                                    string sAccName = sDN + " <" + sEmail + ">";
                                                    sAccName = sAccName.Trim();

                                                    CreateLVString(listView1, sAccName, sType, sDN, sEmail, objAccount.DisplayName, false);

                                                    SetIsDirty(true);
                                                }
                                            }

                                            // Only the first matching store is read for each
                                            // account.
                                            break;
                                        }
                                    }
                                }
                            } catch { }

                        }

                        objAccounts = null;
                    }

                    listView1.EndUpdate();

                    objStores = null;
                }
            }

            // The handler ignores its arguments, so calling it with nulls simply recomputes the
            // button states and labels after the list has changed.
            listView1_ItemSelectionChanged(null, null);
        }

        /// <summary>
        /// Replaces all additional-mailbox rows with one row per store whose Exchange store type is
        /// olExchangeMailbox, after removing existing rows of that type backwards. Profile data for
        /// each store comes through the Ol fields, which are read straight after
        /// GetOLInfoByDeliveryStoreEntryID fills them. A row is added even when no profile entry
        /// matched and those fields are empty. Apply skips such rows because their display name or
        /// address is empty.
        /// </summary>
        private void buttonAdditionalMailboxes_Click(object sender, EventArgs e) {
            if (oNS != null) {
                Stores objStores = null;
                try {
                    objStores = oNS.Stores;
                } catch { }

                if (objStores != null) {
                    string sType = sType1;

                    // Clear LV
                    listView1.BeginUpdate();

                    for (int i = listView1.Items.Count - 1; i >= 0; i--) {
                        string s = listView1.Items[i].SubItems[1].Text;
                        if (string.Compare(s, sType, true) == 0) {
                            listView1.Items[i].Remove();
                        }
                    }

                    foreach (Store objStore in objStores) {
                        if (objStore != null) {
                            if (objStore.ExchangeStoreType == OlExchangeStoreType.olExchangeMailbox) {
                                GetOLInfoByDeliveryStoreEntryID(objStore.StoreID);

                                // The row text wraps the account name. Example: account "Sales"
                                // gives "EX MBX [Sales]", with "Sales" also as the display name.
                                CreateLVString(listView1, "EX MBX [" + OlAccount + "]", sType, OlAccount, OlFrom, OlSendUsing, false);

                                SetIsDirty(true);
                            }
                        }
                    }

                    listView1.EndUpdate();


                    objStores = null;
                }
            }

            listView1_ItemSelectionChanged(null, null);
        }

        /// <summary>
        /// Adds one row for each saved identity record in the profile's account key. A subkey
        /// counts as a saved record when its clsid equals the one CreateVirtualAccount writes and
        /// its Is Account Disabled value is 1, which is the same test DeleteVirtualAccounts uses.
        /// Subkey names are sorted ignoring case. CreateVirtualAccount names subkeys with eight hex
        /// digits, so records come back in ascending ID order.
        /// </summary>
        private void GetVirtualAccounts() {
            if (!string.IsNullOrEmpty(sProfileName)) {
                String sSubKeyS1Path = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\"
                                     + sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
                Microsoft.Win32.RegistryKey CU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKeyS1 = null;
                try {
                    regSubKeyS1 = CU.OpenSubKey(sSubKeyS1Path);
                } catch { }

                if (regSubKeyS1 != null) {
                    string[] ssubkeyS1Names = regSubKeyS1.GetSubKeyNames();
                    Array.Sort(ssubkeyS1Names, StringComparer.OrdinalIgnoreCase);

                    foreach (string sSubkeyS1 in ssubkeyS1Names) {
                        Microsoft.Win32.RegistryKey regSubKeyS1a = null;
                        try {
                            regSubKeyS1a = CU.OpenSubKey(sSubKeyS1Path + "\\" + sSubkeyS1);
                        } catch { }

                        if (regSubKeyS1a != null) {
                            string sGUID = "";
                            try {
                                sGUID = regSubKeyS1a.GetValue("clsid").ToString();
                            } catch { }

                            if (string.Compare(sGUID, "{ED475411-B0D6-11D2-8C3B-00104B2A6676}", true) == 0) { // V.Mbx
                                int irDisAcc = 0;
                                try {
                                    // A missing value, or one that is not an int, leaves 0, so
                                    // this subkey is skipped.
                                    irDisAcc = (int)regSubKeyS1a.GetValue("Is Account Disabled");
                                } catch { }

                                if (irDisAcc == 1) {
                                    try {
                                        OlFrom = GetStrValueFromRegistry("Email", regSubKeyS1a);
                                    } catch { }

                                    string sSendUsing = "";
                                    string sSendUsingAcntID = "";
                                    try {
                                        sSendUsingAcntID = GetStrValueFromRegistry("Send Using Account ID", regSubKeyS1a);
                                    } catch { }

                                    try {
                                        OlAccount = GetStrValueFromRegistry("Account Name", regSubKeyS1a);
                                    } catch { }

                                    // The Type column is restored from the stored
                                    // VirtualAccountType, so a row keeps its type across a save
                                    // and reload.
                                    string sVAT = GetStrValueFromRegistry("VirtualAccountType", regSubKeyS1a);
                                    string sDispName = GetStrValueFromRegistry("Display Name", regSubKeyS1a);

                                    // The stored ID is the name of an Exchange service subkey.
                                    // GetExchangeAccountNameByID turns it back into the account
                                    // name shown in the send-using column.
                                    if (!string.IsNullOrEmpty(sSendUsingAcntID)) {
                                        sSendUsing = GetExchangeAccountNameByID(sSendUsingAcntID);
                                    }

                                    CreateLVString(listView1, OlAccount, sVAT, sDispName, OlFrom, sSendUsing, false);
                                }
                            }

                            regSubKeyS1a.Close();
                            regSubKeyS1a = null;
                        }
                    }

                    regSubKeyS1.Close();
                    regSubKeyS1 = null;
                }
            }
        }

        /// <summary>
        /// Removes every saved identity record from the profile's account key and takes its ID out
        /// of the binary list value. A subkey is deleted only when it has the virtual clsid and an
        /// Is Account Disabled value of 1, the markers CreateVirtualAccount writes, so other
        /// account subkeys are left alone.
        /// </summary>
        private void DeleteVirtualAccounts() {
            if (!string.IsNullOrEmpty(sProfileName)) {
                String sSubKeyS1Path = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\"
                                     + sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
                Microsoft.Win32.RegistryKey CU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKeyS1 = null;
                try {
                    regSubKeyS1 = CU.OpenSubKey(sSubKeyS1Path, true);
                } catch { }

                if (regSubKeyS1 != null) {
                    // The names are read once before the loop, so deleting subkeys inside the loop
                    // does not disturb the enumeration.
                    string[] ssubkeyS1Names = regSubKeyS1.GetSubKeyNames();

                    foreach (string sSubkeyS1 in ssubkeyS1Names) {
                        Microsoft.Win32.RegistryKey regSubKeyS1a = null;
                        try {
                            regSubKeyS1a = regSubKeyS1.OpenSubKey(sSubkeyS1);
                        } catch { }

                        if (regSubKeyS1a != null) {
                            string sGUID = "";
                            try {
                                sGUID = regSubKeyS1a.GetValue("clsid").ToString();
                            } catch { }

                            int irDisAcc = 0;
                            if (string.Compare(sGUID, "{ED475411-B0D6-11D2-8C3B-00104B2A6676}", true) == 0) { // V.Mbx
                                try {
                                    irDisAcc = (int)regSubKeyS1a.GetValue("Is Account Disabled");
                                } catch { }
                            }

                            // The subkey is closed before DeleteSubKey below removes it.
                            regSubKeyS1a.Close();
                            regSubKeyS1a = null;

                            if (irDisAcc == 1) {
                                regSubKeyS1.DeleteSubKey(sSubkeyS1);

                                byte[] bs8 = null;
                                try {
                                    bs8 = (byte[])regSubKeyS1.GetValue("{ED475418-B0D6-11D2-8C3B-00104B2A6676}");
                                } catch { }

                                if (bs8 != null) {
                                    int iLen = bs8.Length;
                                    byte[] bsR8 = new byte[iLen];
                                    // The subkey name is parsed as hex to give the ID. The list
                                    // value holds IDs as 4-byte entries in BitConverter byte
                                    // order, which is little-endian on x86 and x64. Example:
                                    // subkey "0000000A" gives 10, which becomes bytes 0A 00 00 00.
                                    Int32 l32 = Convert.ToInt32(sSubkeyS1, 16);
                                    byte[] bs4 = BitConverter.GetBytes(l32);

                                    int k = 0;
                                    for (int i = 0; i < iLen; i++) {

                                        // Only matches that start on a 4-byte boundary are
                                        // dropped; every other byte is copied to bsR8. Example:
                                        // list 05 00 00 00 0A 00 00 00 with ID 10 leaves 05 00 00
                                        // 00, k ends at 4, and the array is cut to that length.
                                        if ((i % 4 == 0) && (i + 3 < iLen) && (bs8[i] == bs4[0]) && (bs8[i + 1] == bs4[1]) && (bs8[i + 2] == bs4[2]) && (bs8[i + 3] == bs4[3])) {
                                            i = i + 3;
                                        } else {
                                            bsR8[k] = bs8[i];
                                            k = k + 1;
                                        }
                                    }
                                    Array.Resize(ref bsR8, k);

                                    try {
                                        regSubKeyS1.SetValue("{ED475418-B0D6-11D2-8C3B-00104B2A6676}", bsR8);
                                    } catch { }

                                    bsR8 = null;
                                    bs8 = null;
                                    bs4 = null;
                                }
                            }
                        }
                    }

                    regSubKeyS1.Close();
                    regSubKeyS1 = null;
                }
            }
        }

        /// <summary>
        /// Reads ReplyAddressFormat from the profile's account key and checks the matching radio
        /// button. A missing key, a missing value, or a value that is not an int keeps the default
        /// of 3. Any value other than 1 or 2 also selects the third button.
        /// </summary>
        private void GetEmailAddressFormat() {
            int iFormatCode = 3;

            string sMyMailKey = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\" +
            sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
            Microsoft.Win32.RegistryKey regHKCU = Microsoft.Win32.Registry.CurrentUser;

            Microsoft.Win32.RegistryKey regSubKey = null;
            try {
                regSubKey = regHKCU.OpenSubKey(sMyMailKey);
            } catch { }

            if (regSubKey != null) {
                try {
                    iFormatCode = (int)regSubKey.GetValue("ReplyAddressFormat");
                } catch { }

                regSubKey.Close();
                regSubKey = null;
            }

            if (iFormatCode == 1) {
                radioAddressFormat1.Checked = true;
            } else if (iFormatCode == 2) {
                radioAddressFormat2.Checked = true;
            } else {
                radioAddressFormat3.Checked = true;
            }
        }

        /// <summary>
        /// Writes the code as a DWORD named ReplyAddressFormat, the value GetEmailAddressFormat
        /// reads. If the key cannot be opened for writing, nothing is stored. A failure inside
        /// SetValue is not caught here and reaches the caller, Apply.
        /// </summary>
        private void SetEmailAddressFormat(int iFormatCode) {
            string sMyMailKey = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\" +
                                sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
            Microsoft.Win32.RegistryKey regHKCU = Microsoft.Win32.Registry.CurrentUser;

            Microsoft.Win32.RegistryKey regSubKey = null;
            try {
                regSubKey = regHKCU.OpenSubKey(sMyMailKey, true);
            } catch { }

            if (regSubKey != null) {
                regSubKey.SetValue("ReplyAddressFormat", iFormatCode, Microsoft.Win32.RegistryValueKind.DWord);

                regSubKey.Close();
                regSubKey = null;
            }
        }

        /// <summary>
        /// Writes one identity record as a new subkey of the profile's account key, then records
        /// its ID. The subkey is named from NextAccountID as eight uppercase hex digits, so ID 10
        /// gives "0000000A". Text values are stored as binary UTF-16 with a trailing NUL, the form
        /// GetStrValueFromRegistry reads back. The clsid and an Is Account Disabled value of 1 are
        /// what GetVirtualAccounts and DeleteVirtualAccounts look for.
        /// </summary>
        private void CreateVirtualAccount(string sAccName, string sDisplayName, string sSMTPAddress,
                                          string sVirtualAccountType, string sSendUsing,
                                          string sSig, string sRFSig) {
            // Get Next Internal GUID
            int iGUID = GetNextAccountID();

            // An ID of 0 means NextAccountID could not be read, and then nothing is written.
            if (iGUID > 0) {
                // Write Account Record
                string sMyMailKey = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\" +
                                     sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
                string sMyMailAccKey = sMyMailKey + "\\" + string.Format("{0:X8}", iGUID);

                Microsoft.Win32.RegistryKey regHKCU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKey = null;
                try {
                    regSubKey = regHKCU.CreateSubKey(sMyMailAccKey);
                } catch { }

                if (regSubKey != null) {
                    sAccName = sAccName + '\0';
                    sDisplayName = sDisplayName + '\0';
                    sSMTPAddress = sSMTPAddress + '\0';

                    byte[] bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sAccName);
                    regSubKey.SetValue("Account Name", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);

                    regSubKey.SetValue("clsid", "{ED475411-B0D6-11D2-8C3B-00104B2A6676}", Microsoft.Win32.RegistryValueKind.String);

                    bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sDisplayName);
                    regSubKey.SetValue("Display Name", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);

                    bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sSMTPAddress);
                    regSubKey.SetValue("Email", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);

                    regSubKey.SetValue("POP3 Remember Passwd", 0, Microsoft.Win32.RegistryValueKind.DWord);

                    // This local sNone hides the class constant of the same name. The three values
                    // below all get the text "none".
                    string sNone = @"none" + '\0';
                    bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sNone);
                    regSubKey.SetValue("POP3 Server", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);
                    regSubKey.SetValue("POP3 User", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);
                    regSubKey.SetValue("SMTP Server", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);

                    regSubKey.SetValue("Is Account Disabled", 1, Microsoft.Win32.RegistryValueKind.DWord);

                    // SendUsing
                    string sSendUsingAccountID = GetExchangeAccountIDbyName(sSendUsing);
                    // When the named send-using account is not found, the first Exchange account
                    // from GetExchangeAccounts is used. If there is none, an empty ID is written.
                    if (string.IsNullOrEmpty(sSendUsingAccountID)) {

                        string sAccounts = GetExchangeAccounts();
                        if (!string.IsNullOrEmpty(sAccounts)) {
                            string[] sep = sAccounts.Split('\n');
                            if (sep.Length > 0) {
                                sSendUsingAccountID = GetExchangeAccountIDbyName(sep[0]);
                            }
                        }

                    }

                    // The ID is the service subkey name, written without a trailing NUL.
                    // GetStrValueFromRegistry trims either form.
                    bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sSendUsingAccountID);
                    regSubKey.SetValue("Send Using Account ID", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);

                    bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sVirtualAccountType);
                    regSubKey.SetValue("VirtualAccountType", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);


                    // Non-Standard entries
                    if (!string.IsNullOrEmpty(sSig)) {
                        sSig = sSig + '\0';

                        bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sSig);
                        regSubKey.SetValue("New Signature", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);
                    }

                    if (!string.IsNullOrEmpty(sSig)) {
                        sRFSig = sRFSig + '\0';

                        bsUTF16 = System.Text.Encoding.Unicode.GetBytes(sRFSig);
                        regSubKey.SetValue("Reply-Forward Signature", bsUTF16, Microsoft.Win32.RegistryValueKind.Binary);
                    }

                    regSubKey.Close();
                    regSubKey = null;
                }

                // NextAccountID
                try {
                    regSubKey = regHKCU.OpenSubKey(sMyMailKey, true);
                } catch { }

                if (regSubKey != null) {
                    try {
                        // The counter is advanced so that the next record gets a new subkey name.
                        regSubKey.SetValue("NextAccountID", iGUID + 1, Microsoft.Win32.RegistryValueKind.DWord);
                    } catch { }

                    byte[] bsMultiStr = null;
                    try {
                        bsMultiStr = (byte[])regSubKey.GetValue("{ED475418-B0D6-11D2-8C3B-00104B2A6676}");
                    } catch { }

                    // The new ID is appended as 4 bytes in BitConverter order. Example: an 8-byte
                    // list gains 0A 00 00 00 for ID 10 and becomes 12 bytes long. If the list
                    // value does not exist, it is not created.
                    if (bsMultiStr != null) {
                        int iLen = bsMultiStr.Length;
                        byte[] bsR = new byte[iLen + 4];
                        byte[] bsU = BitConverter.GetBytes(iGUID);

                        int ix;
                        for (ix = 0; ix < iLen; ix++) {
                            bsR[ix] = bsMultiStr[ix];
                        }
                        for (int l = iLen; l < iLen + 4; l++) {
                            bsR[l] = bsU[l - iLen];
                        }

                        try {
                            regSubKey.SetValue("{ED475418-B0D6-11D2-8C3B-00104B2A6676}", bsR);
                        } catch { }

                        bsR = null;
                        bsMultiStr = null;
                        bsU = null;
                    }

                    regSubKey.Close();
                    regSubKey = null;
                }
            }
        }

        /// <summary>
        /// Returns the NextAccountID DWORD from the profile's account key. It returns 0 when the
        /// profile name is empty, the key is missing, or the value is absent or not an int. It only
        /// reads; CreateVirtualAccount advances the counter after writing a record.
        /// </summary>
        private int GetNextAccountID() {
            int iResult = 0;
            if (!string.IsNullOrEmpty(sProfileName)) {
                Microsoft.Win32.RegistryKey regHKCU = Microsoft.Win32.Registry.CurrentUser;

                string sMyMailKey = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\" +
                sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
                Microsoft.Win32.RegistryKey regSubKey = null;
                try {
                    regSubKey = regHKCU.OpenSubKey(sMyMailKey);
                } catch { }

                if (regSubKey != null) {
                    try {
                        iResult = (int)regSubKey.GetValue("NextAccountID");
                    } catch { }

                    regSubKey.Close();
                }
            }

            return iResult;
        }

        /// <summary>
        /// Looks up the Exchange user name for an Outlook account. It searches mailbox rows from
        /// the bottom for one whose column 4 equals the account display name, ignoring case;
        /// InitSub puts the account display name in that column and the user name in column 2.
        /// Returns an empty string when no mailbox row matches.
        /// </summary>
        private string GetDisplayName(string oADisplayName) {
            string sResult = "";

            // Find corr. DisplayName
            for (int i = listView1.Items.Count - 1; i >= 0; i--) {
                string s = listView1.Items[i].SubItems[1].Text;
                if ((string.Compare(s, sType4, true) == 0) || (string.Compare(s, sType5, true) == 0)) {
                    s = listView1.Items[i].SubItems[4].Text;
                    if (string.Compare(s, oADisplayName, true) == 0) {
                        sResult = listView1.Items[i].SubItems[2].Text;
                        break;
                    }
                }
            }

            return sResult;
        }

        /// <summary>
        /// Returns the address list of the profile section whose 01020fff value matches the store
        /// ID, as UTF-16 text with entries separated by NUL characters. The match is found the same
        /// way as in GetOLInfoByDeliveryStoreEntryID. Its 01023d15 binary value, hex-encoded, names
        /// a second subkey of the profile key, and that subkey's 101f6637 binary value holds the
        /// list. Hex-encoding and then calling StringToByteArray gives back the original bytes.
        /// </summary>
        private string GetAddresses(string sDeliveryStoreEntryID) {
            string sResult = "";
            if (!string.IsNullOrEmpty(sProfileName)) {
                bool blnFound = false;

                string sMyMailKey = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\" + sProfileName;
                Microsoft.Win32.RegistryKey regHKCU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKeyProfile = null;
                try {
                    regSubKeyProfile = regHKCU.OpenSubKey(sMyMailKey);
                } catch { }

                if (regSubKeyProfile != null) {
                    string[] ssubkeyS1Names = regSubKeyProfile.GetSubKeyNames();

                    foreach (string sSubkeyS1 in ssubkeyS1Names) {
                        Microsoft.Win32.RegistryKey regSubKeyS1 = null;
                        try {
                            regSubKeyS1 = regSubKeyProfile.OpenSubKey(sSubkeyS1);
                        } catch { }

                        if (regSubKeyS1 != null) {
                            // Compare
                            string sPK = "";
                            byte[] bs8 = null;
                            try {
                                bs8 = (byte[])regSubKeyS1.GetValue("01020fff");
                            } catch { }

                            if (bs8 != null) {
                                for (int i8 = 0; i8 < bs8.Count(); i8++) {
                                    sPK = sPK + string.Format("{0:X2}", bs8[i8]);
                                }

                                if (string.Compare(sPK, sDeliveryStoreEntryID, true) == 0) {
                                    blnFound = true;
                                    // Get Address
                                    string sPRAddrsabk = "";
                                    bs8 = null;
                                    try {
                                        bs8 = (byte[])regSubKeyS1.GetValue("01023d15");
                                    } catch { }

                                    // The matched subkey is closed here because regSubKeyS1 is
                                    // then reused for the second subkey.
                                    regSubKeyS1.Close();
                                    regSubKeyS1 = null;

                                    if (bs8 != null) {
                                        for (int i8 = 0; i8 < bs8.Count(); i8++) {
                                            sPRAddrsabk = sPRAddrsabk + string.Format("{0:X2}", bs8[i8]);
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(sPRAddrsabk)) {
                                        try {
                                            regSubKeyS1 = regSubKeyProfile.OpenSubKey(sPRAddrsabk);
                                        } catch { }

                                        if (regSubKeyS1 != null) {
                                            // Get Addresses
                                            string sPRAddresses = "";
                                            bs8 = null;
                                            try {
                                                bs8 = (byte[])regSubKeyS1.GetValue("101f6637");
                                            } catch { }

                                            regSubKeyS1.Close();
                                            regSubKeyS1 = null;

                                            if (bs8 != null) {
                                                for (int i8 = 0; i8 < bs8.Count(); i8++) {
                                                    sPRAddresses = sPRAddresses + string.Format("{0:X2}", bs8[i8]);
                                                }
                                            }

                                            if (!string.IsNullOrEmpty(sPRAddresses)) {
                                                sResult = System.Text.Encoding.Unicode.GetString(StringToByteArray(sPRAddresses));
                                            }
                                        }

                                    }
                                }
                            }

                            // Close
                            try {
                                // On the match path regSubKeyS1 is already closed and may be null;
                                // the empty catch absorbs that case.
                                regSubKeyS1.Close();
                            } catch { }

                            regSubKeyS1 = null;
                        }

                        if (blnFound) {
                            break;
                        }
                    }

                    regSubKeyProfile.Close();
                    regSubKeyProfile = null;
                }
            }

            return sResult;
        }

        /// <summary>
        /// Opens the identity dialog with empty fields and the Exchange accounts as send-using
        /// choices, with the first one preselected. Add stays disabled while the modal dialog is
        /// open. PopulateAfterEdit adds the row only if the dialog closed with OK. The dialog is
        /// disposed afterwards because ShowDialog does not dispose it.
        /// </summary>
        private void buttonAdd_Click(object sender, EventArgs e) {
            buttonAdd.Enabled = false;

            Form1 cu = new Form1();
            cu.Text = "SmartReply - Create New Identity";
            cu.Activate();
            cu.textBoxEmailAddress.Text = "";

            string sAccounts = GetExchangeAccounts();
            if (!string.IsNullOrEmpty(sAccounts)) {
                string[] sep = sAccounts.Split('\n');
                foreach (string sAccount in sep) {
                    cu.comboBoxSendUsing.Items.Add(sAccount);
                }
            }

            if (cu.comboBoxSendUsing.Items.Count > 0) {
                cu.comboBoxSendUsing.Text = cu.comboBoxSendUsing.Items[0].ToString();
            }

            cu.ShowDialog();

            PopulateAfterEdit(cu);

            cu.Dispose();

            buttonAdd.Enabled = true;
            this.Refresh();
        }

        /// <summary>
        /// Edits the selected custom row by removing it and adding a rebuilt row at the end, so an
        /// edited row moves to the bottom of the list. Focusing the selected row first makes
        /// FocusedItem, which every field below reads, point at that row.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e) {
            if (listView1.SelectedItems.Count > 0) {
                buttonEdit.Enabled = false;
                listView1.SelectedItems[0].Focused = true;

                Form1 cu = new Form1();
                cu.Text = "SmartReply - Edit Identity";
                cu.Activate();

                cu.textBoxDisplayName.Text = listView1.FocusedItem.SubItems[2].Text;
                // PopulateAfterEdit stores the display name as the address when the address is
                // left blank. When the two are equal, the address box is shown empty to reverse
                // that.
                if (string.Compare(listView1.FocusedItem.SubItems[2].Text, listView1.FocusedItem.SubItems[3].Text, true) == 0) {
                    cu.textBoxEmailAddress.Text = "";
                } else {
                    cu.textBoxEmailAddress.Text = listView1.FocusedItem.SubItems[3].Text;
                }

                // The stored send-using account is preselected only if it is still an Exchange
                // account in the profile; otherwise the first account is preselected.
                bool blnSendAsAccountFound = false;
                string sAccounts = GetExchangeAccounts();
                if (!string.IsNullOrEmpty(sAccounts)) {
                    string[] sep = sAccounts.Split('\n');
                    foreach (string sAccount in sep) {
                        if (!blnSendAsAccountFound) {
                            blnSendAsAccountFound = (string.Compare(sAccount, listView1.FocusedItem.SubItems[4].Text, true) == 0);
                        }
                        cu.comboBoxSendUsing.Items.Add(sAccount);
                    }
                }
                if (cu.comboBoxSendUsing.Items.Count > 0) {
                    if (blnSendAsAccountFound) {
                        cu.comboBoxSendUsing.Text = listView1.FocusedItem.SubItems[4].Text;
                    } else {
                        cu.comboBoxSendUsing.Text = cu.comboBoxSendUsing.Items[0].ToString();
                    }
                }

                sAccounts = listView1.FocusedItem.Text;
                // Strips the "CUST [" prefix and "]" suffix that PopulateAfterEdit adds, so "CUST
                // [Sales]" becomes "Sales". Both checks ignore case.
                if (sAccounts.StartsWith("CUST [", true, null)) {
                    sAccounts = sAccounts.Substring(6);
                }
                if (sAccounts.EndsWith("]", true, null)) {
                    sAccounts = sAccounts.Substring(0, sAccounts.Length - 1);
                }
                cu.textBoxAccountName.Text = sAccounts;

                cu.ShowDialog();

                // The old row is removed only on OK, just before PopulateAfterEdit adds its
                // replacement. On Cancel the list is left untouched.
                if (cu.DialogResult == System.Windows.Forms.DialogResult.OK) {
                    listView1.FocusedItem.Remove();
                }
                PopulateAfterEdit(cu);

                cu.Dispose();

                buttonEdit.Enabled = true;
                this.Refresh();
            }
        }

        /// <summary>
        /// Adds a custom row from the dialog fields when the dialog closed with OK, and does
        /// nothing otherwise. An empty address falls back to the display name, and the account name
        /// is wrapped in "CUST [" and "]". Example: the name "Sales" gives the row text "CUST
        /// [Sales]".
        /// </summary>
        private void PopulateAfterEdit(Form1 f) {
            if (f.DialogResult == System.Windows.Forms.DialogResult.OK) {
                listView1.BeginUpdate();

                string sDisplayName = f.textBoxDisplayName.Text;
                string sEmailAddress = f.textBoxEmailAddress.Text;
                string sAccName = f.textBoxAccountName.Text;

                if (string.IsNullOrEmpty(sEmailAddress)) {
                    sEmailAddress = sDisplayName;
                }

                sAccName = "CUST [" + sAccName + "]";

                CreateLVString(listView1, sAccName, sType3, sDisplayName, sEmailAddress, f.comboBoxSendUsing.Text, false);

                SetIsDirty(true);

                listView1.EndUpdate();

                listView1_ItemSelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Returns the account names of the profile's Exchange service subkeys, meaning those with
        /// the Exch.Svc clsid and a Service Name of MSEMS. Names are joined by newline characters
        /// in the order of the sorted subkey names; two accounts A and B give A, a newline, then B.
        /// Callers split on the newline character, and an empty string means none were found.
        /// </summary>
        private string GetExchangeAccounts() {
            string sResult = "";
            if (!string.IsNullOrEmpty(sProfileName)) {
                String sSubKeyS1Path = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\"
                + sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
                Microsoft.Win32.RegistryKey CU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKeyS1 = null;
                try {
                    regSubKeyS1 = CU.OpenSubKey(sSubKeyS1Path);
                } catch { }

                if (regSubKeyS1 != null) {
                    string[] ssubkeyS1Names = regSubKeyS1.GetSubKeyNames();
                    Array.Sort(ssubkeyS1Names, StringComparer.OrdinalIgnoreCase);

                    foreach (string sSubkeyS1 in ssubkeyS1Names) {
                        Microsoft.Win32.RegistryKey regSubKeyS1a = null;
                        try {
                            regSubKeyS1a = regSubKeyS1.OpenSubKey(sSubkeyS1);
                        } catch { }

                        if (regSubKeyS1a != null) {
                            string sGUID = "";
                            try {
                                sGUID = regSubKeyS1a.GetValue("clsid").ToString();
                            } catch { }

                            if (string.Compare(sGUID, "{ED475414-B0D6-11D2-8C3B-00104B2A6676}", true) == 0) { // Exch.Svc
                                string sSVCname = "";
                                try {
                                    sSVCname = GetStrValueFromRegistry("Service Name", regSubKeyS1a).Trim();
                                } catch { }

                                if (string.Compare(sSVCname, "MSEMS", true) == 0) {
                                    string sAccName = "";
                                    try {
                                        sAccName = GetStrValueFromRegistry("Account Name", regSubKeyS1a).Trim();
                                    } catch { }

                                    if (!string.IsNullOrEmpty(sAccName)) {

                                        if (!string.IsNullOrEmpty(sResult)) {
                                            sResult = sResult + '\n';
                                        }
                                        sResult = sResult + sAccName;
                                    }
                                }
                            }

                            regSubKeyS1a.Close();
                            regSubKeyS1a = null;
                        }
                    }

                    regSubKeyS1.Close();
                    regSubKeyS1 = null;
                }
            }

            return sResult;
        }

        /// <summary>
        /// Returns the name of the first Exchange service subkey whose Account Name equals sName,
        /// ignoring case. It returns an empty string when no subkey matches or sName is empty. That
        /// subkey name is the ID CreateVirtualAccount stores and GetExchangeAccountNameByID turns
        /// back into a name. Unlike GetExchangeAccounts, it does not check the Service Name.
        /// </summary>
        private string GetExchangeAccountIDbyName(string sName) {
            string sResult = "";
            if (!string.IsNullOrEmpty(sProfileName)) {
                String sSubKeyS1Path = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\"
                + sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
                Microsoft.Win32.RegistryKey CU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKeyS1 = null;
                try {
                    regSubKeyS1 = CU.OpenSubKey(sSubKeyS1Path);
                } catch { }

                if (regSubKeyS1 != null) {
                    string[] ssubkeyS1Names = regSubKeyS1.GetSubKeyNames();

                    foreach (string sSubkeyS1 in ssubkeyS1Names) {
                        Microsoft.Win32.RegistryKey regSubKeyS1a = null;
                        try {
                            regSubKeyS1a = regSubKeyS1.OpenSubKey(sSubkeyS1);
                        } catch { }

                        if (regSubKeyS1a != null) {
                            string sGUID = "";
                            try {
                                sGUID = regSubKeyS1a.GetValue("clsid").ToString();
                            } catch { }

                            if (string.Compare(sGUID, "{ED475414-B0D6-11D2-8C3B-00104B2A6676}", true) == 0) { // Exch.Svc
                                string sAccName = "";
                                try {
                                    sAccName = GetStrValueFromRegistry("Account Name", regSubKeyS1a);
                                } catch { }

                                if (!string.IsNullOrEmpty(sName) && (string.Compare(sAccName, sName, true) == 0)) {
                                    sResult = sSubkeyS1;
                                    regSubKeyS1a.Close();
                                    break;
                                }
                            }

                            regSubKeyS1a.Close();
                            regSubKeyS1a = null;
                        }
                    }

                    regSubKeyS1.Close();
                    regSubKeyS1 = null;
                }
            }

            return sResult;
        }

        /// <summary>
        /// The inverse of GetExchangeAccountIDbyName: finds the Exchange service subkey whose name
        /// equals sID, ignoring case, and returns its Account Name trimmed. Returns an empty string
        /// when none matches.
        /// </summary>
        private string GetExchangeAccountNameByID(string sID) {
            string sResult = "";
            if (!string.IsNullOrEmpty(sProfileName)) {
                String sSubKeyS1Path = "Software\\Microsoft\\Windows NT\\CurrentVersion\\Windows Messaging Subsystem\\Profiles\\"
                + sProfileName + "\\9375CFF0413111d3B88A00104B2A6676";
                Microsoft.Win32.RegistryKey CU = Microsoft.Win32.Registry.CurrentUser;

                Microsoft.Win32.RegistryKey regSubKeyS1 = null;
                try {
                    regSubKeyS1 = CU.OpenSubKey(sSubKeyS1Path);
                } catch { }

                if (regSubKeyS1 != null) {
                    string[] ssubkeyS1Names = regSubKeyS1.GetSubKeyNames();

                    foreach (string sSubkeyS1 in ssubkeyS1Names) {
                        Microsoft.Win32.RegistryKey regSubKeyS1a = null;
                        try {
                            regSubKeyS1a = regSubKeyS1.OpenSubKey(sSubkeyS1);
                        } catch { }

                        if (regSubKeyS1a != null) {
                            string sGUID = "";
                            try {
                                sGUID = regSubKeyS1a.GetValue("clsid").ToString();
                            } catch { }

                            if ((string.Compare(sGUID, "{ED475414-B0D6-11D2-8C3B-00104B2A6676}", true) == 0)
                                && (string.Compare(sSubkeyS1, sID, true) == 0)) { // Exch.Svc
                                try {
                                    sResult = GetStrValueFromRegistry("Account Name", regSubKeyS1a).Trim();
                                } catch { }

                                regSubKeyS1a.Close();
                                break;
                            }

                            regSubKeyS1a.Close();
                            regSubKeyS1a = null;
                        }
                    }

                    regSubKeyS1.Close();
                    regSubKeyS1 = null;
                }
            }

            return sResult;
        }

        /// <summary>
        /// Deletes the selected row after a Yes answer, then selects the row that took its place,
        /// or the new last row if the deleted one was last. Example: with three rows, deleting
        /// index 2 leaves two rows, so the index is clamped to 1. Deleting index 0 leaves nothing
        /// selected. The change stays in the list until Apply.
        /// </summary>
        private void buttonDel_Click(object sender, EventArgs e) {
            if (listView1.SelectedItems.Count > 0) {
                DialogResult dr = MessageBox.Show("Are you sure you want to delete selected item", "SmartReply", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == System.Windows.Forms.DialogResult.Yes) {
                    listView1.BeginUpdate();

                    int selItemIdx = listView1.SelectedItems[0].Index;
                    listView1.Items[selItemIdx].Remove();

                    if (selItemIdx > 0) {
                        if (selItemIdx >= listView1.Items.Count) {
                            selItemIdx = listView1.Items.Count - 1;
                        }
                        listView1.Items[selItemIdx].Selected = true;
                        listView1.Items[selItemIdx].EnsureVisible();
                    }

                    listView1.EndUpdate();

                    SetIsDirty(true);

                    listView1_ItemSelectionChanged(null, null);
                }
            }
        }

        /// <summary>
        /// Removes every custom row after confirmation, keeping only mailbox rows, then selects the
        /// first row. The reverse loop keeps the indices of unvisited rows valid while rows are
        /// removed. Types are compared exactly here, unlike the case-insensitive checks elsewhere.
        /// </summary>
        private void buttonClear_Click(object sender, EventArgs e) {
            if (listView1.Items.Count > 0) {
                DialogResult dr = MessageBox.Show("Are you sure you want to delete all custom Identities",
                                                  "SmartReply", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes) {
                    listView1.BeginUpdate();

                    for (int i = listView1.Items.Count - 1; i >= 0; i--) {
                        string s = listView1.Items[i].SubItems[1].Text;
                        if ((s != sType4) && (s != sType5)) {
                            listView1.Items[i].Remove();
                        }
                    }


                    if (listView1.Items.Count > 0) {
                        listView1.Items[0].Selected = true;
                        listView1.Items[0].EnsureVisible();
                    }
                    listView1.EndUpdate();

                    SetIsDirty(true);

                    listView1_ItemSelectionChanged(null, null);
                }
            }

        }

        /// <summary>
        /// Moves the selected row up one place by swapping every subitem with the row above,
        /// including the item text at index 0, rather than moving ListViewItem objects. The swap
        /// happens only when the row above is a custom type, so custom rows never pass mailbox
        /// rows. Selecting the upper row afterwards moves the single selection along with the data.
        /// </summary>
        private void buttonUp_Click(object sender, EventArgs e) {
            int iCount = listView1.SelectedItems.Count;
            if (iCount > 0) {
                int selItemIdx = listView1.SelectedItems[0].Index;
                if (selItemIdx > 0) {
                    string s = listView1.Items[selItemIdx - 1].SubItems[1].Text;
                    if (string.Compare(s, sType1, true) == 0
                     || string.Compare(s, sType2, true) == 0
                     || string.Compare(s, sType3, true) == 0) {
                        for (int i = 0; i < listView1.Items[selItemIdx].SubItems.Count; i++) {
                            ListViewItem.ListViewSubItem lvsi1 = listView1.Items[selItemIdx].SubItems[i];
                            listView1.Items[selItemIdx].SubItems[i] = listView1.Items[selItemIdx - 1].SubItems[i];
                            listView1.Items[selItemIdx - 1].SubItems[i] = lvsi1;
                        }

                        listView1.Items[selItemIdx - 1].Selected = true;

                        SetIsDirty(true);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps the selected row's subitems with the row below, like buttonUp_Click, but without
        /// checking the type of either row. It relies on listView1_ItemSelectionChanged keeping
        /// Down disabled for mailbox rows.
        /// </summary>
        private void buttonDown_Click(object sender, EventArgs e) {
            int iCount = listView1.SelectedItems.Count;
            if (iCount > 0) {
                int selItemIdx = listView1.SelectedItems[0].Index;
                if (selItemIdx < listView1.Items.Count - 1) {
                    for (int i = 0; i < listView1.Items[selItemIdx].SubItems.Count; i++) {
                        ListViewItem.ListViewSubItem lvsi1 = listView1.Items[selItemIdx].SubItems[i];
                        listView1.Items[selItemIdx].SubItems[i] = listView1.Items[selItemIdx + 1].SubItems[i];
                        listView1.Items[selItemIdx + 1].SubItems[i] = lvsi1;
                    }

                    listView1.Items[selItemIdx + 1].Selected = true;

                    SetIsDirty(true);
                }
            }
        }

        /// <summary>
        /// Recomputes the button states and the detail labels from the current selection; other
        /// methods call it with null arguments after changing the list. Delete, Up and Down need a
        /// selected custom row, and Up also needs a custom row above it. Edit needs the custom
        /// identity type exactly. Clear needs at least one custom row anywhere in the list.
        /// </summary>
        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
            int iCount = listView1.SelectedItems.Count;
            bool blnCanDel = (iCount > 0);
            bool blnAllowEdit = false;
            bool blnCanUp = false;
            bool blnCanDown = blnCanDel;
            bool blnCanClear = blnCanDel;

            if (blnCanDel) {
                int selItemIdx = listView1.SelectedItems[0].Index;
                string s = listView1.SelectedItems[0].SubItems[1].Text;
                blnCanUp = (selItemIdx > 0);
                blnCanDown = selItemIdx < listView1.Items.Count - 1;
                if (string.Compare(s, sType1, true) != 0
                 && string.Compare(s, sType2, true) != 0
                 && string.Compare(s, sType3, true) != 0) {
                    blnCanDel = false;
                    blnCanUp = false;
                    blnCanDown = false;
                } else {
                    if (s == sType3)
                        blnAllowEdit = true;
                }

                if (blnCanUp) {
                    s = listView1.Items[selItemIdx - 1].SubItems[1].Text;
                    if (string.Compare(s, sType1, true) != 0
                        && string.Compare(s, sType2, true) != 0
                        && string.Compare(s, sType3, true) != 0) {
                        blnCanUp = false;
                    }
                }

                // blnCanClear is reused here as a marker that the list holds a custom row. The
                // labels below update only when it is true, so they keep their old text when no
                // row is selected or only mailbox rows exist.
                blnCanClear = false; // indicator!
                foreach (ListViewItem lvi in listView1.Items) {
                    s = lvi.SubItems[1].Text;
                    if ((s != sType4) && (s != sType5)) {
                        blnCanClear = true;
                        break;
                    }
                }
            }

            buttonClear.Enabled = blnCanClear;
            buttonDel.Enabled = blnCanDel;
            buttonDown.Enabled = blnCanDown;
            buttonEdit.Enabled = blnAllowEdit;
            buttonUp.Enabled = blnCanUp;

            // FOCUSED
            if (blnCanClear) {
                // Each label also gets a tooltip with the same text, since the labels have a fixed
                // width and may cut long values.
                labelAccountName.Text = listView1.SelectedItems[0].Text; toolTip1.SetToolTip(this.labelAccountName, labelAccountName.Text);
                labelType.Text = listView1.SelectedItems[0].SubItems[1].Text; toolTip1.SetToolTip(this.labelType, labelType.Text);
                labelDisplayName.Text = listView1.SelectedItems[0].SubItems[2].Text; toolTip1.SetToolTip(this.labelDisplayName, labelDisplayName.Text);
                labelEmailAddress.Text = listView1.SelectedItems[0].SubItems[3].Text; toolTip1.SetToolTip(this.labelEmailAddress, labelEmailAddress.Text);
                labelSendUsingAccount.Text = listView1.SelectedItems[0].SubItems[4].Text; toolTip1.SetToolTip(labelSendUsingAccount, labelSendUsingAccount.Text);
            }
        }

        /// <summary>
        /// CheckedChanged fires for both the radio that loses the check and the one that gains it,
        /// so one click marks the page dirty twice; the flag simply stays true.
        /// </summary>
        private void radioAddressFormat1_CheckedChanged(object sender, EventArgs e) {
            SetIsDirty(true);
        }

        private void radioAddressFormat2_CheckedChanged(object sender, EventArgs e) {
            SetIsDirty(true);
        }

        private void radioAddressFormat3_CheckedChanged(object sender, EventArgs e) {
            SetIsDirty(true);
        }
    }
}
