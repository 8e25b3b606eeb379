/*
 * Moves an arrow object by itself. Init starts a straight, linear flight over a given time, Update
 * advances it each frame and runs the stored EventDelegate on arrival, and SetOffset then decides
 * what later frames do with it.
 */
using UnityEngine;

/// <summary>
/// An arrow left in the scene: it can fly in by itself (Init), then a hit stays stuck to the target
/// and a miss flies on
/// </summary>
public class ArrowAuto : MonoBehaviour {

    public Transform targetTransform;
    public GameController gameController;
    private Interpolator flight;
    private Vector3 from;
    private Vector3 to;
    private EventDelegate onFinished;
    private bool stuck;
    private Vector3 offset;
    private Vector3 speed;

    public void Init(GameController gc, Transform target, Vector3 from, Vector3 to, float time)
    {
        gameController = gc;
        targetTransform = target;
        this.from = from;
        this.to = to;
        flight = Interpolator.CREATE(Interpolator.EaseType.Linear, 0, 1, time);
        transform.position = from;
    }

    public void SetOnFinished(EventDelegate onFinished)
    {
        this.onFinished = onFinished;
    }

    public void SetOffset(int score, Vector3 speed)
    {
        // Any score but -1 keeps the arrow pinned to the target, so -1 is the miss case.
        stuck = score != -1;
        // The offset is taken from where the arrow is now, so later frames keep it at that spot on
        // a moving or shaking target.
        offset = transform.position - targetTransform.position;
        this.speed = speed;
    }

    void Update()
    {
        if (flight != null)
        {
            flight.Update();
            transform.position = Vector3.Lerp(from, to, flight.Get());
            if (flight.IsCompleted())
            {
                // Cleared before the delegate runs, so the delegate fires once and later frames
                // fall to the stuck or flying branches.
                flight = null;
                if (onFinished != null)
                {
                    onFinished.Execute();
                }
            }
        }
        else if (stuck)
        {
            transform.position = targetTransform.position + offset;
        }
        else if (transform.position.y > 0)
        {
            transform.position = transform.position + speed * Time.deltaTime;
        }
    }
}
