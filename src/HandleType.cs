/// <summary>
/// Two handling kinds with values 1 and 4; 0 names no member.
/// </summary>
public enum HandleType
{
	Add = 1, Delete = 4
}
