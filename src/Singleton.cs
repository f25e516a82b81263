/*
 * Finds one scene object of type T on first access and caches it, searching again once the cached
 * object is destroyed.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;
 
	public static T Instance
	{
		get
		{
			if (!instance)
			{
				instance = FindObjectOfType(typeof(T)) as T;
			}
			
			return instance; 
		}
	}
}
