/// <summary>
/// Haptic feedback kinds played by VibroWrapper.
/// </summary>
public enum VibroTypes
{
    Selection,
    Success,
    Warning,
    Failure,
    LightImpact,
    MediumImpact,
    HeavyImpact
}
