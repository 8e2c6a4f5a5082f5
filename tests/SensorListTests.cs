/*
 * Checks that SensorList.CreateSensorList pairs COM port names with device names, using WMI rows
 * from the wmi test folder and a Bluetooth name written to a throwaway Mono registry.
 */
namespace BluetoothPairing.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Microsoft.Win32;
    using Xunit;

    public class SensorListTests
    {
        [Fact]
        public void NamesKnownPortsAndLeavesOutTheRest()
        {
            // A fresh random folder as Mono's registry root means the key written below exists
            // only for this test, and deleting it afterwards leaves nothing behind.
            string registry = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
            Environment.SetEnvironmentVariable("WMI_DATA", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\Devices\00078066a1b2"))
            {
                // The name is stored as NUL-padded bytes, while the expected COM5 name has no
                // NULs.
                key.SetValue("Name", Encoding.ASCII.GetBytes("TSND151-AP09123456\0\0"));
            }

            Dictionary<string, string> ports = new SensorList().CreateSensorList();
            Directory.Delete(registry, true);

            // COM10 is of another device class, LPT1 has no COM number, COM11's address has no
            // name in the registry, and the second COM5 row comes after the first.
            var expected = new Dictionary<string, string>
            {
                { "COM5", "TSND151-AP09123456" },
                { "COM7", "TSND151-AP09001234 (USB)" },
                { "COM8", "TSND121-AP08991234 (USB)" },
                { "COM9", "AMWS020 (USB)" },
            };
            // Ordering both sides by key compares contents, whatever order the dictionaries
            // enumerate in.
            Assert.Equal(expected.OrderBy(p => p.Key), ports.OrderBy(p => p.Key));
        }
    }
}
