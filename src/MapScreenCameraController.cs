using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class MapScreenCameraController : MonoBehaviour
{
    public enum CameraTargets
    {
        Overview,
        LastUnlockedNode,
        Store,
        CardPile,
        LocationSelection,
        NotSet
    }

    [System.Serializable]
    public class CameraTargetTransform
    {
        public CameraTargets target;

        public Transform positionAndRotation;
    }

    public CameraTargetTransform[] targetTransforms;

    private static MapScreenCameraController instance;

    /// <summary>
    /// current position the camera is at.
    /// </summary>
	private CameraTargets currentPosition;

    /// <summary>
    /// Says whether the camera is currently tweening (inTransition = true) 
    /// or at rest and the identifier in "currentPosition" refers to the 
    /// current resting place.
    /// </summary>
    private bool inTransition;

    private float lastFocusCameraCallTime = -1.0f;

    public static bool alreadyMoved = false;
    public static CameraTargets currentTarget;
    public static float finalDistanceToTarget { get; set; }

    
	/// <summary>
	/// Only one instance is allowed per scene; a second one throws. Static state is reset on start.
	/// </summary>
	void Start () 
    {
        finalDistanceToTarget = 15;

		if (instance == null) 
        {
            instance = this;

            alreadyMoved = false;
        } 
        else 
        {
        	throw new System.ApplicationException("Only one MapScreenCameraController per scene is allowed!");
        }
    }
    
    /// <summary>
    /// Will trigger a camera transition to the specified target. Always starts the transitions after the last ongoing one,
    /// so calling this repeatedly might lead to weird results and/or positions.
    /// </summary>
    /// <param name="target">the target to move the camera to</param>
    /// <param name="transitionSpeed">the movement speed the camera should move with</param>
    public static void transitionCameraTo(CameraTargets target, float transitionSpeed = 2.0f)
    {
        // Targets without a transform in the inspector fall back to positions set in code.
        CameraTargetTransform targetTransform = instance.targetTransforms.first(tr => tr.target == target);
        currentTarget = target;
        alreadyMoved = true;
        if (targetTransform == null) 
        {
            doFixedTransitionTo(target);
        } 
        else 
        {
            Vector3 targetPosition = targetTransform.positionAndRotation.position;
            Vector3 targetRotation = targetTransform.positionAndRotation.rotation.eulerAngles;
            instance.StartCoroutine(instance.FocusCameraAtPosition(targetPosition, targetRotation, transitionSpeed));
        }
    }
    
    /// <summary>
    /// A special variant used for focusing the last unlocked node. 
    /// Implies CameraTargets.LastUnlockedNode as target.
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="transitionSpeed">Transition speed.</param>
    public static void transitionCameraTo(CameraTargets target, Vector3 lastNodePosition, System.Action callback, float transitionSpeed = 2.0f) 
    {
        MapScreen.Instance.setIgnoreThisTap();
        
        if (target != CameraTargets.LastUnlockedNode)
        {
            throw new System.ApplicationException("transitionCameraTo(CameraTarget, Vector3) only callable with CameraTarget being 'LastUnlockedNode'");
        }
        
        currentTarget = target;
        instance.StartCoroutine(instance.FocusCameraThenCallback(lastNodePosition, 
                                                            new Vector3(60.73082f, 353.3978f, 0f), 
                                                            transitionSpeed, callback));
    }

    private IEnumerator FocusCameraThenCallback (Vector3 focusPoint, Vector3 focusRotation, float focusDuration, System.Action callback)
    {
        yield return StartCoroutine(FocusCameraAtPosition(focusPoint, focusRotation, focusDuration));
        if (callback != null) 
        {
            callback();
        }
    }
    
    private static void doFixedTransitionTo (CameraTargets target)
    {
        Vector3 targetPosition = Vector3.zero;
        Vector3 targetRotation = Vector3.zero;
        
        switch (target)
        {
            // Only LastUnlockedNode has a position in code, and it is the origin; other targets
            // log an error and move to zero.
            case CameraTargets.LastUnlockedNode:
                targetPosition = new Vector3(0f, 0f, 0f);
                break;
            default:
                Debug.Log("[error] camera target '"+ target +"' not specified (neither a target transform nor in code)!");
                break;
        }
        currentTarget = target;
        instance.StartCoroutine(instance.FocusCameraAtPosition(targetPosition, targetRotation));
    }


    /// <summary>
    /// Tweens a camera to look at a fixed point/node in the game.
    /// </summary>
    /// <param name="focusPoint">Focus point.</param>
    /// <param name="focusRotation">Rotation variable to accomodate the focus point.</param>
    /// <param name="focusDuration">Focus duration.</param>
    private IEnumerator FocusCameraAtPosition (Vector3 focusPoint, Vector3 focusRotation, float focusDuration=2.0f) 
    {
        //Tag this coroutine with the start
        float thisStartTime = Time.time;
        // Each call stamps the start time; an older coroutine stops once a newer call replaces the
        // stamp, so the latest move wins.
        lastFocusCameraCallTime = thisStartTime;

        float focusTimer = 0.0f;

        Vector3 startPos = Camera.main.transform.TransformPoint(Vector3.zero);

        // The camera sits finalDistanceToTarget units (15) back along the view direction and 1.7
        // units up, plus 2 units along the camera's current up.
        Vector3 targetPosition = focusPoint - Quaternion.Euler(focusRotation) * Vector3.forward * finalDistanceToTarget + Quaternion.Euler(focusRotation) * Vector3.up * 1.7f;

        Vector3 startRot = Camera.main.transform.rotation.eulerAngles;
        Vector3 endRot = focusRotation;

        // Angles are put into -180 to 180 so the lerp takes the short way round; for example, 350
        // becomes -10.
        startRot.z = fixAngle(startRot.z);
        endRot.z = fixAngle(endRot.z);
        startRot.y = fixAngle(startRot.y);
        endRot.y = fixAngle(endRot.y);

        targetPosition += Camera.main.transform.up * 2f;

        // A stale coroutine may stop partway through, leaving the camera between positions.
        while (focusTimer < focusDuration && thisStartTime == lastFocusCameraCallTime)
        {
            focusTimer += Time.deltaTime;
            float tweenRatio = Mathf.Min(focusTimer / focusDuration, 1.0f);
            tweenRatio = Easing.Cubic.easeInOut(tweenRatio);
            Camera.main.transform.position = Vector3.Lerp(startPos, targetPosition, tweenRatio);
            Camera.main.transform.rotation = Quaternion.Euler(Vector3.Lerp(startRot, endRot, tweenRatio));
            
            yield return null;
        }
        
        yield return null;
	}

    /// <summary>
    /// Maps an angle to about -180 to 180; only one 360 step is added or removed, so inputs above
    /// 720 are not fully reduced.
    /// </summary>
    public float fixAngle (float startAngle)
    {
        if(startAngle > 360.0f)
        {
            startAngle -= 360.0f;
        }
        
        if(startAngle < 0.0f)
        {
            startAngle += 360.0f;
        }
        
        if(startAngle > 180.0f)
        {
            startAngle -= 360.0f;
        }

        return startAngle;
    }
}
