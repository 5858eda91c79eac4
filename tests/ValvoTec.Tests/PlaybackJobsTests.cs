/*
 * Drives the playback tab's view models end to end, built from the client's real Autofac container
 * with only the view manager mocked, against a simulated device connected once per test. The
 * constructor wires the mock so that opening the wizard, the smart search window or the download
 * modal builds the real view models as the UI would, and stores them in fields the tests then
 * operate. Confirming the wizard or a download calls back into the tab through callbacks captured
 * from those calls. xUnit builds the class per test, so each test gets a fresh container and
 * connection, and Dispose closes the view models before disconnecting the device and disposing the
 * container. Waits poll through WaitFor, and the assertions repeat the polled condition, so a
 * timeout fails an assertion rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Controls;
using ValvoTec.ViewModel.Playback;
using ValvoTec.ViewModel.Visualization;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The playback tab as the client's container builds it, on the simulated device (4 channels,
    /// 3 one-hour recordings each in the hours before it started and a five-minute motion recording
    /// a day before), with a mocked view manager that
    /// opens the wizard and the download modal as the real one does.
    /// </summary>
    [Collection("Database")]
    public class PlaybackJobsTests : IDisposable
    {
        /// <summary>
        /// Its setups keep changing while a test runs: the wizard's CloseModal setup is added only
        /// after that wizard is created.
        /// </summary>
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly IContainer _container;
        private readonly Device _device;
        private readonly PlaybackViewModel _playback;
        private PlaybackWizardModalViewModel _wizard;
        private ISmartSearchRegularViewModel _smartSearch;
        /// <summary>
        /// The start and end ticks most recently offered to the download modal.
        /// </summary>
        private (long Start, long End) _offered;
        /// <summary>
        /// Holds the download confirmation until a test calls it.
        /// </summary>
        private Action _confirmDownload;

        public PlaybackJobsTests()
        {
            PresentationFrameworkShim.Install();
            TestDatabase.NewContext().Dispose();
            ViewManagerMock.InvokeOneAtATime(_viewManager);
            var builder = View.ClientContainer.CreateBuilder();
            // Registered after the client's registrations, so Autofac's last-registration-wins
            // rule makes this mock the IViewManager every view model receives.
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            _container = builder.Build();
            // A unique name keeps this device distinct from those that other tests in the Database
            // collection store in the same database.
            _device = _container.Resolve<IDeviceService>().ConnectDevice(new Device { Name = "Playback jobs " + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex }).Result;
            // The wizard with its tree, as ShowPlaybackWizardModal opens it; confirmed, it answers its caller.
            _viewManager.Setup(v => v.ShowPlaybackWizardModal(It.IsAny<List<Channel>>(), It.IsAny<PlaybackSearchParameters>(), It.IsAny<Action<bool, IPlaybackWizardModalViewModel>>()))
                .Callback<List<Channel>, PlaybackSearchParameters, Action<bool, IPlaybackWizardModalViewModel>>((channels, parameters, callback) =>
                {
                    // A fresh wizard is resolved on every open, and the test reaches it through
                    // this field.
                    _wizard = (PlaybackWizardModalViewModel)_container.Resolve<IPlaybackWizardModalViewModel>();
                    _wizard.DeviceTreeViewModel = _container.Resolve<IDeviceTreeViewModel<Channel>>();
                    _wizard.PlaybackSearchParameters = parameters;
                    _wizard.ChangeChannels(channels);
                    // Set up only now because it matches this wizard instance; closing with true
                    // answers the tab's callback as a confirmation.
                    _viewManager.Setup(v => v.CloseModal(_wizard, true, false)).Callback(() => callback(true, _wizard));
                });
            // The smart search window as ShowSmartSearchWindow opens it.
            _viewManager.Setup(v => v.ShowSmartSearchWindow(It.IsAny<Channel>(), It.IsAny<List<RecordFile>>(), It.IsAny<PlaybackSearchParameters>(), It.IsAny<ObservableCollection<ITimelineDataItem>>(), It.IsAny<IPlaybackViewModel>()))
                .Callback<Channel, List<RecordFile>, PlaybackSearchParameters, ObservableCollection<ITimelineDataItem>, IPlaybackViewModel>((channel, files, parameters, items, tab) =>
                {
                    _smartSearch = _container.Resolve<ISmartSearchRegularViewModel>();
                    _smartSearch.Parent = tab;
                    _smartSearch.SmartSearchParameters = parameters;
                    _smartSearch.StartChannel(channel, files, items);
                });
            // Matches only when the fifth argument is false; a call passing true finds no setup
            // and does nothing here.
            _viewManager.Setup(v => v.ShowDownloadRecordFileModal(It.IsAny<ICameraPlaybackViewModel>(), It.IsAny<long>(), It.IsAny<long>(), It.IsAny<Action<IDownloadRecordFileViewModel>>(), false, It.IsAny<StreamType>()))
                .Callback<ICameraPlaybackViewModel, long, long, Action<IDownloadRecordFileViewModel>, bool, StreamType>((camera, start, end, cb, smart, stream) =>
                {
                    _offered = (start, end);
                    // Builds the download view model with the offered span and hands it to the
                    // tab's callback, but only when a test calls _confirmDownload.
                    _confirmDownload = () => cb(new DownloadRecordFileViewModel(_viewManager.Object, _container.Resolve<IDeviceService>()) { ExportStartDate = start, ExportEndDate = end });
                });
            _playback = (PlaybackViewModel)_container.Resolve<IPlaybackViewModel>();
            // A five-hour window that takes in the three one-hour recordings per channel.
            _playback.QueryStartDate = DateTime.Now.AddHours(-5);
            _playback.QueryEndDate = DateTime.Now;
        }

        public void Dispose()
        {
            // Closed before the tab, and only if a test opened it.
            _smartSearch?.OnClosed();
            _playback.OnClosed();
            // Disconnects through the container's service before the container that owns it is
            // disposed.
            _container.Resolve<IDeviceService>().DisconnectDevice(_device);
            _container.Dispose();
        }

        private static void WaitFor(Func<bool> condition, int seconds = 5)
        {
            // seconds * 20 polls of 50 ms, e.g. the default 5 gives 100 polls over five seconds;
            // it returns silently when time runs out.
            for (int i = 0; i < seconds * 20 && !condition(); i++)
                Thread.Sleep(50);
        }

        private CameraPlaybackViewModel Camera(int row) => (CameraPlaybackViewModel)_playback.CameraGridItems[row].Content;

        /// <summary>Selects the row and toggles its play.</summary>
        private void TogglePlay(int row)
        {
            _playback.SelectedCameraGridItem = _playback.CameraGridItems[row];
            _playback.TogglePlayCommand.Execute(null);
        }

        [Fact]
        public async Task TwoChannelsCheckedInTheWizardsTree_PlayEachOnItsOwnWindow_AndPauseOneAtATime()
        {
            // The mocked ShowPlaybackWizardModal fills _wizard before the next line reads it.
            _playback.OpenWizardCommand.Execute(null);
            var tree = (DeviceTreeViewModel<Channel>)_wizard.DeviceTreeViewModel;
            foreach (var device in tree.DeviceGroupList.SelectMany(g => g.Devices))
                foreach (var channel in device.Channels)
                    channel.IsChecked = device.Content.Id == _device.Id && ((Channel)channel.Content).Number < 2;
            // Confirming closes the wizard, which through the CloseModal setup hands the chosen
            // channels back to the tab.
            _wizard.ConfirmCommand.Execute(null);
            await _playback.Search();

            Assert.Equal(new[] { _device.Channels[0].Name, _device.Channels[1].Name }, _playback.CameraGridItems.Select(i => ((CameraPlaybackViewModel)i.Content).ChannelName));
            // Each channel shows its three recordings inside the five-hour window.
            Assert.All(_playback.CameraGridItems, i => Assert.Equal(3, ((CameraPlaybackViewModel)i.Content).TimeLineDataItems.Count));
            // Each cell's view hands its own window to the camera, as CameraDisplayView does.
            for (int row = 0; row < 2; row++)
                Camera(row).Handle = new IntPtr(2600 + row);

            TogglePlay(0);
            TogglePlay(1);
            // Time past each camera's first recording by more than a second shows that playback is
            // advancing.
            var started = new[] { Camera(0).RecordFiles[0].StartDate, Camera(1).RecordFiles[0].StartDate };
            WaitFor(() => Camera(0).CurrentTime > started[0].AddSeconds(1) && Camera(1).CurrentTime > started[1].AddSeconds(1));
            Assert.True(Camera(0).IsPlaying && Camera(1).IsPlaying);
            Assert.True(Camera(0).CurrentTime > started[0].AddSeconds(1) && Camera(1).CurrentTime > started[1].AddSeconds(1));

            // Only the selected row 0 is toggled, so row 1 must keep playing.
            TogglePlay(0);
            var paused = Camera(0).CurrentTime;
            var playing = Camera(1).CurrentTime;
            WaitFor(() => Camera(1).CurrentTime > playing.AddSeconds(2));
            Assert.False(Camera(0).IsPlaying);
            // A paused camera's time must not move while the other camera advances two seconds.
            Assert.Equal(paused, Camera(0).CurrentTime);
            Assert.True(Camera(1).IsPlaying);
            Assert.True(Camera(1).CurrentTime > playing.AddSeconds(2));

            // In sync, the pause reaches every channel started.
            _playback.TogglePlaySyncCommand.Execute(null);
            WaitFor(() => Camera(0).IsPlaying && Camera(1).IsPlaying);
            Assert.True(Camera(0).IsPlaying && Camera(1).IsPlaying);
            // With sync on, a single toggle must pause both cameras.
            _playback.TogglePlayCommand.Execute(null);
            Assert.False(Camera(0).IsPlaying || Camera(1).IsPlaying);
        }

        [Fact]
        public async Task OnlyMotionChosen_TheTabListsTheMotionRecording_WhoseSpanTheSmartSearchFindsInTheCellsDrawnAndPlays()
        {
            // Reaching back 26 hours takes in the five-minute motion recording a day before.
            _playback.QueryStartDate = DateTime.Now.AddHours(-26);
            _playback.SearchParameters.IncludeAll = false;
            _playback.SearchParameters.IncludeMotionDetection = true;
            _playback.SetChannels(new List<Channel> { _device.Channels[3] });
            await _playback.Search();
            // Single also asserts that the motion filter leaves exactly one recording.
            var motion = Camera(0).RecordFiles.Single();
            Assert.Equal(RecordFileType.Detect, motion.RecordFileType);
            Assert.Equal(TimeSpan.FromMinutes(5), motion.EndDate - motion.StartDate);

            // The device reports the motion recording's seconds in the top-left quarter of its 22 by 18 grid.
            _playback.SmartSearchCommand.Execute(null);
            // Resolved here because the mocked window never sets a region selector.
            _smartSearch.RegionSelectorViewModel = _container.Resolve<IRegionSelectorViewModel>();
            // A screen cell pressed and boxed alone, marked as the region selector's mouse-up marks it.
            var region = (RegionSelectorViewModel)_smartSearch.RegionSelectorViewModel;
            // Clears the grid, selects the one cell at row and column, reruns the search, waits up
            // to 15 seconds and returns the number of spans found.
            Func<int, int, int> spansFound = (row, column) =>
            {
                region.ClearGridSelection();
                region.SelectScreenCells(row, column, row, column, row, column);
                _smartSearch.RestartSearchCommand.Execute(null);
                WaitFor(() => !_smartSearch.IsSearching, 15);
                return _smartSearch.CameraSmartSearch.TimeLineDataItems.Count;
            };
            // On a 22-by-18 grid the top-left quarter covers columns 0 to 10 and rows 0 to 8, so
            // cell (8, 10) lies inside it and (8, 11) lies one column outside.
            Assert.Equal(0, spansFound(8, 11));
            Assert.Equal(1, spansFound(8, 10));

            var found = (CameraSmartSearchViewModel)_smartSearch.CameraSmartSearch;
            // The window must be set before the span is played.
            found.Handle = new IntPtr(2640);
            var span = found.TimeLineDataItems.Single();
            // The span found starts where the motion recording starts.
            Assert.Equal(motion.StartDate, span.StartTime);
            _smartSearch.PlaySelectedItemCommand.Execute(span);
            WaitFor(() => found.CurrentTime > span.StartTime.Value.AddSeconds(1));
            Assert.True(found.IsPlaying);
            Assert.InRange(found.CurrentTime, span.StartTime.Value.AddSeconds(1), span.EndTime.Value);
        }

        [Fact]
        public async Task ASecondExport_OffersTheSpanOfTheNewSearch_AndItsDownloadIsStoredEndedThoughTheTabClosedFirst()
        {
            _playback.SetChannels(new List<Channel> { _device.Channels[2] });
            await _playback.Search();
            var first = Camera(0).RecordFiles[0];
            var second = Camera(0).RecordFiles[1];
            _playback.ExportVideoCommandButton.Execute(null);
            // The first export offers the span of the first recording, in ticks.
            Assert.Equal((first.StartDate.Ticks, first.EndDate.Ticks), _offered);

            // A start one minute into the second recording drops the first recording, so the next
            // export must offer the second recording's span rather than a stale one.
            _playback.QueryStartDate = second.StartDate.AddMinutes(1);
            await _playback.Search();
            _playback.ExportVideoCommandButton.Execute(null);
            Assert.Equal((second.StartDate.Ticks, second.EndDate.Ticks), _offered);

            // Its download, whose tab closes before it ends, is stored ended.
            var devices = _container.Resolve<IDeviceService>();
            var channelId = Camera(0).Channel.Id;
            // Looked up by channel and start date; SingleOrDefault fails the test if the download
            // is stored twice.
            Func<Video> download = () => devices.GetAllVideos().SingleOrDefault(v => v.ChannelId == channelId && v.StartDateTime == second.StartDate);
            _confirmDownload();
            WaitFor(() => download() != null);
            // The tab closes while its download is still running.
            _playback.OnClosed();
            Assert.True(download().IsDownloading);
            // Up to 20 seconds for the download to finish and be stored as ended.
            WaitFor(() => !download().IsDownloading, 20);
            Assert.False(download().IsDownloading);
        }

        /// <summary>
        /// The channel searched alone and playing in the first cell, drawn on the given window.
        /// </summary>
        private async Task PlayAlone(Channel channel, int handle)
        {
            _playback.SetChannels(new List<Channel> { channel });
            await _playback.Search();
            // The search may end on the adapter's queue thread, which the waits below would hold from the play they queue.
            await Task.Yield();
            // Set before play so that the camera draws on its own window.
            Camera(0).Handle = new IntPtr(handle);
            TogglePlay(0);
            WaitFor(() => Camera(0).IsPlaying);
        }

        [Fact]
        public async Task TheSmartSearch_PlaysTheChannelTheTabPlays_AndTheTabPlaysAgainAfter()
        {
            // Channel 1 on window 2610; the smart search then draws on 2611.
            await PlayAlone(_device.Channels[1], 2610);
            _playback.SmartSearchCommand.Execute(null);
            var found = (CameraSmartSearchViewModel)_smartSearch.CameraSmartSearch;
            found.Handle = new IntPtr(2611);
            // The second span, so that the smart search plays from a point other than the tab's
            // start.
            var item = found.TimeLineDataItems[1];

            _smartSearch.PlaySelectedItemCommand.Execute(item);
            WaitFor(() => found.CurrentTime > item.StartTime.Value.AddSeconds(1));
            Assert.True(found.IsPlaying && found.CurrentTime > item.StartTime.Value.AddSeconds(1));

            TogglePlay(0);
            WaitFor(() => Camera(0).IsPlaying);
            var resumed = Camera(0).CurrentTime;
            // The tab must advance again after the smart search has played, not just report that
            // it is playing.
            WaitFor(() => Camera(0).CurrentTime > resumed.AddSeconds(1));
            Assert.True(Camera(0).IsPlaying && Camera(0).CurrentTime > resumed.AddSeconds(1));
        }

        [Fact]
        public async Task ASeekWhilePaused_IsWherePlayResumes()
        {
            await PlayAlone(_device.Channels[0], 2620);
            // Pauses before the seek.
            TogglePlay(0);
            // Ten minutes into the second recording, well inside its hour.
            var target = Camera(0).RecordFiles[1].StartDate.AddMinutes(10);

            _playback.Seek(Camera(0), target);
            WaitFor(() => !_playback.IsSeekingChannel);
            TogglePlay(0);
            WaitFor(() => Camera(0).CurrentTime > target.AddSeconds(1));
            // Play must resume from the seek target, so within a minute after it, not from the
            // paused point.
            Assert.InRange(Camera(0).CurrentTime, target.AddSeconds(1), target.AddMinutes(1));
        }

        [Fact]
        public async Task ARecordingOfThisComputer_PlaysFromItsFile()
        {
            var channel = _device.Channels[2];
            var file = Path.GetTempFileName();
            // Sixty seconds of zero bytes at the simulator's stream rate.
            File.WriteAllBytes(file, new byte[SimDevice.BytesPerSecond * 60]);
            using (var context = TestDatabase.NewContext())
            {
                // A one-minute clip two hours ago, inside the tab's five-hour window.
                context.Video.Add(new Video { Name = "playback-" + Guid.NewGuid().ToString("N"), ChannelId = channel.Id, StartDateTime = DateTime.Now.AddHours(-2), EndDateTime = DateTime.Now.AddHours(-2).AddMinutes(1), VideoSrc = file });
                context.SaveChanges();
            }
            _playback.SearchParameters.IncludeThisPC = true;
            // Only this computer is searched, so the tab lists the clip alone.
            _playback.SearchParameters.IncludeDevice = false;
            _playback.SetChannels(new List<Channel> { channel });
            await _playback.Search();
            Camera(0).Handle = new IntPtr(2630);
            var video = Camera(0).RecordFiles.Single().Video;

            TogglePlay(0);
            WaitFor(() => Camera(0).IsPlaying);
            // Playing from a local file must also mark the channel as playing back.
            Assert.True(Camera(0).IsPlaying && video.Channel.IsPlayingBack);
            _playback.StopCommand.Execute(null);
            WaitFor(() => !video.Channel.IsPlayingBack);
            Assert.False(video.Channel.IsPlayingBack);
            File.Delete(file);
        }

        [Fact]
        public async Task BothSourcesSearched_ADeviceRecordingPlaysPastARecordingOfThisComputerInsideIt()
        {
            var channel = _device.Channels[0];
            _playback.SetChannels(new List<Channel> { channel });
            await _playback.Search();
            // Two minutes into the last device recording.
            var clipEnd = Camera(0).RecordFiles.Last().StartDate.AddMinutes(2);
            var file = Path.GetTempFileName();
            using (var context = TestDatabase.NewContext())
            {
                // A one-minute clip ending at clipEnd lies wholly inside the device recording; its
                // file is the empty temp file.
                context.Video.Add(new Video { Name = "inside-" + Guid.NewGuid().ToString("N"), ChannelId = channel.Id, StartDateTime = clipEnd.AddMinutes(-1), EndDateTime = clipEnd, VideoSrc = file });
                context.SaveChanges();
            }
            _playback.SearchParameters.IncludeThisPC = true;
            // PlayAlone searches again, now with both sources included.
            await PlayAlone(channel, 2650);
            // The last record file now carries the local clip's video.
            Assert.NotNull(Camera(0).RecordFiles.Last().Video);

            // A click just before the clip's end plays the device's recording, which goes on past it.
            TogglePlay(0);
            // One second before the clip's end; the playback that follows must be the device's
            // recording.
            _playback.Seek(Camera(0), clipEnd.AddSeconds(-1));
            WaitFor(() => !_playback.IsSeekingChannel);
            TogglePlay(0);
            // Playing on past the clip's end shows the device's recording continues beyond it;
            // this wait allows up to 15 seconds.
            WaitFor(() => Camera(0).CurrentTime > clipEnd.AddSeconds(1), 15);
            Assert.True(Camera(0).IsPlaying && Camera(0).CurrentTime > clipEnd.AddSeconds(1));
            File.Delete(file);
        }
    }
}
