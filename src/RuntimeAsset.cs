/*
 * Wraps the path of an asset under a Resources folder and loads that asset on demand, either
 * synchronously through the Asset property or with the LoadAsync coroutine. The result is cached
 * until Unload or Dispose clears it. Only the path is serialized, not the cached asset. The small
 * subclasses fix the asset type for use in serialized fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RuntimeAsset<T> : System.IDisposable where T : UnityEngine.Object
{
    [System.NonSerialized]
    private T _cachedAsset;
    public string Path = "";

    public RuntimeAsset()
    {
        // A parameterless instance has no path, so Asset returns null and LoadAsync does nothing
        // until Path is set.
        Path = null;
    }

    public RuntimeAsset(string path)
    {
        Path = path;
    }

    ~RuntimeAsset()
    {
        _cachedAsset = null;
    }

    public void Dispose()
    {
        Unload();
    }

    public T Asset
    {
        get
        {
            if (string.IsNullOrEmpty(Path))
            {
                // Invalid internal state found, let's early out.
                return null;
            }

            // The first access loads synchronously, and later accesses reuse the cached object.
            if (_cachedAsset == null)
            {
                _cachedAsset = Resources.Load<T>(GetTrimmedPath(Path));
            }

            return _cachedAsset;
        }
    }

    public bool IsLoaded
    {
        get
        {
            return _cachedAsset != null;
        }
    }

    public bool HasPath
    {
        get
        {
            return !string.IsNullOrEmpty(Path);
        }
    }

    public IEnumerator LoadAsync()
    {
        if (_cachedAsset != null)
        {
            yield break;
        }

        if (string.IsNullOrEmpty(Path))
        {
            // Invalid internal state found, let's early out.
            yield break;
        }
    
        ResourceRequest resourceRequest = Resources.LoadAsync<T>(GetTrimmedPath(Path));
    
        yield return resourceRequest;
        // The cast gives null if nothing was found at the path or the asset has a different type.
        _cachedAsset = resourceRequest.asset as T;
    }

    public void Unload()
    {
        if (_cachedAsset != null)
        {
            // In the editor the reference is only dropped, without calling Resources.UnloadAsset.
            if (!Application.isEditor)
            {
                Resources.UnloadAsset(_cachedAsset);
            }
            _cachedAsset = null;
        }
    }

    /// <summary>
    /// Turns an authored project path into a Resources.Load key, e.g. Assets/Resources/UI/Icon.png
    /// becomes Resources/UI/Icon.png, then UI/Icon.png, then UI/Icon. Each prefix is stripped at
    /// most once, and only in that order.
    /// </summary>
    private static string GetTrimmedPath(string path)
    {
        if (!string.IsNullOrEmpty(path))
        {
            // Basically, this path is coming from the prefab
            // and defined how it was originally authored
            // (ie, Assets/Resources/MyFile.prefab)
            // The trimmedPath for loading it then would be MyFile
            if (path.StartsWith("Assets/"))
            {
                path = path.Substring(7, path.Length - 7);
            }

            if (path.StartsWith("Resources/"))
            {
                path = path.Substring(10, path.Length - 10);
            }

            int dotIndex = path.LastIndexOf('.');
            if (dotIndex != -1)
            {
                path = path.Substring(0, dotIndex);
            }
        }
        return path;
    }
}

[System.Serializable]
public class RuntimeTexture : RuntimeAsset<Texture> { }

[System.Serializable]
public class RuntimeSprite : RuntimeAsset<Sprite> { }

[System.Serializable]
public class RuntimeGameObject : RuntimeAsset<GameObject> { }

[System.Serializable]
public class RuntimeScriptableObject : RuntimeAsset<ScriptableObject> { }

[System.Serializable]
public class RuntimeFsmTemplate : RuntimeAsset<FsmTemplate>
{
    public RuntimeFsmTemplate(string path) : base(path) {}
}

[System.Serializable]
public class RuntimeAudioClip : RuntimeAsset<AudioClip> { }
