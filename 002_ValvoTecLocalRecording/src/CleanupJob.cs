/*
 * Quartz job that runs one maintenance pass over local recording storage. LocalRecordingJobFactory
 * builds it with the shared ILocalRecordingService singleton.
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

        /// <summary>
        /// Each trigger firing calls the four service steps in this fixed order, then returns an
        /// already completed task.
        /// </summary>
        public Task Execute(IJobExecutionContext context)
        {
            _localRecordingService.UpdateLocalRecordingDrives();
            _localRecordingService.CleanupDrives();
            _localRecordingService.DeleteDriveVideos(true);
            _localRecordingService.RemoveDeletedLocalRecordings();
            return Task.CompletedTask;

        }
    }
}
