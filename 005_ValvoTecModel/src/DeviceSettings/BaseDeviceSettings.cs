namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// a base class for our other Setting classed-eg, IpSettings.
    /// </summary>
    public class BaseDeviceSettings
    {
        /// <summary>
        /// Starts true, so a settings object counts as valid until something marks it otherwise.
        /// </summary>
        private bool _isValid = true;
        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; }
        }
    }
}
