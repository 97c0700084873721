/*
 * Lazily parses the _version text resource, shaped "version#build", into a raw version, a build
 * number and a combined app string. Each getter triggers ReadVersion while its field is null or
 * empty.
 */
using UnityEngine;
public static class Version
{
	private static string _version;
	private static string _build;
	private static string _versionApp;
	
	public static string RawVersion
	{
		get {
			if(string.IsNullOrEmpty(_version))
				ReadVersion();
			return _version;
		}
	}

	public static string AppVersion
	{
		get {
			if(string.IsNullOrEmpty(_versionApp))
				ReadVersion();
			return _versionApp;
		}
	}
	
	public static string BuildNumber
	{
		get {
			if(string.IsNullOrEmpty(_build))
				ReadVersion();
			return _build;
		}
	}
	
	private const string kFileName = "_version";
	
	public static void ReadVersion()
	{
		TextAsset versionAsset = Resources.Load<TextAsset>(kFileName);
		if(versionAsset == null)
		{
			// A missing resource sets only _version, so the other two getters read the resource
			// again on every access.
			_version = "err";
			return;
		}
		string verFileText = versionAsset.text;
		string[] strings = verFileText.Split('#');
		if(strings != null && strings.Length == 2)
		{
			_version = strings[0].Trim();
			_build = strings[1].Trim();
		}
		// For the text "1.2.3#45" this gives "v1.2.3(45)". With a part count other than two,
		// _version and _build keep their earlier values.
		_versionApp = "v" + _version + "(" + _build +")";
		Resources.UnloadAsset(versionAsset);
	}
}
