/*
 * Keeps a lazily created value only through a weak reference, calling the creator again whenever
 * the collector has reclaimed it; converting reads Value.
 */
using System;
using UnityEngine;

public sealed class LazyWeakHelper<T> where T : class
{
	private WeakReference Ref;

	private Func<T> Creator;

	public LazyWeakHelper(Func<T> creator)
	{
		this.Creator = creator;
	}

	public T Value
	{
		get
		{
			if (Ref == null)
			{
				Ref = new WeakReference(Creator(),false);
			}
			else if(!Ref.IsAlive)
			{
				Ref.Target = Creator();
			}
			return Ref.Target as T;
		}
	}

	public static implicit operator T(LazyWeakHelper<T> helper)
	{
		return helper.Value;
	}
}
