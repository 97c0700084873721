// Stand-in for NGUI's Localization and UILocalize (the library cannot be had here): a real CSV-backed dictionary with a current language; switching it relocalizes every active behaviour.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();
	static string[] mLanguages = new string[0];
	static int mLanguageIndex = -1;
	static string mLanguage;
	static HashSet<string> mWarned = new HashSet<string>();

	/// <summary>Key → one value per known language, in knownLanguages order.</summary>
	public static Dictionary<string, string[]> dictionary { get { return mDictionary; } }

	/// <summary>The languages named by the loaded CSV headers.</summary>
	public static string[] knownLanguages { get { return mLanguages; } }

	/// <summary>The current language: the one last set, else the first known one. Setting another relocalizes every active label (UIRoot.LocalizeAllLabels).</summary>
	public static string language
	{
		get
		{
			if (!string.IsNullOrEmpty(mLanguage)) return mLanguage;
			return mLanguages.Length > 0 ? mLanguages[0] : null;
		}
		set
		{
			if (mLanguage == value) return;
			mLanguage = value;
			mLanguageIndex = value != null ? Array.IndexOf(mLanguages, value) : -1;
			UIRoot.LocalizeAllLabels();
		}
	}

	public static bool LoadCSV(TextAsset asset, bool merge)
	{
		if (asset == null) return false;
		return LoadCSV(asset.text, merge);
	}

	/// <summary>
	/// Reads "KEY,&lt;Language&gt;,..." text: the header names the languages, each further line a key and its values.
	/// Without merge the dictionary and languages are replaced; with merge new languages are added and the lines'
	/// values overwrite those already held.
	/// </summary>
	public static bool LoadCSV(string text, bool merge)
	{
		if (text == null) return false;
		if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
		List<List<string>> rows = ParseCSV(text);
		if (rows.Count == 0 || rows[0].Count < 2) return false;

		List<string> header = rows[0];
		if (!merge)
		{
			mDictionary = new Dictionary<string, string[]>();
			mLanguages = new string[0];
		}

		// Column of the file → index in mLanguages, adding the languages not yet known.
		List<string> languages = new List<string>(mLanguages);
		int[] map = new int[header.Count];
		for (int c = 1; c < header.Count; ++c)
		{
			string lang = header[c].Trim();
			int index = languages.IndexOf(lang);
			if (index < 0) { languages.Add(lang); index = languages.Count - 1; }
			map[c] = index;
		}
		if (languages.Count != mLanguages.Length)
		{
			int count = languages.Count;
			List<string> keys = new List<string>(mDictionary.Keys);
			foreach (string key in keys)
			{
				string[] old = mDictionary[key];
				string[] grown = new string[count];
				Array.Copy(old, grown, Math.Min(old.Length, count));
				mDictionary[key] = grown;
			}
		}
		mLanguages = languages.ToArray();

		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count == 0) continue;
			string key = row[0].Trim();
			if (string.IsNullOrEmpty(key)) continue;
			string[] values;
			if (!mDictionary.TryGetValue(key, out values) || values.Length != mLanguages.Length)
			{
				string[] fresh = new string[mLanguages.Length];
				if (values != null) Array.Copy(values, fresh, Math.Min(values.Length, fresh.Length));
				values = fresh;
				mDictionary[key] = values;
			}
			for (int c = 1; c < header.Count && c < row.Count; ++c)
				values[map[c]] = row[c].Replace("\\n", "\n");
		}

		mLanguageIndex = mLanguage != null ? Array.IndexOf(mLanguages, mLanguage) : -1;
		return true;
	}

	/// <summary>Splits CSV text into rows of fields; quoted fields may hold commas, doubled quotes and line breaks.</summary>
	static List<List<string>> ParseCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false, any = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
					else quoted = false;
				}
				else field.Append(ch);
				continue;
			}
			if (ch == '"' && field.Length == 0) { quoted = true; any = true; }
			else if (ch == ',') { row.Add(field.ToString()); field.Length = 0; any = true; }
			else if (ch == '\r' || ch == '\n')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') ++i;
				if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
				row = new List<string>();
				field.Length = 0;
				any = false;
			}
			else { field.Append(ch); any = true; }
		}
		if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
		return rows;
	}

	public static string Get(string key) { return Get(key, true); }

	/// <summary>The key's text in the current language; a value left empty there falls back to the first language's; an unknown key gives the key itself.</summary>
	public static string Get(string key, bool warnIfMissing)
	{
		if (string.IsNullOrEmpty(key)) return key;
		string[] values;
		if (mDictionary.TryGetValue(key, out values))
		{
			int index = mLanguageIndex;
			if (index < 0 && string.IsNullOrEmpty(mLanguage)) index = 0;
			if (index >= 0 && index < values.Length && !string.IsNullOrEmpty(values[index])) return values[index];
			if (values.Length > 0 && values[0] != null) return values[0];
		}
		if (warnIfMissing && mWarned.Add(key)) Debug.LogWarning("No " + language + " text for the key '" + key + "'");
		return key;
	}

	public static string Format(string key, params object[] parameters)
	{
		return string.Format(Get(key), parameters);
	}

	public static bool Exists(string key)
	{
		return !string.IsNullOrEmpty(key) && mDictionary.ContainsKey(key);
	}
}

/// <summary>Keeps the UILabel on its object showing the key's text in the current language.</summary>
public class UILocalize : MonoBehaviour
{
	/// <summary>The key; when empty, the label's text at start is taken as the key.</summary>
	public string key;

	bool mStarted = false;

	/// <summary>Sets the label's text directly.</summary>
	public string value
	{
		set
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null) label.text = value;
		}
	}

	void OnEnable() { if (mStarted) OnLocalize(); }

	void Start()
	{
		mStarted = true;
		OnLocalize();
	}

	/// <summary>Looks the key up again and shows it.</summary>
	public void OnLocalize()
	{
		if (string.IsNullOrEmpty(key))
		{
			UILabel label = GetComponent<UILabel>();
			if (label != null) key = label.text;
		}
		if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
	}
}
