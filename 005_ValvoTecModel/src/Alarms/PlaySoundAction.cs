/*
 * Alarm action that plays a sound file. It is identified by its SoundPath, and Compare matches on
 * the action type and that path.
 */
namespace ValvoTec.Model.Alarms
{
    public class PlaySoundAction : BaseAction
    {
        public PlaySoundAction()
        {
            this.AlarmActionType = AlarmActionType.PlaySound;
        }

        #region Members

        private string _soundPath;
        public string SoundPath
        {
            set
            {
                _soundPath = value;
                OnPropertyChanged("SoundPath");
            }
            get
            {
                return _soundPath;
            }
        }
        #endregion

        /// <summary>
        /// The path is compared as an exact string, so "C:\a.wav" and "c:\a.wav" are different
        /// actions.
        /// </summary>
        public override bool Compare(BaseAction action)
        {
            if (this.AlarmActionType == action.AlarmActionType)
            {
                PlaySoundAction match = action as PlaySoundAction;
                if (match != null && match.SoundPath == this.SoundPath)
                {
                    return true;
                }
            }

            return false;
        }

    }
}
