/// <summary> Interface for IGPSMissionInformant selection listener </summary>

#region IGPSMissionInformantListener

//-----------------------------------------------------------------
public interface IGPSMissionInformantListener
{
    /// <summary>
    /// Implementers receive a CGPSMissionInformant here; the interface has no body, so handling a
    /// null pInformant is left to each implementation.
    /// </summary>
    void OnGpsMissionInformantSelected(CGPSMissionInformant pInformant);
};
//-----------------------------------------------------------------

#endregion
