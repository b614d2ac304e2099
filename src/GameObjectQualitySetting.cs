/*
 * Applies the scene quality choice to this object and its children. On Start, and again whenever
 * setSceneQualitySetting assigns a new setting, it reads the static high-quality flag and asks the
 * setting to swap materials on this object's MeshRenderer and on the renderer of each child
 * returned by FindChildren.
 */
using UnityEngine;

public class GameObjectQualitySetting : MonoBehaviour {

	public SceneQualitySetting sceneQualitySetting;
	
	// Use this for initialization
	void Awake () {
	
	}
	
	void Start () {
		updateObjectQuality();
	}
	
	void Update() {
	
	}
	  
	public void updateObjectQuality() {
		if(sceneQualitySetting == null) {
   			return;
   		}
			
		bool isHighQuality = SceneQualitySetting.isHighQualitySetting();		
		
		sceneQualitySetting.SwapRendererMaterial(GetComponent<MeshRenderer>(), isHighQuality);
	
		GameObject[] childObjects= gameObject.FindChildren();	

		foreach(GameObject child in childObjects) {

			sceneQualitySetting.SwapRendererMaterial(child.GetComponent<MeshRenderer>(), isHighQuality);						

		}	
	}	
    
	public void setSceneQualitySetting(SceneQualitySetting sqs) {
		sceneQualitySetting = sqs;
		updateObjectQuality();
	}

}
