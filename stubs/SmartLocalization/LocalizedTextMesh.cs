// Stand-in for SmartLocalization's LocalizedTextMesh: a text mesh that shows the text of its key in the loaded language (again after a change); draws nothing.
using UnityEngine;

namespace SmartLocalization.Editor
{
	public class LocalizedTextMesh : MonoBehaviour
	{
		[SerializeField] private string localizedKey;
		[SerializeField] private string text = string.Empty;
		public Color color = Color.white;
		public TextAnchor anchor = TextAnchor.MiddleCenter;
		public float characterSize = 20f;

		public string LocalizedKey
		{
			get { return localizedKey; }
			set
			{
				localizedKey = value;
				ShowKey();
			}
		}

		public string Text
		{
			get { return text; }
		}

		// Shows the given text as it is; the key is dropped so a language change keeps it.
		public void ChangeText(string newText)
		{
			localizedKey = null;
			text = newText;
		}

		// Half a character size wide per character, one size tall per line.
		public Bounds GetEstimatedMeshBoundsForString(string s)
		{
			string[] lines = (s ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Mathf.Max(longest, line.Length);
			return new Bounds(Vector3.zero, new Vector3(longest * characterSize * 0.5f, lines.Length * characterSize, 0f));
		}

		void ShowKey()
		{
			if (!string.IsNullOrEmpty(localizedKey))
				text = LanguageManager.Instance.GetTextValue(localizedKey);
		}

		void OnEnable()
		{
			LanguageManager.LanguageChanged += ShowKey;
			ShowKey();
		}

		void OnDisable()
		{
			LanguageManager.LanguageChanged -= ShowKey;
		}
	}
}
