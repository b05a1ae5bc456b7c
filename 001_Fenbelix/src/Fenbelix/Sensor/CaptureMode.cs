namespace Fenbelix.Sensor
{
    /// <summary>
    /// Selects how packets are captured: libPcap through SharpPcap, or Native.
    /// </summary>
    public enum CaptureMode
    {
        libPcap,
        Native        
    }
}
