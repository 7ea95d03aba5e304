using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind components. The first copy to wake becomes the instance and is
/// initialized; a copy that wakes while another is alive (one built into a later scene) removes its
/// whole GameObject. The instance shuts down when it is destroyed.
/// </summary>
public abstract class SingletonBehaviour<T> : MonoBehaviour
{
	protected static SingletonBehaviour<T> s_instance;
	protected static bool s_initialized;

	public static bool InstanceExists
	{
		get { return s_instance != null; }
	}

	public static SingletonBehaviour<T> Instance
	{
		get { return s_instance; }
	}

	protected virtual void Awake()
	{
		if (s_instance != null && !ReferenceEquals(s_instance, this))
		{
			// Disabled first, so the copy gets no Start or Update before its object is gone.
			enabled = false;
			Destroy(gameObject);
			return;
		}

		s_instance = this;
		Initialize();
		s_initialized = true;
	}

	protected virtual void OnDestroy()
	{
		// A copy that gave way never was the instance, so it has nothing to shut down.
		if (!ReferenceEquals(s_instance, this))
		{
			return;
		}

		Shutdown();
		s_instance = null;
		s_initialized = false;
	}

	protected virtual void Initialize()
	{
	}

	protected virtual void Shutdown()
	{
	}
}
