// Stand-in for the HidApi.Net package's open device: each read returns the report that the device
// file holds at that moment, so editing the file's report line is putting weight on the scale.
using System;
using System.Threading;

namespace HidApi
{
    /// <summary>
    /// An open device.
    /// </summary>
    public class Device : IDisposable
    {
        /// <summary>
        /// How often the scale sends a report, in milliseconds.
        /// </summary>
        private const int ReportInterval = 200;

        private readonly string _path;

        internal Device(string path) => _path = path;

        /// <summary>
        /// Waits for the next report and returns at most maxLength bytes of it; with no report
        /// in the file, waits out the timeout and returns nothing. Throws once the file is gone.
        /// </summary>
        public ReadOnlySpan<byte> ReadTimeout(int maxLength, int milliseconds)
        {
            Thread.Sleep(Math.Min(ReportInterval, milliseconds));
            if (!DeviceInfo.ReadKeys(_path).TryGetValue("report", out var report))
            {
                Thread.Sleep(Math.Max(0, milliseconds - ReportInterval));
                return ReadOnlySpan<byte>.Empty;
            }

            byte[] bytes = Convert.FromHexString(report.Replace(" ", string.Empty));
            return bytes.AsSpan(0, Math.Min(maxLength, bytes.Length));
        }

        public void Dispose() { }
    }
}
