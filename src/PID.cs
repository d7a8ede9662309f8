namespace DYMOScale
{
    /// <summary>
    /// Product ids of the vendor's scales
    /// </summary>
    public enum PID
    {
        M10 = 0x8003,
        M25 = 0x8004,
        M5 = 0x8005,
        S100 = 0x8007,
        S250 = 0x8009,
        S400 = 0x800B,
    }

    /// <summary>
    /// The way a polling loop ended
    /// </summary>
    public enum PollResult
    {
        Cancelled,
        Faulted,
    }
}
