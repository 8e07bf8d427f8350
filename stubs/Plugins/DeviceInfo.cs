// Stand-in for Plugin.DeviceInfo: the device id is this machine's id (/etc/machine-id), or its
// name where that file is missing.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceDetails Current { get; } = new DeviceDetails();
    }

    public class DeviceDetails
    {
        public DeviceDetails()
        {
            const string machineIdFile = "/etc/machine-id";
            string machineId = File.Exists(machineIdFile) ? File.ReadAllText(machineIdFile).Trim() : "";
            Id = machineId.Length > 0 ? machineId : Environment.MachineName;
        }

        public string Id { get; }
    }
}
