using UnityEngine;

public static class MathUtil {

    /// <summary>Unclamped lerp: t beyond 0..1 goes on along the line.</summary>
    public static Vector3 LerpX(Vector3 from, Vector3 to, float t)
    {
        return from + (to - from) * t;
    }

    /// <summary>Wraps an angle into min..max by whole turns (350 in -180..180 is -10).</summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        while (angle > max) angle -= 360;
        while (angle < min) angle += 360;
        return angle;
    }
}
