// Stand-in for the Facebook SDK's FBResult: the answer of a call (text, error, picture).
using UnityEngine;

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }
	public Texture2D Texture { get; internal set; }

	internal FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public override string ToString()
	{
		return Error ?? Text;
	}
}
