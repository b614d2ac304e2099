/*
 * Copies the MeshRenderer's sorting order into a public field every frame, after updates.
 */
using UnityEngine;


public class UISortLayerDebug : MonoBehaviour
{
	public int orderIndex;
	
	private void LateUpdate()
	{
		orderIndex = GetComponent<MeshRenderer>().sortingOrder;
	}
}
