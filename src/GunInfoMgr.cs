using UnityEngine;

/// <summary>
/// A gun (bow) model: the part that turns to aim, and the sight on it
/// </summary>
public class GunInfoMgr : MonoBehaviour {

    public GameObject totalGun;
    public GameObject miaozhunxin;
}
