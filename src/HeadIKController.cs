using UnityEngine;

/// <summary>
/// Turns Head toward the target set by SetTarget.
/// </summary>
public class HeadIKController : MonoBehaviour
{
    public Transform Head;

    private Transform m_Target;

    public void SetTarget(Transform target)
    {
        m_Target = target;
    }

    public void ResetState()
    {
        m_Target = null;
    }

    void LateUpdate()
    {
        if (m_Target != null && Head != null)
        {
            Head.rotation = Quaternion.LookRotation(m_Target.position - Head.position);
        }
    }
}
