/*
 * Declares the operations behind backup, export and import: building and reading an archive under
 * a password, exporting or importing settings, alarms and devices, rolling back the database, and
 * comparing devices for the import lists. The alarm and device imports both take the export file's
 * version, so the caller needs that version before calling either one.
 */
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValvoTec.Core.ViewModel
{
    public interface IExportService
    {
        void CreateBackupFile(string exportPassword, string archivePath, bool backupPhotos, bool backupVideos);

        SystemSettings ExportSystemSettings();
        
        List<Alarm> ExportAlarms(List<long> alarmIds = null);
        
        List<Device> ExportDevices(string encryptionKey, List<long> deviceIds = null);
                
        Export.ImportResults ImportBackupFile(string password, string archivePath, bool isReplace);

        List<Alarm> ImportAlarms(List<Alarm> alarmList, System.Version exportFileVersion);
        
        /// <summary>
        /// Returns a task, unlike the alarm import, so callers await it to get the resulting device
        /// list.
        /// </summary>
        Task<List<Device>> ImportDevices(List<Device> devices, string encryptionKey, System.Version exportFileVersion);

        Task<bool> ImportCloudDevices(List<Device> devices);

        void RollbackDatabase();

        List<Device> GetDevices();

        List<DeviceDto> GetDtoDeviceList(Device device, List<Device> deviceList, bool importing, ImportExportType importExportType = ImportExportType.None);
        bool IsDivergent(Device x, Device y, ImportExportType importExportType = ImportExportType.None);
        List<Device> GetDuplicateRegisterDevices(List<Device> devicesToCheck, List<DeviceDto> baseDevices);

        string Icons(ImportExportDeviceMessageEnum message);
        string GetLanguage(ImportExportDeviceMessageEnum message);
    }
}
