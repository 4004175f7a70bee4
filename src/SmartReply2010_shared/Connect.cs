/*
 * Outlook COM add-in that sends mail from registry-defined virtual accounts through an Exchange
 * account, then repairs the sent and received copies. On ItemSend, HandleOutgoingMessage stamps
 * the item with the machine name and rewrites its reply address or sender and its send-using
 * account. It then flags the item SendItNow, saves and deletes it, and cancels the send.
 * CustomSend, called from the deleted-items handler, sends the flagged copy, and on that second
 * ItemSend pass the existing stamp lets it through. HandleSentMessage removes the stamp, restores
 * the virtual sender and reply list, and moves the copy to the right mailbox's Sent Items;
 * HandleIngoingMessage rewrites To or CC on received mail. All account mapping comes from subkeys
 * of the current profile's registry key, and the handlers share oNS, sProfileName and several
 * named MAPI properties.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using Extensibility;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook; 

 
namespace SmartReply2010_shared
{
	/// <summary>
	///   The object for implementing an Add-in.
	/// </summary>
	[GuidAttribute("62E31534-A241-4A12-A34F-558C6D2C5555"), ProgId("SmartReply2010_shared.Connect")]
	public partial class Connect : Object, Extensibility.IDTExtensibility2
	{
		/// <summary>
		/// Host application; OnConnection leaves it null when the cast fails or when Outlook has
		/// neither an explorer nor an inspector open.
		/// </summary>
		Outlook.Application oOutlook = null;
		/// <summary>
		/// Last meeting item seen by HandleSentMessage or CustomSend; CustomSend sets it back to
		/// null after acting on it.
		/// </summary>
		Outlook.MeetingItem oMeetingItem;
		/// <summary>
		/// Filled by GetOLInfoByProfileName, which resets this and OlReplyTo to empty before
		/// reading.
		/// </summary>
		string OlFrom;
		string OlReplyTo;

		/// <summary>
		/// Session namespace used for stores, accounts and the current user; several handlers
		/// dereference it without a null check, so it has to be set before their events fire.
		/// </summary>
		Outlook.NameSpace oNS = null;
		
		Outlook.Items oDeletedItems = null;
		Outlook.Items oSentItems1 = null;
		Outlook.Items oSentItems2 = null;
		Outlook.Items oSentItems3 = null;
		Outlook.Items oSentItems4 = null;
		Outlook.Items oSentItems5 = null;
		Outlook.Items oSentItems6 = null;
		Outlook.Items oSentItems7 = null;
		Outlook.Items oSentItems8 = null;
		Outlook.Items oSentItems9 = null;
		Outlook.Items oSentItems10 = null;

		Outlook.Items oInboxItems1 = null;
		Outlook.Items oInboxItems2 = null;
		Outlook.Items oInboxItems3 = null;
		Outlook.Items oInboxItems4 = null;
		Outlook.Items oInboxItems5 = null;
		Outlook.Items oInboxItems6 = null;
		Outlook.Items oInboxItems7 = null;
		Outlook.Items oInboxItems8 = null;
		Outlook.Items oInboxItems9 = null;
		Outlook.Items oInboxItems10 = null;

		/// <summary>
		/// Profile whose registry key the lookup methods read; while it is empty they skip the
		/// registry and return their defaults, an empty string or 2 for the reply format.
		/// </summary>
		string sProfileName = "";
		
		public Connect()
		{
		}

		/// <summary>
		///      Implements the OnConnection method of the IDTExtensibility2 interface.
		///      Receives notification that the Add-in is being loaded.
		/// </summary>
		/// <param term='application'>
		///      Root object of the host application.
		/// </param>
		/// <param term='connectMode'>
		///      Describes how the Add-in is being loaded.
		/// </param>
		/// <param term='addInInst'>
		///      Object representing this Add-in.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			// A failed cast is swallowed and leaves oOutlook null.
			try {oOutlook = (Microsoft.Office.Interop.Outlook.Application)application;} catch {}

			if (oOutlook != null)
			{
				try
				{
					// With no folder window and no item window open, the reference is dropped; a
					// COM error during the check keeps it.
					if (oOutlook.Explorers.Count < 1 && oOutlook.Inspectors.Count < 1)
					{
						oOutlook = null;
					}
				}
				catch {}
			}

			// ShowDialog blocks OnConnection until the splash form closes, so Update only runs
			// after that.
			FormSplash f = new FormSplash();
			f.Visible = false;
			f.ShowDialog();
			f.Update();
		}
		
		/// <summary>
		///     Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.
		///     Receives notification when the collection of Add-ins has changed.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}
		
		private void oInboxItems_ItemAdd(object Item)
		{
			HandleIngoingMessage(Item);
		}

		/// <summary>
		/// Makes a received Exchange message show the virtual account it was really addressed to.
		/// The item's send-using account is mapped to an Exchange service subkey. The code then
		/// looks for the Exchange mailbox store whose address equals the received-by address.
		/// Finally it scans POP3 accounts for a virtual account tied to that subkey whose address
		/// appears on a To or CC header line.
		/// </summary>
		void HandleIngoingMessage(object Item)
		{
			if (Item is Outlook.MailItem)
			{
				Outlook.MailItem oMailItem = null;

				try {oMailItem = Item as Outlook.MailItem;} catch {}

				// Unsent drafts have Sent false and are skipped.
				if (oMailItem != null && oMailItem.Sent)
				{
					string sSendUsingExchangeAccID = "";

					// The received-by entry ID comes back as a hex string; GetAddressFromID takes
					// its last NUL-separated ASCII part as the address.
					string sPR_RECEIVED_BY_ENTRYID_Value = oMailItem.PropertyAccessor.BinaryToString(oMailItem.PropertyAccessor.GetProperty(
						"http://schemas.microsoft.com/mapi/proptag/0x003F0102"));
					
					string sReceivedByAddress = GetAddressFromID(sPR_RECEIVED_BY_ENTRYID_Value);

					Outlook.Account oSendUsingAccount = null;
					try {oSendUsingAccount = oMailItem.SendUsingAccount;} catch {}
					
					if (oSendUsingAccount != null)
					{
						// Maps the delivery store's hex StoreID to the registry subkey of the
						// Exchange service holding it; an empty result ends handling.
						sSendUsingExchangeAccID = GetSendUsingExchangeAccIDByDeliveryStoreEntryID(oSendUsingAccount.DeliveryStore.StoreID);
						oSendUsingAccount = null;
					}

					if (!string.IsNullOrEmpty(sSendUsingExchangeAccID))
					{
						Outlook.Stores oStores = null;
						try {oStores = oNS.Stores;} catch {}

						if (oStores != null)
						{
							foreach (Outlook.Store oStore in oStores)
							{
								Outlook.OlExchangeStoreType oExchangeStoreType = 0;
								try {oExchangeStoreType = oStore.ExchangeStoreType;} catch {}

								// Only primary and additional Exchange mailboxes are compared; the
								// first whose decoded address equals the received-by address,
								// ignoring case, is handled and ends the store loop.
								if ((oExchangeStoreType == Outlook.OlExchangeStoreType.olAdditionalExchangeMailbox || 
									oExchangeStoreType == Outlook.OlExchangeStoreType.olPrimaryExchangeMailbox))
								{
									string sMailboxName = "";

									try {sMailboxName = GetAddressFromID(oStore.StoreID);} catch {}

									if (string.Compare(sMailboxName, sReceivedByAddress, true) == 0)
									{
										string sTransportMessageHeaders = null;
										try 
										{
											sTransportMessageHeaders = oMailItem.PropertyAccessor.GetProperty(
											"http://schemas.microsoft.com/mapi/proptag/0x007D001F").ToString();
										}
										catch {}

										// Without transport headers the To or CC line can't be
										// found, so the store loop stops with no change.
										if (string.IsNullOrEmpty(sTransportMessageHeaders)) break;

										bool bVirtualAccountFound = false;

										Outlook.Accounts oAccs = null;
										try {oAccs = oNS.Accounts;} catch {}
										if (oAccs != null)
										{
											foreach (Outlook.Account oAcc in oAccs)
											{
												// Each POP3 account is looked up by display name as
												// a possible virtual account, which fills its user
												// name, SMTP address and linked Exchange subkey.
												if (oAcc.AccountType == Outlook.OlAccountType.olPop3)
												{
													string sVirtAccUN = "";
													string sVirtAccSMTP = "";
													string sVirtAccSendUsingExchangeID = "";
													
													string sVirtualAccID = GetVirtualAccountIDbyName(oAcc.DisplayName, ref sVirtAccUN, ref sVirtAccSMTP, ref sVirtAccSendUsingExchangeID);
													// A candidate must be linked to the same Exchange
													// subkey as the item's account and have an address
													// containing '@'; only the first header hit of that
													// address is examined.
													if (!string.IsNullOrEmpty(sVirtualAccID) && 
														string.Compare(sSendUsingExchangeAccID, 
														sVirtAccSendUsingExchangeID, true) == 0 && 
														sVirtAccSMTP.Contains("@"))
													{
														int iPos = sTransportMessageHeaders.IndexOf(sVirtAccSMTP, 0, StringComparison.CurrentCultureIgnoreCase);
														if (iPos > -1)
														{
															// ok, find the beginning of proper line
															// such as
															// To: Display Name [SMTP:alias@mail.example] <user@mail.example> 
															// \r\nTo: Other Name [SMTP:alias@mail.example] <other@mail.example> - it is valid line also
															
															string sProperLine = sTransportMessageHeaders;
															// Walks back from the hit to the start of its header
															// line. Each pass finds an earlier line break, and a
															// break followed by a tab is a folded continuation,
															// so the search goes on. The kept text runs from
															// after the break to one character past the address,
															// normally the closing '>', with folds turned into
															// spaces and quotes removed. If no suitable break is
															// found, sProperLine stays the whole header text.
															int j = iPos;
															do
															{
																j = sTransportMessageHeaders.LastIndexOf("\r\n", j);
																if (j > 0 && j < sProperLine.Length - 3)
																{
																	if (sProperLine.Substring(j + 2, 1) != "\t")
																	{
																		sProperLine = sProperLine.Substring(j + 2, 
																			iPos - j + sVirtAccSMTP.Length - 1).Replace("\r\n\t", " ");

																		sProperLine = sProperLine.Replace("\"", "");
																		break;
																	}
																}
															}while (j > 0);

															// Only To and CC lines count; the address on a From
															// or any other header line is ignored.
															bool bIsRecipient_TO = sProperLine.StartsWith("To:", StringComparison.CurrentCultureIgnoreCase);
															bool bIsRecipient_CC = sProperLine.StartsWith("CC:", StringComparison.CurrentCultureIgnoreCase);

															if (bIsRecipient_TO || bIsRecipient_CC)
															{
																int iPos2 = sProperLine.Length - sVirtAccUN.Length - sVirtAccSMTP.Length - 3;
																if (iPos2 > -1)
																{
																	sProperLine = sProperLine.Substring(iPos2);

																	if (String.Compare(sProperLine, sVirtAccUN + " <" + sVirtAccSMTP + ">", true) == 0)
																	{
																		// These two named properties are the ones
																		// HandleSentMessage reads back to recognise the
																		// virtual account and its subkey.
																		try 
																		{
																			// fix for "gotcha"
																			// if Reply-To address is in the form
																			// "displayname/username <user@domain.example>" Outlook will correct it as displayname
																			// I'll keep away from this by assigning the special property
																			oMailItem.PropertyAccessor.SetProperty(
																				"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8580001E", 
																				oAcc.DisplayName);
																		}
																		catch {}

																		try 
																		{
																			// the same for OriginalReceivedAccountID
																			oMailItem.PropertyAccessor.SetProperty(
																				"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8581001E", 
																				sVirtualAccID);
																		}
																		catch {}
																		
																		// ReceivedByName is the Exchange mailbox name;
																		// replacing it in the field of the matched line
																		// shows the virtual account instead, and Save keeps
																		// this along with both properties.
																		if (bIsRecipient_TO)
																			oMailItem.To = oMailItem.To.Replace(oMailItem.ReceivedByName, oAcc.DisplayName);
																		else
																			oMailItem.CC = oMailItem.CC.Replace(oMailItem.ReceivedByName, oAcc.DisplayName);
																		
																		oMailItem.Save();
																		
																		bVirtualAccountFound = true;
																		break;
																	}
																}
															}
														}
													}
												}
											}
											oAccs = null;
										}
										
										// Fallback when no virtual account matched: the mailbox
										// name in To and CC becomes 'UserName <smtp>' of the
										// send-using account, each replace guarded on its own.
										if (!bVirtualAccountFound && oMailItem.SendUsingAccount != null)
										{
											string sUN = oMailItem.SendUsingAccount.UserName + " <" + 
												oMailItem.SendUsingAccount.SmtpAddress + ">";

											try {oMailItem.To = oMailItem.To.Replace(oMailItem.ReceivedByName, sUN);} catch {}
											try {oMailItem.CC = oMailItem.CC.Replace(oMailItem.ReceivedByName, sUN);} catch {}

											oMailItem.Save();
										}

										// The matching store has been handled, so no further
										// stores are checked.
										break;
									}
								}
							}
						}
					}
				}
			}
		}

		private void oSentItems_ItemAdd(object Item) 
		{
			HandleSentMessage(Item);
		}

		/// <summary>
		/// Processes a copy that reached a sent folder. Only items carrying the
		/// OriginatorMachineName stamp from HandleOutgoingMessage are changed, and the stamp is
		/// removed either way. For a virtual account, the code restores the sender and the reply
		/// list. The copy is then moved to the Sent Items of the mailbox it represents, but only on
		/// the machine that stamped it.
		/// </summary>
		void HandleSentMessage(object Item)
		{
			if (Item is Outlook.MailItem)
			{
				Outlook.MailItem oMailItem = null;

				try {oMailItem = Item as Outlook.MailItem;} catch {}
				if (oMailItem != null)
				{
					string sOriginatorMachineName = "";
					try {sOriginatorMachineName = (string)oMailItem.PropertyAccessor.GetProperty(
						"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/OriginatorMachineName");} catch {}

					// The removal only persists if one of the later Save calls runs.
					try {oMailItem.PropertyAccessor.DeleteProperty(
						"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/OriginatorMachineName");}
					catch {}


					if (!string.IsNullOrEmpty(sOriginatorMachineName))
					{
						Outlook.MAPIFolder oMF = null;
						try {oMF = oMailItem.SendUsingAccount.DeliveryStore.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);}
						catch {}

						Outlook.MAPIFolder oCurMF = null;
						try {oCurMF = (Outlook.MAPIFolder)oMailItem.Parent;}
						catch {}

						// A move is needed when the item sits anywhere other than its send-using
						// account's Sent Items; if either folder can't be read this stays false
						// and the sent-representing check below decides.
						bool bNeedToMove = false;
						if (oMF != null && oCurMF != null)
						{
							bNeedToMove = string.Compare(oMF.EntryID, oCurMF.EntryID, true) != 0;
						}


						string sSAOBN = "";
						string sVirtAccUN = "";
						string sVirtAccSMTP = "";
						string sVirtAccSendUsingExchangeID = "";
						try {sSAOBN = (string)oMailItem.PropertyAccessor.GetProperty(
							"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8580001E");} catch {}

						// The 8580001E property holds a virtual account's display name; an empty
						// or unknown name yields no ID and takes the else branch.
						string sVirtualAccountID = GetVirtualAccountIDbyName(sSAOBN, ref sVirtAccUN, ref sVirtAccSMTP, ref sVirtAccSendUsingExchangeID);
						if (!string.IsNullOrEmpty(sVirtualAccountID))
						{
							string sCurrentSendUsingExchangeID = "";

							try {sCurrentSendUsingExchangeID = (string)oMailItem.PropertyAccessor.GetProperty(
								"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8581001E");} catch {}

							// Runs only while the stored account ID differs from the virtual
							// account's subkey; writing it below keeps a later pass from repeating
							// this.
							if (string.Compare(sCurrentSendUsingExchangeID, sVirtualAccountID, true) != 0)
							{
								Outlook.Recipients oRecipients = oMailItem.ReplyRecipients;
								if (oRecipients != null)
								{
									string sVirtualAccTempSMTP = "(" + sVirtAccSMTP + ")";
									int iVirtualAccTempSMTPLen = sVirtualAccTempSMTP.Length;
									int iRecipientsCount = oRecipients.Count;
									
									// Counts down so Remove(i) does not shift indexes still to be
									// visited. A trailing '(smtp)' is stripped from names and
									// angle brackets from addresses; a recipient matching the
									// virtual user name and address is removed.
									for (int i = iRecipientsCount; i >= 1; i--)
									{
										Outlook.Recipient oRecipient = oRecipients[i];
										
										string sRecipientName = oRecipient.Name.Trim();
										if (sRecipientName.EndsWith(sVirtualAccTempSMTP, StringComparison.InvariantCultureIgnoreCase))
										{
											sRecipientName = sRecipientName.Substring(0, sRecipientName.Length - iVirtualAccTempSMTPLen).Trim();
										}

										string sRecipientAddress = oRecipient.Address.Trim();
										if (sRecipientAddress.StartsWith("<", StringComparison.InvariantCultureIgnoreCase))
										{
											sRecipientAddress = sRecipientAddress.Substring(1);
										}
										if (sRecipientAddress.EndsWith(">", StringComparison.InvariantCultureIgnoreCase))
										{
											sRecipientAddress = sRecipientAddress.Substring(0, sRecipientAddress.Length - 1).Trim();
										}


										if (string.Compare(sRecipientName, sVirtAccUN, true) == 0 && string.Compare(sRecipientAddress, sVirtAccSMTP, true) == 0)
										{
											try {oRecipients.Remove(i);}
											catch {}
										}
									}
								}

								try
								{
									oMailItem.PropertyAccessor.SetProperty(
										"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8581001E", sVirtualAccountID);
								}
								catch {}
									
								// Shows the virtual account's display name as the on-behalf-of
								// sender.
								oMailItem.SentOnBehalfOfName = sSAOBN;
								oMailItem.Save();

							}
						}
						else
						{
							// Without a virtual account, a bare user name in SentOnBehalfOfName is
							// widened to 'UserName <smtp>' of the send-using account.
							if (oMailItem.SendUsingAccount != null && string.Compare(oMailItem.SentOnBehalfOfName, 
								oMailItem.SendUsingAccount.UserName, true) == 0)
							{
								oMailItem.SentOnBehalfOfName = oMailItem.SendUsingAccount.UserName + 
									" <" + oMailItem.SendUsingAccount.SmtpAddress + ">";
								oMailItem.Save();
							}
						}

						// When the folder test found no move, the sent-representing entry ID
						// decides: a matching Exchange mailbox's Sent Items becomes the target.
						if (!bNeedToMove)
						{
							string sPR_SENT_REPRESENTING_ENTRYID_Value = "";
							try 
							{
								sPR_SENT_REPRESENTING_ENTRYID_Value = oMailItem.PropertyAccessor.BinaryToString(oMailItem.PropertyAccessor.GetProperty(
								"http://schemas.microsoft.com/mapi/proptag/0x00410102"));
							}
							catch {}
						
							oMF = null;
							try {oMF = GetRightSentItemsFolder(sPR_SENT_REPRESENTING_ENTRYID_Value);}
							catch {}
							bNeedToMove = !(oMF == null);
						}


						if (bNeedToMove)
						{
							string sMachineName = "";
							try 
							{
								sMachineName = System.Environment.MachineName;
							}
							catch {}

							// Only the machine named in the stamp moves the item; on any other
							// machine it stays where it is.
							if (sOriginatorMachineName == sMachineName)
							{
								if (string.Compare(oMF.EntryID, oCurMF.EntryID, true) != 0)
								{
									// Move returns the moved copy, which replaces oMailItem; if
									// Move fails the original item is kept.
									try {oMailItem = (Outlook.MailItem)oMailItem.Move(oMF);}
									catch {}
								}

								if (oMailItem != null)
								{
									// Save runs only when SetAuthor managed to write the author.
									if (SetAuthor(oMailItem.PropertyAccessor))
										oMailItem.Save();
								}
							}
							oMF = null;
						}
					}

					oMailItem = null;
				}
			}

			// A meeting item is only remembered in oMeetingItem.
			if (Item is Outlook.MeetingItem) 
			{
				oMeetingItem = Item as Outlook.MeetingItem;
			}
		}

		/// <summary>
		/// Replaces the Author named property with the current user's name. Returns false for a
		/// null accessor or when the write fails; a failed delete is ignored.
		/// </summary>
		bool SetAuthor(Outlook.PropertyAccessor oPa)
		{
			bool bRet = false;
			if (oPa != null)
			{
				bRet = true;
				try{oPa.DeleteProperty("http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/Author");}
				catch {}

				try
				{
					oPa.SetProperty("http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/Author",
						oNS.CurrentUser.Name);
				}
				catch {bRet = false;}
			}
			return bRet;
		}

		/// <summary>
		/// Scans the profile's account subkeys for one with the clsid tested below, 'Is Account
		/// Disabled' equal to 1 and an 'Account Name' equal to sName, ignoring case. Returns that
		/// subkey's name and fills the refs from 'Display Name', 'Email' and 'Send Using Account
		/// ID'. With no match the refs keep their values and the result is empty.
		/// </summary>
		string GetVirtualAccountIDbyName(string sName, ref string sAccUN, ref string sAccSMTP, ref string sVirtSendUsingAccID)
		{
			string sRet = "";

			if (!string.IsNullOrEmpty(sProfileName))
			{
				string sKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\" + sProfileName +
					"\\9375CFF0413111d3B88A00104B2A6676";


				RegistryKey MyKey = Registry.CurrentUser;
				RegistryKey MyReg = null;

				try {MyReg = MyKey.OpenSubKey(sKey);} catch {}

				if (MyReg != null)
				{
					string[] sAccIDs = MyReg.GetSubKeyNames();
					foreach (string sAccID in sAccIDs)
					{
						RegistryKey MyRegSubKey = null;
						try {MyRegSubKey = MyReg.OpenSubKey(sAccID);} catch {}

						if (MyRegSubKey != null)
						{
							string sAccType = "";
							try {sAccType = MyRegSubKey.GetValue("clsid").ToString();} catch {}

							if (string.Compare(sAccType, "{ED475411-B0D6-11D2-8C3B-00104B2A6676}", true) == 0)
							{
									int iIsAccountDisabled = 0;
									// A missing or non-DWORD value leaves the flag 0, so the entry
									// is skipped.
									try {iIsAccountDisabled = (Int32)MyRegSubKey.GetValue("Is Account Disabled");} catch {}
									if (iIsAccountDisabled == 1)
									{
										string sAccDisplayName = "";
										try {sAccDisplayName = GetStrValueFromRegistry("Account Name", MyRegSubKey);} catch {}

										if (!string.IsNullOrEmpty(sName) && string.Compare(sAccDisplayName, sName, true) == 0)
										{
											sRet = sAccID;

											try {sAccSMTP = GetStrValueFromRegistry("Email", MyRegSubKey);} catch {}
											try {sAccUN = GetStrValueFromRegistry("Display Name", MyRegSubKey);} catch {}
											try {sVirtSendUsingAccID = GetStrValueFromRegistry("Send Using Account ID", MyRegSubKey);} catch {}
										
											// Closed here because the break skips the Close below.
											MyRegSubKey.Close();
											MyRegSubKey = null;

											break;
										}
									}
							}

							MyRegSubKey.Close();
							MyRegSubKey = null;
						}
					}

					MyReg.Close();
					MyReg = null;
				}
			}

			return sRet;
		}

		private void oDeletedItems_ItemAdd(object Item)
		{
			CustomSend(Item);
		}

		/// <summary>
		/// Handles items arriving in deleted items. Mail flagged SendItNow is sent;
		/// HandleOutgoingMessage sets that flag before saving and deleting the rerouted copy.
		/// Meeting items are driven by marker text in BillingInformation instead.
		/// </summary>
		void CustomSend(object Item)
		{
			if (Item is Outlook.MailItem)
			{
				Outlook.MailItem oMailItem = null;

				try {oMailItem = Item as Outlook.MailItem;} catch {}
				if (oMailItem != null)
				{
					bool bSendItNow = false;
					// A missing property, or one that isn't a bool, leaves the flag false.
					try {bSendItNow = (bool)oMailItem.PropertyAccessor.GetProperty(
						"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/SendItNow");} catch {}
					
					if (bSendItNow) oMailItem.Send();

					oMailItem = null;
				}
				oMailItem = null;
			}

			if (Item is Outlook.MeetingItem) 
			{
				oMeetingItem = Item as Outlook.MeetingItem;
				
				// The marker is cleared and saved before sending so it does not go out with the
				// meeting; matching ignores case.
				if (string.Compare(oMeetingItem.BillingInformation, "Send it now", true) == 0)
				{
					oMeetingItem.BillingInformation = "";
					oMeetingItem.Save();
					oMeetingItem.Close(Outlook.OlInspectorClose.olSave);
					oMeetingItem.Send();
				}
				else if (string.Compare(oMeetingItem.BillingInformation, "Delete it now", true) == 0)
				{
					oMeetingItem.Delete();
				}

				oMeetingItem = null;
			}
		}

		/// <summary>
		/// Cancel comes from HandleOutgoingMessage; any exception keeps the value Outlook passed
		/// in, so the send goes on unchanged.
		/// </summary>
		private void oOutlook_ItemSend(object Item, ref bool Cancel)
		{
			try
			{
				if (Item is Outlook.MailItem || Item is Outlook.MeetingItem) 
				{
					Cancel = HandleOutgoingMessage(Item);
				}
			}catch {}
		}


		/// <summary>
		/// Drops comma-separated entries that start with 'Received as:', ignoring case, and rejoins
		/// the rest trimmed with ', '. Example: 'Ann, Received as: Bob, Cy' gives 'Ann, Cy'; null
		/// or empty input gives an empty string.
		/// </summary>
		string RemoveReceivedAs(string s)
		{
			string sRet = "";
			if (string.IsNullOrEmpty(s))
			{
				s = "";
			}
			else
			{
				string[] sVals = s.Split(',');
				foreach (string v in sVals)
				{
					if (!v.Trim().StartsWith("Received as:", true, null))
					{
						if (!string.IsNullOrEmpty(sRet)) sRet += ", ";
						sRet += v.Trim();
					}
				}
			}
			
			return sRet;
		}

		/// <summary>
		/// Looks for a disabled account subkey with the clsid tested below whose Account Name,
		/// Display Name and Email all equal the arguments, ignoring case, and returns its trimmed
		/// 'Send Using Account ID'. An empty argument or profile name returns empty.
		/// </summary>
		string GetSendUsingExchangeAccIDByVirtualAccParams(string sAccDN, string sAccUN, string sAccSMTP)
		{
			string sRet = "";

			if (!string.IsNullOrEmpty(sAccDN) && !string.IsNullOrEmpty(sAccUN) && !string.IsNullOrEmpty(sAccSMTP) &&
				!string.IsNullOrEmpty(sProfileName))
			{
				string sKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\" + sProfileName +
					"\\9375CFF0413111d3B88A00104B2A6676";


				RegistryKey MyKey = Registry.CurrentUser;
				RegistryKey MyReg = null;

				try {MyReg = MyKey.OpenSubKey(sKey);} catch {}

				if (MyReg != null)
				{
					string[] sAccIDs = MyReg.GetSubKeyNames();
					foreach (string sAccID in sAccIDs)
					{
						RegistryKey MyRegSubKey = null;
						try {MyRegSubKey = MyReg.OpenSubKey(sAccID);} catch {}

						if (MyRegSubKey != null)
						{
							string sAccType = "";
							try {sAccType = MyRegSubKey.GetValue("clsid").ToString();} catch {}

							if (string.Compare(sAccType, "{ED475411-B0D6-11D2-8C3B-00104B2A6676}", true) == 0)
							{
								int iIsAccountDisabled = 0;
								try {iIsAccountDisabled = (Int32)MyRegSubKey.GetValue("Is Account Disabled");} catch {}
								if (iIsAccountDisabled == 1)
								{
									string sAN = GetStrValueFromRegistry("Account Name", MyRegSubKey);
									if (string.Compare(sAccDN, sAN, true) == 0)
									{
										string sDN = GetStrValueFromRegistry("Display Name", MyRegSubKey);
										if (string.Compare(sAccUN, sDN, true) == 0)
										{
											string sSMTP = GetStrValueFromRegistry("Email", MyRegSubKey);
											if (string.Compare(sAccSMTP, sSMTP, true) == 0)
											{
												sRet = GetStrValueFromRegistry("Send Using Account ID", MyRegSubKey).Trim();

												MyRegSubKey.Close();
												MyRegSubKey = null;

												break;
											}
										}
									}
								}
							}

							MyRegSubKey.Close();
							MyRegSubKey = null;
						}
					}

					MyReg.Close();
					MyReg = null;
				}
			}

			return sRet;
		}

		/// <summary>
		/// Finds the service subkey with the clsid tested below and Service Name MSEMS whose
		/// 'Delivery Store EntryID' bytes, written as uppercase hex pairs, equal the given StoreID
		/// ignoring case, and returns the subkey name. Example: bytes 0A FF become '0AFF'.
		/// </summary>
		string GetSendUsingExchangeAccIDByDeliveryStoreEntryID(string sDeliveryStoreEntryID)
		{
			string sRet = "";

			if (!string.IsNullOrEmpty(sDeliveryStoreEntryID) && !string.IsNullOrEmpty(sProfileName))
			{
				string sKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\" + sProfileName + 
					"\\9375CFF0413111d3B88A00104B2A6676";
				
				RegistryKey MyKey = Registry.CurrentUser;
				RegistryKey MyReg = null;

				try {MyReg = MyKey.OpenSubKey(sKey);} catch {}

				if (MyReg != null)
				{
					string[] sAccIDs = MyReg.GetSubKeyNames();
					foreach (string sAccID in sAccIDs)
					{
						RegistryKey MyRegSubKey = null;
						try {MyRegSubKey = MyReg.OpenSubKey(sAccID);} catch {}

						if (MyRegSubKey != null)
						{
							string sAccType = "";
							try {sAccType = MyRegSubKey.GetValue("clsid").ToString();} catch {}

							if (string.Compare(sAccType, "{ED475414-B0D6-11D2-8C3B-00104B2A6676}", true) == 0)
							{
								string sServiceName = "";
								try {sServiceName = GetStrValueFromRegistry("Service Name", MyRegSubKey).Trim();} catch {}
								
								if (string.Compare(sServiceName, "MSEMS", true) == 0)
								{
									byte[] b = null;
									try {b = (byte[])MyRegSubKey.GetValue("Delivery Store EntryID");} catch {}
									
									if (b != null)
									{
										string sDSE = "";
										for (int i = 0; i < b.Count(); i++)
											sDSE += String.Format("{0:X2}", b[i]);

										if (string.Compare(sDeliveryStoreEntryID, sDSE, true) == 0)
										{
											sRet = sAccID;
										
											MyRegSubKey.Close();
											MyRegSubKey = null;

											break;
										}
									}
								}
							}

							MyRegSubKey.Close();
							MyRegSubKey = null;
						}
					}

					MyReg.Close();
					MyReg = null;
				}
			}

			return sRet;
		}

		/// <summary>
		/// Reverse of the lookup above: for the MSEMS service subkey named sSendUsingAccID, returns
		/// its 'Delivery Store EntryID' as uppercase hex, or empty when the subkey or value is
		/// missing.
		/// </summary>
		string GetSendUsingExchangeAccDeliveryStoreEntryIDByAccID(string sSendUsingAccID)
		{
			string sRet = "";

			if (!string.IsNullOrEmpty(sSendUsingAccID) && !string.IsNullOrEmpty(sProfileName))
			{
				string sKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\" + sProfileName +
					"\\9375CFF0413111d3B88A00104B2A6676";
				
				RegistryKey MyKey = Registry.CurrentUser;
				RegistryKey MyReg = null;

				try {MyReg = MyKey.OpenSubKey(sKey);} catch {}

				if (MyReg != null)
				{
					string[] sAccIDs = MyReg.GetSubKeyNames();
					foreach (string sAccID in sAccIDs)
					{
						RegistryKey MyRegSubKey = null;
						try {MyRegSubKey = MyReg.OpenSubKey(sAccID);} catch {}

						if (MyRegSubKey != null)
						{
							string sAccType = "";
							try {sAccType = MyRegSubKey.GetValue("clsid").ToString();} catch {}

							if (string.Compare(sAccType, "{ED475414-B0D6-11D2-8C3B-00104B2A6676}", true) == 0)
							{
								string sServiceName = "";
								try {sServiceName = GetStrValueFromRegistry("Service Name", MyRegSubKey).Trim();} catch {}
								
								if (string.Compare(sServiceName, "MSEMS", true) == 0)
								{
									if (string.Compare(sSendUsingAccID, sAccID, true) == 0)
									{
										byte[] b = null;
										try {b = (byte[])MyRegSubKey.GetValue("Delivery Store EntryID");} catch {}
									
										if (b != null)
										{
											for (int i = 0; i < b.Count(); i++)
												sRet += String.Format("{0:X2}", b[i]);

											MyRegSubKey.Close();
											MyRegSubKey = null;

											break;
										}
									}
								}
							}

							MyRegSubKey.Close();
							MyRegSubKey = null;
						}
					}

					MyReg.Close();
					MyReg = null;
				}
			}

			return sRet;
		}

		/// <summary>
		/// Returns the 1-based position in oNS.Accounts of the Exchange account whose delivery
		/// store StoreID equals sID, or 0. The counter advances over every account type, so the
		/// result indexes oNS.Accounts directly. Example: POP3, Exchange A, Exchange B with B
		/// matching gives 3.
		/// </summary>
		int GetSendUsingExchangeAccNoByID(string sID)
		{
			int iRet = 0;
			if (!string.IsNullOrEmpty(sID))
			{
				Outlook.Accounts oAccs = null;
				try {oAccs = oNS.Accounts;} catch {}
				if (oAccs != null)
				{
					int i = 1;
					foreach (Outlook.Account oAcc in oAccs)
					{
						if (oAcc.AccountType == Outlook.OlAccountType.olExchange && 
							string.Compare(oAcc.DeliveryStore.StoreID, sID, true) == 0)
						{
							iRet = i;
							break;
						}
						i++;
					}
					oAccs = null;
				}
			}
			return iRet;
		}

		/// <summary>
		/// Runs in ItemSend and returns true to cancel. On the first pass the item is stamped with
		/// the machine name. If its account is a virtual one tied to an Exchange service present in
		/// Outlook's accounts, the code sets the reply address or sender and the send-using
		/// account. It then flags SendItNow, saves, deletes and cancels. On the resend the stamp
		/// already exists, so the item passes unchanged.
		/// </summary>
		bool HandleOutgoingMessage(object Item)
		{
			bool bCancel = false;

			Outlook.MailItem oMailItem = null;

			if (Item is Outlook.MailItem) 
			{
				try {oMailItem = Item as Outlook.MailItem;} catch {}
			}
			if (oMailItem != null)
			{
				// Clears the flag CustomSend reacts to, so it is not left on the message that goes
				// out.
				try {oMailItem.PropertyAccessor.DeleteProperty(
					"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/SendItNow");}
				catch {}
					
				string sOriginatorMachineName = "";
				try {sOriginatorMachineName = 
						(string)oMailItem.PropertyAccessor.GetProperty(
						"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/OriginatorMachineName");} catch {}
					
					
				// An empty stamp marks the first pass; a stamped item is the resend.
				if (string.IsNullOrEmpty(sOriginatorMachineName))
				{
					// set machine name
					try {oMailItem.PropertyAccessor.SetProperty(
						"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/OriginatorMachineName", 
						System.Environment.MachineName);} 
					catch {}

					oMailItem.Save();


					// let's define all required params
					
					string sSendUsingExchangeAccDisplayName = oMailItem.SendUsingAccount.DisplayName;
					string sSendUsingExchangeAccUN = oMailItem.SendUsingAccount.UserName;
					string sSendUsingExchangeAccSMTP = oMailItem.SendUsingAccount.SmtpAddress;
					
					
						// Non-empty only when the send-using account is a registered virtual
						// account; ordinary accounts send normally.
						string sSendUsingExchangeAccID = GetSendUsingExchangeAccIDByVirtualAccParams(
							sSendUsingExchangeAccDisplayName, sSendUsingExchangeAccUN, sSendUsingExchangeAccSMTP);

						if (!string.IsNullOrEmpty(sSendUsingExchangeAccID))
						{
							string sStoreID = GetSendUsingExchangeAccDeliveryStoreEntryIDByAccID(sSendUsingExchangeAccID);
							// 0 means the Exchange store is not among Outlook's accounts, and the
							// message is left to send normally.
							int iAccNo = GetSendUsingExchangeAccNoByID(sStoreID);

							if (iAccNo > 0)
							{
								bCancel = true;

								// goals:
								// let's assume we have Exchange MAPI profile with, say 2 accounts (ExchangeMapiTransport)
								// account1, owner-mailbox is: user1; smtp-address is: user1@domain.example
								// account2, owner-mailbox is: user1; smtp-address is: alias@domain.example
								// if we would send message using account2, it will be delivered to account1 inbox
								// because owner-mailbox is the same. It is Exchange feature :-(
								// so we need do extra steps after sending
								// in a nutshell, we need send a message using account1 servicewith necessary correction
								// all critical properties after sending job is done
								// let's start

								if (sSendUsingExchangeAccSMTP.Contains("@"))
								{
									int iReplyToStyle = GetReplyAddressFormat();

									string sReplyToAddress = "[smtp:<" + sSendUsingExchangeAccSMTP + ">]";
									if (iReplyToStyle == 0) 
									{
										sReplyToAddress = "<" + sSendUsingExchangeAccSMTP + ">";
									}
									else if (iReplyToStyle == 1)
									{
										sReplyToAddress = "[smtp:" + sSendUsingExchangeAccSMTP + "]";
									}


									if (!string.IsNullOrEmpty(sSendUsingExchangeAccUN))
										sReplyToAddress = sSendUsingExchangeAccUN + " " + sReplyToAddress;
									
									oMailItem.ReplyRecipients.Add(sReplyToAddress);
								}
								else
								{
										// Without an address containing '@', the user name becomes
										// the on-behalf-of sender instead.
										oMailItem.SentOnBehalfOfName = sSendUsingExchangeAccUN;
								}

								// If the Exchange store is the default one, the account stays and
								// only the Exchange subkey ID is stored. Otherwise the item
								// switches to the Exchange account by position and keeps the
								// virtual display name for later matching.
								bool bDefStoreAndDelStoreAreTheSame = string.Compare(
									oNS.DefaultStore.StoreID, sStoreID, true) == 0;

								if (bDefStoreAndDelStoreAreTheSame)
								{
									try
									{
										oMailItem.PropertyAccessor.SetProperty(
											"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8581001F", 
											sSendUsingExchangeAccID);
									}
									catch {}
								}
								else
								{
									oMailItem.SendUsingAccount = oNS.Accounts[iAccNo];

									try
									{
										oMailItem.PropertyAccessor.SetProperty(
											"http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8580001F",
											sSendUsingExchangeAccDisplayName);
									}
									catch {}
								}

								try
								{
									oMailItem.PropertyAccessor.SetProperty(
										"http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/SendItNow", true);
								}
								catch {}
								
								// Save keeps the flag and properties; Delete moves the item into
								// deleted items, where the deleted-items handler can send it.
								oMailItem.Save();
								oMailItem.Delete();
							}
						}
				}

				oMailItem = null;
			}
			return bCancel;
		}

		/// <summary>
		/// Returns the Sent Items folder of the top-level Exchange mailbox whose decoded StoreID
		/// address matches the address decoded from the sent-representing entry ID. Null when that
		/// address is empty or nothing matches; the first match ends the search even if its Sent
		/// Items can't be opened.
		/// </summary>
		Outlook.MAPIFolder GetRightSentItemsFolder(string sPR_SENT_REPRESENTING_ENTRYID_Value)
		{
			Outlook.MAPIFolder oMF = null;
			
			string sMailboxName = GetAddressFromID(sPR_SENT_REPRESENTING_ENTRYID_Value);
			if (!string.IsNullOrEmpty(sMailboxName))
			{
				foreach (Outlook.MAPIFolder oFldr in oNS.Folders)
				{
					Outlook.Store oStr = null;

					try {oStr = oFldr.Store;} catch {}

					if (oStr != null)
					{
						Outlook.OlExchangeStoreType oExchangeStoreType = 0;

						try {oExchangeStoreType = oStr.ExchangeStoreType;} catch {}
					
						if ((oExchangeStoreType == Outlook.OlExchangeStoreType.olExchangeMailbox || 
							oExchangeStoreType == Outlook.OlExchangeStoreType.olAdditionalExchangeMailbox))
						{
							string sTempMailboxName = GetAddressFromID(oFldr.StoreID);
							if (string.Compare(sTempMailboxName, sMailboxName, true) == 0)
							{
								try {oMF = oStr.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);break;}
								catch {break;}
							}
						}
					}
				}
			}
			
			return oMF;
		}
		
		string GetAddressFromID(string sID)
		{
			string sRet = "";
			string[] sIDVals = System.Text.Encoding.ASCII.GetString(StringToByteArray(sID)).Split(new string[1] {"\0"}, StringSplitOptions.RemoveEmptyEntries);
			if (sIDVals.Length > 0)
			{
				string Last = sIDVals[sIDVals.Length - 1].Trim();
				sIDVals = null;
				
				if (!string.IsNullOrEmpty(Last))
				{
					sRet = Last;
				}
			}
			
			return sRet;
		}
		
		/// <summary>
		/// Reads two hex digits per byte; an odd-length string makes the last Substring throw, and
		/// null input throws too.
		/// </summary>
		private static byte[] StringToByteArray(string hex)
		{
			int NumberChars = hex.Length;
			byte[] bytes = new byte[NumberChars / 2];
			for (int i = 0; i < NumberChars; i += 2)
				bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
			return bytes;
		}

		/// <summary>
		/// Returns the profile's ReplyAddressFormat DWORD minus one: stored 1 gives 0, stored 2
		/// gives 1, and any other value, a missing value or no profile gives 2.
		/// </summary>
		int GetReplyAddressFormat()
		{
			int iRet = 2;

			if (!string.IsNullOrEmpty(sProfileName))
			{
				string sKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\" + sProfileName +
					"\\9375CFF0413111d3B88A00104B2A6676";

				RegistryKey MyKey = Registry.CurrentUser;
				RegistryKey MyReg = null;

				try {MyReg = MyKey.OpenSubKey(sKey);} catch {}

				if (MyReg != null)
				{
					try {iRet = (Int32)MyReg.GetValue("ReplyAddressFormat") - 1;} catch {}
					if (iRet != 0 && iRet != 1) iRet = 2;

					MyReg.Close();
					MyReg = null;
				}
			}

			return iRet;
		}

		/// <summary>
		/// Pumps the message queue j - 1 times: j = 3 gives two DoEvents calls, and j of 1 or less
		/// gives none.
		/// </summary>
		void DoEventsCycle(int j)
		{
			for (int i = 1; i < j; i++)
			{
				System.Windows.Forms.Application.DoEvents();
			}
		}

		/// <summary>
		/// Reads the 'From:' and 'Reply-To:' binary values of the given profile's key; both stay
		/// empty when the name is empty or the key can't be opened.
		/// </summary>
		void GetOLInfoByProfileName(string sCurProfileName)
		{
			OlFrom = "";
			OlReplyTo = "";
			
			if (!string.IsNullOrEmpty(sCurProfileName))
			{
				RegistryKey MyKey = Registry.CurrentUser;

				string sKey = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles\" + sCurProfileName +
					"\\9375CFF0413111d3B88A00104B2A6676";

				RegistryKey MyReg = null;
	
				try {MyReg = MyKey.OpenSubKey(sKey);} catch {}

				if (MyReg != null)
				{
					OlFrom = GetStrValueFromRegistry("From:", MyReg);
					OlReplyTo = GetStrValueFromRegistry("Reply-To:", MyReg);
					
					try {MyReg.Close();} catch {}
				}
			}
		}

		/// <summary>
		/// Decodes a REG_BINARY value as UTF-16 text, trimming trailing NULs and then whitespace; a
		/// missing value or one of another type gives an empty string.
		/// </summary>
		string GetStrValueFromRegistry(string sV, RegistryKey rkey)
		{
			string sRetVal = "";
			
			byte[] b = null;
			try {b = (byte[])rkey.GetValue(sV);} catch {}
			if (b != null)
				 sRetVal = System.Text.Encoding.Unicode.GetString(b).TrimEnd('\0');

			return sRetVal.Trim();
		}
	
		/// <summary>
		/// Adds the add-in's options page to Outlook's Options dialog under the caption
		/// 'SmartReply'.
		/// </summary>
		private void oOutlook_OptionsPagesAdd(Outlook.PropertyPages pages)
		{
			pages.Add(new SmartReply2010PropertyPage(), "SmartReply");
		}
		
		/// <summary>
		///     Implements the OnBeginShutdown method of the IDTExtensibility2 interface.
		///     Receives notification that the host application is being unloaded.
		/// </summary>
		/// <param term='custom'>
		///      Array of parameters that are host application specific.
		/// </param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom)
		{
		}
	}
}
