// Stand-in for Unibill's Impl.BillingPlatform: the store whose bundle holds a product's price.
namespace Unibill.Impl
{
	public enum BillingPlatform
	{
		GooglePlay
	}
}
