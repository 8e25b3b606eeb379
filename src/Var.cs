/// <summary>
/// Bow and arrow tables
/// </summary>
public static class Var {
    // range of each bow in m: a target further than this + 1 is not reached
    public static float[] bowDistance = { 20f, 25f, 30f, 35f, 40f, 45f, 50f };
    // aim speed of each bow; the stabilizer reads one bow further (up to index 6)
    public static float[] bowAimSpeedRatio = { 1.0f, 1.1f, 1.2f, 1.3f, 1.4f, 1.5f, 1.5f };
    // wind that each arrow ignores
    public static float[] arrowStability = { 1f, 2f, 3f };
}
