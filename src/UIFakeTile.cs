/*
 * Start runs StartRotations, an empty public method, when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFakeTile : MonoBehaviour
{
    int animatingTiles;
    public int maxAllowedAnims = 3;

	public float minimumWait = 0.2f;

	public float maximumWait = 0.4f;

	private void Start()
	{
		StartRotations();
	}

	public void StartRotations()
	{
	}
}
