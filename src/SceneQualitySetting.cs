/*
 * Applies a two-level graphics quality choice to the current scene. On Start it reads or decides
 * between high and low, sets the Unity quality level, swaps the listed materials on mesh
 * renderers, toggles objects that belong to one level, and switches shadow volumes. The choice is
 * stored in PlayerPrefs under DB_COLUMN and is seeded from a hardware check on first run. Static
 * helpers also describe the device as tab-separated text and supply low and high screen
 * resolutions.
 */
using UnityEngine;

public class SceneQualitySetting : MonoBehaviour {

	public const string DB_COLUMN = "_quality";

	public void updateQuality() {
		bool highQualitySetting = isHighQualitySetting();
		
		// Quality list index 0 is used for high and index 1 for low. The second argument also
		// applies the level's expensive changes.
		QualitySettings.SetQualityLevel((highQualitySetting==true)?0:1,true);
		
		SwapMaterials(highQualitySetting);
		
		switchQualityExclusiveObjects(highQualitySetting);
		
		switchShadows(highQualitySetting);
		
	}

	public ShadowVolumeRenderer shadowVolumeRenderer;
	
	/// <summary>
	/// On high quality the shadow renderer object is activated and the component enabled. On low
	/// quality the object is kept active for 0.3 seconds, with a LeanTween value tween serving only
	/// as a timer, and then deactivated. Every object tagged ShadowCylinder must carry a
	/// ShadowVolume component, whose enabled flag follows the setting.
	/// </summary>
	private void switchShadows(bool isHQ) {
		if(shadowVolumeRenderer == null) return;
		
		if(isHQ) {
			shadowVolumeRenderer.gameObject.SetActive(true);
			shadowVolumeRenderer.enabled = true;
		}else {
			shadowVolumeRenderer.gameObject.SetActive(true);
			LeanTween.value(gameObject, 0f, 1f, 0.3f).setOnComplete(()=>{
				shadowVolumeRenderer.gameObject.SetActive(false);
			});
		}
		
		GameObject.FindGameObjectsWithTag("ShadowCylinder")
		
		.forEach((sv)=>{
			sv.GetComponent<ShadowVolume>().enabled = isHQ;
		});
	}

	/// <summary>
	/// A diagnostic that collects the distinct shared materials of all Renderer objects and logs
	/// how many use a shader whose name contains shaderName, compared in lower case, along with
	/// each material and shader name.
	/// </summary>
	public void FindAllObjectsUsingShader(string shaderName) {
        Debug.LogError("should be FindObjectsOfTypeAll to get hidden objects, too. But not supported in Unity used on the build machine [buildhost.example:MatchThree_iOS_Unity5.");
        Renderer[] renderers  = (Renderer[]) Object.FindObjectsOfTypeAll(typeof(Renderer));
        System.Collections.Generic.List<Material> materials = new System.Collections.Generic.List<Material>();
        foreach (var renderer in renderers) {
			foreach (var mat in renderer.sharedMaterials) {
				if (!materials.Contains(mat)) {
					materials.Add(mat);
				}
			}
		}
		int count = 0;
		string names = string.Empty;
		foreach (Material mat in materials) {
			if (mat != null && mat.shader != null && mat.shader.name != null && (mat.shader.name.ToLower().Contains(shaderName.ToLower()))) {
				names += string.Empty + mat.name + ": " + mat.shader.name + "\n";
				count++;
			}
		}
		names = string.Empty + count + " materials using shader " + shaderName + " found:\n" + names;
		Debug.Log(names);
	}

	/// <summary>
	/// Pairs a high-quality material with the low-quality material that replaces it.
	/// </summary>
	[System.Serializable]
	public class MaterialSwap
	{
		public Material matHQ;
		public Material matLQ;
		
	}
	public MaterialSwap[] materialSwaps;
	public GameObject[] objectsExclusiveToSettingLQ;
	
	public GameObject[] objectsExclusiveToSettingHQ;
	
