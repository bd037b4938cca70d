/*
 * Holds a push notification's alert message and button text and turns them into a
 * CObjectMapObject. Each text can be set through the constructors or the setters, and empty texts
 * are left out of the map.
 */
using com.zenmetor.shared;

public class CNGSPushNotificationDetails
{
    private CStrWChar m_buttonText;

    private CStrWChar m_alertMessage;

    public CNGSPushNotificationDetails(ref CStrWChar alertMessage, ref CStrWChar buttonText)
    {
        m_alertMessage = alertMessage;
        m_buttonText = buttonText;
    }

    public CNGSPushNotificationDetails(string alertMessage = "", string buttonText = "")
    {
        m_alertMessage = alertMessage;
        m_buttonText = buttonText;
    }

    public CNGSPushNotificationDetails(ref CStrWChar alertMessage)
    {
        m_alertMessage = alertMessage;
        m_buttonText = "";
    }

    public CNGSPushNotificationDetails()
    {
        m_alertMessage = "";
        m_buttonText = "";
    }

    public virtual void Dispose()
    {
    }

    public void SetButtonText(ref CStrWChar buttonText)
    {
        m_buttonText = buttonText;
    }

    public void SetAlertMessage(ref CStrWChar alertMessage)
    {
        m_alertMessage = alertMessage;
    }

    /// <summary>
    /// Adds the "buttonText" and "alertText" entries only for texts that are not empty, so a
    /// default-constructed instance yields an empty map.
    /// </summary>
    public CObjectMapObject GetObjectMapRepresentation()
    {
        CObjectMapObject pObjectMap = new CObjectMapObject();

        if (m_buttonText.GetLength() > 0)
        {
            pObjectMap.addEntry("buttonText", new CObjectMapString(m_buttonText));
        }

        if (m_alertMessage.GetLength() > 0)
        {
            pObjectMap.addEntry("alertText", new CObjectMapString(m_alertMessage));
        }

        return pObjectMap;
    }
}
