namespace Fenbelix.Sensor
{
    /// <summary>
    /// Selects how packets are captured: LibPcap through SharpPcap, or Native.
    /// </summary>
    public enum CaptureMode
    {
        LibPcap,
        Native        
    }
}
