/*
 * Drives the app as a user would: each test describes the scale with TestScale.Attach, opens
 * MainWindow, calls MainViewModel commands and checks what the view model exposes. Attaching again
 * mid-test changes what the scale reports, since each read rereads the file. WaitFor pumps the UI
 * thread's queue until a condition holds, so work queued by continuous reading can run before the
 * checks.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;
using DYMOScale.ViewModels;
using DYMOScale.Views;
using Xunit;

namespace DYMOScale.Tests;

/// <summary>
/// The program's jobs, through MainWindow and the MainViewModel it makes, as App opens it.
/// </summary>
public class JobTests
{
    private static (MainWindow, MainViewModel) OpenWindow()
    {
        var window = new MainWindow();
        window.Show();
        return (window, (MainViewModel)window.DataContext!);
    }

    /// <summary>
    /// Runs the UI thread's queued work until the condition holds, or fails after five seconds.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
        for (var until = DateTime.Now.AddSeconds(5); !condition() && DateTime.Now < until; Thread.Sleep(20))
        {
            Dispatcher.UIThread.RunJobs();
        }
        // Checked once more after the loop, so a timeout fails the test here rather than on a
        // stale value later.
        Assert.True(condition());
    }

    [AvaloniaFact]
    public async Task ReadWeightOnceShowsTheReportAndTheScale()
    {
        // Id 3, status 4 (Stable), unit 2 (Gram), scaling 0, weight E8 03 read low byte first as
        // 1000 g, shown as 1.000 kg.
        TestScale.Attach("03 04 02 00 E8 03");
        var (_, vm) = OpenWindow();

        await vm.StartReading();

        Assert.Equal("1.000", vm.LastResult!.WeightString);
        Assert.Equal("KG/G", vm.LastResult.UnitsString);
        Assert.Equal("DYMO M10 SCALE", vm.ActiveDevice!.DeviceName);
        Assert.False(vm.ActiveDevice.IsWorking);
    }

    [AvaloniaFact]
    public async Task ReadContinuouslyFollowsTheScaleUntilTheBoxIsUnticked()
    {
        TestScale.Attach("03 04 02 00 F4 01");
        var (window, vm) = OpenWindow();
        var box = window.GetVisualDescendants().OfType<CheckBox>().Single();
        box.IsChecked = true;

        await vm.StartReading();
        WaitFor(() => vm.ActiveDevice!.IsWorking && vm.LastResult?.WeightString == "500");
        // Weight 0x0177 is 375 ounces at scaling -1, so 37.5 oz, shown as 2 lb 5.5 oz.
        TestScale.Attach("03 04 0B FF 77 01");
        WaitFor(() => vm.LastResult?.WeightString == "2:5.5");

        box.IsChecked = false;
        Assert.False(vm.IsCountinuous);
        Assert.False(vm.ActiveDevice!.IsWorking);
    }

    [AvaloniaFact]
    public async Task CopyPutsOnlyAValidWeightOnTheClipboard()
    {
        // Status 6 is Overweight, which is not valid data, so copying must leave the cleared
        // clipboard empty.
        TestScale.Attach("03 06 02 00 00 00");
        var (window, vm) = OpenWindow();
        await window.Clipboard!.ClearAsync();

        await vm.StartReading();
        await vm.CopyValue();
        Assert.Null(await window.Clipboard.TryGetTextAsync());

        TestScale.Attach("03 04 02 00 F4 01");
        await vm.StartReading();
        await vm.CopyValue();
        Assert.Equal("500", await window.Clipboard.TryGetTextAsync());
    }

    [Fact]
    public void ASecondInstanceIsNotCreated()
    {
        using var first = new SingleInstanceMgr();
        using var second = new SingleInstanceMgr();

        Assert.True(first.Created);
        Assert.False(second.Created);
    }
}
