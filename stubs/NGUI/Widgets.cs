// Stand-in for NGUI (global namespace, as NGUI has it): widgets that hold what they show, the UI
// camera lookup and EventDelegate. Nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";

    public void MakePixelPerfect() { }
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UICamera : MonoBehaviour
{
    /// <summary>The active UICamera on <paramref name="layer"/>.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        foreach (UICamera c in FindObjectsOfType<UICamera>())
            if (c.gameObject.layer == layer) return c;
        return null;
    }
}

public class EventDelegate
{
    private readonly MonoBehaviour target;
    private readonly string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute() { target.GetType().GetMethod(methodName).Invoke(target, null); }
}
