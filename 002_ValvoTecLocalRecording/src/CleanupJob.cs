/*
 * Quartz job that runs one cleanup pass over local recording drives through the injected service:
 * refresh drives, clean them, delete drive videos, then remove deleted recordings.
 */
using Quartz;
using ValvoTec.Core.Service;
using System.Threading.Tasks;

namespace ValvoTec.LocalRecording
{
    public class CleanupJob : IJob
    {

        private ILocalRecordingService _localRecordingService = null;
        public CleanupJob(ILocalRecordingService localRecordingService)
        {
            _localRecordingService = localRecordingService;
        }

        public async Task Execute(IJobExecutionContext context)
        {
            // Both async steps are awaited, so each finishes before the next call starts.
            await _localRecordingService.UpdateLocalRecordingDrives();
            _localRecordingService.CleanupDrives();
            await _localRecordingService.DeleteDriveVideos(true);
            _localRecordingService.RemoveDeletedLocalRecordings();

        }
    }
}
