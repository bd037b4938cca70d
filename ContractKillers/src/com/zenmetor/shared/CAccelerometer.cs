namespace com.zenmetor.shared
{
    /// <summary>
    /// The device's accelerometer as the app holds it (CApp.m_pAccelerometer). This machine has
    /// none, so no acceleration event is ever sent; the game reads tilt only through those events.
    /// </summary>
    public class CAccelerometer
    {
        public CAccelerometer()
        {
        }
    }
}
