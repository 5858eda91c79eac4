using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class LocalRecordingServiceTests
    {
        [Fact]
        public async Task FreeingSpaceDeletesTheOldestRecordingsOfADrivePastItsLimit()
        {
            var deleteThreshold = LocalRecordingDrive.DeleteThreshold;
            LocalRecordingDrive.DeleteThreshold = 1000;
            try
            {
                var service = new LocalRecordingService(TestDatabase.NewContext, null);
                var drive = new LocalRecordingDrive { Path = Path.Combine(TestDatabase.Directory, "drive-" + Guid.NewGuid().ToString("N")), TotalSize = 10000 };
                Assert.True(service.CreateOrUpdate(drive));
                using (var context = TestDatabase.NewContext())
                {
                    for (int hoursAgo = 3; hoursAgo > 0; hoursAgo--)
                    {
                        var file = Path.Combine(drive.Path, $"{hoursAgo}.dav");
                        File.WriteAllBytes(file, new byte[4000]);
                        context.Video.Add(new Video { VideoSrc = file, IsLocalMedia = false, StartDateTime = DateTime.Now.AddHours(-hoursAgo), EndDateTime = DateTime.Now, CreatedAt = DateTime.Now });
                    }
                    context.SaveChanges();
                }

                await service.FreeLocalRecordingSpace();

                Assert.Equal(new[] { "1.dav", "2.dav" }, Directory.GetFiles(drive.Path).Select(Path.GetFileName).OrderBy(n => n));
                using (var context = TestDatabase.NewContext())
                {
                    Assert.Equal(2, context.Video.Count(v => v.VideoSrc.StartsWith(drive.Path)));
                }
                Assert.Equal(8000, (await service.UpdateLocalRecordingDrives()).Single(d => d.Id == drive.Id).UsedSize);
                Assert.False(service.IsDeletionInProgress());
            }
            finally
            {
                LocalRecordingDrive.DeleteThreshold = deleteThreshold;
            }
        }
    }
}
