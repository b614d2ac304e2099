/*
 * Adds withAlpha, which returns a copy of a Color struct with its alpha replaced.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class UnityExtensions {
    public static Color withAlpha(this Color color, float alpha) {
        color.a = alpha;
        return color;
    }
}
