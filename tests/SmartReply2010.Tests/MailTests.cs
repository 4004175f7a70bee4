using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace SmartReply2010.Tests
{
    public class MailTests
    {
        /// <summary>
        /// Prefix for reading or setting a MAPI property by its tag through PropertyAccessor.
        /// </summary>
        const string Proptag = "http://schemas.microsoft.com/mapi/proptag/";
        /// <summary>
        /// Prefix for a named property of one property set, used below with 8581001F.
        /// </summary>
        const string Named = "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/";

        // A profile with identities as the page's Apply writes them, and the add-in loaded.
        static Host Start(int replyAddressFormat = 3, string aliceCn = "alice")
        {
            Host host = new Host(aliceCn);
            // Identities 3 to 5: an alternate SMTP address of Alice sent through account 1, the
            // Support mailbox with its DN as e-mail (so no "@") through account 1, and a custom
            // address through account 2, which is Bob's.
            host.AddIdentity(3, "Alice Smith <sales@test.example>", "Alice Smith", "sales@test.example", "Non-default SMTP address", "00000001");
            host.AddIdentity(4, "EX MBX [Mailbox - Support Desk]", "Mailbox - Support Desk", Host.Dn + "support", "Additional Mbx", "00000001");
            host.AddIdentity(5, "CUST [Helpdesk]", "Help Desk", "helpdesk@test.example", "Custom address", "00000002");
            host.SetReplyAddressFormat(replyAddressFormat);
            return host.Start();
        }

        static MAPIFolder Folder(Store store, OlDefaultFolders folder)
        {
            return store.GetDefaultFolder(folder);
        }

        [Theory]
        [InlineData(1, "sales@test.example")]
        [InlineData(2, "sales@test.example")]
        [InlineData(3, "<sales@test.example>")]
        public void IdentityOfTheDefaultStore_IsCancelledDeletedAndResent_WithTheReplyAddressInTheSavedFormat(int format, string replyAddress)
        {
            using (Host host = Start(format))
            {
                List<object> deleted = new List<object>();
                // Collects every item put in Deleted Items. Exactly this mail must arrive there,
                // and it must still end up sent in Sent Mail.
                Folder(host.Session.DefaultStore, OlDefaultFolders.olFolderDeletedItems).Items.ItemAdd += item => deleted.Add(item);
                MailItem mail = host.NewMail(host.Account("Alice Smith <sales@test.example>"), "carol@else.example");

                mail.Send();

                Assert.Equal(new object[] { mail }, deleted);
                Assert.True(mail.Sent);
                Assert.Same(Folder(host.Session.DefaultStore, OlDefaultFolders.olFolderSentMail), mail.Parent);
                Assert.Equal(1, mail.ReplyRecipients.Count);
                Recipient reply = mail.ReplyRecipients[1];
                Assert.Equal("Alice Smith", reply.Name);
                Assert.Equal(replyAddress, reply.Address);
                // The named property must hold the identity's Send Using Account ID, "00000001".
                Assert.Equal("00000001", mail.PropertyAccessor.GetProperty(Named + "8581001F"));
            }
        }

        /// <summary>
        /// The Support identity's address is a DN with no "@". So no reply recipient is added, and
        /// only the on-behalf name is set from its display name.
        /// </summary>
        [Fact]
        public void IdentityWithNoAt_SetsTheOnBehalfNameAndNoReplyRecipient()
        {
            using (Host host = Start())
            {
                MailItem mail = host.NewMail(host.Account("EX MBX [Mailbox - Support Desk]"), "carol@else.example");

                mail.Send();

                Assert.True(mail.Sent);
                Assert.Equal(0, mail.ReplyRecipients.Count);
                Assert.StartsWith("Mailbox - Support Desk", mail.SentOnBehalfOfName);
            }
        }

        /// <summary>
        /// Identity 5 names account "00000002". The mail goes out with Bob's account, lands in
        /// Bob's Sent Items, and is fixed up there: the on-behalf name becomes the identity's
        /// Account Name.
        /// </summary>
        [Fact]
        public void IdentityOfAnotherMailbox_SendsWithThatAccount_AndIsFixedUpInItsSentItems()
        {
            using (Host host = Start())
            {
                MailItem mail = host.NewMail(host.Account("CUST [Helpdesk]"), "carol@else.example");

                mail.Send();

                Assert.Same(host.Bob, mail.SendUsingAccount);
                Assert.Same(Folder(host.Bob.DeliveryStore, OlDefaultFolders.olFolderSentMail), mail.Parent);
                Assert.Equal(0, mail.ReplyRecipients.Count);
                Assert.Equal("CUST [Helpdesk]", mail.SentOnBehalfOfName);
            }
        }

        [Fact]
        public void MailSentFromADelegateMailbox_MovesToItsSentItems_WithTheAuthor()
        {
            using (Host host = Start())
            {
                MailItem mail = host.NewMail(host.Alice, "carol@else.example");
                // Sets a binary property to the Support mailbox's entry id. The test then expects
                // the mail to move to Support's Sent Items, with Author set to Alice's name.
                mail.PropertyAccessor.SetProperty(Proptag + "0x00410102", Profile.EntryId(Host.Dn + "support"));

                mail.Send();

                Assert.Same(Folder(host.Support, OlDefaultFolders.olFolderSentMail), mail.Parent);
                Assert.Equal("Alice Smith", mail.PropertyAccessor.GetProperty(
                    "http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/Author"));
            }
        }

        // Exchange delivers to Alice's Inbox; the headers name the recipient (or there are none).
        [Theory]
        [InlineData("To: Alice Smith <sales@test.example>", "Alice Smith <sales@test.example>", "")]
        [InlineData("CC: Alice Smith <sales@test.example>", "Alice Smith", "Alice Smith <sales@test.example>")]
        [InlineData("To: Alice Smith <alice@test.example>", "Alice Smith <alice@test.example>", "")]
        [InlineData(null, "Alice Smith", "")]
        // A mailbox DN that ends in a character whose hex code ends in 0.
        [InlineData("To: Alice Smith <sales@test.example>", "Alice Smith <sales@test.example>", "", "alice10")]
        public void ReceivedMail_ShowsTheIdentityThatTheHeadersName(string header, string to, string cc, string aliceCn = "alice")
        {
            using (Host host = Start(aliceCn: aliceCn))
            {
                MailItem mail = host.NewMail(host.Alice, "Alice Smith");
                // Marked as sent and received by Alice, with 0x003F0102 set to her mailbox's entry
                // id, so the item looks like delivered mail. The transport headers are set only
                // when the case has one.
                mail.Sent = true;
                mail.ReceivedByName = "Alice Smith";
                if (header != null && header.StartsWith("CC:")) mail.CC = "Alice Smith";
                mail.PropertyAccessor.SetProperty(Proptag + "0x003F0102", Profile.EntryId(Host.Dn + aliceCn));
                if (header != null) mail.PropertyAccessor.SetProperty(Proptag + "0x007D001F", "Received: from mx.else.example\r\n" + header + "\r\n");

                // The move into Inbox raises ItemAdd on the Inbox items the add-in hooked for
                // Alice's mailbox. That handler is what rewrites To and CC.
                mail.Move(Folder(host.Session.DefaultStore, OlDefaultFolders.olFolderInbox));

                Assert.Equal(to, mail.To);
                Assert.Equal(cc, mail.CC);
            }
        }

        [Fact]
        public void MeetingsInDeletedItems_SendItNowIsSent_DeleteItNowIsRemoved_OthersStay()
        {
            using (Host host = Start())
            {
                MAPIFolder drafts = Folder(host.Session.DefaultStore, OlDefaultFolders.olFolderDrafts);
                MAPIFolder deletedItems = Folder(host.Session.DefaultStore, OlDefaultFolders.olFolderDeletedItems);
                MeetingItem[] meetings = new MeetingItem[3];
                // BillingInformation chooses the outcome after deletion. "Send it now" must be
                // sent and found in Sent Mail, "Delete it now" must leave no folder (Parent is
                // null), and "Budget review" must stay as the only item in Deleted Items.
                string[] billing = { "Send it now", "Delete it now", "Budget review" };
                for (int i = 0; i < 3; i++)
                {
                    meetings[i] = (MeetingItem)drafts.Items.Add("IPM.Schedule.Meeting.Request");
                    meetings[i].BillingInformation = billing[i];
                    meetings[i].Delete();
                }

                Assert.True(meetings[0].Sent);
                Assert.Same(Folder(host.Session.DefaultStore, OlDefaultFolders.olFolderSentMail), meetings[0].Parent);
                Assert.Null(meetings[1].Parent);
                Assert.Equal(1, deletedItems.Items.Count);
                Assert.Same(meetings[2], deletedItems.Items[1]);
            }
        }
    }
}
