/// <summary>
/// Two horizontal directions, where Right is the zero default.
/// </summary>
public enum eDirections
{
	Right,
	Left
}
