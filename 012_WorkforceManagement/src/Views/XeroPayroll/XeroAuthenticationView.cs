using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using DevDefined.OAuth.Framework;
using Workforce.Views.XeroPayrollExport;
using XeroApi.OAuth;

namespace WorkforceManagement.Views.XeroPayroll
{
    /// <summary>
    /// The user's authorisation of the program in Xero, asked for before each exchange with Xero:
    /// the address where the user allows the access asked for and is given a verification code,
    /// which is typed here and exchanged for the access token.
    /// </summary>
    public class XeroAuthenticationView : Form, IXeroAuthenticationView
    {
        private readonly Label scopes = new Label { AutoSize = true, MaximumSize = new Size(440, 0) };
        private readonly TextBox address = new TextBox { ReadOnly = true, Width = 440 };
        private readonly TextBox verificationCode = new TextBox { Width = 160 };

        public XeroAuthenticationView()
        {
            Text = "Xero Authorisation";
            ClientSize = new Size(470, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;

            var fields = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(8) };
            fields.Controls.Add(scopes);
            fields.Controls.Add(address);
            fields.Controls.Add(new Label { Text = "Verification code", AutoSize = true });
            fields.Controls.Add(verificationCode);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string VerificationCode
        {
            get { return verificationCode.Text; }
            set { verificationCode.Text = value; }
        }

        /// <summary>
        /// The access token for the access asked for (Xero's scopes, comma-separated); none when the
        /// user cancels, Xero refuses the verification code or cannot be reached.
        /// </summary>
        public IToken GenerateXeroAccessToken(XeroApiPublicSession session, string authorisationEndpointSuffix)
        {
            try
            {
                session.GetRequestToken(null);
                scopes.Text = "Open this address, sign in to Xero and allow Workforce Management access to " + authorisationEndpointSuffix
                    + "; then enter the verification code that Xero shows.";
                address.Text = session.GetUserAuthorizationUrl() + "&scope=" + authorisationEndpointSuffix;
                if (ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(VerificationCode))
                {
                    return null;
                }

                return session.ExchangeRequestTokenForAccessToken(VerificationCode.Trim());
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
