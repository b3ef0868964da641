using UnityEngine;
using ValmeVia.Framework.PropertySet;

/// <summary>
/// Launch maths for the AI throws.
/// </summary>
public static class PhysicalTools
{
    /// <summary>
    /// The launch that carries a body from start to end on an arc whose top is height above the
    /// higher end. power is a velocity (StartMove gives an impulse of power × mass), time the whole
    /// flight and upPhaseTime the climb to the top. k is the least rise, so the climb never takes
    /// zero time (StartMove divides the spin of guns and bombs by upPhaseTime).
    /// </summary>
    public static PowerTime FindInitialVelocity(Vector3 start, Vector3 end, float height, Vector3 gravity, float k)
    {
        float g = -gravity.y;
        float top = Mathf.Max(start.y, end.y) + Mathf.Max(height, k);
        float upSpeed = Mathf.Sqrt(2 * g * (top - start.y));
        PowerTime result;
        result.upPhaseTime = upSpeed / g;
        result.time = result.upPhaseTime + Mathf.Sqrt(2 * (top - end.y) / g);
        result.power = new Vector3((end.x - start.x) / result.time, upSpeed, (end.z - start.z) / result.time);
        // Each physics step adds gravity before it moves the body, so the launch takes half a
        // step of gravity back and the body stays on the arc.
        result.power -= gravity * (Time.fixedDeltaTime * 0.5f);
        return result;
    }
}
