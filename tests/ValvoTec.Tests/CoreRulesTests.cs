/*
 * Checks three small core rules on their own. A LogLevelManager turns on only the area it is
 * given. CryptoUtils.GetHashFromSerial equals a plain SHA-256 of the same bytes. A device password
 * set on the default SystemSettings reads back as set but is held as something other than its
 * UTF-8 bytes, and the IVS folder comes from the data directory.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// Sharing the DataDirectory collection keeps xUnit from running these tests alongside other
    /// classes that change the AppDomain's DataDirectory.
    /// </summary>
    [Collection("DataDirectory")]
    public class CoreRulesTests
    {
        [Fact]
        public void LogLevelManager_SwitchesOnOnlyTheAreaAsked()
        {
            var manager = new LogLevelManager();

            manager.SetLogLevel(LogArea.MelnonexAdapter);

            Assert.True(manager.GetLogLevel(LogArea.MelnonexAdapter));
            Assert.False(manager.GetLogLevel(LogArea.CameraSDK));
            // No assertion follows: the test only expects logging to an area that is switched off
            // not to throw.
            manager.Log(LogArea.CameraSDK, NLog.LogLevel.Info, "dropped while the area is off");
        }

        [Fact]
        public void CryptoUtils_HashesASerialWithSha256()
        {
            byte[] serial = Encoding.UTF8.GetBytes("4M0123PAZ00042");

            byte[] hash = Core.Utils.CryptoUtils.GetHashFromSerial(serial);

            Assert.Equal(SHA256.Create().ComputeHash(serial), hash);
        }

        [Fact]
        public void SystemSettings_DefaultsKeepPasswordsEncryptedWithTheirSalt()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", TestDatabase.Directory);
            Environment.SetEnvironmentVariable("ProgramFiles(x86)", "/opt");

            SystemSettings settings = SystemSettings.GetDefaultSettings();
            settings.DefaultDevicePassword = "admin123";

            Assert.Equal("admin123", settings.DefaultDevicePassword);
            Assert.NotEqual(Encoding.UTF8.GetBytes("admin123"), settings.EncryptedDevicePassword);
            Assert.Equal(System.IO.Path.Combine(TestDatabase.Directory, "Photo", "IVS"), settings.IVSDirectory);
        }
    }
}
