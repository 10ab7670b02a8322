// Stand-in for Unibill's UnibillState and UnibillError: the outcome of Initialise and its errors.
public enum UnibillState
{
	SUCCESS,
	CRITICAL_ERROR
}

public enum UnibillError
{
	INVENTORY_UNREADABLE
}
