using System;
using RSG;
using UnityEngine;

/// <summary>
/// Lean tween extensions that leverage RSG's promise system.
/// </summary>
public static class PromisedLeanTween
{
  /// <summary>
  /// Allows a LeanTween to be used as a promise.
  /// </summary>
  public static IPromise asPromise(this LTDescr tween)
  {
    var prevOnComplete = tween.onComplete;
    var prevOnCompleteObject = tween.onCompleteObject;
    var prevOnCompleteParam = tween.onCompleteParam;

    var newPromise = new Promise();
    // The promise travels as the complete parameter, so the callback resolves it without capturing
    // it.
    tween.setOnCompleteParam(newPromise);
    tween.setOnComplete((System.Object promise) => { (promise as Promise).Resolve(); });
    return newPromise;
  }

  /// <summary>
  /// Allows a promise to delay, such as a blocking yield.
  /// </summary>
  public static IPromise waitForSeconds(float seconds)
  {
    var newPromise = new Promise();
    // An empty tween is used purely as a timer; the promise resolves once the given number of
    // seconds has passed.
    LeanTween.value(LeanTween.tweenEmpty, 0, 1, seconds)
             .setOnComplete((System.Object promise) => { (promise as Promise).Resolve(); })
             .setOnCompleteParam(newPromise);
    return newPromise;
  }
}
