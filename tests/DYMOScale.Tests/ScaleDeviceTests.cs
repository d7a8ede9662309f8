/*
 * Checks ScaleDevice against the device file alone: which attached devices it accepts, how it
 * names them, what a silent scale yields, and how its polling loop reports its end through
 * PollFinished.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DYMOScale.Tests;

public class ScaleDeviceTests
{
    [Fact]
    public void GetDeviceFindsOnlyAListedScale()
    {
        TestScale.Attach("03 04 02 00 F4 01");
        Assert.NotNull(ScaleDevice.GetDevice());

        // Product 0x8001 is not a PID value; such a device must not be found.
        TestScale.Attach("03 04 02 00 F4 01", product: "8001");
        Assert.Null(ScaleDevice.GetDevice());

        Environment.SetEnvironmentVariable("HIDAPI_DEVICE", null);
        Assert.Null(ScaleDevice.GetDevice());
    }

    [Fact]
    public void DeviceNameDoesNotRepeatTheManufacturer()
    {
        TestScale.Attach("03 04 02 00 F4 01", manufacturer: "Dymo", name: "DYMO M10");

        Assert.Equal("DYMO M10", ScaleDevice.GetDevice().DeviceName);
    }

    [Fact]
    public void GetResultIsNullWhenNoReportComes()
    {
        TestScale.Attach(null);

        Assert.Null(ScaleDevice.GetDevice().GetResult());
    }

    [Fact]
    public async Task PollLoopEndsCancelledOnStopAndFaultedWhenTheScaleGoes()
    {
        TestScale.Attach("03 04 02 00 F4 01");
        var device = ScaleDevice.GetDevice();
        var finished = new TaskCompletionSource<PollResult>();
        device.PollFinished += p => finished.TrySetResult(p);

        device.Start();
        Assert.True(SpinWait.SpinUntil(() => device.IsWorking, 5000));
        device.Stop();
        Assert.Equal(PollResult.Cancelled, await finished.Task);

        // The first source is already completed; the handler reads this variable, so reassigning
        // it sends the next PollFinished here.
        finished = new TaskCompletionSource<PollResult>();
        device.Start();
        Assert.True(SpinWait.SpinUntil(() => device.IsWorking, 5000));
        // Deleting the file makes the next read throw, as an unplugged scale would, and that must
        // end the loop as Faulted.
        File.Delete(TestScale.Path);
        Assert.Equal(PollResult.Faulted, await finished.Task.WaitAsync(TimeSpan.FromSeconds(5), TestContext.Current.CancellationToken));
        Assert.False(device.IsWorking);
    }
}
