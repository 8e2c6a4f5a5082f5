/*
 * Builds a map from COM port names to sensor labels by querying Windows Plug and Play devices
 * through WMI. Each device of the port class that has a COM number in its display name is sorted
 * into one of three cases by the shape of its device ID or name. Bluetooth ports get their names
 * from the registry, while the two USB cases build a fixed label. Any device whose lookup throws
 * or yields an empty name is skipped without affecting the others.
 */
namespace BluetoothPairing
{
    using System;
    using System.Collections.Generic;
    using System.Management;
    using System.Text;
    using System.Text.RegularExpressions;

    using Microsoft.Win32;

    /// <summary>
    /// センサーリスト
    /// </summary>
    class SensorList
    {
        /// <summary>
        /// センサー一覧の作成
        /// </summary>
        /// <returns>COMポート名とセンサー名のペア セ<code> key：COMポート名 value：センサー名 を返す</code></returns>
        public Dictionary<string, string> CreateSensorList()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");

            // ポートクラスのGUID
            string portClassGuid = "{4d36e978-e325-11ce-bfc1-08002be10318}";

            Dictionary<string, string> sensorListBuilder = new Dictionary<string, string>();

            foreach (ManagementObject device in searcher.Get())
            {
                try
                {
                    string classGuid = device["ClassGuid"] as string;

                    if (classGuid == null)
                    {
                        continue;
                    }

                    // The comparison is case-sensitive, so a class GUID reported in upper case
                    // would not match and the device is skipped.
                    if (!string.Equals(classGuid, portClassGuid, StringComparison.InvariantCulture))
                    {
                        continue;
                    }

                    string deviceName = device["Name"] as string;

                    // A null device name makes the regex match throw; the catch below then skips
                    // the device.
                    string comPortNumber = this.SearchCOMPortNumber(deviceName);

                    if (string.IsNullOrEmpty(comPortNumber))
                    {
                        continue;
                    }

                    string deviceId = device["deviceID"] as string;

                    if (deviceId == null)
                    {
                        continue;
                    }

                    // The six-token test below relies on this ampersand split. The Bluetooth case
                    // passes the last token on, and the USB cases pass the first or second.
                    string[] deviceIdTokens = deviceId.Split('&');

                    // 探索された機器がBluetooth機器だった場合のセンサー名
                    string sensorName = "";

                    // Only IDs with exactly five ampersands reach the registry lookup. Other IDs
                    // fall through to the name-prefix check and then the bus-name check, in that
                    // order.
                    if (deviceIdTokens.Length == 6)
                    {
                        // Bluetoothからのアクセスだった場合

                        // Bluetoothポートのセンサー名探索
                        sensorName = this.SearchBluetoothDeviceName(deviceIdTokens[5]);
                    }
                    else if (deviceName.Length >= 11 && deviceName.Substring(0, 11) == "TSND121_151")
                    {
                        // TSNDからのアクセスだった場合

                        // USBポートからのTSNDのセンサー名探索
                        sensorName = this.SearchTSND151USBDeviceName(deviceIdTokens[1]);
                    }
                    else if (deviceId.Split('\\')[0] == "FTDIBUS")
                    {
                        // ポートの指定がない場合は, AMWシリーズと仮定

                        // USBポートからのAMWシリーズのセンサー名探索
                        sensorName = this.SearchAMWS020USBDeviceName(deviceIdTokens[0]);
                    }

                    // An unmatched device keeps the empty default and is left out of the result.
                    if (string.IsNullOrEmpty(sensorName))
                    {
                        continue;
                    }

                    // Add throws on a repeated port name, and the catch swallows it, so the first
                    // device seen for a COM port wins.
                    sensorListBuilder.Add(comPortNumber, sensorName);
                }
                catch
                {
                }
            }

            // May be empty but is never null.
            return sensorListBuilder;
        }

        /// <summary>
        /// COM**抽出
        /// </summary>
        /// <param name="comPortDeviceName">検出デバイス名</param>
        /// <returns>COMポート番号</returns>
        private string SearchCOMPortNumber(string comPortDeviceName)
        {
            // The first match wins: "Serial link (COM12)" yields "COM12", and a name with no "COM"
            // plus digits yields the empty string.
            Regex regex = new Regex(@"(COM\d+)");
            Match match = regex.Match(comPortDeviceName);
            string comPortNumber = string.Empty;

            if (match.Success)
            {
                comPortNumber = match.Groups[1].ToString();
            }

            return comPortNumber;
        }

        /// <summary>
        /// Bluetooth機器名探索
        /// </summary>
        /// <param name="token">コンマ区切りのデバイスID</param>
        /// <returns>センサー名</returns>
        private string SearchBluetoothDeviceName(string token)
        {
            // For a token "001122334455_C00000000", the text before the underscore,
            // "001122334455", is read as hex. Text that is not hex throws, and that device is
            // skipped.
            string bluetoothAddress = token.Split('_')[0];

            // BluetoothアドレスがNULLの場合
            if (Convert.ToUInt64(bluetoothAddress, 16) <= 0)
            {
                return "";
            }

            return this.SearchBluetoothDeviceNameFromRegistry(bluetoothAddress);
        }

        /// <summary>
        /// Bluetooth機器名取得
        /// </summary>
        /// <param name="bluetoothAddress">Bluetoothアドレス</param>
        /// <returns>デバイス名</returns>
        private string SearchBluetoothDeviceNameFromRegistry(string bluetoothAddress)
        {
            string deviceName = "";

            // レジストリ探索に抜くBluetoothアドレス
            string regkey = @"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices" + @"\" + bluetoothAddress;

            // OpenSubKey returns null when no key exists for this address, giving an empty name.
            using (RegistryKey myRegkey = Registry.LocalMachine.OpenSubKey(regkey))
            {
                if (myRegkey == null)
                {
                    return deviceName;
                }

                // バイナリ配列からストリング変換
                if (myRegkey.GetValue("Name") is byte[] arrbyteDeviceName)
                {
                    // Only a binary Name value is decoded; a value of any other type leaves the
                    // name empty.
                    deviceName = Encoding.ASCII.GetString(arrbyteDeviceName);
                }
            }

            // Trims the trailing null bytes stored after the name so they do not appear in the
            // label.
            return deviceName.TrimEnd('\0');
        }

        /// <summary>
        /// USB 接続 TSND151機器名探索
        /// </summary>
        /// <param name="token">コンマ区切りのデバイスID</param>
        /// <returns>センサー名</returns>
        private string SearchTSND151USBDeviceName(string token)
        {
            // For "X\AB0951", subtokens[1] is "AB0951" and its characters 2–5 are "0951". Since
            // 951 ≥ 900, that gives the 151 label. A part shorter than six characters or not
            // numeric throws, and the device is skipped.
            string[] subtokens = token.Split('\\');

            // 機種名判定のためにMicroSIDE Nameのフォーマットで
            if (int.Parse(subtokens[1].Substring(2, 4)) >= 900)
            {
                return "TSND151-" + subtokens[1] + " (USB)";
            }

            return "TSND121-" + subtokens[1] + " (USB)";
        }

        /// <summary>
        /// USB探索 AMWS020機器名規定
        /// </summary>
        /// <param name="token">コンマ区切りのデバイスID</param>
        /// <returns>センサー名</returns>
        private string SearchAMWS020USBDeviceName(string token)
        {
            return "AMWS020 (USB)";
        }
    }
}
