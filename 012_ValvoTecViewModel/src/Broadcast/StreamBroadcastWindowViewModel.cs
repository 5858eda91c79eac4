/*
 * Keeps this session's broadcasts in an observable list. New and edited broadcasts come back from
 * the broadcast modal through its callback, and start, stop and delete go through the broadcast
 * service. The service's kill event marks each matching broadcast as Killed. Closing the tab stops
 * every broadcast and unsubscribes from that event.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Broadcast;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Broadcast
{
    /// <summary>
    /// Stream broadcast tab: the broadcasts made in this session, each started and stopped
    /// through the broadcast service.
    /// </summary>
    public class StreamBroadcastWindowViewModel : TabViewModel, IStreamBroadcastWindowViewModel
    {
        private readonly IBroadcastService _broadcastService;

        public StreamBroadcastWindowViewModel(IViewManager viewManager, IBroadcastService broadcastService) : base(viewManager)
        {
            _broadcastService = broadcastService;
            // This subscription lasts until UnsubscribeAll, which OnClosed calls.
            _broadcastService.KillProcessEvent += OnKillProcess;
        }

        public ObservableCollection<StreamBroadcast> Broadcasts { get; } = new ObservableCollection<StreamBroadcast>();

        /// <summary>
        /// The callback adds the modal's broadcast, which is a copy rather than any broadcast
        /// already in the list.
        /// </summary>
        public ICommand AddNewBroadcast => new DelegateCommand(o => _viewManager.ShowNewBroadcastModal(m => Broadcasts.Add(m.SelectedBroadcast)));

        public ICommand EditBroadcastCommand => new DelegateCommand(o =>
        {
            if (o is StreamBroadcast broadcast)
                _viewManager.ShowNewBroadcastModal(m => Broadcasts[Broadcasts.IndexOf(broadcast)] = m.SelectedBroadcast, broadcast);
        });

        public ICommand DeleteBroadcastCommand => new DelegateCommand(o =>
        {
            if (o is StreamBroadcast broadcast)
            {
                // Stopped before it is removed, so a running broadcast is never left without a
                // list entry.
                _broadcastService.StopBroadcast(broadcast);
                Broadcasts.Remove(broadcast);
            }
        });

        public ICommand StartBroadcastCommand => new DelegateCommand(o =>
        {
            var result = _broadcastService.StartBroadcast(o as StreamBroadcast);
            // AlreadyRunning counts as success. Any other result is shown with the message key
            // "Broadcast_" followed by the enum value's name.
            if (result != ProcessFiringResult.Success && result != ProcessFiringResult.AlreadyRunning)
                _viewManager.ShowErrorModal("ErrorTitle", "Broadcast_" + result);
        });

        public ICommand StopBroadcastCommand => new DelegateCommand(o => _broadcastService.StopBroadcast(o as StreamBroadcast));

        public void UnsubscribeAll()
        {
            _broadcastService.KillProcessEvent -= OnKillProcess;
        }

        public override void OnClosed()
        {
            // Every broadcast is stopped before unsubscribing, so the tab leaves none running.
            foreach (var broadcast in Broadcasts)
                _broadcastService.StopBroadcast(broadcast);
            UnsubscribeAll();
            base.OnClosed();
        }

        private void OnKillProcess(object sender, KillProcessEventArgs e)
        {
            foreach (var broadcast in Broadcasts)
                if (broadcast.Channel == e.Channel && broadcast.EndPoint == e.ServerAddress)
                    broadcast.State = StreamExecutionState.Killed;
        }
    }
}
