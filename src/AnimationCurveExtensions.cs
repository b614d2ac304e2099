using UnityEngine;


public static class AnimationCurveExtensions
{
    private static bool Between(float x, float a, float b)
    {
        if (x < Mathf.Min(a,b))
        {
            return false;
        }

        if (x > Mathf.Max(a,b))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Samples the curve every delta from the first key to the last. Example: a span of 1.0 with
    /// delta 0.3 gives ceil(3.33) + 1 = 5 samples at 0, 0.3, 0.6, 0.9 and 1.2, so the last one can
    /// go past the end of the curve. delta must be greater than 0.
    /// </summary>
    public static Keyframe[] Slice(this AnimationCurve m, float delta)
    {
        var startTime = m.keys[0].time;
        var finalTime = m.keys[m.keys.Length - 1].time;

        var sliceCount = Mathf.CeilToInt((finalTime - startTime) / delta) + 1;

        var result = new Keyframe[sliceCount];

        for (int i = 0; i < sliceCount; i++)
        {
            var time = startTime + i * delta;
            result[i] = new Keyframe(time, m.Evaluate(time));
        }

        return result;
    }

    // Unity's AnimationCurve.Evaluate has some infuriating constraints, one of which is that it can't find
    // keyframes outside the range of the AnimationCurve. This method will solve for a result for keyframes
    // that don't even exist in the animation, which is especially useful for determining results that aren't
    // *in* the keyframes, such as the integer number of rows or columns in a given display.
    // Code is based on : http://stackoverflow.com/questions/10730038/obtaining-parametric-equation-for-an-animationcurve

    public static float FindApproximate(this Keyframe[] keys, float targetValue)
    {
        if (keys.Length == 0)
        {
            return 0;
        }

        var closestValue = Mathf.Abs(targetValue - keys[0].value);
        var closestTime = keys[0].time;

        for (int kx = 0; kx < keys.Length - 1; kx++)
        {
            var leftKey = keys[kx + 0];
            var rightKey = keys[kx + 1];

            if (Between(targetValue, leftKey.value, rightKey.value))
            {
                // Linear interpolation on time. A flat segment with equal values divides by zero.
                float percent = (targetValue - leftKey.value) / (rightKey.value - leftKey.value);
                return leftKey.time + percent * (rightKey.time - leftKey.time);
            }
            else
            {
                var possibleClosest = Mathf.Abs(targetValue - rightKey.value);
                if (possibleClosest < closestValue)
                {
                    closestValue = possibleClosest;
                    closestTime = rightKey.time;
                }
            }
        }

        // When no segment spans the target, the time of the key whose value is closest is
        // returned.
        return closestTime; // No intersections found
    }

    /// <summary>
    /// Returns the time of the highest value; on a tie, the earliest key wins.
    /// </summary>
    public static float CalculateApex(this Keyframe[] keys)
    {
        if (keys.Length == 0)
        {
            return 0f;
        }

        var apexValue = keys[0].value;
        var apexTime = keys[0].time;

        for (int kx = 1; kx < keys.Length; kx++)
        {
            var k = keys[kx];
            if (k.value > apexValue)
            {
                apexValue = k.value;
                apexTime = k.time;
            }
        }

        return apexTime;
    }
}
