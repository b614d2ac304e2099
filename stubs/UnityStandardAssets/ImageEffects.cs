// Stand-in for the engine's standard image-effect assets (ImageEffectBase, the distortion helper,
// the blur effect): they hold their material and settings; the picture passes through unchanged
// (the renderer's part).
using UnityEngine;

namespace UnityStandardAssets.ImageEffects {

	public class ImageEffectBase : MonoBehaviour {
		public Shader shader;
		Material m_Material;

		protected virtual void Start() {
			if (shader == null) enabled = false;
		}

		protected Material material => m_Material ??= new Material(shader);

		protected virtual void OnDisable() {
			if (m_Material) DestroyImmediate(m_Material);
		}
	}

	public static class ImageEffects {
		/// <summary>Hands the twist settings to the material and copies the image through it.</summary>
		public static void RenderDistortion(Material material, RenderTexture source, RenderTexture destination, float angle, Vector2 center, Vector2 radius) {
			material.SetVector("_CenterRadius", new Vector4(center.x, center.y, radius.x, radius.y));
			material.SetFloat("_Angle", angle * Mathf.Deg2Rad);
			Graphics.Blit(source, destination, material);
		}
	}

	public class BlurOptimizedCustom : MonoBehaviour {
		public float fadeAmount;
	}
}
