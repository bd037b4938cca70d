using System;

/// <summary> Utility structure for rectangle after alpha trim </summary>

#region Point2DPair

public struct Point2DPair
{
    /// <summary>
    /// Int16 limits each corner to the range -32768 to 32767; larger texture coordinates will not
    /// fit.
    /// </summary>
    public Int16 x0;
    public Int16 y0;
    /// <summary>
    /// x1 and y1 are the opposite corner from x0 and y0; nothing here enforces that x1 is at least
    /// x0.
    /// </summary>
    public Int16 x1;
    public Int16 y1;
};

#endregion
