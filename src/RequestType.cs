/// <summary>
/// Kinds of requests between friends, valued as the RequestData constants.
/// </summary>
public enum RequestType
{
	Share = RequestData.REQUEST_INVITE,
	AskLife = RequestData.REQUEST_ASK_LIFE,
	SendLife = RequestData.REQUEST_SEND_LIFE,
	AskForUnlocks = RequestData.REQUEST_ASK_UNLOCK,
	SendUnlocks = RequestData.REQUEST_SEND_UNLOCK
}
