// Stand-in for Unibill's PurchaseEvent: the item of a completed purchase.
public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }

	internal PurchaseEvent(PurchasableItem item)
	{
		PurchasedItem = item;
	}
}
