using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FENVIBEX.Common {
/// <summary>
/// Loads a cutscene prefab from Resources by the cutscene's name, shows it under the UI root and
/// starts its audio.
/// </summary>
public class CutsceneController : SingletonBehaviour<CutsceneController> 
{
	public UIPanel UIRoot;
	public CutsceneAudio CutsceneAudio;
	
	protected bool _cutsceneCompleted;
	protected bool _showingSkip = false;
	
	protected const string kBaseResourcePath = "";
	
	
	public static new CutsceneController Instance {
		get { return SingletonBehaviour<CutsceneController>.s_instance as CutsceneController; }
	}
	
	public static bool CutsceneCompleted {
		// Throws when no instance exists, unlike Instance, which returns null.
		get { return (SingletonBehaviour<CutsceneController>.s_instance as CutsceneController)._cutsceneCompleted; }
	}
	
	
	//Primary Functions.
	public static void HalfTransitionAndPlay(Cutscene cutsceneID)
	{
		CutsceneController cc = SingletonBehaviour<CutsceneController>.s_instance as CutsceneController;
		if( cc )
		{
			// need to load the above resource into our resource holder object, and instantiate the 
			// prefab there as a child of this... See below:
			cc.StartCoroutine(cc.CoroutinePlayCutscene(cutsceneID));
		}
	}
	
	protected IEnumerator CoroutinePlayCutscene(Cutscene cutsceneID)
	{
		string prefabResourcePath = GetPrefabResourcePathForCutscene(cutsceneID);
		if( prefabResourcePath == "" )
		{
			yield break;
		}
		
		GameObject newPrefab = Resources.Load<GameObject>(prefabResourcePath);
		if( newPrefab == null )
		{
			yield break;
		}
		
		// Add the cutscene prefab to our UIPanel root.
		NGUITools.AddChild(UIRoot.gameObject, newPrefab);
		
		// Play the audio, again no generalized method of instantiating a prefab from
		// a resource in NGUI that I'm aware of, so, hacky in this case.
		CutsceneAudio.Play();
		
		yield return null;
	}
	
	public static string GetPrefabResourcePathForCutscene(Cutscene cutsceneToLoad)
	{	
		// The resource path is simply the enum name with the base prefix before it.
		return kBaseResourcePath + cutsceneToLoad.ToString();
	}

	/// <summary>
	/// The first tap only shows the skip option, and a second tap exits the cutscene.
	/// </summary>
	public virtual void OnCutsceneTapped()
	{
		// If this tap shows skip, then we're done.
		if (_showingSkip) {
			OnExitCutscene();
			return;
		}
		
		// Otherwise, we're now showing skip.
		_showingSkip = true;
	}

	protected override void Initialize()
	{
	}
	
	protected virtual void OnExitCutscene()
	{
		CutsceneAudio.Stop();
		this.StopAllCoroutines();
		_cutsceneCompleted = true;
	}
}
}
