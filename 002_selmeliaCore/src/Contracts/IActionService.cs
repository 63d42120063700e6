/*
 * Sends an email with a recipient, subject, body and a list of attachments.
 */
using System.Collections.Generic;
using selmelia.Core.Model;

namespace selmelia.Core.Contracts
{
    public interface IActionService
    {
        void SendEmail(string to, string subject, string body, List<ShareContent> attachments);
    }
}
