/*
 * Base for objects placed on a board space. It exposes the space's row and column, which are -1
 * when off the board. It moves the object with a LeanTween move tween, tracking whether a move is
 * running and its target so repeated requests for nearly the same spot are ignored.
 */
using UnityEngine;

public class UIBoardElement : MonoBehaviour
{
	private bool m_Transitioning;

	/// <summary>
	/// Holds a far-off placeholder until the first move sets a real target.
	/// </summary>
	protected Vector3 m_TransitioningTo = Vector3.one * -99999f;

	public BoardSpace Space { get; set; }

	public int R
	{
		get
		{
			if (Space == null)
			{
				return -1;
			}
			return Space.row;
		}
	}

	public int C
	{
		get
		{
			if (Space == null)
			{
				return -1;
			}
			return Space.column;
		}
	}

	public Vector3 HomePosition
	{
		get
		{
			if (Space == null)
			{
				return Vector3.zero;
			}
			return Vector3.zero;
		}
	}

	public bool OnBoard
	{
		get
		{
			return Space != null;
		}
	}

	protected float TransitionSpeed
	{
		get
		{
			return 0f;
		}
	}

	public virtual bool InTransition
	{
		get
		{
			return m_Transitioning;
		}
		set
		{
			m_Transitioning = value;
		}
	}

	public virtual void TransitionComplete()
	{
		m_Transitioning = false;
	}

	public void TransitionToHome()
	{
		TransitionTo(HomePosition);
	}

	/// <summary>
	/// Distances ignore z and are compared squared against 1. A shift of (0.6, 0.7) gives 0.85, so
	/// that request is dropped.
	/// </summary>
	public void TransitionTo(Vector3 targetPos)
	{
		Vector3 position = base.transform.position;
		if (m_Transitioning)
		{
			Vector3 targetShift = m_TransitioningTo - targetPos;
			targetShift.z = 0f;
			if (targetShift.sqrMagnitude < 1f)
			{
				return;
			}
			// A target that differs from the current one cancels the running move before the new
			// one starts.
			CancelCurrentMove();
		}
		else
		{
			Vector3 toTarget = position - targetPos;
			toTarget.z = 0f;
			if (toTarget.sqrMagnitude < 1f)
			{
				return;
			}
		}
		// The duration is the distance divided by TransitionSpeed. The tween's completion calls
		// TransitionComplete, which clears the moving flag.
		float time = (targetPos - position).magnitude / TransitionSpeed;
		m_Transitioning = true;
		m_TransitioningTo = targetPos;
		LeanTween.move(base.gameObject, targetPos, time).setEase(LeanTweenType.easeOutQuad).setOnComplete(TransitionComplete)
			.setFrom(base.transform.position);
	}

	public void TransitionToUpright()
	{
		// Only the first active local-rotation tween is cancelled before rotating back to zero
		// over 0.2 s.
		LTDescr firstActiveTween = LeanTween.GetFirstActiveTween(base.gameObject, TweenAction.ROTATE_LOCAL);
		if (firstActiveTween != null)
		{
			firstActiveTween.cancel();
		}
		LeanTween.rotateLocal(base.gameObject, Vector3.zero, 0.2f);
	}

	public void CancelCurrentMove()
	{
		LTDescr firstActiveTween = LeanTween.GetFirstActiveTween(base.gameObject, TweenAction.MOVE);
		if (firstActiveTween != null)
		{
			firstActiveTween.cancel();
		}
	}
}
