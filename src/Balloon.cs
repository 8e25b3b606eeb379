using UnityEngine;

/// <summary>
/// Reward / Gift: a balloon that the arrow pops on its way to the target, winning coins by its colour
/// </summary>
public class Balloon : MonoBehaviour {

    public int color;
    public float radius = 0.2f;
    private Vector3 lastArrowPosition;

    void Update()
    {
        Vector3 arrow = PlayerAiming.Instance().arrowTransform.position;
        Vector3 center = transform.position;
        if (lastArrowPosition.z < center.z && arrow.z >= center.z)
        {
            Vector3 crossing = Vector3.Lerp(lastArrowPosition, arrow, (center.z - lastArrowPosition.z) / (arrow.z - lastArrowPosition.z));
            if (Vector3.Distance(crossing, center) < radius)
            {
                PlayerAiming.Instance().BalloonShoot(color);
                gameObject.SetActive(false);
            }
        }
        lastArrowPosition = arrow;
    }
}
