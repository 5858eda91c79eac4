/*
 * Alarm action that carries a text message. Its constructor fixes the action type, and Compare
 * treats two actions as equal when both the type and the message match.
 */
namespace ValvoTec.Model.Alarms
{
    public class CustomMessageAction : BaseAction
    {
        public CustomMessageAction()
        {
            this.AlarmActionType = AlarmActionType.CustomMessage;
        }

        #region Members

        private string _customMessage;
        public string CustomMessage
        {
            set
            {
                _customMessage = value;
                OnPropertyChanged("CustomMessage");
            }
            get
            {
                return _customMessage;
            }
        }
        #endregion

        /// <summary>
        /// Ordinal, case-sensitive string equality; two null messages count as equal. An action of
        /// another type fails the first check before the cast.
        /// </summary>
        public override bool Compare(BaseAction action)
        {
            if (this.AlarmActionType == action.AlarmActionType)
            {
                CustomMessageAction cm = action as CustomMessageAction;
                if (cm != null && cm.CustomMessage == this.CustomMessage)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
