using System;
using Extensibility;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace SmartReply2010_shared
{
	public partial class Connect
	{
		/// <summary>
		///      Implements the OnStartupComplete method of the IDTExtensibility2 interface.
		///      Receives notification that the host application has completed loading:
		///      joins the add-in to Outlook's sends, Options dialog and mailbox folders.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom)
		{
			if (oOutlook != null)
			{
				oNS = oOutlook.GetNamespace("MAPI");
				sProfileName = oNS.CurrentProfileName;

				oOutlook.ItemSend += new Outlook.ApplicationEvents_11_ItemSendEventHandler(oOutlook_ItemSend);
				oOutlook.OptionsPagesAdd += new Outlook.ApplicationEvents_11_OptionsPagesAddEventHandler(oOutlook_OptionsPagesAdd);

				oDeletedItems = oNS.DefaultStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems).Items;
				oDeletedItems.ItemAdd += new Outlook.ItemsEvents_ItemAddEventHandler(oDeletedItems_ItemAdd);

				int iMailbox = 0;
				foreach (Outlook.Store oStore in oNS.Stores)
				{
					if (oStore.ExchangeStoreType == Outlook.OlExchangeStoreType.olExchangePublicFolder ||
						oStore.ExchangeStoreType == Outlook.OlExchangeStoreType.olNotExchange) continue;
					if (++iMailbox > 10) break;

					Outlook.Items oSent = oStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items;
					Outlook.Items oInbox = oStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items;
					oSent.ItemAdd += new Outlook.ItemsEvents_ItemAddEventHandler(oSentItems_ItemAdd);
					oInbox.ItemAdd += new Outlook.ItemsEvents_ItemAddEventHandler(oInboxItems_ItemAdd);

					switch (iMailbox)
					{
						case 1: oSentItems1 = oSent; oInboxItems1 = oInbox; break;
						case 2: oSentItems2 = oSent; oInboxItems2 = oInbox; break;
						case 3: oSentItems3 = oSent; oInboxItems3 = oInbox; break;
						case 4: oSentItems4 = oSent; oInboxItems4 = oInbox; break;
						case 5: oSentItems5 = oSent; oInboxItems5 = oInbox; break;
						case 6: oSentItems6 = oSent; oInboxItems6 = oInbox; break;
						case 7: oSentItems7 = oSent; oInboxItems7 = oInbox; break;
						case 8: oSentItems8 = oSent; oInboxItems8 = oInbox; break;
						case 9: oSentItems9 = oSent; oInboxItems9 = oInbox; break;
						case 10: oSentItems10 = oSent; oInboxItems10 = oInbox; break;
					}
				}
			}
		}

		/// <summary>
		///     Implements the OnDisconnection method of the IDTExtensibility2 interface.
		///     Receives notification that the Add-in is being unloaded: lets go of Outlook's events.
		/// </summary>
		/// <param term='disconnectMode'>
		///      Describes how the Add-in is being unloaded.
		/// </param>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
			if (oOutlook != null)
			{
				oOutlook.ItemSend -= new Outlook.ApplicationEvents_11_ItemSendEventHandler(oOutlook_ItemSend);
				oOutlook.OptionsPagesAdd -= new Outlook.ApplicationEvents_11_OptionsPagesAddEventHandler(oOutlook_OptionsPagesAdd);
			}

			if (oDeletedItems != null)
				oDeletedItems.ItemAdd -= new Outlook.ItemsEvents_ItemAddEventHandler(oDeletedItems_ItemAdd);

			foreach (Outlook.Items oSent in new Outlook.Items[] {oSentItems1, oSentItems2, oSentItems3, oSentItems4, oSentItems5,
				oSentItems6, oSentItems7, oSentItems8, oSentItems9, oSentItems10})
			{
				if (oSent != null) oSent.ItemAdd -= new Outlook.ItemsEvents_ItemAddEventHandler(oSentItems_ItemAdd);
			}

			foreach (Outlook.Items oInbox in new Outlook.Items[] {oInboxItems1, oInboxItems2, oInboxItems3, oInboxItems4, oInboxItems5,
				oInboxItems6, oInboxItems7, oInboxItems8, oInboxItems9, oInboxItems10})
			{
				if (oInbox != null) oInbox.ItemAdd -= new Outlook.ItemsEvents_ItemAddEventHandler(oInboxItems_ItemAdd);
			}

			oSentItems1 = oSentItems2 = oSentItems3 = oSentItems4 = oSentItems5 = null;
			oSentItems6 = oSentItems7 = oSentItems8 = oSentItems9 = oSentItems10 = null;
			oInboxItems1 = oInboxItems2 = oInboxItems3 = oInboxItems4 = oInboxItems5 = null;
			oInboxItems6 = oInboxItems7 = oInboxItems8 = oInboxItems9 = oInboxItems10 = null;
			oDeletedItems = null;
			oNS = null;
			oOutlook = null;
		}
	}
}