    /// <summary>
    /// Replaces each slot that matches one side of any pair with its partner for the requested
    /// level. For example, in low quality a slot holding a pair's matHQ becomes its matLQ. Null
    /// slots and materials that belong to no pair stay unchanged. materialSwaps must be assigned.
    /// </summary>
    public void SwapRendererMaterial(MeshRenderer renderer, bool highQualitySetting) {
		if (renderer == null) return;
        Material[] mats = renderer.sharedMaterials;
		for (int matID=0; matID< mats.Length; matID++)
        {
            if (mats[matID] == null) continue;
			for (int s = 0; s < materialSwaps.Length; s++) {
				if (!highQualitySetting && mats[matID] == materialSwaps[s].matHQ) {
                    mats[matID] = materialSwaps[s].matLQ;
                }
				if (highQualitySetting && mats[matID] == materialSwaps[s].matLQ) {
                    mats[matID] = materialSwaps[s].matHQ;
                }
			}
		}
        // sharedMaterials returns a copy of the array, so the edited array must be assigned back
        // for the change to take effect.
        renderer.sharedMaterials = mats;

	}

    public void SwapMaterials(bool highQualitySetting) {
        // FindObjectsOfType returns only active objects. In updateQuality this pass runs before
        // switchQualityExclusiveObjects, so objects activated there keep their current materials.
        MeshRenderer[] meshRenderers = FindObjectsOfType<MeshRenderer>();
		foreach (var meshRenderer in meshRenderers) {
			SwapRendererMaterial(meshRenderer, highQualitySetting);
		}		
	}

