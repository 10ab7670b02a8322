// Stand-in for UnityHTTP's HTTP.Response: the text of an answer.
namespace HTTP
{
	public class Response
	{
		public string Text { get; private set; }

		internal Response(string text)
		{
			Text = text;
		}
	}
}
