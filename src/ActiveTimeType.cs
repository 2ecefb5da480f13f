/// <summary>
/// Time span is either Forever (1) or Limit (2); 0 names no member.
/// </summary>
public enum ActiveTimeType
{
    Forever = 1,

    Limit = 2
}
