using UnityEngine;

/// <summary>
/// Takes a photo of the scene (a blank texture: nothing is rendered)
/// </summary>
public class PhotographObj : MonoBehaviour {

    public Texture curPhoto;
    private static PhotographObj _instance;

    void Awake()
    {
        // The last object to wake becomes the instance. GetInstance gives null before any has
        // woken.
        _instance = this;
    }

    public static PhotographObj GetInstance()
    {
        return _instance;
    }

    public void PhotoObject()
    {
        curPhoto = new Texture2D(Screen.width, Screen.height);
    }
}
