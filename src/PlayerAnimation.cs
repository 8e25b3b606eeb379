using UnityEngine;

/// <summary>
/// The player's fire animation: the arrow leaves once it has played
/// </summary>
public class PlayerAnimation : MonoBehaviour {

    public float fireTime = 0.1f;
    private float flyingTime;

    void Update()
    {
        flyingTime = GameController.Instance().arrowState == GameState.Flying ? flyingTime + Time.deltaTime : 0;
    }

    public bool IsFireAnimationPlayed()
    {
        return flyingTime >= fireTime;
    }
}
