using System;
using System.Collections.Generic;

/// <summary>
/// Registry of the game's services, one per type: a flow registers itself when it wakes and
/// unregisters when it goes, and others look it up by type.
/// </summary>
public static class Core
{
	private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

	/// <summary>
	/// Registers the service under its type T, replacing an earlier one of that type.
	/// </summary>
	public static void Register<T>(T service) where T : class
	{
		if (service == null)
		{
			FC.Debug.LogError("Core.Register: null service of type " + typeof(T).Name);
			return;
		}

		_services[typeof(T)] = service;
	}

	/// <summary>
	/// Removes the service registered under T, if it is this one (a newer registration stays).
	/// </summary>
	public static void Unregister<T>(T service) where T : class
	{
		object registered;
		if (_services.TryGetValue(typeof(T), out registered) && ReferenceEquals(registered, service))
		{
			_services.Remove(typeof(T));
		}
	}

	/// <summary>
	/// The service registered under T, or null when there is none (or it has been destroyed).
	/// </summary>
	public static T Get<T>() where T : class
	{
		object registered;
		if (!_services.TryGetValue(typeof(T), out registered))
		{
			return null;
		}

		// A destroyed Unity object that never unregistered counts as gone.
		UnityEngine.Object unityObject = registered as UnityEngine.Object;
		if (!ReferenceEquals(unityObject, null) && unityObject == null)
		{
			_services.Remove(typeof(T));
			return null;
		}

		return (T)registered;
	}

	/// <summary>
	/// True when a live service is registered under T.
	/// </summary>
	public static bool Exists<T>() where T : class
	{
		return Get<T>() != null;
	}
}
