/*
 * Wraps one DeviceInformation for grid binding: most properties read straight through to it, while
 * ModelName, SerialNo and PairingStatus are derived from its name and pairing flags at
 * construction and on each Update. Update applies a DeviceInformationUpdate to the wrapped object
 * first, recomputes the derived values, and then raises PropertyChanged for each exposed member so
 * bound rows redraw.
 */
namespace BluetoothPairing
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using Windows.Devices.Enumeration;

    // DeviceInformation のラッパクラス
    internal class DeviceInformationDisplay : INotifyPropertyChanged
    {
        /// <summary>
        /// The derived fields are computed here so a new row already shows model, serial and status
        /// before any Update arrives.
        /// </summary>
        public DeviceInformationDisplay(DeviceInformation deviceInformationIn)
        {
            this.DeviceInformation = deviceInformationIn;
            this.ExtractSensorInformation();
            this.UpdatePairingStatus();
        }

        public DeviceInformationKind Kind
        {
            get
            {
                return this.DeviceInformation.Kind;
            }
        }

        public string Id
        {
            get
            {
                return this.DeviceInformation.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.DeviceInformation.Name;
            }
        }

        public string ModelName { get; private set; }

        public string SerialNo { get; private set; }

        public bool CanPair
        {
            get
            {
                return this.DeviceInformation.Pairing.CanPair;
            }
        }

        public bool IsPaired
        {
            get
            {
                return this.DeviceInformation.Pairing.IsPaired;
            }
        }

        /// <summary>
        /// Shown in the grid's third column; set only by UpdatePairingStatus.
        /// </summary>
        public string PairingStatus { get; private set; }

        public IReadOnlyDictionary<string, object> Properties
        {
            get
            {
                return this.DeviceInformation.Properties;
            }
        }

        public DeviceInformation DeviceInformation { get; private set; }

        public void Update(DeviceInformationUpdate deviceInformationUpdate)
        {
            // This must run first because the derived values read Name, CanPair and IsPaired from
            // the updated object.
            this.DeviceInformation.Update(deviceInformationUpdate);
            this.ExtractSensorInformation();
            this.UpdatePairingStatus();
            this.OnPropertyChanged(nameof(this.Kind));
            this.OnPropertyChanged(nameof(this.Id));
            this.OnPropertyChanged(nameof(this.Name));
            this.OnPropertyChanged(nameof(this.ModelName));
            this.OnPropertyChanged(nameof(this.SerialNo));
            this.OnPropertyChanged(nameof(this.DeviceInformation));
            this.OnPropertyChanged(nameof(this.CanPair));
            this.OnPropertyChanged(nameof(this.IsPaired));
            this.OnPropertyChanged(nameof(this.PairingStatus));
            this.OnPropertyChanged(nameof(this.GetPropertyForDisplay));
        }

        public string GetPropertyForDisplay(string key)
        {
            // The dictionary indexer throws KeyNotFoundException for a missing key; a present key
            // whose value is null yields null.
            return this.Properties[key]?.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void ExtractSensorInformation()
        {
            // An underscore takes precedence over a hyphen, and only the first one splits:
            // "AB-1_23" gives "AB-1" and "23", "AB-123" gives "AB" and "123", and "A_B_C" gives
            // "A" and "B_C".
            int index = this.Name.IndexOf('_');
            if (index < 0)
            {
                index = this.Name.IndexOf('-');
            }

            // With no separator in the name, both fields are left empty instead of the whole name
            // going into one of them.
            if (index < 0)
            {
                this.ModelName = "";
                this.SerialNo = "";
                return;
            }

            this.ModelName = this.Name.Substring(0, index);
            this.SerialNo = this.Name.Substring(index + 1);
        }

        private void UpdatePairingStatus()
        {
            // Only a paired device that no longer reports CanPair shows "接続済み"; every other
            // combination, including paired and still pairable, shows the ready text.
            if (!this.CanPair && this.IsPaired)
            {
                this.PairingStatus = "接続済み";
            }
            else
            {
                this.PairingStatus = "接続準備完了";
            }
        }
    }
}
