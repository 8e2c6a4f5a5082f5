/*
 * Mirrors a device watcher's Added, Updated and Removed events into a bound list of display items,
 * applying each change on the dispatcher's thread. StartWatcher subscribes and starts a watcher,
 * and StopWatcher unsubscribes, stops and clears it. The stored watcher also filters callbacks:
 * work queued for a watcher that was stopped or replaced does nothing. After each applied change,
 * DeviceChanged is raised on the dispatcher thread with the watcher and the device id.
 */
namespace BluetoothPairing
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Threading;
    using Windows.Devices.Enumeration;

    // DeviceWatcher のイベントをセンサリストに反映するヘルパクラス
    internal class DeviceWatcherHelper
    {
        /// <summary>
        /// Shared with the caller; this class changes it only inside OnDispatcherThread callbacks.
        /// </summary>
        private readonly BindingList<DeviceInformationDisplay> resultCollection;

        private readonly Dispatcher dispatcher;

        /// <summary>
        /// The running watcher, or null when none is running; event senders are compared against
        /// it.
        /// </summary>
        private DeviceWatcher deviceWatcher;

        public DeviceWatcherHelper(BindingList<DeviceInformationDisplay> resultCollection, Dispatcher dispatcher)
        {
            this.resultCollection = resultCollection;
            this.dispatcher = dispatcher;
        }

        public delegate void DeviceChangedHandler(DeviceWatcher deviceWatcher, string id);

        public event DeviceChangedHandler DeviceChanged;

        // DeviceWatcherのイベントを登録して探索を開始
        public void StartWatcher(DeviceWatcher deviceWatcher)
        {
            // Stored before Start, so events that arrive at once already match the field.
            this.deviceWatcher = deviceWatcher;
            this.deviceWatcher.Added += this.DeviceWatcher_Added;
            this.deviceWatcher.Updated += this.DeviceWatcher_Updated;
            this.deviceWatcher.Removed += this.DeviceWatcher_Removed;
            this.deviceWatcher.Start();
        }

        // DeviceWatcherのイベントを解除して探索を停止
        public void StopWatcher()
        {
            // Without a running watcher, the call does nothing.
            if (this.deviceWatcher == null)
            {
                return;
            }

            this.deviceWatcher.Added -= this.DeviceWatcher_Added;
            this.deviceWatcher.Updated -= this.DeviceWatcher_Updated;
            this.deviceWatcher.Removed -= this.DeviceWatcher_Removed;
            this.deviceWatcher.Stop();
            // Clearing the field makes callbacks for this watcher that are still queued be
            // dropped.
            this.deviceWatcher = null;
        }

        private void DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation deviceInformation)
        {
            this.OnDispatcherThread(sender, deviceInformation.Id, () => this.resultCollection.Add(new DeviceInformationDisplay(deviceInformation)));
        }

        private void DeviceWatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate deviceInformationUpdate)
        {
            // An update for an id that is not listed is ignored, but DeviceChanged is still
            // raised.
            this.OnDispatcherThread(sender, deviceInformationUpdate.Id, () => this.Find(deviceInformationUpdate.Id)?.Update(deviceInformationUpdate));
        }

        private void DeviceWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate deviceInformationUpdate)
        {
            // For an unknown id, Find returns null and nothing is removed.
            this.OnDispatcherThread(sender, deviceInformationUpdate.Id, () => this.resultCollection.Remove(this.Find(deviceInformationUpdate.Id)));
        }

        private DeviceInformationDisplay Find(string id)
        {
            return this.resultCollection.FirstOrDefault(d => d.Id == id);
        }

        // The watcher raises its events on worker threads, so the list is changed on the thread
        // that built the form. Events of a watcher that was stopped since are dropped.
        private void OnDispatcherThread(DeviceWatcher sender, string id, Action change)
        {
            this.dispatcher.BeginInvoke(new Action(() =>
            {
                if (sender != this.deviceWatcher)
                {
                    return;
                }

                change();
                // Raised after the change, so handlers see the updated list.
                this.DeviceChanged?.Invoke(sender, id);
            }));
        }
    }
}
