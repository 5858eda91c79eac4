using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for cloud account operations: verification code image and check, password reset and
    /// change, and device import and export.
    /// </summary>
    public interface ICallazoCloudService
    {
        /// <summary>
        /// Gets the verification code
        /// </summary>
        /// <returns></returns>
        Task<Image> GetVerificationCode();

        /// <summary>
        /// Check if the verification code is valid
        /// </summary>
        /// <param name="verificationCode">Verification value</param>
        /// <returns></returns>
        Task<bool> VerificationCodeCheck(string verificationCode);

        /// <summary>
        /// Checks if the user exists on the Cloud
        /// </summary>
        /// <param name="username">User string value</param>
        Task<bool> IsExistingUser(string username);

        /// <summary>
        /// Resets user password on Cloud given the verification code
        /// </summary>
        /// <param name="username">User string value</param>
        /// <param name="verificationCode">Verification code</param>
        /// <returns></returns>
        Task<bool> ResetUserPassword(string username, string verificationCode);

        /// <summary>
        /// Checks if the password is valid
        /// </summary>
        /// <param name="username">User</param>
        /// <param name="password">Password</param>
        /// <returns></returns>
        Task<bool> CheckUserPassword(string username, string password);

        /// <summary>
        /// Modify the user password
        /// </summary>
        /// <param name="username"></param>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <param name="verificationCode"></param>
        /// <returns></returns>
        Task<bool> ModifyUserPassword(string username, string oldPassword, string newPassword, string verificationCode);

        /// <summary>
        /// Import the devices from the user
        /// </summary>
        /// <param name="username">User value</param>
        /// <param name="password">Password value</param>
        /// <returns>List of devices</returns>
        Task<List<Device>> ImportDevices(string username, string password);

        /// <summary>
        /// Export Device to Callazo Cloud
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="shouldMerge"></param>
        /// <param name="devices"></param>
        /// <returns></returns>
        Task<List<Device>> ExportDevices(string username, string password, bool shouldMerge, List<Device> devices);
    }
}
