// Stand-in for SmartLocalization's PluralizationRules namespace: nothing in it is used; this empty type only lets the game's `using` lines resolve.
namespace SmartLocalization.PluralizationRules
{
	public static class NamespaceMarker
	{
	}
}
