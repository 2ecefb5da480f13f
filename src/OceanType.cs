/// <summary>
/// None is 0, the default for any unset OceanType field.
/// </summary>
public enum OceanType
{
    None = 0,
    Pacific = 1,
    Atlantic = 2,
    Indian = 3,
    Arctic = 4
}
