using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A pool of GameObjects used to limit the calls of instantiate and destroy on said object.
/// </summary>
/// <typeparam name="T">The type of component that should be pulled from the GameObject</typeparam>
public abstract class Pool<T> : MonoBehaviour where T: Component
{
    /// <summary>
    /// Delegate for intercepting the spawn of an object from the pool.
    /// </summary>
    /// <param name="newObject">The object that will be spawned.</param>
    public delegate void SpawnObjectDelegate(T newObject);
    
    /// <summary>
    /// The template for every pooled object; if it is missing, Start sets up nothing and spawns are
    /// silently ignored.
    /// </summary>
    [SerializeField]
    protected GameObject _prefab;

    [SerializeField]
    protected int _poolSize = 10;

    // Array to hold all GameObjects spawned by this pool
    protected T[] _pool;
    /// <summary>
    /// Start sets this to 0, but each spawn advances it before reading. With 10 slots, spawns use
    /// slots 1 to 9 and then 0.
    /// </summary>
    private int _index;    

    // GameObject that is a parent to all objects in the pool
    private GameObject _poolParent;

    /// <summary>
    /// Called at the start of an object's life when pulled from the pool.
    /// </summary>
    /// <param name="newObject">The pooled object that is being spawned.</param>
    protected abstract void StartNewObject(T newObject);

    /// <summary>
    /// Pulls objects of type T from a prefab and put it into a pool of a defined size.  
    /// Defaults to size of 10.
    /// </summary>
	private void Start()
    {
        // Check for a proper pooling setup.
        if(_prefab == null)
        {
            // Leaving _pool null here makes every later SpawnObject call return without doing
            // anything.
            Debug.LogWarning("No prefab for pool");
            return;
        }
        // Zero or a negative size would make an empty or invalid array, so setup stops here too.
        if(_poolSize <= 0)
        {
            Debug.LogWarning("Invalid Pool Size given");
            return;
        }
        // Identify a parent grouping for objects in Unity that are spawned from this pool via the process of index rotation.
        _pool = new T[_poolSize];
        // The parent must exist before the loop, because ResetObject only reparents when
        // _poolParent is set.
        _poolParent = new GameObject(string.Format("Pool Parent: {0}", typeof(T)));

        // For each size of the pool, create an instantiation of the prefab and pull the component for pooling.
        GameObject obj = null;
        for (int i = 0; i < _poolSize; i++)
        {
            // All copies start at this pool's position; they are only moved when spawned.
            obj = Instantiate<GameObject>(_prefab, transform.position, Quaternion.identity);
            if(obj != null)
            {
                // If the prefab has no T component, this slot stays null. Spawns that land on it
                // are skipped, but still use up a turn of the rotation.
                _pool[i] = obj.GetComponent<T>();
                ResetObject(_pool[i]);
            }

        }
        // Start the index of this pool at 0.
        _index = 0;
        // Initialize any custom behavior
        InitializePool(_poolParent);
        
    }

