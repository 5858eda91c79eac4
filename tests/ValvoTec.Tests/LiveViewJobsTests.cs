/*
 * Drives the live view the way a user would: filling cells from the device tree or by drops, the
 * PTZ panel, audio, instant playback, saved visualizations, sequences, custom layouts, favourite
 * outputs and live events. All of it runs through view models resolved from the client's
 * container, with a Moq view manager whose callbacks play out the modals, as ModalSaves does with
 * the composition modal. Each test connects devices to the simulated device through
 * ConnectedDevice, which records them so that Dispose disconnects them, and opens tabs through
 * Tab. Work done off the window thread is awaited with Eventually. The commands the device
 * received are read back from the simulated device's PTZ log; tests count only the entries added
 * after a count taken before acting. The class is in the "Database" xUnit collection, so it does
 * not run in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.MelnevelSDK;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LiveEvents;
using ValvoTec.Model.LiveEvents.Enums;
using ValvoTec.ViewModel.Layouts;
using ValvoTec.ViewModel.Visualization;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The live view's jobs as a user does them from its controls, through the view models the client's
    /// container makes (the view manager a mock), over the test database and the simulated device. The
    /// displays get window handles as their views would give them.
    /// </summary>
    [Collection("Database")]
    public class LiveViewJobsTests : IDisposable
    {
        /// <summary>
        /// Sequential layout keeps the fields in declaration order, which lets the native
        /// sim_ptz_get fill the struct in place. The field order must match the library's record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SimPtzCommand { public int Channel, Command, Param1, Param2, Param3, Stop; }

        /// <summary>
        /// Total number of PTZ commands the simulated device has logged, including those from
        /// earlier tests.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_ptz_count();
        /// <summary>
        /// Copies the logged command at the given index into command. The tests take a return of 1
        /// as success and use a default struct otherwise.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_ptz_get(int index, out SimPtzCommand command);

        /// <summary>
        /// Static and incremented with Interlocked, so every display of every tab gets a distinct
        /// handle: 9001, 9002, and so on.
        /// </summary>
        private static int _nextHandle = 9000;
        private readonly IContainer _container;
        private readonly IDeviceService _devices;
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        /// <summary>
        /// Only devices that reached Connected are added here, and Dispose disconnects exactly
        /// these.
        /// </summary>
        private readonly List<Device> _connected = new List<Device>();

        public LiveViewJobsTests()
        {
            Assert.NotNull(TestDatabase.Directory);
            PresentationFrameworkShim.Install();
            ViewManagerMock.InvokeOneAtATime(_viewManager);
            // Starts from the client's own registrations and only swaps in the mock view manager,
            // so the view models get the services they get in the client.
            var builder = View.ClientContainer.CreateBuilder();
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            _container = builder.Build();
            ((MelnevelAdapter)_container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel)).InitializeSDK();
            _devices = _container.Resolve<IDeviceService>();
        }

        public void Dispose()
        {
            // Disconnects each device this test connected before the container and its services
            // are disposed.
            _connected.ForEach(d => _devices.DisconnectDevice(d));
            _container.Dispose();
        }

        private Device ConnectedDevice(ManufacturerType manufacturer = ManufacturerType.Melnevel)
        {
            var device = _devices.ConnectDevice(new Device
            {
                Name = "Jobs " + Guid.NewGuid().ToString("N"),
                Address = Environment.GetEnvironmentVariable("SIMDEVICE_ADDRESS") ?? "127.0.0.1",
                Port = int.Parse(Environment.GetEnvironmentVariable("SIMDEVICE_PORT") ?? "37777"),
                Password = Environment.GetEnvironmentVariable("SIMDEVICE_PASSWORD") ?? "admin123",
                Manufacturer = manufacturer,
            }).Result;
            // A device that failed to connect fails the test here and is never added to the list
            // that Dispose disconnects.
            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            _connected.Add(device);
            return device;
        }

        /// <summary>
        /// A live tab as the home opens it (the view manager resolves the class), its displays with window handles.
        /// </summary>
        private VisualizationWindowViewModel Tab()
        {
            var tab = _container.Resolve<VisualizationWindowViewModel>();
            // Picks the first default layout with two rows. The tests then index cells 0 to 3, as
            // in a 2x2 grid.
            tab.LayoutSelectorViewModel.LayoutCommand.Execute(tab.LayoutSelectorViewModel.DefaultLayout.First(l => l.RowSize == 2));
            foreach (var display in tab.Displays)
                display.Handle = new IntPtr(Interlocked.Increment(ref _nextHandle));
            return tab;
        }

        private static void Eventually(Func<bool> condition)
        {
            // Polls every 50 ms for up to 20 seconds, then asserts once more so a timeout fails
            // with the condition's final value.
            for (var end = DateTime.Now.AddSeconds(20); !condition() && DateTime.Now < end;)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// A display counts as streaming only when its status has settled back to Standby and a
        /// stream type has been chosen.
        /// </summary>
        private static bool Streaming(CameraDisplayViewModel display) => display.DisplayStatus == DisplayStatus.Standby && display.DisplayedStreamType != null;

        /// <summary>
        /// The composition modal, as the view manager shows it, takes the edit and is saved.
        /// </summary>
        private void ModalSaves(Action<LayoutCompositionViewModel> edit = null)
        {
            // On every request for the composition modal, the callback resolves a composition view
            // model and loads the composition into it. It then applies the edit, saves and closes
            // the modal, and reports the save to the caller, all synchronously inside the call.
            _viewManager.Setup(v => v.ShowLayoutCompositionModal(It.IsAny<LayoutComposition>(), It.IsAny<bool>(), It.IsAny<Action<bool>>()))
                .Callback<LayoutComposition, bool, Action<bool>>((composition, isPrivate, saved) =>
                {
                    var modal = _container.Resolve<LayoutCompositionViewModel>();
                    modal.LayoutComposition = composition;
                    edit?.Invoke(modal);
                    modal.SaveCommand.Execute(null);
                    // Closed before the caller learns of the save, so the caller sees a finished
                    // modal.
                    modal.OnClosed();
                    saved(true);
                });
        }

        /// <summary>
        /// A visualization composed and saved with the channel in its first cell; its name.
        /// </summary>
        private string SavedVisualization(Channel channel, int seconds)
        {
            // A fresh composer puts the channel in its first cell and gets a unique name and the
            // given duration in seconds before saving. Tests use the returned name to find the
            // visualization in later lists.
            var composer = _container.Resolve<LayoutCompositionViewModel>();
            composer.ChangeChannels(composer.Displays.First(), new ChannelWrapper(channel));
            composer.LayoutComposition.Name = "Timed " + Guid.NewGuid().ToString("N");
            composer.Duration = seconds;
            composer.SaveCommand.Execute(null);
            composer.OnClosed();
            return composer.LayoutComposition.Name;
        }

        [Fact]
        public void AChannelPlayedFromTheTreeOrDroppedOnACell_PlaysInThatCell()
        {
            var device = ConnectedDevice();
            var tab = Tab();
            var displays = tab.Displays.ToList();

            // Playing from the tree fills displays[0]; the drop that follows targets displays[2]
            // directly.
            tab.DeviceTreeViewModel.PlayDeviceCommand.Execute(new ChannelWrapper(device.Channels[1]));
            tab.ChangeChannels(displays[2], new ChannelWrapper(device.Channels[3]));

            Eventually(() => Streaming(displays[0]) && Streaming(displays[2]));
            // Expected: the tree's channel in cell 0, the dropped channel in cell 2, and cells 1
            // and 3 left empty.
            Assert.Equal(new long?[] { device.Channels[1].Id, null, device.Channels[3].Id, null }, displays.Select(d => d.Channel?.Id));
            // The cell that received the last drop becomes the selected grid item.
            Assert.Same(tab.CameraGridItems.Single(i => i.Content == displays[2]), tab.SelectedCameraGridItem);
            tab.OnClosed();
        }

        [Fact]
        public void AGroupPlayedFromTheTree_PlacesItsDevicesChannelsInSequence_OverAFullGrid()
        {
            var group = new DeviceGroup { Name = "Play " + Guid.NewGuid().ToString("N").Substring(0, 12) };
            _container.Resolve<IDeviceGroupService>().CreateOrUpdate(group);
            var first = ConnectedDevice();
            foreach (var device in new[] { first, ConnectedDevice() })
            {
                device.DeviceGroup = group;
                _devices.CreateOrUpdate(device);
            }
            var tab = Tab();
            // Switches to the first three-row layout; its first nine displays are used as a full
            // grid.
            tab.LayoutSelectorViewModel.LayoutCommand.Execute(tab.LayoutSelectorViewModel.DefaultLayout.First(l => l.RowSize == 3));
            var displays = tab.Displays.Take(9).ToList();
            // All nine cells get the same channel, so no cell is free when the group is played.
            displays.ForEach(d => tab.ChangeChannels(d, new ChannelWrapper(first.Channels[0])));
            Eventually(() => displays.All(d => d.Channel != null));
            var played = tab.DeviceTreeViewModel.DeviceGroupList.Single(g => g.Content.Id == group.Id);

            tab.DeviceTreeViewModel.MainStreamCommand.Execute(played);

            // Expected ids: every channel of the group's devices in tree order, then the earlier
            // channel for any cell left over, cut to nine. For example, if each of the two devices
            // had four channels, eight cells would get the group's channels and the ninth would
            // keep first.Channels[0].
            var expected = played.Devices.SelectMany(d => d.Channels).Select(c => (long?)((Channel)c.Content).Id).Concat(displays.Select(d => (long?)first.Channels[0].Id)).Take(9).ToList();
            Eventually(() => expected.SequenceEqual(displays.Select(d => d.Channel?.Id)));
            tab.OnClosed();
            // A tab of one cell (the plates') shows the first of them.
            var plates = (ViewModel.LicensePlate.LicensePlateViewModel)_container.Resolve<ILicensePlateViewModel>();
            // Playing the same group in the plates view must select the first channel of that same
            // order.
            plates.DeviceTreeViewModel.MainStreamCommand.Execute(plates.DeviceTreeViewModel.DeviceGroupList.Single(g => g.Content.Id == group.Id));
            Assert.Equal(expected[0], plates.SelectedChannel?.Id);
        }

        [Fact]
        public void AnEmptyCellsChannelItems_AndItsTours_DoNothing()
        {
            var tab = Tab();
            var display = (CameraDisplayViewModel)tab.SelectedCameraGridItem.Content;

            // Runs the cell's audio, talk, settings and playback items and the tour list command
            // while no channel is set.
            foreach (var command in new[] { display.ToggleAudioCommand, display.ToggleAudioBidirectionalCommand, display.OpenVisualizationSettingsCommand, display.StartPlaybackOnChannelCommand, tab.PtzControlViewModel.ShowPtzPlanListCommand })
                command.Execute(null);

            Assert.False(display.IsAudioActive || display.IsAudioBidirectionalActive);
            // None of the commands may open the adjustment modal, add a playback tab or show the
            // tour plan.
            _viewManager.Verify(v => v.ShowVisualAjustmentModal(It.IsAny<Channel>(), It.IsAny<IntPtr>()), Times.Never());
            _viewManager.Verify(v => v.AddPlaybackTab(It.IsAny<object>(), It.IsAny<List<Channel>>()), Times.Never());
            _viewManager.Verify(v => v.ShowPtzPlanListModal(It.IsAny<Channel>(), It.IsAny<ObservableCollection<PtzTour>>(), It.IsAny<PtzTour>(), It.IsAny<ObservableCollection<PtzPreset>>(), It.IsAny<Action<bool, PtzTour>>()), Times.Never());
            tab.OnClosed();
        }

        [Fact]
        public void AudioDuringATalk_ShowsTheDevicesMessage()
        {
            var device = ConnectedDevice();
            var tab = Tab();
            var display = tab.Displays.First();
            tab.ChangeChannels(display, new ChannelWrapper(device.Channels[1]));
            Eventually(() => Streaming(display));
            // Starts a two-way talk on the streaming cell and waits until it is active.
            display.ToggleAudioBidirectionalCommand.Execute(null);
            Eventually(() => display.IsAudioBidirectionalActive);

            // Listening while talking is refused: audio stays off and a warning with the
            // AudioActivated text is shown.
            display.ToggleAudioCommand.Execute(null);

            Assert.False(display.IsAudioActive);
            _viewManager.Verify(v => v.ShowWarningMessageModal("ErrorTitle", "AudioActivated", It.IsAny<Action<bool>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<bool>()));
            // Ends the talk so the device is left idle for the next test.
            display.ToggleAudioBidirectionalCommand.Execute(null);
            tab.OnClosed();
        }

        [Fact]
        public void ThePtzPanel_MovesAndZoomsTheSelectedCellsChannel_UntilReleased()
        {
            var device = ConnectedDevice();
            var tab = Tab();
            var displays = tab.Displays.ToList();
            tab.ChangeChannels(displays[0], new ChannelWrapper(device.Channels[1]));
            tab.ChangeChannels(displays[1], new ChannelWrapper(device.Channels[2]));
            // Selects cell 0, so the panel acts on the channel shown there.
            tab.SelectedCameraGridItem = tab.CameraGridItems.Single(i => i.Content == displays[0]);
            Eventually(() => displays[0].Channel != null && displays[1].Channel != null);
            int before = sim_ptz_count();

            var ptz = tab.PtzControlViewModel;
            // Each button is pressed and then released, which should log a start and a stop
            // command per button.
            foreach (var command in new[] { ptz.RightCommand, ((ViewModel.Ptz.PtzControlViewModel)ptz).ZoomInCommand })
            {
                command.Execute(null);
                ptz.IsNotArrowButtonPressedCommand.Execute(null);
            }
            // A channel dropped on the selected cell is the one the panel moves.
            tab.ChangeChannels(displays[0], new ChannelWrapper(device.Channels[3]));
            Eventually(() => displays[0].Channel == device.Channels[3]);
            // Left is pressed but never released, so it adds a single command without a stop.
            ptz.LeftCommand.Execute(null);

            // The panel reaches the device off the window thread, in order.
            Eventually(() => sim_ptz_count() - before == 5);
            // Reads back only the commands logged since the earlier count; an entry that fails to
            // read becomes a default struct, which fails the comparison.
            var received = Enumerable.Range(before, sim_ptz_count() - before).Select(i => sim_ptz_get(i, out SimPtzCommand command) == 1 ? command : default).ToList();
            // Tuples are (channel, command, stop): two start-and-stop pairs from the buttons over
            // the first channel, then one unreleased press over the dropped channel, in the order
            // they were made.
            Assert.Equal(new[] { (1, 3, 0), (1, 3, 1), (1, 9, 0), (1, 9, 1), (3, 2, 0) }, received.Select(c => (c.Channel, c.Command, c.Stop)));
            tab.OnClosed();
        }

        [Fact]
        public void TheTabsGridSaved_ReopensWithItsChannels_AndSavedAgainUnderItsNameReplacesThem()
        {
            var device = ConnectedDevice();
            // Every composition modal from here on saves at once without edits.
            ModalSaves();
            var name = "Saved " + Guid.NewGuid().ToString("N");
            var tab = Tab();
            var displays = tab.Displays.ToList();
            tab.ChangeChannels(displays[1], new ChannelWrapper(device.Channels[2]));
            tab.ChangeChannels(displays[3], new ChannelWrapper(device.Channels[0]));

            // Saved while only cells 1 and 3 hold channels.
            tab.SaveVisualizationCommand.Execute(name);
            // Changed after the save, so the first reopened tab must not show it.
            tab.ChangeChannels(displays[0], new ChannelWrapper(device.Channels[3]));
            var first = Tab();
            first.VisualizationCommand.Execute(first.Visualizations.Single(v => v.Name == name));
            // Saving again under the same name replaces the stored cells, which now include cell
            // 0.
            tab.SaveVisualizationCommand.Execute(name);
            var second = Tab();
            second.VisualizationCommand.Execute(second.Visualizations.Single(v => v.Name == name));

            Assert.Equal(new long?[] { null, device.Channels[2].Id, null, device.Channels[0].Id }, first.Displays.Select(d => d.Channel?.Id));
            Assert.Equal(new long?[] { device.Channels[3].Id, device.Channels[2].Id, null, device.Channels[0].Id }, second.Displays.Select(d => d.Channel?.Id));
            // The reopened tab keeps the two-row layout the visualization was saved with.
            Assert.Equal(2, second.Layout.RowSize);
            // The composition's own layout row is no custom layout of the layout selector.
            var layouts = _container.Resolve<ILayoutService>();
            // Finds the saved visualization's layout id and checks that no layout the layout
            // selector lists carries it.
            Assert.DoesNotContain(layouts.GetAllLayouts(), l => l.Id == layouts.GetAllVisualizations().Single(v => v.Name == name).Layout.Id);
            // Closes all three tabs this test opened.
            new[] { tab, first, second }.ToList().ForEach(t => t.OnClosed());
        }

        [Fact]
        public void AFavouriteOutputSaved_IsListedWhenATabOpens()
        {
            var device = ConnectedDevice();
            // Stores an output alarm channel for the device so that the favourites editor has one
            // to list.
            _devices.CreateOrUpdate(new AlarmChannel { DeviceId = device.Id, Number = 1, IsOutput = true, Name = "siren" });
            var edit = _container.Resolve<EditFavoriteOutputViewModel>();
            var output = edit.AlarmChannels.First(c => c.DeviceId == device.Id);
            // Marking the output as selected is what makes the save store it as a favourite.
            edit.AlarmChannelsSelected.Add(output);

            edit.SaveFavoriteOutputsCommand.Execute(null);

            // A tab opened after the save lists the output among its favourites.
            Assert.Contains(Tab().FavoriteAlarmChannels, c => c.Id == output.Id);
            // A stored output row makes the backup import of ExportServiceTests fail (foreign key): it goes.
            using (var context = TestDatabase.NewContext())
            {
                context.AlarmChannel.Remove(context.AlarmChannel.Find(output.Id));
                context.SaveChanges();
            }
        }

        [Fact]
        public void APlaylist_ShowsEachCompositionForItsOwnDuration()
        {
            var device = ConnectedDevice();
            // Two visualizations: one of 1 second showing channel index 1 and one of 3 seconds
            // showing channel index 3. Each duration doubles as the channel index.
            var names = new[] { 1, 3 }.Select(seconds => SavedVisualization(device.Channels[seconds], seconds)).ToList();
            var playlists = _container.Resolve<LayoutPlaylistViewModel>();
            var name = "Timed " + Guid.NewGuid().ToString("N");
            playlists.AddLayoutPlaylist.Execute(name);
            names.ForEach(n => playlists.AddLayoutComposition.Execute(playlists.Visualizations.Single(v => v.Name == n)));
            playlists.SaveLayoutComposition.Execute(null);
            var tab = Tab();
            var shown = new List<(string name, DateTime time)>();
            // Records every change of the shown visualization with its time. The list is locked
            // because the playlist may switch while the test is reading it.
            tab.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(tab.CurrentVisualizationName)) lock (shown) shown.Add((tab.CurrentVisualizationName, DateTime.Now)); };

            tab.PlaylistCommand.Execute(tab.LayoutPlaylists.Single(p => p.Name == name));

            // Three switches cover both entries plus the return to the first, which gives two
            // measurable gaps.
            Eventually(() => { lock (shown) return shown.Count >= 3; });
            // Executing with null stops the playlist before the timings are checked.
            tab.PlaylistCommand.Execute(null);
            lock (shown)
            {
                // The first two shown are the two visualizations in either order, and the third
                // repeats the first, so the playlist wraps around.
                Assert.Equal(names.OrderBy(n => n), shown.Take(2).Select(s => s.name).OrderBy(n => n));
                Assert.Equal(shown[0].name, shown[2].name);
                for (int i = 0; i < 2; i++)
                {
                    // The gap after each entry is that entry's own duration. The 1-second entry
                    // passes between 0.8 and 2.5 seconds, and the 3-second one between 2.8 and
                    // 4.5.
                    var seconds = names.IndexOf(shown[i].name) == 0 ? 1 : 3;
                    Assert.InRange((shown[i + 1].time - shown[i].time).TotalSeconds, seconds - 0.2, seconds + 1.5);
                }
            }
            tab.OnClosed();
        }

        [Fact]
        public void ALiveEventFromTheAdapter_StartsTheInstantPlaybackOfTheCellShowingItsChannel_OnlyWhileLiveEventsAreOn()
        {
            var device = ConnectedDevice(ManufacturerType.Melnonex);
            var adapter = _container.ResolveKeyed<IMessageAdapter>(ManufacturerType.Melnonex);
            // SendLiveEvent is non-public, so it is invoked by reflection to raise an event as if
            // the device had sent it.
            var send = adapter.GetType().GetMethod("SendLiveEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            // Builds a people-detection crossing event for the given channel's number, stamped
            // with the current time, and passes true as the second argument.
            void Detection(int channel) => send.Invoke(adapter, new object[] { new LiveEventArgs(new ObjectDetectionModel(device.Channels[channel].Number, device, DetectionEventType.Crossing), DateTime.Now, LiveEventsType.PeopleDetection), true });
            var tab = Tab();
            var displays = tab.Displays.ToList();
            tab.ChangeChannels(displays[0], new ChannelWrapper(device.Channels[0]));
            tab.ChangeChannels(displays[1], new ChannelWrapper(device.Channels[1]));
            Eventually(() => Streaming(displays[0]) && Streaming(displays[1]));

            // While live events are off, the detection is ignored.
            Detection(1);
            Assert.False(displays[1].IsInstantPlaybackOn);
            tab.LiveEventsEnabled = true;
            // Once live events are on, the same detection starts instant playback only in
            // displays[1], the cell showing that channel.
            Detection(1);
            Eventually(() => displays[1].IsInstantPlaybackOn);
            Assert.False(displays[0].IsInstantPlaybackOn);
            // Turned off again before closing so no later event reaches the tab.
            tab.LiveEventsEnabled = false;
            tab.OnClosed();
        }

        [Fact]
        public void ASequenceHoldsEntriesOfItsOwn_DeletingOneKeepsTheVisualizationAndTheOtherSequences()
        {
            var device = ConnectedDevice();
            var visualization = SavedVisualization(device.Channels[1], 1);
            var playlists = _container.Resolve<LayoutPlaylistViewModel>();
            var names = new[] { "Kept " + Guid.NewGuid().ToString("N"), "Deleted " + Guid.NewGuid().ToString("N") };
            // Both sequences are saved with the same visualization as their only entry.
            foreach (var name in names)
            {
                playlists.AddLayoutPlaylist.Execute(name);
                playlists.AddLayoutComposition.Execute(playlists.Visualizations.Single(v => v.Name == visualization));
                playlists.SaveLayoutComposition.Execute(null);
            }

            // Deletes the selected sequence, which is names[1] after the loop.
            playlists.DeleteLayoutPlaylist.Execute(playlists.SelectedLayoutPlaylist);

            var tab = Tab();
            // The visualization still opens with its channel, so deleting the sequence left it
            // alone.
            tab.VisualizationCommand.Execute(tab.Visualizations.Single(v => v.Name == visualization));
            Assert.Equal(device.Channels[1].Id, tab.Displays.First().Channel?.Id);
            // The kept sequence still holds its own entry, and the deleted one is gone from a new
            // tab's list.
            Assert.Equal(new[] { visualization }, tab.LayoutPlaylists.Single(p => p.Name == names[0]).LayoutCompositions.Select(c => c.Name));
            Assert.DoesNotContain(tab.LayoutPlaylists, p => p.Name == names[1]);
            tab.OnClosed();
        }

        [Fact]
        public void EditingASequencesEntry_SavesIt()
        {
            var device = ConnectedDevice();
            var visualization = SavedVisualization(device.Channels[1], 1);
            var playlists = _container.Resolve<LayoutPlaylistViewModel>();
            var name = "Edited " + Guid.NewGuid().ToString("N");
            playlists.AddLayoutPlaylist.Execute(name);
            playlists.AddLayoutComposition.Execute(playlists.Visualizations.Single(v => v.Name == visualization));
            // The modal edit sets the entry's duration to 7 and puts channel index 2 in its first
            // cell.
            ModalSaves(modal =>
            {
                modal.Duration = 7;
                modal.ChangeChannels(modal.Displays.First(), new ChannelWrapper(device.Channels[2]));
            });

            // Edits the sequence's only entry through the modal set up above.
            playlists.EditLayoutComposition.Execute(playlists.LayoutCompositions.Single());

            Assert.Equal(7, playlists.LayoutCompositions.Single().Duration);
            // A fresh view model reads the stored sequence back, proving the edit was persisted
            // and not just kept in memory.
            var stored = _container.Resolve<LayoutPlaylistViewModel>();
            var entry = stored.LayoutLists.Single(p => p.Name == name).LayoutCompositions.Single();
            Assert.Equal((7, device.Channels[2].Id), (entry.Duration, entry.LayoutChannelIndexes.Single().ChannelId));
            // The visualization the entry came from keeps its own duration of 1 second.
            Assert.Equal(1, stored.Visualizations.Single(v => v.Name == visualization).Duration);
        }

        [Fact]
        public void ASequencesEntryEditedTwice_OpensWithItsChannelsKeepsThem_AndPlaysAsSaved()
        {
            var device = ConnectedDevice();
            var visualization = SavedVisualization(device.Channels[1], 1);
            var playlists = _container.Resolve<LayoutPlaylistViewModel>();
            playlists.AddLayoutPlaylist.Execute("Twice " + Guid.NewGuid().ToString("N"));
            playlists.AddLayoutComposition.Execute(playlists.Visualizations.Single(v => v.Name == visualization));
            // The first edit puts channel index 2 into the entry's second cell.
            ModalSaves(modal => modal.ChangeChannels(modal.Displays.ElementAt(1), new ChannelWrapper(device.Channels[2])));
            playlists.EditLayoutComposition.Execute(playlists.LayoutCompositions.Single());
            long?[] shown = null;
            // The second edit changes nothing and only records the channels the modal opened with.
            ModalSaves(modal => shown = modal.Displays.Take(2).Select(d => d.Channel?.Id).ToArray());
            playlists.EditLayoutComposition.Execute(playlists.LayoutCompositions.Single());
            var tab = Tab();
            // Playing a sequence asks the view manager to change a tab's playlist; this callback
            // passes the sequence to that tab's PlaylistCommand.
            _viewManager.Setup(v => v.ChangeVisualizationPlaylist(It.IsAny<object>(), It.IsAny<LayoutPlaylist>()))
                .Callback<object, LayoutPlaylist>((viewModel, playlist) => ((IVisualizationWindowViewModel)viewModel).PlaylistCommand.Execute(playlist));
            playlists.VisualizationViewModel = tab;

            playlists.PlayLayoutPlaylist.Execute(playlists.SelectedLayoutPlaylist);

            // The modal must have opened with the first edit's channels, and the played tab must
            // show the same ones.
            var saved = new long?[] { device.Channels[1].Id, device.Channels[2].Id };
            Assert.Equal(saved, shown);
            Assert.Equal(saved, tab.Displays.Take(2).Select(d => d.Channel?.Id));
            tab.OnClosed();
        }

        [Fact]
        public void ACustomLayoutGivenMoreColumnsThanAGridHolds_IsSavedAndChosenAtTheLargestSize()
        {
            var tab = Tab();
            Layout saved = null;
            // The layout modal callback adds a layout with 9 columns, saves it, and passes it back
            // through the close callback. It also keeps the layout for the test.
            _viewManager.Setup(v => v.ShowLayoutModal(It.IsAny<Action<bool, Layout>>())).Callback<Action<bool, Layout>>(closed =>
            {
                var modal = _container.Resolve<ILayoutModalViewModel>();
                modal.AddLayoutCommand.Execute(null);
                modal.LayoutEditorViewModel.ColumnSize = 9;
                modal.SaveCommand.Execute(null);
                closed(true, saved = modal.Layout);
            });

            tab.LayoutSelectorViewModel.OpenLayoutModal.Execute(null);
            // Chooses the saved layout from the selector's custom layouts by its id.
            tab.LayoutSelectorViewModel.LayoutCommand.Execute(tab.LayoutSelectorViewModel.CustomLayout.Single(l => l.Id == saved.Id));

            // The nine columns are cut to 8, the largest the grid takes, while the layout keeps 2
            // rows.
            Assert.Equal((2, 8), (tab.Layout.RowSize, tab.Layout.ColumnSize));
            // Two rows of 8 give 16 cells outside column 9.
            Assert.Equal(16, tab.CameraGridItems.Count(i => i.Column != 9));
            // Deletes the layout so later tests do not list it.
            _container.Resolve<ILayoutService>().Delete(saved);
            tab.OnClosed();
        }

        [Fact]
        public void APtzTourGivenStepsInItsPlan_IsSentToTheDeviceWithThem_AndShowsThemStored()
        {
            var device = ConnectedDevice();
            var tab = Tab();
            tab.ChangeChannels(tab.Displays.First(), new ChannelWrapper(device.Channels[1]));
            var ptz = (ViewModel.Ptz.PtzControlViewModel)tab.PtzControlViewModel;
            Eventually(() => ptz.SelectedChannel != null);
            // A channel renamed in the tree after its cell was filled keeps its name.
            var renamed = _devices.GetChannelById(device.Channels[1].Id);
            // The assignment inside the call renames the stored channel before SetupChannelName
            // saves it, and the call must report success.
            Assert.True(_devices.SetupChannelName(renamed, renamed.Name = "Renamed " + Guid.NewGuid().ToString("N")));
            var start = sim_ptz_count();
            // Saves two presets, "door" then "gate", on the cell's channel.
            foreach (var name in new[] { "door", "gate" })
            {
                ptz.PresetName = name;
                ptz.SavePtzPresetCommand.Execute(null);
            }
            Eventually(() => sim_ptz_count() - start == 2); // the presets reach the device off the window thread first
            IPtzPlanListViewModel plan = null;
            Action<bool, PtzTour> closed = null;
            // The plan modal callback only wires a plan view model and keeps the close callback,
            // so the test can edit the plan and close it itself.
            _viewManager.Setup(v => v.ShowPtzPlanListModal(It.IsAny<Channel>(), It.IsAny<ObservableCollection<PtzTour>>(), It.IsAny<PtzTour>(), It.IsAny<ObservableCollection<PtzPreset>>(), It.IsAny<Action<bool, PtzTour>>()))
                .Callback<Channel, ObservableCollection<PtzTour>, PtzTour, ObservableCollection<PtzPreset>, Action<bool, PtzTour>>((channel, tours, tour, presets, ok) =>
                {
                    plan = _container.Resolve<IPtzPlanListViewModel>();
                    (plan.SelectedChannel, plan.PtzTourList, plan.PtzPresets, plan.SelectedPtzTour, closed) = (channel, tours, presets, tour, ok);
                });
            ptz.ShowPtzPlanListCommand.Execute(null);
            // Adds two steps and points the second one at the second preset, "gate".
            plan.AddPresetCommand.Execute(null);
            plan.AddPresetCommand.Execute(null);
            plan.PtzTourItemList[1].Preset = plan.PtzPresets[1];
            plan.PtzTourName = "round";
            int before = sim_ptz_count();

            // OK is run first, then the close callback reports the tour as accepted, as the modal
            // would.
            plan.OkCommand.Execute(null);
            closed(true, plan.SelectedPtzTour);

            // The steps reach the device off the window thread.
            Eventually(() => sim_ptz_count() - before == 2);
            var received = Enumerable.Range(before, sim_ptz_count() - before).Select(i => sim_ptz_get(i, out SimPtzCommand command) == 1 ? command : default).ToList();
            // Tuples are (channel, command, param1, param2): one command per step, on the same
            // channel and command, with param2 1 for the first step and 2 for the second.
            Assert.Equal(new[] { (1, 26, 1, 1), (1, 26, 1, 2) }, received.Select(c => (c.Channel, c.Command, c.Param1, c.Param2)));
            // Storing the tour did not overwrite the channel's new name.
            Assert.Equal(renamed.Name, _devices.GetChannelById(renamed.Id).Name);
            // Reopening the plan for the stored tour must list its steps with their presets.
            ptz.SelectedPtzTour = ptz.PtzTourList.Single();
            ptz.ShowPtzPlanListCommand.Execute(null);
            Assert.Equal(new[] { "door", "gate" }, plan.PtzTourItemList.Select(i => i.Preset.PresetName));
            // The second step's preset is the very object in the plan's preset list, not an equal
            // copy.
            Assert.Same(plan.PtzPresets[1], plan.PtzTourItemList[1].Preset);
            tab.OnClosed();
        }

        [Fact]
        public void RondaOnACellPlayedFromTheTree_SendsTheStoredToursStepsToTheDevice()
        {
            var device = ConnectedDevice();
            var stored = _devices.GetChannelById(device.Channels[1].Id);
            // Stores a preset numbered 4 on the channel and reads it back with its database id for
            // the tour step.
            stored.PtzPresets.Add(new PtzPreset { Number = 4, PresetName = "door" });
            _devices.CreateOrUpdate(stored);
            var preset = _devices.GetChannelById(stored.Id).PtzPresets.Single();
            // One stored tour with a single 60-second step on that preset.
            Assert.True(_devices.CreateOrUpdate(new PtzTour { Number = 1, Name = "round", ChannelId = stored.Id, PresetList = { new PtzTourItem { Index = 0, Time = 60, Preset = preset } } }));
            var tab = Tab();
            var ptz = (ViewModel.Ptz.PtzControlViewModel)tab.PtzControlViewModel;
            // Plays the device's second channel from the tree, as a user would from its node.
            tab.DeviceTreeViewModel.PlayDeviceCommand.Execute(tab.DeviceTreeViewModel.DeviceGroupList.SelectMany(g => g.Devices).Single(d => d.Content.Id == device.Id).Channels[1]);
            Eventually(() => ptz.SelectedChannel != null);
            int before = sim_ptz_count();

            ptz.SelectedPtzTour = ptz.PtzTourList.Single();
            ptz.StartStopTourCommand.Execute(null);

            Eventually(() => sim_ptz_count() > before);
            // The first command logged after the start must read back and carry the preset's
            // number 4 as its first parameter.
            Assert.True(sim_ptz_get(before, out SimPtzCommand step) == 1);
            Assert.Equal((1, 19, 4), (step.Channel, step.Command, step.Param1));
            // Stops the tour so the device is left idle.
            ptz.StartStopTourCommand.Execute(null);
            tab.OnClosed();
        }

        [Fact]
        public void AVisualizationSavedOver_OpensInTheSameTabAsSaved()
        {
            var device = ConnectedDevice();
            ModalSaves();
            var name = "Over " + Guid.NewGuid().ToString("N");
            var tab = Tab();
            tab.ChangeChannels(tab.Displays.ElementAt(1), new ChannelWrapper(device.Channels[2]));
            // First saved as a two-row grid with a channel in cell 1.
            tab.SaveVisualizationCommand.Execute(name);
            // Switches to three rows and adds a channel in cell 4, then saves over the same name.
            tab.LayoutSelectorViewModel.LayoutCommand.Execute(tab.LayoutSelectorViewModel.DefaultLayout.First(l => l.RowSize == 3));
            tab.ChangeChannels(tab.Displays.ElementAt(4), new ChannelWrapper(device.Channels[3]));
            tab.SaveVisualizationCommand.Execute(name);

            tab.VisualizationCommand.Execute(tab.Visualizations.Single(v => v.Name == name));

            // Reopening gives the later save: the three-row layout with both channels in their
            // cells.
            Assert.Equal(3, tab.Layout.RowSize);
            Assert.Equal(new long?[] { null, device.Channels[2].Id, null, null, device.Channels[3].Id }, tab.Displays.Take(5).Select(d => d.Channel?.Id));
            tab.OnClosed();
        }

        [Fact]
        public void AnInstantPlayback_PausedSeeksAndStops_AndStartsAgain()
        {
            var device = ConnectedDevice();
            // Logs into the simulated device directly to add recordings; the discarded out value
            // is not needed.
            var login = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            // Two recordings that overlap, as the device's own one of the hour and this one do just after the hour.
            SimDevice.sim_record_add(login, device.Channels[1].Number, 0, SimDevice.sim_now() - 3600, SimDevice.sim_now() - 10);
            // The second recording overlaps the first and ends 5 seconds ago.
            SimDevice.sim_record_add(login, device.Channels[1].Number, 0, SimDevice.sim_now() - 400, SimDevice.sim_now() - 5);
            // Logs out before the live view connects through the client.
            SimDevice.sim_logout(login);
            var tab = Tab();
            var display = tab.Displays.First();
            tab.ChangeChannels(display, new ChannelWrapper(device.Channels[1]));
            Eventually(() => Streaming(display));
            // Instant playback starts on the streaming cell, and the test waits until it is
            // playing.
            display.ToggleInstantPlaybackCommand.Execute(null);
            Eventually(() => display.IsPlaybackPlaying);

            // Pauses, then seeks 10 seconds past the timeline start, after which playback resumes.
            display.ToggleInstantPlaybackPauseCommand.Execute(null);
            display.SeekBarCommand.Execute(display.TimelineStartDate.AddSeconds(10));
            Eventually(() => display.IsPlaybackPlaying);
            // Pauses again, then turns instant playback off; the cell must return to its live
            // stream.
            display.ToggleInstantPlaybackPauseCommand.Execute(null);
            display.ToggleInstantPlaybackCommand.Execute(null);
            Eventually(() => Streaming(display) && !display.IsInstantPlaybackOn);
            // Turning instant playback on again after it was stopped plays once more.
            display.ToggleInstantPlaybackCommand.Execute(null);

            Eventually(() => display.IsPlaybackPlaying);
            tab.OnClosed();
        }
    }
}
