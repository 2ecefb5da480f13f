/// <summary>
/// Button actions numbered 1 to 6; 0, the default, names no member.
/// </summary>
public enum EnumBtnType
{
	Photo = 1, Album = 2, DefaultIcon = 3, Visit = 4, Friending = 5, PrivateChat = 6
}
