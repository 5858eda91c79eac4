/*
 * Alarm action that sends an email; the constructor fixes its AlarmActionType to SendEmail.
 * Compare treats another action as equal only when it is an EmailAction with the same address,
 * subject and message. The strings are compared ordinally with ==, so differences in case or
 * whitespace make the actions unequal, and two nulls count as a match.
 */
namespace ValvoTec.Model.Alarms
{
    public class EmailAction : BaseAction
    {
        public EmailAction()
        {
            AlarmActionType = AlarmActionType.SendEmail;
        }

        private string _emailAddress;
        public string EmailAddress
        {
            get { return _emailAddress; }
            set { _emailAddress = value; OnPropertyChanged("EmailAddress"); }
        }

        private string _subject;
        public string Subject
        {
            get { return _subject; }
            set { _subject = value; OnPropertyChanged("Subject"); }
        }

        private string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public override bool Compare(BaseAction action)
        {
            if (AlarmActionType == action.AlarmActionType)
            {
                EmailAction c = action as EmailAction;
                return (c != null && c.EmailAddress == EmailAddress && c.Subject == Subject && c.Message == Message);
            }
            return false;
        }
    }
}
