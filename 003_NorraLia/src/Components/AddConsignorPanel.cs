using System;
using System.Threading.Tasks;
using Eto.Drawing;
using Eto.Forms;
using NorraLia.Domain;
using NorraLia.Service;

namespace NorraLia.Components
{
    /// <summary>
    /// Sign-in form for a consignor: store, consignor id and password are checked with the web
    /// service (find, challenge, authenticate); a success raises OnConsignorAccountSignIn.
    /// </summary>
    public class AddConsignorPanel : Panel
    {
        public TextBox StoreText { get; } = new TextBox();
        public TextBox ConsignorIdText { get; } = new TextBox();
        public PasswordBox PasswordText { get; } = new PasswordBox();
        public Button SignInButton { get; } = new Button { Text = "Sign in" };
        public Label ErrorText { get; } = new Label { TextColor = Colors.Red };

        public AddConsignorPanel()
        {
            SignInButton.Click += async (sender, e) => await SignInAsync();
            Content = new TableLayout
            {
                Padding = new Padding(20),
                Spacing = new Size(10, 10),
                Rows =
                {
                    new TableRow(new Label { Text = "Store" }, StoreText),
                    new TableRow(new Label { Text = "Consignor ID" }, ConsignorIdText),
                    new TableRow(new Label { Text = "Password" }, PasswordText),
                    new TableRow(null, SignInButton),
                    new TableRow(null, ErrorText),
                    null
                }
            };
        }

        public event EventHandler<ConsignorAccountSignInArgs> OnConsignorAccountSignIn;

        /// <summary>Runs the sign-in; the returned task ends when the result is shown.</summary>
        public async Task SignInAsync()
        {
            ErrorText.Text = "";
            SignInButton.Enabled = false;
            try
            {
                var found = await AuthService.FindConsignor(ConsignorIdText.Text, StoreText.Text);
                if (!found.Success)
                {
                    ErrorText.Text = found.Error;
                    return;
                }
                var challenge = await AuthService.CreateChallenge(found.Data);
                if (!challenge.Success)
                {
                    ErrorText.Text = challenge.Error;
                    return;
                }
                challenge.Data.Password = PasswordText.Text;
                var account = await AuthService.Authenticate(challenge.Data);
                if (!account.Success)
                {
                    ErrorText.Text = account.Error;
                    return;
                }
                OnConsignorAccountSignIn?.Invoke(this, new ConsignorAccountSignInArgs(account.Data));
            }
            finally
            {
                SignInButton.Enabled = true;
            }
        }

        public class ConsignorAccountSignInArgs : EventArgs
        {
            public ConsignorAccountSignInArgs(ConsignorAccount account)
            {
                ConsignorAccount = account;
            }

            public ConsignorAccount ConsignorAccount { get; }
        }
    }
}
