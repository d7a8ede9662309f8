// Stand-in for the HidApi.Net package, which the registry here does not serve, and for the USB scale
// this machine lacks: the one attached device is described by the text file that the environment
// variable HIDAPI_DEVICE names (see the README).
using System;
using System.Collections.Generic;
using System.IO;

namespace HidApi
{
    /// <summary>
    /// Lists the attached HID devices.
    /// </summary>
    public static class Hid
    {
        /// <summary>
        /// Devices with the given ids; an id of 0 matches any. Nothing is attached while
        /// HIDAPI_DEVICE is unset or names no file.
        /// </summary>
        public static IEnumerable<DeviceInfo> Enumerate(ushort vendorId = 0, ushort productId = 0)
        {
            var path = Environment.GetEnvironmentVariable("HIDAPI_DEVICE");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) { yield break; }

            var info = new DeviceInfo(path);
            if ((vendorId == 0 || vendorId == info.VendorId) && (productId == 0 || productId == info.ProductId))
            {
                yield return info;
            }
        }
    }
}
