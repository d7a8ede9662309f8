// Stand-in for the HidApi.Net package's device description: read from the device file that
// HIDAPI_DEVICE names, lines of key=value.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace HidApi
{
    /// <summary>
    /// Describes an attached device; connecting opens it for reading.
    /// </summary>
    public class DeviceInfo
    {
        private readonly string _path;

        internal DeviceInfo(string path)
        {
            _path = path;
            var keys = ReadKeys(path);
            VendorId = ushort.Parse(keys.GetValueOrDefault("vendor", "0"), NumberStyles.HexNumber);
            ProductId = ushort.Parse(keys.GetValueOrDefault("product", "0"), NumberStyles.HexNumber);
            ManufacturerString = keys.GetValueOrDefault("manufacturer", string.Empty);
            ProductString = keys.GetValueOrDefault("name", string.Empty);
        }

        internal ushort VendorId { get; }
        public ushort ProductId { get; }
        public string ManufacturerString { get; }
        public string ProductString { get; }

        /// <summary>
        /// Throws, as for an unplugged device, once the device file is gone.
        /// </summary>
        public Device ConnectToDevice() =>
            File.Exists(_path) ? new Device(_path) : throw new IOException("The device is not connected.");

        /// <summary>
        /// The file's key=value lines, read afresh on every call.
        /// </summary>
        internal static Dictionary<string, string> ReadKeys(string path) =>
            File.ReadAllLines(path)
                .Select(line => line.Split('=', 2))
                .Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
    }
}
