/*
 * Drives a scale device from the UI. Commands read one weight, or start and stop continuous
 * polling, and copy the last valid weight to the clipboard. Device events can arrive off the UI
 * thread, so they are posted to the dispatcher, which either updates LastResult or looks the
 * device up again after a faulted poll. GetDevice caches the device and replaces it when forced.
 * The ActiveDevice setter moves the event handlers so that only the current device reports here.
 */
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using MsBox.Avalonia;
using MsBox.Avalonia.Enums;
using System.Threading.Tasks;

namespace DYMOScale.ViewModels;

public partial class MainViewModel : ViewModelBase
{
    private ScaleDevice? _device;
    private ScaleResult? _lastResult;
    private bool _continuous;

    internal TopLevel? TopLvl { get; set; }

    public ScaleResult? LastResult
    {
        get => _lastResult;
        set
        {
            _lastResult = value;
            OnPropertyChanged();
        }
    }

    public bool IsCountinuous
    {
        get => _continuous;
        set
        {
            if(_continuous == value) return;
            _continuous = value;
            OnPropertyChanged();
        }
    }

    public ScaleDevice? ActiveDevice
    {
        get => _device;
        set
        {
            // Assigning the same device does nothing and raises no change notification.
            if (_device == value) return;

            // The old device's handlers are removed first so its later events no longer reach this
            // view model.
            if(_device is not null)
            {
                _device.ResultUpdated -= OnResultUpdated;
                _device.PollFinished -= OnPollFinished;
            }

            _device = value;

            if(_device is not null)
            {
                _device.ResultUpdated += OnResultUpdated;
                _device.PollFinished += OnPollFinished;
            }

            OnPropertyChanged();
        }
    }

    [RelayCommand]
    public async Task StartReading()
    {
        try
        {
            var device = GetDevice() ?? throw new InvalidOperationException("Unable to find any DYMO scale device.");

            // In continuous mode no result is returned here; results arrive later through
            // ResultUpdated.
            if (IsCountinuous)
            {
                device.Start();
            }
            else
            {
                LastResult = device.GetResult() ?? throw new InvalidOperationException("Failed to read weight from the device.");
            }
        }
        catch (InvalidOperationException ex)
        {
            await MessageBoxManager
                .GetMessageBoxStandard("DYMO Scale", ex.Message, ButtonEnum.Ok, Icon.None, windowStartupLocation: WindowStartupLocation.CenterScreen)
                .ShowAsync();

            // A forced lookup after a failure replaces the cached device, possibly with null, so
            // the next command does not reuse it.
            GetDevice(true);
        }
        catch (Exception)
        {
            // Any other exception shows a generic message and also forces the device lookup.
            await MessageBoxManager
                .GetMessageBoxStandard("DYMO Scale", "Error communicating with the device.", ButtonEnum.Ok, Icon.None, windowStartupLocation: WindowStartupLocation.CenterScreen)
                .ShowAsync();

            GetDevice(true);
        }
    }

    [RelayCommand]
    public void StopReading()
    {
        var device = GetDevice();
        // With no device found there is nothing to stop, though GetDevice may have searched for
        // one.
        device?.Stop();
    }

    [RelayCommand]
    public async Task CopyValue()
    {
        var cp = TopLvl?.Clipboard;
        if (cp is not null)
        {
            // Only a valid result is copied; otherwise the clipboard is left unchanged.
            if (LastResult?.IsValidData == true)
            {
                await cp.SetTextAsync(LastResult.WeightString);
            }
        }
    }

    private void OnResultUpdated(ScaleResult result)
    {
        // The update is posted to the UI thread because device events may come from another
        // thread.
        Dispatcher.UIThread.Post(() =>
        {
            LastResult = result;
        });
    }

    private void OnPollFinished(PollResult pollResult)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // Only a faulted poll replaces the device; other poll results keep it.
            if (pollResult == PollResult.Faulted) GetDevice(true);
        });
    }

    private ScaleDevice? GetDevice(bool force = false)
    {
        // A lookup runs only when no device is cached or force is set, and the assignment rewires
        // the events.
        if (ActiveDevice is null || force)
        {
            ActiveDevice = ScaleDevice.GetDevice();
        }

        return ActiveDevice;
    }
}
