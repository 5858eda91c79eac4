/*
 * Tests the playback view model against a simulated device reached through a real DeviceService.
 * The fixture builds an Autofac container and connects one device once for the whole class. Each
 * test first searches one channel through SearchChannel, then plays, seeks, exports or
 * smart-searches on it. The tests use different channel indexes, 0 to 3, so their recordings and
 * downloads stay apart on the shared device. The view manager is a Moq mock: ShowDownload wires
 * its modal calls so the download view model is built and closed in the order the screen expects.
 * WaitFor polls because playback and downloads advance on other threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel.Playback;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// DeviceService over the test database and the Melnonex adapter, connected to the simulated
    /// device (4 channels, 3 one-hour recordings each in the hours before it started).
    /// </summary>
    public class PlaybackFixture : IDisposable
    {
        /// <summary>
        /// Owns every registration below; Dispose disposes it only after the device has been
        /// disconnected through the service it resolved.
        /// </summary>
        private readonly IContainer _container;
        public IDeviceService Devices { get; }
        public Device Device { get; }

        public PlaybackFixture()
        {
            Assert.NotNull(TestDatabase.Directory);
            var builder = new ContainerBuilder();
            // A new context for each dependency, marked externally owned so Autofac never disposes
            // a context a service still holds.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            // Keyed by manufacturer so DeviceService can pick the adapter by the device's
            // Manufacturer; single instance, so every resolved service shares one adapter and one
            // device session.
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            // Services that only read settings get default SystemSettings and never touch the
            // database.
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == new SystemSettings()));
            builder.RegisterInstance(Mock.Of<IP2PSDK>());
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            builder.RegisterType<DeviceService>().As<IDeviceService>().InstancePerDependency();
            _container = builder.Build();
            Devices = _container.Resolve<IDeviceService>();
            // The GUID keeps the device name unique across runs on the shared test database;
            // .Result blocks because a constructor cannot await the connection.
            Device = Devices.ConnectDevice(new Device { Name = "Playback " + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex }).Result;
        }

        public void Dispose()
        {
            // Disconnects while the container, and with it the singleton adapter, is still alive.
            Devices.DisconnectDevice(Device);
            _container.Dispose();
        }
    }

    /// <summary>
    /// xUnit runs classes in the same collection one after another, so these tests never race
    /// others on the test database.
    /// </summary>
    [Collection("Database")]
    public class PlaybackViewModelTests : IClassFixture<PlaybackFixture>
    {
        private readonly PlaybackFixture _fixture;
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly PlaybackViewModel _playback;


        public PlaybackViewModelTests(PlaybackFixture fixture)
        {
            _fixture = fixture;
            PresentationFrameworkShim.Install();
            ViewManagerMock.InvokeOneAtATime(_viewManager);
            _playback = new PlaybackViewModel(_viewManager.Object, fixture.Devices, new SystemSettingsService(TestDatabase.NewContext()));
        }

        /// <summary>The tab on one channel over the last hours of the device's clock, its recordings found.</summary>
        private async Task<CameraPlaybackViewModel> SearchChannel(int index)
        {
            // Five hours back from now covers the three one-hour recordings the simulated device
            // holds before it started.
            var now = DateTime.Now;
            _playback.QueryStartDate = now.AddHours(-5);
            _playback.QueryEndDate = now;
            _playback.SetChannels(new List<Channel> { _fixture.Device.Channels[index] });
            await _playback.Search();
            // Search selects the tab of the only channel set, so the cast reads the tab for this
            // index.
            var camera = (CameraPlaybackViewModel)_playback.SelectedCameraPlayback;
            // Playback needs a window handle; each channel gets its own nonzero value, so channel
            // 2 gets 102.
            camera.Handle = new IntPtr(100 + index);
            return camera;
        }

        private static void WaitFor(Func<bool> condition, int seconds = 5)
        {
            // Checks every 50 ms, twenty times a second, so the default 5 s allows 100 tries; on
            // timeout it just returns and the asserts that follow report the failure.
            for (int i = 0; i < seconds * 20 && !condition(); i++)
                Thread.Sleep(50);
        }

        [Fact]
        public async Task Search_ListsTheRecordingsOfTheSpan_NoneOfADayWithout_AndTheTypesChosen()
        {
            var camera = await SearchChannel(0);

            // Each of the three recordings shows as one file and one timeline item.
            Assert.Equal(3, camera.RecordFiles.Count);
            Assert.Equal(3, camera.TimeLineDataItems.Count);
            Assert.All(camera.RecordFiles, f => Assert.Equal(TimeSpan.FromHours(1), f.EndDate - f.StartDate));
            // A fresh search places the current time at the start of the first recording.
            Assert.Equal(camera.RecordFiles[0].StartDate, camera.CurrentTime);

            // The device's continuous recordings are regular ones: alarm alone hides them.
            _playback.SearchParameters.IncludeAll = false;
            _playback.SearchParameters.IncludeAlarm = true;
            // Changing the filter rebuilds the timeline at once from the files already found, with
            // no new search.
            Assert.Empty(camera.TimeLineDataItems);
            _playback.SearchParameters.IncludeRegular = true;
            Assert.Equal(3, camera.TimeLineDataItems.Count);

            // Ten days back the device has no recordings, so searching again on the same tab must
            // clear both its lists.
            _playback.QueryStartDate = DateTime.Today.AddDays(-10);
            _playback.QueryEndDate = DateTime.Today.AddDays(-9);
            await _playback.Search();
            Assert.Empty(camera.RecordFiles);
            Assert.Empty(camera.TimeLineDataItems);
        }

        [Fact]
        public async Task Play_MovesTheCurrentTime_AsSeekAndSpeedAsk_AndPauseHoldsIt()
        {
            var camera = await SearchChannel(1);
            var start = camera.CurrentTime;

            // At speed 1 the recording time cannot advance by more than the wall time elapsed,
            // plus one second of slack.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            _playback.TogglePlayCommand.Execute(null);
            WaitFor(() => camera.CurrentTime > start.AddSeconds(1));
            Assert.True(camera.IsPlaying);
            Assert.InRange(camera.CurrentTime - start, TimeSpan.FromSeconds(1), clock.Elapsed + TimeSpan.FromSeconds(1));

            var target = start.AddMinutes(30);
            // Seeks thirty minutes into the first file; playback must keep going and land within 5
            // s after the target.
            _playback.Seek(camera, target);
            WaitFor(() => !_playback.IsSeekingChannel);
            Assert.True(camera.IsPlaying);
            Assert.InRange(camera.CurrentTime, target, target.AddSeconds(5));

            var before = camera.CurrentTime;
            clock.Restart();
            // At speed 8 the test only asks for more than twice the wall time, e.g. over 4 s of
            // recording within under 2 s.
            _playback.Speed = 8;
            WaitFor(() => camera.CurrentTime - before > TimeSpan.FromSeconds(4));
            Assert.True(camera.CurrentTime - before > TimeSpan.FromTicks(clock.Elapsed.Ticks * 2));

            _playback.TogglePlayCommand.Execute(null);
            Assert.False(camera.IsPlaying);
            var paused = camera.CurrentTime;
            // After 600 ms paused, the current time must not have moved.
            Thread.Sleep(600);
            Assert.Equal(paused, camera.CurrentTime);

            // Stop returns the current time to the start of the first recording.
            _playback.StopCommand.Execute(null);
            WaitFor(() => camera.CurrentTime == start);
            Assert.True(camera.IsStopped);
            Assert.Equal(start, camera.CurrentTime);
        }

        /// <summary>The modal as the view manager opens it: the camera and the span, closed by its download command.</summary>
        private DownloadRecordFileViewModel ShowDownload(bool confirm)
        {
            // Filled in by the callback below when the export command asks the view manager for
            // the modal.
            DownloadRecordFileViewModel modal = null;
            Action<IDownloadRecordFileViewModel> callback = null;
            // Builds the real download view model with the camera and span the playback view model
            // passes, and keeps the callback that hands the result back.
            _viewManager.Setup(v => v.ShowDownloadRecordFileModal(It.IsAny<ICameraPlaybackViewModel>(), It.IsAny<long>(), It.IsAny<long>(), It.IsAny<Action<IDownloadRecordFileViewModel>>(), false, It.IsAny<StreamType>()))
                .Callback<ICameraPlaybackViewModel, long, long, Action<IDownloadRecordFileViewModel>, bool, StreamType>((camera, start, end, cb, smart, stream) =>
                {
                    modal = new DownloadRecordFileViewModel(_viewManager.Object, _fixture.Devices) { SelectedCameraGridItem = camera, ExportStartDate = start, ExportEndDate = end };
                    callback = cb;
                });
            // Closing with a positive result runs the kept callback, which is how the playback
            // view model receives the finished modal.
            _viewManager.Setup(v => v.CloseModal(It.IsAny<IModalViewModel>(), true, false)).Callback<IModalViewModel, bool, bool>((m, r, c) => callback((IDownloadRecordFileViewModel)m));
            // Answers any confirmation with the value given, so a test can accept or refuse an
            // export longer than an hour.
            _viewManager.Setup(v => v.ShowConfirmationModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool>>(), false, null, null))
                .Callback<string, string, Action<bool>, bool, string, string>((t, m, cb, b, m1, m2) => cb(confirm));
            // The order matters: the export command must create the modal before its download
            // command can run.
            _playback.ExportVideoCommandButton.Execute(null);
            modal.DownloadCommand.Execute(null);
            return modal;
        }

        [Fact]
        public async Task Export_DownloadsTheSpanToAFileWithTheDevicesBytes()
        {
            var camera = await SearchChannel(2);
            // Five minutes into the second recording, for a span of 3 s; export dates are passed
            // as ticks.
            var start = camera.RecordFiles[1].StartDate.AddMinutes(5);
            _playback.ExportStartDate = start.Ticks;
            _playback.ExportEndDate = start.AddSeconds(3).Ticks;

            ShowDownload(true);

            Video video = null;
            // Waits up to 30 s for the Video row of this channel and start, and for its file to
            // reach at least 3 s of bytes.
            WaitFor(() => (video = _fixture.Devices.GetAllVideos().FirstOrDefault(v => v.ChannelId == camera.Channel.Id && v.StartDateTime == start)) != null
                && File.Exists(video.VideoSrc) && new FileInfo(video.VideoSrc).Length >= 3 * SimDevice.BytesPerSecond, 30);
            Assert.NotNull(video);
            byte[] downloaded = File.ReadAllBytes(video.VideoSrc);
            var expected = new byte[3 * SimDevice.BytesPerSecond];
            // The local start is read as UTC to get Unix seconds; the simulated device derives
            // bytes from channel and byte offset, seconds times BytesPerSecond.
            long seconds = (long)(DateTime.SpecifyKind(start, DateTimeKind.Utc) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            SimDevice.sim_stream_bytes(camera.Channel.Number, seconds * SimDevice.BytesPerSecond, expected, expected.Length);
            // Only the first 3 s are compared, because the file may hold more than the span.
            Assert.Equal(expected, downloaded.Take(expected.Length).ToArray());
        }

        [Fact]
        public async Task SmartSearch_ReturnsTheSpansOfTheMotionTheDeviceReports_InTheChosenCells()
        {
            // Two motion recordings on a day without others; the device reports their seconds as motion
            // in the top-left quarter of its 22 by 18 grid.
            var channel = _fixture.Device.Channels[3];
            // Three days back, at 10:00 and again five minutes later, on a channel no other test
            // searches that day.
            var day = DateTime.Today.AddDays(-3);
            var first = day.AddHours(10);
            var second = first.AddMinutes(5);
            Func<DateTime, long> seconds = t => (long)(DateTime.SpecifyKind(t, DateTimeKind.Utc) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            // Logs into the simulated device directly to add the two recordings, 30 s and 20 s
            // long, then logs out.
            var login = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            SimDevice.sim_record_add(login, channel.Number, 2, seconds(first), seconds(first) + 30);
            SimDevice.sim_record_add(login, channel.Number, 2, seconds(second), seconds(second) + 20);
            SimDevice.sim_logout(login);
            var camera = new CameraSmartSearchViewModel(_fixture.Devices) { Channel = channel, QueryStartDate = day, QueryEndDate = day.AddDays(1) };

            // Frames must be fetched before the grid size can be read from them.
            Assert.True(await camera.GetSmartSearchFrames());
            Assert.True(await camera.SetGridInfoByFrame());
            // The tuple is rows first: 18 rows of 22 columns.
            Assert.Equal((18, 22), (camera.GridRows, camera.GridColumns));
            // Each timeline item spans exactly one recording, so motion is reported for its whole
            // length.
            Assert.Equal(new DateTime?[] { first, second }, camera.TimeLineDataItems.Select(i => i.StartTime));
            Assert.Equal(new DateTime?[] { first.AddSeconds(30), second.AddSeconds(20) }, camera.TimeLineDataItems.Select(i => i.EndTime));

            // SelectedAreas is a flat row-major list of 396 flags, index row * 22 + column; 8 * 22
            // + 10 = 186 selects row 8, column 10, the bottom-right cell of the top-left quarter,
            // so both spans stay.
            camera.SelectedAreas = Enumerable.Range(0, 18 * 22).Select(i => i == 8 * 22 + 10).ToList();
            Assert.True(camera.UpdateTimelineWithSelection());
            Assert.Equal(2, camera.TimeLineDataItems.Count);

            // Row 9, column 10 (208) and row 8, column 11 (187) each lie just outside that
            // quarter, so no motion is left and the update returns false.
            camera.SelectedAreas = Enumerable.Range(0, 18 * 22).Select(i => i == 9 * 22 + 10 || i == 8 * 22 + 11).ToList();
            Assert.False(camera.UpdateTimelineWithSelection());
        }

        [Fact]
        public async Task Export_LongerThanAnHour_AsksFirst_AndDownloadsNothingWhenRefused()
        {
            // Channel 3's first two recordings run from the start of the first to the end of the
            // second, two hours, more than the one-hour limit.
            var camera = await SearchChannel(3);
            var before = _fixture.Devices.GetAllVideos().Count;
            _playback.ExportStartDate = camera.RecordFiles[0].StartDate.Ticks;
            _playback.ExportEndDate = camera.RecordFiles[1].EndDate.Ticks;

            ShowDownload(false);

            // The over-an-hour warning is shown with its message and title keys.
            _viewManager.Verify(v => v.ShowConfirmationModal("Modal_Message_DownloadTimeExceedsOneHour", "Modal_Error_OneHourTitle", It.IsAny<Action<bool>>(), false, null, null));
            // A refused confirmation never closes the modal with a result, so no download starts
            // and no Video row is added.
            _viewManager.Verify(v => v.CloseModal(It.IsAny<IModalViewModel>(), true, false), Times.Never);
            Assert.Equal(before, _fixture.Devices.GetAllVideos().Count);
        }
    }
}
