// Stand-in for the Windows Bluetooth device API (Windows.Devices.Enumeration), with only the
// types and members that the program calls. It simulates one Bluetooth radio for the process,
// with the devices of the tab-separated file named by the environment setting
// BLUETOOTH_DEVICES: a header line, then one device a line: Id, Name, IsPaired (True or False)
// and the pairing kinds that the device accepts, as DevicePairingKinds names. Unset, the radio
// has no devices. The file is read once; pairings made while the program runs are kept in
// memory.
namespace Windows.Devices.Enumeration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    public enum DeviceInformationKind
    {
        AssociationEndpoint = 5,
    }

    [Flags]
    public enum DevicePairingKinds
    {
        None = 0,
        ConfirmOnly = 1,
        ProvidePin = 4,
    }

    public enum DevicePairingProtectionLevel
    {
        Default = 0,
    }

    public enum DevicePairingResultStatus
    {
        Paired,
        NoSupportedPairingKind,
        RejectedByHandler,
    }

    public enum DeviceUnpairingResultStatus
    {
        Unpaired,
        AlreadyUnpaired,
    }

    // A snapshot, as on Windows: its pairing state changes only through Update.
    public class DeviceInformation
    {
        private readonly Dictionary<string, object> properties;

        internal DeviceInformation(string id, string name, bool isPaired, DeviceInformationKind kind)
        {
            this.Id = id;
            this.Name = name;
            this.Kind = kind;
            this.properties = BluetoothRadio.PairingProperties(isPaired);
            this.Pairing = new DeviceInformationPairing(this);
        }

        public string Id { get; }

        public string Name { get; }

        public DeviceInformationKind Kind { get; }

        public DeviceInformationPairing Pairing { get; }

        public IReadOnlyDictionary<string, object> Properties
        {
            get
            {
                return this.properties;
            }
        }

        // The selector is not parsed: every device of the radio is pairable or paired.
        public static DeviceWatcher CreateWatcher(string aqsFilter, IEnumerable<string> additionalProperties, DeviceInformationKind kind)
        {
            return new DeviceWatcher(kind);
        }

        public void Update(DeviceInformationUpdate updateInfo)
        {
            foreach (KeyValuePair<string, object> property in updateInfo.Properties)
            {
                this.properties[property.Key] = property.Value;
            }
        }
    }

    public class DeviceInformationUpdate
    {
        internal DeviceInformationUpdate(string id, IReadOnlyDictionary<string, object> properties)
        {
            this.Id = id;
            this.Properties = properties;
        }

        public string Id { get; }

        public IReadOnlyDictionary<string, object> Properties { get; }
    }

    public class DeviceWatcher
    {
        private readonly DeviceInformationKind kind;

        internal DeviceWatcher(DeviceInformationKind kind)
        {
            this.kind = kind;
        }

        public event Action<DeviceWatcher, DeviceInformation> Added;

        public event Action<DeviceWatcher, DeviceInformationUpdate> Updated;

        // The simulated radio loses no devices, so this is never raised.
        public event Action<DeviceWatcher, DeviceInformationUpdate> Removed
        {
            add
            {
            }

            remove
            {
            }
        }

        // Added is raised for each device on a worker thread, as on Windows.
        public void Start()
        {
            List<DeviceInformation> devices = BluetoothRadio.Watch(this, this.kind);
            Task.Run(() =>
            {
                foreach (DeviceInformation device in devices)
                {
                    this.Added?.Invoke(this, device);
                }
            });
        }

        public void Stop()
        {
            BluetoothRadio.Unwatch(this);
        }

        internal void RaiseUpdated(DeviceInformationUpdate update)
        {
            this.Updated?.Invoke(this, update);
        }
    }

    public class DeviceInformationPairing
    {
        private readonly DeviceInformation deviceInformation;

        internal DeviceInformationPairing(DeviceInformation deviceInformation)
        {
            this.deviceInformation = deviceInformation;
            this.Custom = new DeviceInformationCustomPairing(deviceInformation.Id);
        }

        public bool IsPaired
        {
            get
            {
                return (bool)this.deviceInformation.Properties[BluetoothRadio.IsPairedKey];
            }
        }

        public bool CanPair
        {
            get
            {
                return (bool)this.deviceInformation.Properties[BluetoothRadio.CanPairKey];
            }
        }

        public DeviceInformationCustomPairing Custom { get; }

        public Task<DeviceUnpairingResult> UnpairAsync()
        {
            // As on a real radio, unpairing takes a moment, so the call returns before it ends.
            return Task.Delay(500).ContinueWith(task => new DeviceUnpairingResult(BluetoothRadio.SetPaired(this.deviceInformation.Id, false) ? DeviceUnpairingResultStatus.Unpaired : DeviceUnpairingResultStatus.AlreadyUnpaired));
        }
    }

    public class DeviceInformationCustomPairing
    {
        private readonly string id;

        internal DeviceInformationCustomPairing(string id)
        {
            this.id = id;
        }

        public event Action<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> PairingRequested;

        // The device asks for the first kind that it accepts of those given, and is paired only
        // when the handler accepts.
        public Task<DevicePairingResult> PairAsync(DevicePairingKinds pairingKindsSupported, DevicePairingProtectionLevel minProtectionLevel)
        {
            return Task.Run(() =>
            {
                int kinds = (int)(BluetoothRadio.AcceptedKinds(this.id) & pairingKindsSupported);
                if (kinds == 0)
                {
                    return new DevicePairingResult(DevicePairingResultStatus.NoSupportedPairingKind);
                }

                DevicePairingRequestedEventArgs args = new DevicePairingRequestedEventArgs((DevicePairingKinds)(kinds & -kinds));
                this.PairingRequested?.Invoke(this, args);
                if (!args.IsAccepted)
                {
                    return new DevicePairingResult(DevicePairingResultStatus.RejectedByHandler);
                }

                BluetoothRadio.SetPaired(this.id, true);
                return new DevicePairingResult(DevicePairingResultStatus.Paired);
            });
        }
    }

    public class DevicePairingRequestedEventArgs
    {
        internal DevicePairingRequestedEventArgs(DevicePairingKinds pairingKind)
        {
            this.PairingKind = pairingKind;
        }

        public DevicePairingKinds PairingKind { get; }

        internal bool IsAccepted { get; private set; }

        public void Accept()
        {
            this.IsAccepted = true;
        }
    }

    public class DevicePairingResult
    {
        internal DevicePairingResult(DevicePairingResultStatus status)
        {
            this.Status = status;
        }

        public DevicePairingResultStatus Status { get; }
    }

    public class DeviceUnpairingResult
    {
        internal DeviceUnpairingResult(DeviceUnpairingResultStatus status)
        {
            this.Status = status;
        }

        public DeviceUnpairingResultStatus Status { get; }
    }

    // The one simulated radio of the process: its devices and its running watchers.
    internal static class BluetoothRadio
    {
        internal const string IsPairedKey = "System.Devices.Aep.IsPaired";

        internal const string CanPairKey = "System.Devices.Aep.CanPair";

        private static readonly object Sync = new object();

        private static readonly List<DeviceWatcher> RunningWatchers = new List<DeviceWatcher>();

        private static readonly List<string[]> Devices;

        private static readonly Dictionary<string, bool> Paired = new Dictionary<string, bool>();

        static BluetoothRadio()
        {
            string path = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES");
            Devices = string.IsNullOrEmpty(path) ? new List<string[]>() : File.ReadLines(path).Skip(1).Where(line => line.Length > 0).Select(line => line.Split('\t')).ToList();
            foreach (string[] device in Devices)
            {
                Paired[device[0]] = bool.Parse(device[2]);
            }
        }

        internal static Dictionary<string, object> PairingProperties(bool isPaired)
        {
            return new Dictionary<string, object> { { IsPairedKey, isPaired }, { CanPairKey, !isPaired } };
        }

        internal static List<DeviceInformation> Watch(DeviceWatcher watcher, DeviceInformationKind kind)
        {
            lock (Sync)
            {
                RunningWatchers.Add(watcher);
                return Devices.Select(device => new DeviceInformation(device[0], device[1], Paired[device[0]], kind)).ToList();
            }
        }

        internal static void Unwatch(DeviceWatcher watcher)
        {
            lock (Sync)
            {
                RunningWatchers.Remove(watcher);
            }
        }

        internal static DevicePairingKinds AcceptedKinds(string id)
        {
            return (DevicePairingKinds)Enum.Parse(typeof(DevicePairingKinds), Devices.First(device => device[0] == id)[3]);
        }

        // Returns false when the device was already in that state; else raises Updated on
        // every running watcher.
        internal static bool SetPaired(string id, bool isPaired)
        {
            List<DeviceWatcher> watchers;
            lock (Sync)
            {
                if (Paired[id] == isPaired)
                {
                    return false;
                }

                Paired[id] = isPaired;
                watchers = RunningWatchers.ToList();
            }

            foreach (DeviceWatcher watcher in watchers)
            {
                watcher.RaiseUpdated(new DeviceInformationUpdate(id, PairingProperties(isPaired)));
            }

            return true;
        }
    }
}
