// Stand-in for NGUI's UILabel: a widget holding its text and font settings.
public class UILabel : UIWidget
{
	string mText = string.Empty;
	public int fontSize = 16;
	public int spacingY;

	public string text
	{
		get { return mText; }
		set { mText = value ?? string.Empty; }
	}
}
