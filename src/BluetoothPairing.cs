/*
 * Lets a user list nearby devices that can pair or are already paired, pair or unpair the selected
 * one, and see a COM port for each row. Activating the form clears the grid's BindingList and
 * starts a new DeviceWatcher through deviceWatcherHelper, which was given that same list and the
 * UI dispatcher; deactivating the form stops it. A delayed task then matches each row's device
 * name against the port dictionary built by SensorList and writes the port into the unbound fourth
 * column. The pair and unpair buttons are recomputed from the selected row's pairing flags after
 * each selection change, each pair or unpair attempt, and each change event for the selected
 * device.
 */
namespace BluetoothPairing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using Windows.Devices.Enumeration;

    public partial class BluetoothPairing : Form
    {
        private readonly DeviceWatcherHelper deviceWatcherHelper;

        /// <summary>
        /// The grid is bound to this list, so rows appear and disappear as items are added or
        /// removed; it is emptied on every StartWatcher call.
        /// </summary>
        private readonly BindingList<DeviceInformationDisplay> resultCollection = new BindingList<DeviceInformationDisplay>();

        /// <summary>
        /// Captured while the form is constructed on the UI thread, so this is that thread's
        /// dispatcher; it is handed to the watcher helper.
        /// </summary>
        private readonly Dispatcher dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Advanced query syntax filter for association endpoints with the given protocol id that
        /// either can be paired or are already paired; endpoints that are neither are excluded by
        /// the query.
        /// </summary>
        private readonly string selector = "(System.Devices.Aep.ProtocolId:=\"{e0cbf06c-cd8b-4647-bb8a-263b43f0f974}\") AND (System.Devices.Aep.CanPair:=System.StructuredQueryType.Boolean#True OR System.Devices.Aep.IsPaired:=System.StructuredQueryType.Boolean#True)";

        public BluetoothPairing()
        {
            this.InitializeComponent();

            // センサ一覧を更新するDeviceWatcherの初期化
            this.deviceWatcherHelper = new DeviceWatcherHelper(this.resultCollection, this.dispatcher);
            // The helper passes the watcher and a device id; the handler acts only when that id
            // belongs to the selected row.
            this.deviceWatcherHelper.DeviceChanged += new DeviceWatcherHelper.DeviceChangedHandler(this.OnDeviceListChanged);

            // DataGridViewにコレクションをバインド
            this.sensorListView.Columns[0].DataPropertyName = nameof(DeviceInformationDisplay.ModelName);
            this.sensorListView.Columns[1].DataPropertyName = nameof(DeviceInformationDisplay.SerialNo);
            this.sensorListView.Columns[2].DataPropertyName = nameof(DeviceInformationDisplay.PairingStatus);
            // The designer supplies four columns, but only the first three are mapped to
            // properties; column 3 stays unbound and is filled cell by cell in
            // UpdateCOMPortInformation. Turning AutoGenerateColumns off before DataSource is set
            // keeps the grid from adding a column for every public property.
            this.sensorListView.AutoGenerateColumns = false;
            this.sensorListView.DataSource = this.resultCollection;

            // ペアリングボタンを初期化
            this.pairButton.Enabled = false;
            this.unpairButton.Enabled = false;

            // ラベルを初期化
            this.pairingInformation.Text = "";
            this.errorMessage.Text = "";
        }

        // フォームのアクティブ時にデバイスの探索を開始
        private void BluetoothPairing_Activated(object sender, EventArgs e)
        {
            // Activated fires every time the form regains focus, so each reactivation clears the
            // list and repopulates it from scratch.
            this.StartWatcher();
        }

        // フォームのデアクティブ時にデバイスの探索を停止
        private void BluetoothPairing_Deactivate(object sender, EventArgs e)
        {
            this.StopWatcher();
        }

        // センサの状態が変化したときのコールバック(ペアリングボタンの更新)
        private void OnDeviceListChanged(DeviceWatcher deviceWatcher, string id)
        {
            // CurrentRow is null when nothing is selected or the list is empty; the
            // null-conditional covers both cases.
            DeviceInformationDisplay selectedDeviceInformationDisplay = (DeviceInformationDisplay)this.sensorListView.CurrentRow?.DataBoundItem;
            if (selectedDeviceInformationDisplay != null && selectedDeviceInformationDisplay.Id == id)
            {
                this.UpdatePairingButtons();
            }
        }

        // センサリストを更新する
        private void StartWatcher()
        {
            // Cleared before the new watcher starts so entries from the previous run are not kept
            // alongside the new ones.
            this.resultCollection.Clear();

            DeviceWatcher deviceWatcher = DeviceInformation.CreateWatcher(this.selector, null, DeviceInformationKind.AssociationEndpoint);
            this.deviceWatcherHelper.StartWatcher(deviceWatcher);

            // [非同期メソッド(Non-Blocking)]
            // センサリストのDeviceInformationの情報を元にして
            // COMポート情報をレジストリから取得してセンサリストに設定する
            this.UpdateCOMPortInformation(100);
        }

        // センサリストの更新を停止する
        private void StopWatcher()
        {
            this.deviceWatcherHelper.StopWatcher();
        }

        // [非同期メソッド(Non-Blocking)]
        // センサリストのDeviceInformationの情報を元にして
        // COMポート情報をレジストリから取得してセンサリストに設定する
        private async void UpdateCOMPortInformation(int delayMSec)
        {
            // Rows that the watcher has not added within this delay get no port from this call.
            // Awaiting from the UI thread resumes on it, so the grid is touched on the right
            // thread; as an async void method, the caller continues at once and cannot catch its
            // exceptions.
            await Task.Delay(delayMSec);

            SensorList sensorList = new SensorList();
            Dictionary<string, string> comPortDictionary = sensorList.CreateSensorList();

            for (int row = 0; row < this.sensorListView.RowCount; row++)
            {
                var deviceInformationDisplay = (DeviceInformationDisplay)this.sensorListView.Rows[row].DataBoundItem;

                // Keys are written as the port and values are compared with Name, so the first
                // entry whose value equals the row's name is used. Example: {"COM5": "ABC_123"}
                // with a row named ABC_123 writes COM5. When nothing matches, kv is the default
                // pair and the cell is set to null.
                var kv = comPortDictionary.FirstOrDefault(c => c.Value == deviceInformationDisplay.Name);

                this.sensorListView.Rows[row].Cells[3].Value = kv.Key;
            }
        }

        // ペアリング時のコールバック
        private async void PairButton_Click(object sender, EventArgs e)
        {
            // Disabling the grid and both buttons keeps the selected row and its bound item fixed
            // while the pairing await is pending.
            this.sensorListView.Enabled = false;
            this.pairButton.Enabled = false;
            this.unpairButton.Enabled = false;

            // CurrentRow is non-null here because UpdatePairingButtons enables pairButton only
            // when a bound row is selected.
            DeviceInformationDisplay deviceInformationDisplay = (DeviceInformationDisplay)this.sensorListView.CurrentRow.DataBoundItem;

            this.pairingInformation.Text = deviceInformationDisplay.ModelName + " (" + deviceInformationDisplay.SerialNo + ") とのペアリングを開始..";

            DeviceInformationCustomPairing customPairing = deviceInformationDisplay.DeviceInformation.Pairing.Custom;
            // The handler is attached for this attempt only and detached after the result, so
            // handlers do not accumulate across attempts.
            customPairing.PairingRequested += this.CustomOnPairingRequested;

            // With ConfirmOnly, the request handler only has to accept; no PIN is exchanged.
            DevicePairingResult devicePairingResult = await customPairing.PairAsync(DevicePairingKinds.ConfirmOnly, DevicePairingProtectionLevel.Default);

            // The enum name is compared, so any status other than Paired, including AlreadyPaired,
            // takes the failure branch and is shown in errorMessage.
            if (devicePairingResult.Status.ToString() == "Paired")
            {
                // [非同期メソッド(Non-Blocking)]
                // COMポート情報をレジストリから取得してセンサリストに設定する
                this.UpdateCOMPortInformation(1000);

                this.pairingInformation.Text = deviceInformationDisplay.ModelName + " (" + deviceInformationDisplay.SerialNo + ") とのペアリングが完了しました";
                this.errorMessage.Text = "";
            }
            else
            {
                this.pairingInformation.Text = deviceInformationDisplay.ModelName + " (" + deviceInformationDisplay.SerialNo + ") とのペアリングに失敗しました";
                this.errorMessage.Text = $"Error: {devicePairingResult.Status}";
            }

            // The buttons are recomputed from the device's current pairing flags, not from the
            // returned status.
            this.UpdatePairingButtons();
            customPairing.PairingRequested -= this.CustomOnPairingRequested;
            this.sensorListView.Enabled = true;
        }

        // ペアリング時のコールバック
        // パスコードをユーザーに求める実装も可能
        private void CustomOnPairingRequested(DeviceInformationCustomPairing sender, DevicePairingRequestedEventArgs args)
        {
            // Accepting unconditionally is enough to complete a ConfirmOnly pairing.
            args.Accept();
        }

        // ペアリング解除時のコールバック
        private async void UnpairButton_Click(object sender, EventArgs e)
        {
            // pairButton is left as it is because unpairButton is enabled only for a paired
            // device, and for that device UpdatePairingButtons has already disabled pairButton.
            this.sensorListView.Enabled = false;
            this.unpairButton.Enabled = false;

            DeviceInformationDisplay deviceInformationDisplay = (DeviceInformationDisplay)this.sensorListView.CurrentRow.DataBoundItem;

            this.pairingInformation.Text = deviceInformationDisplay.ModelName + " (" + deviceInformationDisplay.SerialNo + ") とのペアリングを解除..";

            DeviceUnpairingResult deviceUnpairingResult = await deviceInformationDisplay.DeviceInformation.Pairing.UnpairAsync();

            // The same enum-name comparison applies: only Unpaired counts as success.
            if (deviceUnpairingResult.Status.ToString() == "Unpaired")
            {
                this.pairingInformation.Text = deviceInformationDisplay.ModelName + " (" + deviceInformationDisplay.SerialNo + ") とのペアリングを解除しました";
                this.errorMessage.Text = "";
            }
            else
            {
                this.pairingInformation.Text = deviceInformationDisplay.ModelName + " (" + deviceInformationDisplay.SerialNo + ") とのペアリングの解除に失敗しました";
                this.errorMessage.Text = $"Error: {deviceUnpairingResult.Status}";
            }

            // The port cell is cleared whether or not unpairing succeeded, unless the list was
            // rebuilt while awaiting and the row is gone.
            if (this.sensorListView.CurrentRow?.DataBoundItem == deviceInformationDisplay)
            {
                this.sensorListView.CurrentRow.Cells[3].Value = "";
            }

            this.UpdatePairingButtons();
            this.sensorListView.Enabled = true;
        }

        // センサリストで行が選択された時ののコールバック
        private void SensorListView_SelectionChanged(object sender, EventArgs e)
        {
            this.UpdatePairingButtons();
        }

        // ペアリングボタンを更新
        private void UpdatePairingButtons()
        {
            // 選択セルが変わるときに位置がずれる現象を回避
            DeviceInformationDisplay selectedDeviceInformationDisplay = (DeviceInformationDisplay)this.sensorListView.CurrentRow?.DataBoundItem;

            // Example: CanPair true and IsPaired false enables only pair; IsPaired true enables
            // only unpair, whatever CanPair is; CanPair and IsPaired both false, or no selection,
            // disables both.
            if (selectedDeviceInformationDisplay != null && selectedDeviceInformationDisplay.DeviceInformation.Pairing.CanPair && !selectedDeviceInformationDisplay.DeviceInformation.Pairing.IsPaired)
            {
                this.pairButton.Enabled = true;
            }
            else
            {
                this.pairButton.Enabled = false;
            }

            if (selectedDeviceInformationDisplay != null && selectedDeviceInformationDisplay.DeviceInformation.Pairing.IsPaired)
            {
                this.unpairButton.Enabled = true;
            }
            else
            {
                this.unpairButton.Enabled = false;
            }
        }

        // センサリスト更新ボタンの処理
        private void RefreshButton_Click(object sender, EventArgs e)
        {
            this.pairButton.Enabled = false;
            this.unpairButton.Enabled = false;
            this.pairingInformation.Text = "センサ一覧を更新中..";
            this.errorMessage.Text = "";

            // The current watcher is stopped first; StartWatcher then clears the list and hands a
            // new watcher to the helper.
            this.StopWatcher();
            this.StartWatcher();

            // 見かけ上更新が完了したっぽくしているだけ
            this.pairingInformation.Text = "センサ一覧の更新が完了しました";
        }
    }
}
