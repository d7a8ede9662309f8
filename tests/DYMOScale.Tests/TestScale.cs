using System;
using System.IO;
using Avalonia.Headless;
using Xunit;

// The tests share the HIDAPI_DEVICE variable, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: AvaloniaTestApplication(typeof(DYMOScale.App))]

namespace DYMOScale.Tests;

/// <summary>
/// Describes the scale attached through the stand-in HidApi, in the file that HIDAPI_DEVICE names.
/// </summary>
internal static class TestScale
{
    public static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dymoscale-tests.scale");

    /// <summary>
    /// Attaches a scale, or changes what it reports; a null report sends nothing. The file is
    /// replaced whole, so a read never sees it half written.
    /// </summary>
    public static void Attach(string? report, string product = "8003", string manufacturer = "DYMO", string name = "M10 Scale")
    {
        File.WriteAllText(Path + ".new", $"vendor=0922\nproduct={product}\nmanufacturer={manufacturer}\nname={name}\n" +
            (report is null ? string.Empty : $"report={report}\n"));
        File.Move(Path + ".new", Path, true);
        Environment.SetEnvironmentVariable("HIDAPI_DEVICE", Path);
    }
}
