/*
 * Declares a component that returns a VideoPlayer for an integer ID; subclasses supply the lookup.
 */
using UnityEngine;
using UnityEngine.Video;


namespace FENVIBEX.Common {
public abstract class StandaloneMovieLinks : MonoBehaviour 
{
	public abstract VideoPlayer GetVideoPlayer(int ID);
}
}
