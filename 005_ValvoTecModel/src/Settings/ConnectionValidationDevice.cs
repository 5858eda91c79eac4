/*
 * Holds a register id plus a user name and password; only the id is set by the constructor, so
 * both credentials start null until assigned.
 */
namespace ValvoTec.Model.Settings
{
    public class ConnectionValidationDevice
    {
        public string RegisterId { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public ConnectionValidationDevice(string registerId)
        {
            this.RegisterId = registerId;
        }

        /// <summary>
        /// Returns true only when all three values are non-null and contain a non-whitespace
        /// character, so a password made only of spaces fails.
        /// </summary>
        public bool ValidateFilds()
        {
            if (string.IsNullOrWhiteSpace(this.RegisterId))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(this.UserName))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(this.Password))
            {
                return false;
            }
            return true;
        }
    }
}