    /// <summary>
    /// This only clears references. The pool parent and the pooled objects are not destroyed here.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if(_prefab != null)
        {
            _prefab = null;
        }
        if(_poolParent != null)
        {
            _poolParent = null;
        }
    }

    /// <summary>
    /// Main driver of object pooling; position the next object in the round rotation to worldPosition, and respawns it into the game world
    /// </summary>
    /// <param name="worldPosition">The position you wish for the next object to be spawned at.</param>
    /// <param name="rotation">The rotation you wish for the next object to be spawned at.</param>
    public void SpawnObject(Vector3 worldPosition, Quaternion rotation)
    {
        // Spawns object without a delay (0s) and no callback.
        SpawnObject(worldPosition, rotation, 0f, null);
    }

    /// <summary>
    /// Main driver of object pooling; position the next object in the round rotation to worldPosition, and respawns it into the game world
    /// </summary>
    /// <param name="worldPosition">The position you wish for the next object to be spawned at.</param>
    /// <param name="rotation">The rotation you wish for the next object to be spawned at.</param>
    /// <param name="delay">The delay you wish to apply to before the object is spawned.</param>
    public void SpawnObject(Vector3 worldPosition, Quaternion rotation, float delay)
    {
        // Spawns object without a callback
        SpawnObject(worldPosition, rotation, delay, null);
    }

    /// <summary>
    /// Main driver of object pooling; position the next object in the round rotation to worldPosition, and respawns it into the game world
    /// </summary>
    /// <param name="worldPosition">The position you wish for the next object to be spawned at.</param>
    /// <param name="rotation">The rotation you wish for the next object to be spawned at.</param>
    /// <param name="delay">The delay you wish to apply to before the object is spawned.</param>
    /// <param name="callback">The callback you wish the pool to give you before the object is spawned.</param>
    public void SpawnObject(Vector3 worldPosition, Quaternion rotation, float delay, SpawnObjectDelegate callback)
    {
        // A zero or negative delay spawns at once, in the same frame.
        if (delay > 0f)
        {
            // The delayed spawn runs as a coroutine on this component, so it stops if this object
            // is disabled or destroyed before the delay ends.
            StartCoroutine(CoroutineSpawnObject(worldPosition, rotation, delay, callback));
        }
        else
        {
            SpawnObjectFromPool(worldPosition, rotation, callback);
        }
    }

    /// <summary>
    /// Readies all objects in the pool to be reused when needed.
    /// </summary>
    public void ResetPool()
    {
        // Does nothing if Start bailed out or has not run yet.
        if(_pool != null)
        {
            for (int i = 0; i < _pool.Length; i++)
            {
                if(_pool[i] != null)
                {
                    ResetObject(_pool[i]);
                }
            }
        }
    }

    /// <summary>
    /// Resets the object to the pool; will be overridden by child classes for further behavior.
    /// </summary>
    /// <param name="objectToReset">The object to reset.</param>
    protected virtual void ResetObject(T objectToReset)
    {
        // Before Start creates the parent, this is a no-op. Overrides should call base to keep
        // objects grouped under the parent.
        if(objectToReset != null && _poolParent != null)
        {
            objectToReset.transform.SetParent(_poolParent.transform);
        }
    }

    /// <summary>
    /// Initializes the pool and can be overridden in child classes for custom behavior.
    /// </summary>
    /// <param name="poolParent">The pool parent object.</param>
    protected virtual void InitializePool(GameObject poolParent)
    {
        // Do nothing...for now. Child classes will use this as a bit of wiggle room.
    }

    /// <summary>
    /// Coroutine to spawn an object from the pool after a delay.
    /// </summary>
    /// <param name="worldPosition">The position we wish to spawn the object in the game world.</param>
    /// <param name="rotation">The rotation the object should have as it spawns in.</param>
    /// <param name="delay">The wait time (in seconds) before we are ready to spawn an object.</param>
    /// <returns></returns>
    IEnumerator CoroutineSpawnObject(Vector3 worldPosition, Quaternion rotation, float delay, SpawnObjectDelegate callback)
    {
        // Clamped again so a direct call with a negative delay does not wait.
        delay = Mathf.Max(delay, 0f);
        if(delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        SpawnObjectFromPool(worldPosition, rotation, callback);
    }

    /// <summary>
    /// Spawns an object from the pool in the round-robin rotation.
    /// </summary>
    /// <param name="worldPosition">The position we wish to spawn the object in the game world.</param>
    /// <param name="rotation">The rotation the object should have as it spawns in.</param>
    /// <param name="callback">The callback for intercepting the spawn of a pooled object.</param>
    private void SpawnObjectFromPool(Vector3 worldPosition, Quaternion rotation, SpawnObjectDelegate callback)
    {
        if(_pool == null)
        {
            return;
        }
        // The rotation never checks whether an object is still in use. Once every slot has been
        // used, the oldest spawned object is taken back and repositioned.
        _index++;
        if(_index >= _pool.Length)
        {
            _index = 0;
        }
        T obj = _pool[_index];
        if(obj != null)
        {
            obj.transform.position = worldPosition;
            obj.transform.rotation = rotation;
            // The callback sees the object already moved, and it runs before StartNewObject.
            if(callback != null)
            {
                callback(obj);
            }

            StartNewObject(obj);
        }
        
    }
}
