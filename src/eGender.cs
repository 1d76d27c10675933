/// <summary>
/// Two gender values, where Male is the zero default.
/// </summary>
public enum eGender
{
	Male,
	Female
}
