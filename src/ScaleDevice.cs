using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HidApi;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DYMOScale
{

    /// <summary>
    /// Contains the device for a DYMOScale
    /// </summary>
    public class ScaleDevice : ObservableObject, IDisposable
    {
        /// <summary>
        /// DeviceInfo only describes the device; every read opens its own connection from it.
        /// </summary>
        private readonly DeviceInfo _devInfo;
        private CancellationTokenSource _cancel;
        private Task _worker;
        private bool _working;
        private bool _disposed;



        /// <summary>
        /// Called when <see cref="ScaleResult"/> updated.
        /// <para>This will have the latest measurements</para>
        /// </summary>
        /// <param name="r">Latest measurements</param>
        public delegate void ResultUpdatedHandler(ScaleResult r);
        /// <summary>
        /// Event that will be triggered when a latest measurements has arrived
        /// </summary>
        public event ResultUpdatedHandler ResultUpdated;


        /// <summary>
        /// Called when the polling loop is finished.
        /// <para>This may be due to an error or cancellation.</para>
        /// </summary>
        /// <param name="p">The way of ending the poll loop</param>
        public delegate void PollFinishedHandler(PollResult p);
        /// <summary>
        /// Event that will be triggered when the polling loop is finished
        /// </summary>
        public event PollFinishedHandler PollFinished;


        /// <summary>
        /// Indicates whether the device is in the polling loop or not
        /// </summary>
        public bool IsWorking
        {
            get => _working;
            private set
            {
                // Skip raising PropertyChanged when the value is unchanged, so bindings are
                // notified only on real transitions.
                if (_working == value) { return; }
                _working = value;
                OnPropertyChanged(nameof(IsWorking));
            }
        }


        /// <summary>
        /// Human readable name of the device
        /// </summary>
        public string DeviceName
        {
            get
            {
                // When the product string already starts with the manufacturer, this avoids
                // repeating the manufacturer, e.g. "ACME" + "Acme Scale" gives "ACME SCALE", not
                // "ACME ACME SCALE".
                if (_devInfo.ProductString.StartsWith(_devInfo.ManufacturerString, StringComparison.InvariantCultureIgnoreCase))
                {
                    return _devInfo.ProductString.ToUpper();
                }
                else { return $"{_devInfo.ManufacturerString} {_devInfo.ProductString}".ToUpper(); }
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ScaleDevice"/> class
        /// </summary>
        /// <param name="di">Device info</param>
        public ScaleDevice(DeviceInfo di)
        {
            _devInfo = di ?? throw new ArgumentNullException(nameof(di));
        }



        /// <summary>
        /// This gets the first scale device connected to the system
        /// </summary>
        /// <returns>The first connected device found, NULL if none.</returns>
        public static ScaleDevice GetDevice()
        {
            try
            {
                // Vendor id 2338 with product id 0 lists every product of that vendor; only ids
                // found in the PID enum are kept.
                IEnumerable<DeviceInfo> devs = Hid.Enumerate(2338, 0).
                    Where(di => Enum.GetValues(typeof(PID)).Cast<int>().Contains(di.ProductId));
                // Throwing here routes "none found" through the catch, so every failure, including
                // HID enumeration errors, returns null.
                if (!devs.Any()) { throw new Exception("No devices found with given VID/PID"); }

                return new ScaleDevice(devs.First());
            }
            catch (Exception) { return null; }
        }



        /// <summary>
        /// Starts the polling loop, sets <see cref="IsWorking"/> to true
        /// </summary>
        public void Start()
        {
            // A loop already running is left alone; Stop then clears any finished worker before a
            // new token source is made.
            if (IsWorking) { return; }

            Stop();
            _cancel = new CancellationTokenSource();
            // The token is passed both as state, which PollLoop reads, and as the task's
            // cancellation token; LongRunning gives the blocking read loop its own thread.
            _worker = Task.Factory.StartNew(PollLoop, _cancel.Token, _cancel.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }



        /// <summary>
        /// Stop any polling loop if any
        /// </summary>
        public void Stop()
        {
            if (_worker is null) { return; }

            // Wait blocks until PollLoop exits, which may take up to one 500 ms read timeout after
            // cancellation.
            _cancel?.Cancel();
            _worker?.Wait();
            _worker = null;
        }



        /// <summary>
        /// Tries to get a single result from the connected device
        /// </summary>
        /// <returns>Scale result, null if unable to get</returns>
        public ScaleResult GetResult()
        {
            using var d = _devInfo.ConnectToDevice();
            // Reads up to 10 bytes, waiting at most 500 ms; only a 6-byte report is parsed, and
            // anything else, including a timeout, gives null.
            var b = d.ReadTimeout(10, 500);
            if (b.Length == 6)
            {
                return new ScaleResult(b.ToArray(), true);
            }
            else { return null; }
        }



        /// <summary>
        /// Runs on the worker thread, so ResultUpdated, PollFinished and IsWorking change
        /// notifications are all raised off the UI thread.
        /// </summary>
        private void PollLoop(object param)
        {
            IsWorking = true;
            PollResult r = PollResult.Cancelled;

            try
            {
                if (param is not CancellationToken ct) { throw new ArgumentException(nameof(param)); }

                using var d = _devInfo.ConnectToDevice();
                while (!ct.IsCancellationRequested)
                {
                    var b = d.ReadTimeout(10, 500);
                    // Reports of any other length are ignored and the loop reads again.
                    if (b.Length == 6)
                    {
                        ScaleResult lm = new(b.ToArray(), true);
                        ResultUpdated?.Invoke(lm);
                    }
                }
            }
            catch (OperationCanceledException) { return; }
            catch (Exception)
            {
                // Any read or connection error ends the loop as Faulted; a normal exit after
                // cancellation keeps Cancelled.
                r = PollResult.Faulted;
            }
            finally
            {
                // Runs for every exit path, including the early return after
                // OperationCanceledException.
                IsWorking = false;
                PollFinished?.Invoke(r);
            }
        }



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Stops any polling loop and releases its token source.
        /// </summary>
        protected virtual void Dispose(bool dispose)
        {
            // don't run
            if (_disposed) { return; }

            if (dispose)
            {
                Stop();
                _cancel?.Dispose();
            }
            _disposed = true;
        }
    }
}
