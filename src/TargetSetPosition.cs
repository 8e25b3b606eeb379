using UnityEngine;

/// <summary>
/// The kind of target: 0 stands still, 1 moves from side to side
/// </summary>
public class TargetSetPosition : MonoBehaviour {

    public int targetType = 0;
    public float range = 1f;        // m to each side
    public float speed = 0.5f;      // rad/s
    private float time;

    public int GetTargetType()
    {
        return targetType;
    }

    void Update()
    {
        if (targetType == 1)
        {
            float last = Mathf.Sin(time * speed);
            time += Time.deltaTime;
            transform.position = transform.position + Vector3.right * (range * (Mathf.Sin(time * speed) - last));
        }
    }
}
