using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps track of Musical behaviours so we don't have to deal with finding objects to animate.
/// </summary>
public class MusicalManager : Singleton<MusicalManager>
{
	/// <summary>
	/// List of currently active musicals
	/// </summary>
	List<Musical> musicals = new List<Musical>();

	/// <summary>
	/// Temp collection used when a musical is removed
	/// </summary>
	List<Musical> pendingDelete = new List<Musical>();

	/// <summary>
	/// Called by Musical.cs on it's OnEnable. Will be automatically added to list.
	/// </summary>
	/// <param name="m"></param>
	public void Add(Musical m)
	{
		musicals.Add(m);
	}

	/// <summary>
	/// Called by Musical.cs on it's OnDisable. Will be automatically removed from list.
	/// </summary>
	/// <param name="m"></param>
	public void Remove(Musical m)
	{
		// Removal is deferred to the next Update, so Remove may be called during iteration.
		pendingDelete.Add(m);
	}

	private void Update()
	{
		// Animate
		for (int i = 0; i < musicals.Count; ++i)
		{
			// Destroyed musicals compare equal to null under Unity's overloaded equality and are
			// skipped.
			if (musicals[i] != null)
				musicals[i].Animate();
		}

		// Remove
		for (int i = 0; i < pendingDelete.Count; ++i)
		{
			// Deletion runs after animating, so an object removed this frame still animates once
			// more.
			musicals.Remove(pendingDelete[i]);
		}

		pendingDelete.Clear();
	}
}
