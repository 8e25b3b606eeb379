// Stand-in for NGUI's tweens (global namespace): while enabled, each frame moves its value from
// `from` to `to` over `duration` seconds, then stops.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    private float factor;

    public void ResetToBeginning()
    {
        factor = 0;
        Sample(0);
    }

    public void PlayForward() { enabled = true; }

    protected abstract void Sample(float f);

    /// <summary>
    /// Unlike NGUI's tweener, this stub has no delay, curve or loop style: it plays once, linearly,
    /// then stops.
    /// </summary>
    private void Update()
    {
        factor = Mathf.Min(factor + Time.deltaTime / duration, 1);
        Sample(factor);
        if (factor >= 1) enabled = false;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;

    protected override void Sample(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        w.color.a = from + (to - from) * f;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void Sample(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = new Vector3(1, 1, 1), to = new Vector3(1, 1, 1);

    protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}
