using System.Windows.Forms;
using Pridelio.ActivationTool.Properties;

namespace Pridelio.ActivationTool.Core
{
    /// <summary>
    /// Checks the token that the user types before it is sent to the service or put in a request.
    /// </summary>
    internal class ValidationHelper
    {
        private readonly bool showMessages;
        private readonly Form owner;
        private string[] swids;

        internal ValidationHelper(string[] swids, bool showMessages, Form owner)
        {
            this.swids = swids;
            this.showMessages = showMessages;
            this.owner = owner;
        }

        internal void SetSWIDs(string[] swids)
        {
            this.swids = swids;
        }

        internal virtual bool IsTokenValid(string token)
        {
            return !string.IsNullOrEmpty(token) && token.Trim().Length > 0;
        }

        /// <summary>
        /// Like IsTokenValid, and tells the user when the token is not valid.
        /// </summary>
        internal virtual bool ValidateToken(string token)
        {
            bool valid = IsTokenValid(token);
            if (!valid && showMessages)
            {
                new CustomMessageBox(Resources.TokenValidationMessageText) { StartPosition = FormStartPosition.CenterParent }.ShowDialog(owner);
            }
            return valid;
        }
    }
}
