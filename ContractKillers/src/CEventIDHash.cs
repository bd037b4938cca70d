/// <summary>
/// Commands of the bounty result screen's buttons. The close and share commands of targetting and
/// revenge results are the ones CSwerveGame handles by number.
/// </summary>
public static class CEventIDHash
{
    public const uint EVENT_CLOSE_TARGETTING_RESULT = 1853706759u;  // GlobalEventIds.EventId_GServeSendMessageTargetted
    public const uint EVENT_CLOSE_REVENGE_RESULT = 1853706760u;     // GlobalEventIds.EventId_GServeSendMessageAvenged
    public const uint EVENT_ON_SEND_TARGETTING = 1853706757u;       // GlobalEventIds.EventId_GServeFacebookPostMessageTargetted
    public const uint EVENT_ON_SEND_REVENGE = 1853706758u;          // GlobalEventIds.EventId_GServeFacebookPostMessageAvenged
    public const uint EVENT_CLOSE_RESULT_MISSION_SCREEN = 3708819864u;
    public const uint EVENT_EXIT_TO_BEFORE_HUNT_SCREEN = 555763780u;     // GlobalEventIds.EventId_WidgetBack: CSwerveGame tunnels it once a targetting or revenge result is sent
}
