/*
 * Turns on the lightning child objects for each arc direction the match reports, looks up the
 * colour pair for the gem type, and pulses the attached light between black and that pair's first
 * colour.
 */
using System;
using UnityEngine;

public class LightingParticlesColor : MonoBehaviour
{
  [Serializable]
  public class ParticleColor
  {
    public GemType type;
    public Color color1;
    public Color color2;
  }

  public ParticleColor[] handDefinedColors;

  public Light light;

  public float particleTime = 0.5f;
  private ParticleColor currentColor;

  public void runEffect(GemType type, UIGemMatchEffectExtensions.GemArcPosition arcs)
  {
    if (arcs.isLeft)
      gameObject.FindChildByName("LightningLeft").SetActive(true);
    if (arcs.isRight)
      gameObject.FindChildByName("LightningRight").SetActive(true);
    if (arcs.isUp)
      gameObject.FindChildByName("LightningUp").SetActive(true);
    if (arcs.isDown)
      gameObject.FindChildByName("LightningDown").SetActive(true);

    currentColor = getColorSet(type);
    startLight();
  }

  void startLight()
  {
    if (light != null)
    {
      light.gameObject.SetActive(true);

      // Each leg of the ping-pong lasts half of particleTime, so one black-to-colour-and-back
      // pulse spans particleTime.
      LeanTween.value(light.gameObject, Color.black, currentColor.color1, particleTime / 2).setOnUpdate((Color f) =>
        {
          light.color = f;
        }).setLoopPingPong().setRepeat(2);
    }
  }

  public ParticleColor getColorSet(GemType type)
  {
    foreach (ParticleColor set in handDefinedColors)
    {
      if (set != null && set.type == type)
      {
        return set;
      }
    }

    // Null entries are skipped, and when no entry matches the type, the last entry in the array is
    // the fallback.
    return handDefinedColors[handDefinedColors.Length - 1];
  }
}
