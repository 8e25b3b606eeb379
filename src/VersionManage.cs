using UnityEngine;

/// <summary>
/// The version's assets: the gun of each bow
/// </summary>
public class VersionManage : MonoBehaviour {

    public static VersionManage _instance;
    public GameObject[] gun;

    void Awake()
    {
        _instance = this;
    }
}
