/*
 * Scrolls one texture property's offset on a renderer's material, starting at InitialOffset and
 * moving by AnimationSpeed per second in LateUpdate.
 */
using UnityEngine;

public class AnimateUV : MonoBehaviour 
{
	public string TextureName;
    public Vector2 InitialOffset;
	public Vector2 AnimationSpeed = new Vector2( 0f, 0.2f );
    public bool UseSharedMaterial = false;
    public Renderer TargetRenderer;
	
	private Vector2 _textureOffset = Vector2.zero;
	private Material _animatedMaterial;
	
	
	void Awake()
	{
		if( TargetRenderer == null )
		{
			TargetRenderer = gameObject.GetComponent<Renderer>();
		}
        // Editing sharedMaterial changes every renderer using that material, while material gives
        // this renderer its own instance.
        _animatedMaterial = UseSharedMaterial ? TargetRenderer.sharedMaterial : TargetRenderer.material;
        _animatedMaterial.SetTextureOffset( TextureName, InitialOffset );
        _textureOffset = InitialOffset;
    }
	
	
	void LateUpdate()
	{
		_textureOffset +=  AnimationSpeed * Time.deltaTime;
		// Each axis snaps back to 0 once past ±1; at the default 0.2 per second, y passes 1 after
		// about 5 seconds.
		if (_textureOffset.x > 1 || _textureOffset.x < -1) {
			_textureOffset.x = 0;
		}
		if (_textureOffset.y > 1 || _textureOffset.y < -1) {
			_textureOffset.y = 0;
		}
		if (TargetRenderer.enabled) {
		    _animatedMaterial.SetTextureOffset(TextureName, _textureOffset);
		}
	}
}
