namespace com.zenmetor.shared
{
    /// <summary>
    /// Reads an acceleration event. param2:param1 form one 64-bit reading of three signed 21-bit
    /// fields in 16.16 fixed point: x in bits 0-20, y in 21-41, z in 42-62 (the layout AppNode
    /// unpacks for EVENT_ACCEL).
    /// </summary>
    public static class AccelerometerUtil
    {
        public static float ACCELERATION_GET_X(uint param1, uint param2)
        {
            ulong reading = ((ulong)param2 << 32) | param1;
            return ((int)(reading << 11) >> 11) / 65536f;
        }

        public static float ACCELERATION_GET_Y(uint param1, uint param2)
        {
            ulong reading = ((ulong)param2 << 32) | param1;
            return ((int)(reading >> 10) >> 11) / 65536f;
        }
    }
}
