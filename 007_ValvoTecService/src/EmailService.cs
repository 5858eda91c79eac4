/*
 * Sends one SMTP message using the server, port, sender account and password read from the current
 * system settings on every call, and logs and rethrows any send failure.
 */
using NLog;
using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Model.Alarms;

namespace ValvoTec.Service
{
    /// <summary>
    /// Sends mail through the SMTP server, account and password of the system settings.
    /// </summary>
    public class EmailService : IEmailService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ISystemSettingsService _systemSettingsService;

        public EmailService(ISystemSettingsService systemSettingsService)
        {
            _systemSettingsService = systemSettingsService;
        }

        /// <summary>
        /// A null subject or body is sent as an empty string; the recipient is the only required
        /// argument.
        /// </summary>
        public async Task SendEmail(string email, string subject = null, string message = null, EmailSettings emailSettings = null)
        {
            var settings = _systemSettingsService.GetCurrentSettings();
            using (var client = new SmtpClient(settings.SmtpServer, settings.SmtpPort))
            using (var mail = new MailMessage(settings.Email, email, subject ?? "", message ?? ""))
            {
                // SSL is on for every port other than 25; for example, port 587 gives true.
                client.EnableSsl = settings.SmtpPort != 25;
                client.Credentials = new NetworkCredential(settings.Email, settings.EmailPassword);
                try
                {
                    await client.SendMailAsync(mail);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error sending e-mail");
                    // Rethrown after logging, so the caller's task faults, TestEmail's included.
                    throw;
                }
            }
        }

        public Task TestEmail(EmailAction action)
        {
            // Uses the action's address, subject and message with the current system settings.
            return SendEmail(action.EmailAddress, action.Subject, action.Message);
        }
    }
}
