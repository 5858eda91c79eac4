using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Alarms;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for sending alert emails; the optional parameters let a caller send with only a
    /// recipient address.
    /// </summary>
    public interface IEmailService
    {
        /// <summary>
        /// Send a email to the email provided
        /// </summary>
        /// <param name="email"></param>
        /// <param name="subject"></param>
        /// <param name="message"></param>
        /// <param name="emailSettings"></param>
        /// <returns></returns>
        Task SendEmail(string email, string subject = null, string message = null, EmailSettings emailSettings = null);

        /// <summary>
        /// Send a test email.
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        Task TestEmail(EmailAction action);
    }
}