    /// <summary>
    /// Both arrays must be assigned with no null entries. Low-quality objects are active exactly
    /// when high-quality ones are not.
    /// </summary>
    public void switchQualityExclusiveObjects(bool highQualitySetting) {
		foreach (var item in objectsExclusiveToSettingLQ) {
			item.SetActive(!highQualitySetting);
		}
		foreach (var item in objectsExclusiveToSettingHQ) {
			item.SetActive(highQualitySetting);
		}
	}
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		updateQuality();
	}
	
	private void Update()
	{
		
	}

     /// <summary>
     /// Returns the stored choice when one exists, where 1 means high. Otherwise it computes the
     /// recommendation once and stores it, so a saved choice is never overridden by the hardware
     /// check.
     /// </summary>
     public static bool isHighQualitySetting() {

		bool hasLastQualitySetting = PlayerPrefs.HasKey(DB_COLUMN);
        if (hasLastQualitySetting) {
            return PlayerPrefs.GetInt(DB_COLUMN,0) == 1;
        }
        bool isRecommended = isHighQualityRecommended();

        PlayerPrefs.SetInt(DB_COLUMN, isRecommended ? 1 : 0);
        return isRecommended;
	}
	
	/// <summary>
	/// Requires shader level 30 or higher, and rejects operating system names containing "windows
	/// xp" or "vista" in lower case.
	/// </summary>
	public static bool isHighQualitySupported()
	{
		return SystemInfo.graphicsShaderLevel >= 30 && 
            !SystemInfo.operatingSystem.ToLower().Contains("windows xp") && 
            !SystemInfo.operatingSystem.ToLower().Contains("vista");
	}
	
	public static bool isHighQualityRecommended()
	{
        return isHighQualitySupported() && isDeviceGoodEnough();
	}
	

	/// <summary>
	/// This returns true, so the recommendation equals isHighQualitySupported.
	/// </summary>
	private static bool isDeviceGoodEnough()
	{
		return true;
	}
	
	/// <summary>
	/// Emits tab-prefixed fields in a fixed order. key adds the field names and value adds the
	/// readings, so key alone gives a header row and value alone gives a matching data row. The
	/// device name and unique identifier go through Analytics.getHashSha256 instead of appearing as
	/// read.
	/// </summary>
	public static string GetSystemInfoString(bool key, bool value)
	{
		return ((key ? "\tdeviceModel" : "") + (value ? "\t" + SystemInfo.deviceModel : "") +
					(key ? "\tdeviceHash" : "") + (value ? "\t" + Analytics.getHashSha256(SystemInfo.deviceName) : "") +
					(key ? "\tdeviceType" : "") + (value ? "\t" + SystemInfo.deviceType : "") +
					(key ? "\tdeviceID" : "") + (value ? "\t" + Analytics.getHashSha256(SystemInfo.deviceUniqueIdentifier) : "") +
					(key ? "\tgraphicsDeviceID" : "") + (value ? "\t" + SystemInfo.graphicsDeviceID : "") +
					(key ? "\tgraphicsDeviceName" : "") + (value ? "\t" + SystemInfo.graphicsDeviceName : "") +
					(key ? "\tgraphicsDeviceVendor" : "") + (value ? "\t" + SystemInfo.graphicsDeviceVendor : "") +
					(key ? "\tgraphicsDeviceVendorID" : "") + (value ? "\t" + SystemInfo.graphicsDeviceVendorID : "") +
					(key ? "\tgraphicsDeviceVersion" : "") + (value ? "\t" + SystemInfo.graphicsDeviceVersion : "") +
					(key ? "\tgraphicsMemorySize" : "") + (value ? "\t" + SystemInfo.graphicsMemorySize : "") +
					(key ? "\tgraphicsMultiThreaded" : "") + (value ? "\t" + SystemInfo.graphicsMultiThreaded : "") +
					(key ? "\tgraphicsShaderLevel" : "") + (value ? "\t" + SystemInfo.graphicsShaderLevel : "") +
					(key ? "\tnpotSupport" : "") + (value ? "\t" + SystemInfo.npotSupport : "") +
					(key ? "\toperatingSystem" : "") + (value ? "\t" + SystemInfo.operatingSystem : "") +
					(key ? "\tprocessorCount" : "") + (value ? "\t" + SystemInfo.processorCount : "") +
					(key ? "\tprocessorType" : "") + (value ? "\t" + SystemInfo.processorType : "") +
					(key ? "\tsupportedRenderTargetCount" : "") + (value ? "\t" + SystemInfo.supportedRenderTargetCount : "") +
					(key ? "\tsupports3DTextures" : "") + (value ? "\t" + SystemInfo.supports3DTextures : "") +
					(key ? "\tsupportsAccelerometer" : "") + (value ? "\t" + SystemInfo.supportsAccelerometer : "") +
					(key ? "\tsupportsComputeShaders" : "") + (value ? "\t" + SystemInfo.supportsComputeShaders : "") +
					(key ? "\tsupportsGyroscope" : "") + (value ? "\t" + SystemInfo.supportsGyroscope : "") +
					(key ? "\tsupportsImageEffects" : "") + (value ? "\t" + SystemInfo.supportsImageEffects : "") +
					(key ? "\tsupportsInstancing" : "") + (value ? "\t" + SystemInfo.supportsInstancing : "") +
					(key ? "\tsupportsLocationService" : "") + (value ? "\t" + SystemInfo.supportsLocationService : "") +
					(key ? "\tsupportsRenderTextures" : "") + (value ? "\t" + SystemInfo.supportsRenderTextures : "") +
					(key ? "\tsupportsRenderToCubemap" : "") + (value ? "\t" + SystemInfo.supportsRenderToCubemap : "") +
					(key ? "\tsupportsShadows" : "") + (value ? "\t" + SystemInfo.supportsShadows : "") +
					(key ? "\tsupportsSparseTextures" : "") + (value ? "\t" + SystemInfo.supportsSparseTextures : "") +
					(key ? "\tsupportsStencil" : "") + (value ? "\t" + SystemInfo.supportsStencil : "") +
					(key ? "\tsupportsVibration" : "") + (value ? "\t" + SystemInfo.supportsVibration : "") +
					(key ? "\tsystemMemorySize" : "") + (value ? "\t" + SystemInfo.systemMemorySize : ""));
	}

    public static Resolution getLowRes()
    {
        return new Resolution { width = 800, height = 600 };
    }

    /// <summary>
    /// Uses the last entry of Screen.resolutions and throws if that list is empty. A portrait entry
    /// keeps its width and gets a 16:9 landscape height, so 1080 by 1920 becomes 1080 by 608.
    /// </summary>
    public static Resolution getHighRes() {
        Resolution highestResolution = Screen.resolutions[Screen.resolutions.Length - 1];
        Resolution result = new Resolution();
        result.width = highestResolution.width;
        result.height = highestResolution.height;
        if (highestResolution.width < highestResolution.height) {
            result.width = highestResolution.width;
            result.height = Mathf.RoundToInt(highestResolution.width / 1.777777f);
        }
        return result;
    }
}
