/*
 * Stores a map node's level number, lock override, god-ray switch and level info, and shows them
 * on an attached MapNodeBase's child objects. Each setter only stores its value and raises a dirty
 * flag. The next Update that finds a base attached applies all the values at once and clears the
 * flag, so several setter calls in one frame cause one refresh.
 */
using UnityEngine;

// Decides what a Map Node should look like and how it should function.
public class MapNode : MonoBehaviour
{
	private MapNodeBase nodeBase;
	private int levelNumber;
	private bool updateNodeBase = false;
	private bool godRayEnabled = false;
	private LevelInfo levelInfo;
	private bool forceLock = false;

	void Awake()
	{
	}
	
	public MapNodeBase getNodeBase()
	{
		return nodeBase;
	}
	
	public void SetNodeBase(MapNodeBase _nodeBase)
	{
		nodeBase = _nodeBase;

		if (nodeBase != null)
		{
			// Parenting the base with zero local position and rotation places it exactly on this
			// node. A null base still raises the flag, but Update waits until a base is set.
			nodeBase.transform.parent = this.transform;
			nodeBase.transform.localPosition = Vector3.zero;
			nodeBase.transform.localRotation = Quaternion.identity;
		}

		updateNodeBase = true;
	}

	public void setForceLocked(bool forceLock)
	{
		this.forceLock = forceLock;
		updateNodeBase = true;
	}

	public void setLevelNumber( int levelNumber)
	{
		this.levelNumber = levelNumber;
		updateNodeBase = true;
	}

	public void enableGodRay( bool enabled)
	{
		this.godRayEnabled = enabled;
		updateNodeBase = true;
	}

	public void doNodeShake()
	{
		// We try to play the arrival animation

		Animator animation = transform.GetChild(0).GetComponent<Animator>(); //The base is always the first child
		animation.enabled = true;
		animation.Play("node_base_arrival");
	}

	public void setLevelInfo( LevelInfo levelInfo)
	{
		this.levelInfo = levelInfo;
		updateNodeBase = true;
	}

	void Update()
	{
		if (updateNodeBase && nodeBase != null)
		{
			updateNodeBase = false;

			if (nodeBase.levelNumberText != null)
			{
				// Level numbers are stored from zero, so level 0 is shown as "1".
				nodeBase.levelNumberText.text = (levelNumber+1).ToString();
				nodeBase.levelNumberText.gameObject.SetActive(true);
			}

			if (nodeBase.godRay != null)
			{
				nodeBase.godRay.SetActive(godRayEnabled);
			}

			if (nodeBase.lockMode != null)
			{
				nodeBase.lockMode.SetActive(levelInfo.isLocked);
			}


			if (nodeBase.powerNode != null)
			{
				nodeBase.powerNode.SetActive(levelInfo.doesUnlockPowerInStore && !levelInfo.isCompleted );
			}

			// This runs after the number text was switched on above, so a locked node hides it
			// again. For example, an unlocked level with numStars 2 shows gem1 and gem2 and leaves
			// gem3 and the diamond off.
			if (true == levelInfo.isLocked || forceLock)
			{
				nodeBase.diamondGem.SetActive(false);
				nodeBase.gem1.SetActive(false);
				nodeBase.gem2.SetActive(false);
				nodeBase.gem3.SetActive(false);
				nodeBase.levelNumberText.gameObject.SetActive(false);
			}
			else
			{
				nodeBase.gem1.SetActive(levelInfo.numStars >= 1);
				nodeBase.gem2.SetActive(levelInfo.numStars >= 2);
				nodeBase.gem3.SetActive(levelInfo.numStars >= 3);
				nodeBase.diamondGem.SetActive(levelInfo.numStars >= 3);
			}
		}
	}
}
