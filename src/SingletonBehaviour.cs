using UnityEngine;

public abstract class SingletonBehaviour<T> : MonoBehaviour where T : Component
{
    /// <summary>
    /// Static fields exist once per closed type T, so each singleton type tracks its own instance.
    /// </summary>
    protected static bool s_initialized = false;
    protected static SingletonBehaviour<T> s_instance = null;

    // Called on Awake when another SingletonBehaviour of the same type has NOT been instantiated
    protected abstract void Initialize();

    private void Awake()
    {
        //Only initialize this object if another SingletonBehaviour hasn't been initialized
        if (s_initialized)
        {
            // This removes only the duplicate component, not its GameObject. Its OnDestroy and
            // Shutdown still run, even though Initialize never did.
            Destroy(this);
            return;
        }

        // Initialize SingletonBehaviour
        Initialize();

        // Set singleton behaviour and mark it as initialized
        s_initialized = true;
        // Set after Initialize, so InstanceExists is still false while Initialize runs.
        s_instance = this;
    }   

    private void OnDestroy()
    {
        // Uninitialize SingletonBehaviour
        if (this == s_instance)
        {
            s_initialized = false;
            s_instance = null;
        }

        // Child classes possibly hide the Shutdown() function with new, so call here to make sure
        // that we call the correct function
        Shutdown();
    }

    // Overwritten by child classes to allow clean-up; be sure to call base.Shutdown() when overriding this function,
    // otherwise a new singleton cannot be instantiated after this SingletonBehaviour has been destroyed!
    protected virtual void Shutdown()
    {
        // Uninitialize SingletonBehaviour
        if (this == s_instance)
        {
            s_initialized = false;
            s_instance = null;
        }
    }

    // accessors
    public static SingletonBehaviour<T> Instance { get { return s_instance; } }

    protected static bool InstanceExists
    {
        get
        {
            // True from the end of the first Awake until that instance is destroyed.
            return s_initialized;
        }
    }
}
