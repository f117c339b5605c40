using UnityEngine;

/// <summary>
/// Flies toward Target and is destroyed on reaching it or once it is gone. The shooter deals the
/// damage.
/// </summary>
public class ProjectileCollider : MonoBehaviour
{
    public Transform Target;
    public float Speed = 20f;

    void Update()
    {
        if (Target == null || Vector3.Distance(transform.position, Target.position) <= Speed * Time.deltaTime)
        {
            Destroy(gameObject);
            return;
        }

        transform.position += (Target.position - transform.position).normalized * Speed * Time.deltaTime;
    }
}
