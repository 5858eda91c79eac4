using System;

namespace ValvoTec.Model
{
    /// <summary>
    /// A device that tried to auto-register without being known or allowed.
    /// </summary>
    public class UnauthorizedRegisterAttempt : NotifyPropertyChanged
    {
        private DateTime _lastAttempt;
        private bool _unknownDevice;
        private bool _isValidating;
        private string _userName;
        private string _password;

        public UnauthorizedRegisterAttempt(string registerId, string ip, DateTime lastAttempt, bool unknownDevice)
        {
            RegisterId = registerId;
            Ip = ip;
            LastAttempt = lastAttempt;
            UnknownDevice = unknownDevice;
        }

        public string RegisterId { get; }

        public string Ip { get; }

        /// <summary>
        /// Same as Ip; the adapters use both spellings.
        /// </summary>
        public string IP => Ip;

        public DateTime LastAttempt
        {
            get => _lastAttempt;
            set
            {
                _lastAttempt = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True when no device with this register id is loaded; false when the id belongs to a
        /// device that is already connected.
        /// </summary>
        public bool UnknownDevice
        {
            get => _unknownDevice;
            set
            {
                _unknownDevice = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Set while the user validates the device; a validating attempt is not removed, and its
        /// device's connection is not announced.
        /// </summary>
        public bool IsValidating
        {
            get => _isValidating;
            set
            {
                _isValidating = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The login kept for this device, or null while no user name is kept.
        /// </summary>
        public (string UserName, string Password)? GetCredentials()
        {
            if (string.IsNullOrEmpty(_userName))
            {
                return null;
            }

            return (_userName, _password);
        }
    }
}
