/*
 * Scrolls a UITexture's uvRect by animRate UV units per second, using the UITexture on this object
 * when Target is left unset.
 */
using UnityEngine;

public class AnimateNGUITexture : MonoBehaviour 
{
	public UITexture Target;
	
	
	public Vector2 animRate = new Vector2( 1.0f, 0.0f );
	
	private void Awake()
	{
		if( Target == null )
		{
			UITexture texture = gameObject.GetComponent<UITexture>();
			if( texture != null )
			{
				Target = texture;
			}
		}
	}
	
	
	private void Update() 
	{
		if( Target != null )
		{
			Rect rect = Target.uvRect;
			rect.x += animRate.x * Time.deltaTime;
			rect.y += animRate.y * Time.deltaTime;
			Target.uvRect = rect;	
		}
	}
}
