using UnityEngine;

namespace FENVIBEX.MoM
{
	/// <summary>
	/// Keeps a label's text within MaxLines lines (a paragraph wraps every CharactersPerLine
	/// characters), cutting the rest off with an ellipsis.
	/// </summary>
	public class LabelClampHeight : MonoBehaviour
	{
		private const string kEllipsis = "...";

		[SerializeField]
		private UILabel _label;

		public int MaxLines = 6;
		public int CharactersPerLine = 60;

		public void ResizeHeight()
		{
			if (_label == null)
			{
				_label = GetComponent<UILabel>();
			}
			if (_label == null || string.IsNullOrEmpty(_label.text) || MaxLines <= 0)
			{
				return;
			}

			string[] paragraphs = _label.text.Split('\n');
			System.Text.StringBuilder clamped = new System.Text.StringBuilder();
			int linesLeft = MaxLines;
			for (int i = 0; i < paragraphs.Length; i++)
			{
				string paragraph = paragraphs[i];
				int lines = CharactersPerLine > 0 ? Mathf.Max(1, (paragraph.Length + CharactersPerLine - 1) / CharactersPerLine) : 1;
				if (i > 0)
				{
					clamped.Append('\n');
				}
				if (lines <= linesLeft)
				{
					clamped.Append(paragraph);
					linesLeft -= lines;
					continue;
				}

				// This paragraph does not fit: keep what does and end the text here.
				int keep = CharactersPerLine > 0 ? linesLeft * CharactersPerLine - kEllipsis.Length : 0;
				if (keep > 0)
				{
					clamped.Append(paragraph.Substring(0, Mathf.Min(keep, paragraph.Length)).TrimEnd());
				}
				clamped.Append(kEllipsis);
				_label.text = clamped.ToString();
				return;
			}
		}
	}
}
