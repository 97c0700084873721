using System.IO;
using Newtonsoft.Json;

namespace FENVIBEX.Common
{
	/// <summary>File helpers for the saves: existence, deletion and JSON files.</summary>
	public static class IOUtility
	{
		public static bool FileExists(string path)
		{
			return !string.IsNullOrEmpty(path) && File.Exists(path);
		}

		public static void DeleteFile(string path)
		{
			if (FileExists(path))
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Writes obj as JSON to path. createDirectory makes the missing folders first;
		/// indented writes the JSON over several lines.
		/// </summary>
		public static void WriteJsonToFile<T>(T obj, string path, bool createDirectory, bool indented)
		{
			if (createDirectory)
			{
				string directory = Path.GetDirectoryName(path);
				if (!string.IsNullOrEmpty(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}
			JsonSerializerSettings settings = new JsonSerializerSettings
			{
				ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
			};
			File.WriteAllText(path, JsonConvert.SerializeObject(obj, indented ? Formatting.Indented : Formatting.None, settings));
		}

		/// <summary>The object read from the JSON file, or default(T) when it is missing.</summary>
		public static T ReadJsonFromFile<T>(string path)
		{
			if (!FileExists(path))
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
		}
	}
}
