using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game keeps its state in statics: each test starts from an empty scene, fresh time and input
// and empty PlayerPrefs.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		Debug.lines.Clear();
	}

	public virtual void Dispose() { Engine.Reset(); }

	// A scene object carrying the given component, awake as in a loaded scene.
	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}
}
