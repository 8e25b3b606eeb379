using UnityEngine;

/// <summary>
/// Shakes the target a moment when an arrow hits it
/// </summary>
public class ShakeEffect : MonoBehaviour {

    public float shakeTime = 0.3f;
    public float amplitude = 0.02f;
    private float timeLeft;
    private Vector3 offset;

    public void Shake()
    {
        timeLeft = shakeTime;
    }

    void Update()
    {
        transform.position = transform.position - offset;
        timeLeft -= Time.deltaTime;
        offset = timeLeft > 0 ? new Vector3(Random.Range(-amplitude, amplitude), Random.Range(-amplitude, amplitude), 0) : Vector3.zero;
        transform.position = transform.position + offset;
    }
}
