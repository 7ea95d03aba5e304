// Stand-in for NGUI's UIBasicSprite and UISprite: sprite widgets holding their sprite name and flip.
public abstract class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Vertically,
	}

	public Flip flip = Flip.Nothing;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}
