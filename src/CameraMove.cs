using UnityEngine;

/// <summary>
/// The camera follows the flying arrow: the whole way for the long shot (effect 0), half of it for a
/// normal shot (2), not at all for a short one (4); in place again once the shot is over.
/// </summary>
public class CameraMove : MonoBehaviour {

    public Vector3 followOffset = new Vector3(0, 0.2f, -1.5f);     // behind the arrow
    public int effect = 2;
    private Vector3 homePosition;

    void Awake()
    {
        homePosition = transform.localPosition;
    }

    public void InitSlowEffect(int effect, float time)
    {
        this.effect = effect;
    }

    /// <param name="t">how far the arrow has flown, 0..1 (more is kept at 1)</param>
    public void SlowUpdate(float t)
    {
        transform.localPosition = homePosition;
        Vector3 follow = PlayerAiming.Instance().arrowTransform.position + followOffset;
        transform.position = Vector3.Lerp(transform.position, follow, Mathf.Clamp(t, 0, 1) * (1 - effect / 4f));
    }

    void Update()
    {
        GameState state = GameController.Instance().arrowState;
        if (state != GameState.Flying && state != GameState.Dead)
        {
            transform.localPosition = homePosition;
        }
    }
}
