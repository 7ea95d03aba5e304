using UnityEngine;

public class AnimateUV : MonoBehaviour {
	//****DURING PLAY, THIS USES THE MATERIAL NOT SHARED MATERIALS (so there is more memory usage if the material is different)

	public string TextureName;			//texture color channel on the material
	public Vector2 AnimationSpeed = new Vector2(0,.2f);
	public Vector2 InitialOffset;
	public bool UseSharedMaterial;		//set this to know if you want your object to be different material or not
	public Renderer TargetRenderer;
	
	private Vector2 _textureOffset = Vector2.zero;
	private Material _animatedMaterial;
	
	void Awake ()
	{
		if(TargetRenderer == null)
		{
			//try to get the first renderer
			TargetRenderer = gameObject.GetComponent<Renderer>();
		}
		
		// Renderer.material gives this renderer its own instance; sharedMaterial changes every
		// renderer using it.
		_animatedMaterial = (UseSharedMaterial) ? TargetRenderer.sharedMaterial : TargetRenderer.material;
		
		_animatedMaterial.SetTextureOffset(TextureName, InitialOffset);
		_textureOffset = InitialOffset;
	}
	
	void LateUpdate () 
	{
		// With speed (0, 0.2) at 60 fps, y grows by about 0.0033 per frame and resets after about
		// 5 seconds.
		_textureOffset += AnimationSpeed*Time.deltaTime;
		
		//reset if we are completely off the uv
		if(_textureOffset.x > 1 || _textureOffset.x < -1)	_textureOffset.x = 0;
		if(_textureOffset.y > 1 || _textureOffset.y < -1)	_textureOffset.y = 0;
		
		// The offset keeps advancing while hidden; only the material write is skipped.
		if(TargetRenderer.enabled)
			_animatedMaterial.SetTextureOffset(TextureName, _textureOffset);
	}
}
