using UnityEngine;

/* Sets the sprite's sorting layer and sorting order on startup.
*/
[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour
{
  public string sortingLayerName = "Default";
  public int sortingOrder = 2;

  /// <summary>
  /// Runs in the editor as well, and needs a Renderer on the same object.
  /// </summary>
  void Awake()
  {
    GetComponent<Renderer>().sortingLayerName = sortingLayerName;
    GetComponent<Renderer>().sortingOrder = sortingOrder;
  }
}
