using Quartz;
using ValvoTec.Core.Service;

namespace ValvoTec.LocalRecording
{
    public class CleanupJob : IJob
    {

        private ILocalRecordingService _localRecordingService = null;
        public CleanupJob(ILocalRecordingService localRecordingService)
        {
            _localRecordingService = localRecordingService;
        }

        public void Execute(IJobExecutionContext context)
        {
            _localRecordingService.UpdateLocalRecordingDrives();
            _localRecordingService.CleanupDrives();
            _localRecordingService.DeleteDriveVideos(true);
            _localRecordingService.RemoveDeletedLocalRecordings();

        }
    }
}
