/// <summary>
/// Tags go to the same store as ZenrilorAnalytics.
/// </summary>
public static class ParsisAnalytics
{
	public static void AddTag(string name, int amount)
	{
		ZenrilorAnalytics.AddTag(name, amount);
	}
}
