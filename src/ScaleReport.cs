using System.Runtime.InteropServices;

namespace DYMOScale
{
    /// <summary>
    /// Status of a measurement, as the HID point-of-sale scale usages number it
    /// </summary>
    public enum MeasureStatus : byte
    {
        Error = 1,
        ZeroStable,
        InMotion,
        Stable,
        Negative,
        Overweight,
        NeedCalibration,
        NeedReZero,
    }

    /// <summary>
    /// Unit of a measurement, as the HID point-of-sale scale usages number it
    /// </summary>
    public enum MeasureUnit : byte
    {
        Milligram = 1,
        Gram,
        Kilogram,
        Carats,
        Taels,
        Grains,
        Pennyweights,
        MetricTon,
        AvoirTon,
        TroyOunce,
        Ounce,
        Pound,
    }

    /// <summary>
    /// The 6-byte input report of the scale
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SCALE_STATUS_REPORT
    {
        public byte ReportId;
        public MeasureStatus Status;
        public MeasureUnit Units;
        /// <summary>
        /// Power of ten applied to <see cref="Weight"/>
        /// </summary>
        public sbyte Scaling;
        public ushort Weight;
    }
}
