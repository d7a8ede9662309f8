/*
 * Feeds raw six-byte reports straight to ScaleResult and checks the text, validity and value flags
 * a display would show, plus the check on report length.
 */
using System;
using Xunit;

namespace DYMOScale.Tests;

public class ScaleResultTests
{
    /// <summary>
    /// Bytes follow SCALE_STATUS_REPORT: id, status, unit, scaling, weight low byte first; for
    /// example 0C FE E1 00 is pounds at scaling -2 with 225, so 2.25 lb, shown as 2:4.
    /// </summary>
    [Theory]
    [InlineData("03 04 02 00 F4 01", "500", true, true)]       // grams under 1000
    [InlineData("03 04 02 00 DC 05", "1.500", true, true)]     // from 1000 g, in kg
    [InlineData("03 04 0B FF 7D 00", "12.5", true, true)]      // ounces under 16
    [InlineData("03 03 0B FF 77 01", "2:5.5", true, true)]     // from 16 oz, lb:oz, in motion
    [InlineData("03 04 0C FE E1 00", "2:4", true, true)]       // pounds, the fraction in oz
    [InlineData("03 05 02 00 0A 00", "-10", true, true)]       // under zero
    [InlineData("03 02 0B FF 00 00", "0.0", true, false)]      // zero
    [InlineData("03 01 02 00 00 00", "E!", false, false)]
    [InlineData("03 06 02 00 00 00", "O!", false, false)]
    [InlineData("03 07 02 00 00 00", "C!", false, false)]
    [InlineData("03 08 02 00 00 00", "Z!", false, false)]
    public void ReportsReadAsTheDisplayShowsThem(string report, string weight, bool valid, bool hasValue)
    {
        var result = new ScaleResult(Convert.FromHexString(report.Replace(" ", "")), true);

        Assert.Equal(weight, result.WeightString);
        Assert.Equal(valid, result.IsValidData);
        Assert.Equal(hasValue, result.HasValue);
    }

    [Fact]
    public void AReportOfAnotherLengthThrows()
    {
        // Seven bytes, one more than the report struct holds, must be rejected.
        Assert.Throws<ArgumentException>(() => new ScaleResult(new byte[] { 3, 4, 2, 0, 0xF4, 1, 0 }));
    }
}
