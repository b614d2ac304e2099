using UnityEngine;

/*
* This is being added to manage a problem where the transform doesn't scale along with the 
* particle effect if the transform scale is modified.
*/
[ExecuteInEditMode]
public class ParticleScaler : MonoBehaviour
{
  private ParticleSystem[] _particleSystems;
  private float[] _sizePerScale;

  /// <summary>
  /// Child systems are found once and cached; systems added later are not picked up.
  /// </summary>
  private ParticleSystem[] particleSystems
  {
    get
    {
      if (_particleSystems == null)
      {
        _particleSystems = GetComponentsInChildren<ParticleSystem>();
        _sizePerScale = new float[_particleSystems.Length];
        float startScale = transform.lossyScale.magnitude;
        for (int i = 0; i < _particleSystems.Length; ++i)
        {
          if (_particleSystems[i] != null)
            _sizePerScale[i] = startScale > 0f ? _particleSystems[i].startSize / startScale : _particleSystems[i].startSize;
        }
      }
      return _particleSystems;
    }
  }

  void Update()
  {
    var systems = particleSystems;
    // The magnitude of lossyScale is used, so a uniform scale of 1 gives about 1.73, not 1.
    float scale = transform.lossyScale.magnitude;
    for (int i = 0; i < systems.Length; ++i)
    {
      var system = systems[i];
      if (system == null)
        continue;

      system.startSize = _sizePerScale[i] * scale;
    }
  }
}
