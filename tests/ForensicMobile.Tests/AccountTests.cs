using System;
using Android;
using Forensic.Common;
using Xamarin.Forms;
using Xunit;
using static ForensicMobile.Tests.TestApp;

namespace ForensicMobile.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Each of Stato 0, 1 and 2 must open a different page, so any mix-up in the mapping fails
        /// one of these checks.
        /// </summary>
        [Fact]
        public void EnterOpensThePageOfTheStoredState()
        {
            Assert.IsType<RegistrationPage>(Enter(0));
            Assert.IsType<ConfirmPage>(Enter(1));
            Assert.IsType<AppMasterPage>(Enter(2));
        }

        [Fact]
        public void RegistrationSendsTheFieldsStoresStateOneAndAsksForTheCode()
        {
            var page = Enter(0);
            Type(page, "nome", "Ada");
            Type(page, "email", "ada@example.org");
            Click(Named<Button>(page, "btn"));
            // With cognome still empty, the request must not go ahead: the alert is shown and the
            // same page stays as MainPage.
            Assert.True(Host.WaitFor(() => Shown("[alert] Error: All fields are required")));
            Assert.Same(page, MainPage);

            Type(page, "cognome", "Lovelace");
            // Chunked is on only around the request expected to succeed, and finally turns it off
            // because every test shares the one server.
            Server.Chunked = true;
            try
            {
                Click(Named<Button>(page, "btn"));
                Assert.True(Host.WaitFor(() => Application.Current.MainPage is ConfirmPage));
            }
            finally
            {
                Server.Chunked = false;
            }
            var user = Db.GetUserData();
            Assert.Equal(("Ada", "Lovelace", 1), (user.Nome, user.Cognome, user.Stato));
            Assert.Equal(8, Server.CodeSentTo("ada@example.org").Length);
        }

        [Fact]
        public void ConfirmationStoresTheTokenAndOpensTheApp()
        {
            var confirm = Register("bea@example.org");
            var send = Host.Run(() => (Button)((StackLayout)confirm.Content).Children[1]);

            // A code of only spaces must push no modal. A wrong code must show the error alert and
            // leave Stato at 1.
            Type(confirm, "confirmEntry", "   ");
            Click(send);
            Assert.Empty(Host.Run(() => Application.Current.NavigationProxy.ModalStack));
            Type(confirm, "confirmEntry", "WRONG123");
            Click(send);
            Assert.True(Host.WaitFor(() => Shown("[alert] Error: There was an error during confirm process")));
            Assert.Same(confirm, MainPage);
            Assert.Equal(1, Db.GetUserData().Stato);

            Type(confirm, "confirmEntry", Server.CodeSentTo("bea@example.org"));
            Server.Chunked = true;
            try
            {
                Click(send);
                Assert.True(Host.WaitFor(() => Application.Current.MainPage is AppMasterPage));
            }
            finally
            {
                Server.Chunked = false;
            }
            var user = Db.GetUserData();
            Assert.Equal(2, user.Stato);
            // Stato reaches 2 only with the right code, and the stored token must be 32 lowercase
            // hex characters.
            Assert.Matches("^[0-9a-f]{32}$", user.Token);
        }
    }
}
