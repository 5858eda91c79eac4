/*
 * Validates email addresses and loads a localized email subject and message from per-language text
 * files. Each reader gets a path from the language, reads every line, and returns the text after
 * the first semicolon on the matching line.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.Utils
{
    public class EmailUtils
    {
        public static bool IsEmailValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                return false;
            }

            // MailAddress parsing is tried first, and any exception it throws sends the string to
            // the regex check instead of rejecting it outright.
            try
            {
                var mailAddress = new MailAddress(email);
                return true;
            }
            catch (Exception)
            {
                var emailRegularExpression = new Regex("^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+(\\.[a-zA-Z0-9-]+)+$");
                return emailRegularExpression.IsMatch(email);
            }
        }
        public static string GetEmailSubject(IdiomOptions language)
        {
            var emailFilePath = GetEmailFilePath(language);
            var lines = File.ReadAllLines(emailFilePath);
            // For a line "Subject;Welcome" this returns "Welcome", and text after a second
            // semicolon is dropped. If no line starts with Subject, FirstOrDefault gives null and
            // Split throws.
            var subject = lines.FirstOrDefault(line => line.StartsWith("Subject")).Split(';')[1];
            return subject;
        }
        public static string GetEmailMessage(IdiomOptions language)
        {
            var emailFilePath = GetEmailFilePath(language);
            var lines = File.ReadAllLines(emailFilePath);
            var message = lines.FirstOrDefault(line => line.StartsWith("Message")).Split(';')[1];
            return message;
        }
        private static string GetEmailFilePath(IdiomOptions language)
        {
            // The relative path resolves against the process's current directory, and any language
            // not listed falls back to pt-BR.
            var emailFilePath = Path.Combine("Localization", "testEmail.");
            switch (language)
            {
                case IdiomOptions.English:
                    emailFilePath += "en-US.txt";
                    break;
                case IdiomOptions.Portuguese:
                    emailFilePath += "pt-BR.txt";
                    break;
                case IdiomOptions.Spanish:
                    emailFilePath += "es-UY.txt";
                    break;
                default:
                    emailFilePath += "pt-BR.txt";
                    break;
            }
            return emailFilePath;
        }
    }
}
