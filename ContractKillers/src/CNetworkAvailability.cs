/*
 * Reports whether any network connection is available by calling
 * NetworkInterface.GetIsNetworkAvailable; construction and disposal do nothing.
 */
using System.Net.NetworkInformation;

public class CNetworkAvailability
{
    public CNetworkAvailability()
    {
        // empty
    }

    public void Dispose()
    {
        // empty
    }

    public bool IsAvailable()
    {
        if (NetworkInterface.GetIsNetworkAvailable())
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
