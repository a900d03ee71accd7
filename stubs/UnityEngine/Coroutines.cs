// Engine stand-in: coroutines and what they wait on (null for a frame, WaitForSeconds in game
// time, WaitForEndOfFrame, a WWW or AsyncOperation until done, a nested IEnumerator or Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
		bool m_Done;
		public bool isDone { get { return m_Done; } }
		/// <summary>
		/// Jumps from 0 straight to 1 when done, while Unity's AsyncOperation also reports progress
		/// in between.
		/// </summary>
		public float progress { get { return m_Done ? 1f : 0f; } }
		internal void Done() { m_Done = true; }
	}

	internal static class Coroutines
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object wait;
			public float until;
			public int frame;
			public Coroutine handle;
		}

		static readonly List<Routine> running = new List<Routine>();

		internal static void Clear() { running.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator e)
		{
			if (e == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = owner, handle = new Coroutine() };
			r.stack.Push(e);
			running.Add(r);
			Resume(r);
			return r.handle;
		}

		static void Finish(Routine r)
		{
			running.Remove(r);
			r.handle.done = true;
		}

		// Runs the routine up to its next wait.
		static void Resume(Routine r)
		{
			while (true)
			{
				IEnumerator top = r.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex)
				{
					Debug.LogException(ex);
					Finish(r);
					return;
				}
				if (!running.Contains(r)) return;
				if (!more)
				{
					r.stack.Pop();
					if (r.stack.Count == 0) { Finish(r); return; }
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested) { r.stack.Push(nested); continue; }
				r.wait = cur;
				r.frame = Time.frameCount;
				if (cur is WaitForSeconds w) r.until = Time.time + w.m_Seconds;
				return;
			}
		}

		static bool Due(Routine r, bool endOfFrame)
		{
			object w = r.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.frameCount > r.frame && Time.time >= r.until - 1E-5f;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine c) return c.done;
			return Time.frameCount > r.frame;
		}

		internal static void Step(bool endOfFrame)
		{
			foreach (Routine r in running.ToArray())
			{
				if (!running.Contains(r)) continue;
				if (!r.owner) { running.Remove(r); continue; }
				if (Due(r, endOfFrame)) Resume(r);
			}
		}

		internal static void StopAll(MonoBehaviour owner) { running.RemoveAll(r => r.owner == (object)owner); }
	}
}
