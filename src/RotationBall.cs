using UnityEngine;

/// <summary>
/// Turns a UI ball about z by angle degrees over seconds, then removes itself.
/// </summary>
public class RotationBall : MonoBehaviour
{
    float angle;
    float seconds;
    float elapsed = 0f;
    float turned = 0f;

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = seconds > 0f ? Mathf.Min(elapsed / seconds, 1f) : 1f;
        // Each frame turns up to angle * t, so the ball ends exactly angle degrees round.
        transform.Rotate(0f, 0f, angle * t - turned);
        turned = angle * t;
        if (t >= 1f)
        {
            Destroy(this);
        }
    }

    public static void AttachGameObject(GameObject go, float angle, float seconds)
    {
        RotationBall rb = go.AddComponent<RotationBall>();
        rb.angle = angle;
        rb.seconds = seconds;
    }
}
