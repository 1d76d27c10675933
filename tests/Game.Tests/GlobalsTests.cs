using Xunit;

public class GlobalsTests
{
	[Fact]
	public void ParseEnumFallsBackToTheFirstMember()
	{
		Assert.Equal(eElements.Wyrm, Globals.ParseEnum<eElements>("wyrm"));
		Assert.Equal(eElements.Neutral, Globals.ParseEnum<eElements>("NoSuchElement"));
	}
}
