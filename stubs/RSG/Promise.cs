// Stand-in for RSG's C# Promises library (Real Serious Games, "C-Sharp-Promise"), the non-generic
// promise only: new Promise(), Resolve(), and Then chains, which is all the game's scripts use
// (through PromisedLeanTween). Everything runs synchronously on the caller's thread.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RSG {

	public interface IPromise {
		/// <summary>Runs the handler once this promise resolves; the returned promise resolves after it.</summary>
		IPromise Then(Action onResolved);
		/// <summary>Runs the handler once this promise resolves; the returned promise resolves when the handler's promise does.</summary>
		IPromise Then(Func<IPromise> onResolved);
	}

	/// <summary>
	/// Resolve runs the handlers registered so far, in order; Then on a resolved promise runs at once.
	/// A handler that throws (or a Then(Func) handler that returns null) rejects the promise Then
	/// returned, and the rejection passes down the chain, skipping its handlers. With no Catch in
	/// this stand-in nothing can handle a rejection, so the exception is logged where it is thrown,
	/// through Debug.LogException.
	/// </summary>
	public class Promise : IPromise {
		enum State { Pending, Resolved, Rejected }
		State state;
		Exception error;
		List<(Action resolved, Action<Exception> rejected)> waiting = new List<(Action, Action<Exception>)>();

		public void Resolve() {
			if (state != State.Pending) {
				// RSG throws here; logging keeps a second tween callback from breaking the frame.
				Debug.LogException(new InvalidOperationException("Attempt to resolve a promise that is already in state: " + state));
				return;
			}
			state = State.Resolved;
			var handlers = waiting; waiting = null;
			foreach (var h in handlers) h.resolved();
		}

		void Reject(Exception e) {
			if (state != State.Pending) return;
			state = State.Rejected; error = e;
			var handlers = waiting; waiting = null;
			foreach (var h in handlers) h.rejected(e);
		}

		void Whenever(Action onResolved, Action<Exception> onRejected) {
			if (state == State.Pending) waiting.Add((onResolved, onRejected));
			else if (state == State.Resolved) onResolved();
			else onRejected(error);
		}

		public IPromise Then(Action onResolved) {
			var next = new Promise();
			Whenever(() => {
				try { onResolved?.Invoke(); } catch (Exception e) { Debug.LogException(e); next.Reject(e); return; }
				next.Resolve();
			}, next.Reject);
			return next;
		}

		public IPromise Then(Func<IPromise> onResolved) {
			var next = new Promise();
			Whenever(() => {
				IPromise inner;
				try {
					inner = onResolved();
					if (inner == null) throw new NullReferenceException("Promise.Then: the handler returned no promise");
				} catch (Exception e) { Debug.LogException(e); next.Reject(e); return; }
				if (inner is Promise p) p.Whenever(next.Resolve, next.Reject);
				else inner.Then(next.Resolve);
			}, next.Reject);
			return next;
		}
	}
}
