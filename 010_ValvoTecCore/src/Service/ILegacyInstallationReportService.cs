/*
 * Declares how to save and read back a legacy installation report, and how to report the
 * installation, flagged by whether recording is configured.
 */
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.Service
{
    public interface ILegacyInstallationReportService
    {
        bool CreateOrUpdate(LegacyInstallationReport installationReport);

        LegacyInstallationReport GetInstallationReport();

        /// <summary>
        /// Reports the installation.
        /// </summary>
        /// <param name="hasRecordingConfiguration"></param>
        void ReportInstallation(bool hasRecordingConfiguration);
    }
}
