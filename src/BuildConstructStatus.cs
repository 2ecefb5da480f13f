/// <summary>
/// Construction states numbered implicitly 0, 1, 2, so reordering members changes their numbers.
/// </summary>
public enum BuildConstructStatus
{
	Produce, Finish, Finish_Next
}
