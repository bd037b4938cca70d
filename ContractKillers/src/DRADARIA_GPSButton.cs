/*
 * Declares an empty Window subclass that calls the base constructor with false.
 */
using com.zenmetor.shared;

public class DRADARIA_GPSButton : Window
{
    public DRADARIA_GPSButton()
        : base(false)
    {
    }
}
