using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RenvaTra.ChainReactions
{
	public interface ITimeProvider
	{
		float Now();
	}

	public abstract class ChainReactionEvent
	{
		/// <summary>Runs one step of the event; true once it is done.</summary>
		public abstract bool Step(ChainReaction chain);
	}

	/// <summary>
	/// A queue of events run in order: each Update steps the first one, and drops it once it is done.
	/// </summary>
	public class ChainReaction
	{
		private readonly List<ChainReactionEvent> events = new List<ChainReactionEvent>();

		public Func<float> timeProvider = () => Time.time;

		public int Count
		{
			get { return events.Count; }
		}

		public void Add(ChainReactionEvent chainEvent)
		{
			events.Add(chainEvent);
		}

		public void AddAction(Action action)
		{
			Add(new ActionChainReactionEvent(action));
		}

		public void Clear()
		{
			events.Clear();
		}

		public void Update()
		{
			if (events.Count == 0)
			{
				return;
			}

			// Removed by reference: the step may have cleared the chain or added to it.
			ChainReactionEvent first = events[0];
			if (first.Step(this))
			{
				events.Remove(first);
			}
		}

		private class ActionChainReactionEvent : ChainReactionEvent
		{
			private readonly Action action;

			public ActionChainReactionEvent(Action action)
			{
				this.action = action;
			}

			public override bool Step(ChainReaction chain)
			{
				action();
				return true;
			}
		}
	}

	/// <summary>
	/// Runs a routine as Unity runs a coroutine: each step advances the innermost routine once and
	/// hands what it yields to the callback. A yielded IEnumerable or IEnumerator runs nested.
	/// </summary>
	public class EnumeratorChainReactionEvent : ChainReactionEvent
	{
		private readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
		private readonly Action<object> onYield;

		public EnumeratorChainReactionEvent(IEnumerator routine, Action<object> onYield)
		{
			routines.Push(routine);
			this.onYield = onYield;
		}

		public override bool Step(ChainReaction chain)
		{
			IEnumerator routine = routines.Peek();
			if (!routine.MoveNext())
			{
				routines.Pop();
			}
			else if (routine.Current is IEnumerable && !(routine.Current is string))
			{
				// Asked first: an iterator method's IEnumerable is an IEnumerator too, one that
				// runs only once GetEnumerator has started it.
				routines.Push(((IEnumerable)routine.Current).GetEnumerator());
			}
			else if (routine.Current is IEnumerator)
			{
				routines.Push((IEnumerator)routine.Current);
			}
			else
			{
				onYield(routine.Current);
			}
			return routines.Count == 0;
		}
	}

	/// <summary>Applies lerp(from, to, t), t going from 0 to 1 over duration of the chain's time, and ends on to.</summary>
	public class ChainReactionLerpEvent<T> : ChainReactionEvent
	{
		private readonly T from;
		private readonly T to;
		private readonly float duration;
		private readonly Func<T, T, float, T> lerp;
		private readonly Action<T> apply;

		private bool started;
		private float startTime;

		public ChainReactionLerpEvent(T from, T to, float duration, Func<T, T, float, T> lerp, Action<T> apply)
		{
			this.from = from;
			this.to = to;
			this.duration = duration;
			this.lerp = lerp;
			this.apply = apply;
		}

		public override bool Step(ChainReaction chain)
		{
			if (!started)
			{
				started = true;
				startTime = chain.timeProvider();
			}

			float t = duration > 0 ? Mathf.Clamp01((chain.timeProvider() - startTime) / duration) : 1;
			apply(t < 1 ? lerp(from, to, t) : to);
			return t >= 1;
		}
	}
}
