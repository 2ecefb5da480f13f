/// <summary>
/// Two-state on/off flag; no member is 0, so default values are unnamed.
/// </summary>
public enum ActiveStatus
{
    On = 1,
    Off = 2
}
