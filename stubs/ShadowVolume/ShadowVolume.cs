// Stand-in for the shadow-volume rendering asset: the components hold their enabled state and
// draw nothing (the renderer's part).
using UnityEngine;

public class ShadowVolume : MonoBehaviour { }

public class ShadowVolumeRenderer : MonoBehaviour { }
