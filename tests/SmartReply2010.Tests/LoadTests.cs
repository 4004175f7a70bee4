/*
 * Checks that loading Connect joins the add-in to Outlook, and that unloading or a start with no
 * explorer leaves Outlook's behaviour unchanged. Each test starts a Host, then uses the Options
 * dialog and a send from Alice as two probes. OptionsShowPage looks for the add-in's page among
 * the pages the new dialog collects, and SendAsAlice returns the on-behalf name left after a send.
 */
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using SmartReply2010_shared;
using Xunit;

namespace SmartReply2010.Tests
{
    public class LoadTests
    {
        static bool OptionsShowPage(Host host)
        {
            using (OptionsDialog options = new OptionsDialog(host.Outlook))
            {
                return options.Pages.OfType<SmartReply2010PropertyPage>().Any();
            }
        }

        // A plain send from the Exchange account is not cancelled; the add-in's sent-item fix-up turns an on-behalf name equal to the account's user name into "Name <smtp>".
        static string SendAsAlice(Host host)
        {
            MailItem mail = host.NewMail(host.Alice, "carol@else.example");
            mail.SentOnBehalfOfName = "Alice Smith";
            mail.Send();
            Assert.True(mail.Sent);
            // The mail must end in Alice's own Sent Items, the folder whose ItemAdd the add-in
            // hooked for her mailbox.
            Assert.Same(host.Alice.DeliveryStore.GetDefaultFolder(OlDefaultFolders.olFolderSentMail), mail.Parent);
            return mail.SentOnBehalfOfName;
        }

        [Fact]
        public void LoadedAddInAddsItsOptionsPageAndHandlesSends_UntilDisconnected()
        {
            using (Host host = new Host().Start())
            {
                Assert.True(OptionsShowPage(host));
                Assert.Equal("Alice Smith <alice@test.example>", SendAsAlice(host));

                host.Unload();

                Assert.False(OptionsShowPage(host));
                Assert.Equal("Alice Smith", SendAsAlice(host));
            }
        }

        [Fact]
        public void OutlookWithNoExplorerAndNoInspector_LeavesTheAddInIdle()
        {
            using (Host host = new Host().Start(explorers: 0))
            {
                Assert.False(OptionsShowPage(host));
                Assert.Equal("Alice Smith", SendAsAlice(host));
            }
        }
    }
}
