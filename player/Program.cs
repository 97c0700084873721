// The start: a console program that does the engine's part and no more. It builds the Start scene
// as the code implies it, runs the frame loop on simulated time, and the game's log goes to
// standard output.
using System;
using FENVIBEX.Common;
using FENVIBEX.MoM;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	public static int Main(string[] args)
	{
		int maxFrames = args.Length > 0 ? int.Parse(args[0]) : 3000;
		Engine.RegisterScene("Start", BuildStartScene);
		SceneManager.LoadScene("Start");
		bool reached = Engine.RunUntil(() => SceneManager.GetActiveScene().name == "TitleScreen", maxFrames);
		Engine.Run(30);
		Debug.Log("Player: active scene " + SceneManager.GetActiveScene().name + " after " + Time.frameCount + " frames");
		return reached ? 0 : 1;
	}

	// The Start scene holds one GameObject with PersistantGameObject and the components it and
	// its callers find on it by GetComponent; its database is the asset at MoMDBManager's
	// kDatabasePath.
	public static void BuildStartScene()
	{
		GameObject go = new GameObject("PersistantGameObject");
		go.AddComponent<MoM_AssetLoader>();
		go.AddComponent<MoM_LevelLoader>();
		PersistantGameObject pgo = go.AddComponent<PersistantGameObject>();
		pgo.DBReference = Resources.Load<MoMDatabase>("Database/Database");
	}
}
