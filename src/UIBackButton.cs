/*
 * OnClick pulses the button to 1.1 scale while nudging it 20 units left and back, 0.1 seconds per
 * leg; the move tween then calls onComplete with the given parameter.
 */
using UnityEngine;

public class UIBackButton : MonoBehaviour 
{
    public void OnClick (object onCompleteParam, System.Action<object> onComplete)
    {
        float animTime = 0.1f;

        LeanTween.scale(gameObject, new Vector3(1.1f, 1.1f, 1.1f), animTime)
            .setRepeat(2)
            .setLoopPingPong();
        float targetX = gameObject.transform.position.x - 20.0f;
        LeanTween.moveX(gameObject, targetX, animTime)
            .setRepeat(2)
            .setLoopPingPong()
            .setOnCompleteParam(onCompleteParam)
            .setOnComplete(onComplete);
    }
}
