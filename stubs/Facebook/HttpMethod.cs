// Stand-in for the Facebook SDK's HttpMethod: the method of an FB.API call.
namespace Facebook
{
	public enum HttpMethod
	{
		GET,
		POST
	}
}
