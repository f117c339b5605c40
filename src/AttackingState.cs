using UnityEngine;

/// <summary>
/// On the "Attacking" state. Sets the animator's "Attacking" bool while in the state, and raises
/// an attack event once a cycle, when normalizedTime reaches AttackNormalizedTime.
/// </summary>
public class AttackingState : StateMachineBehaviour
{
    public float AttackNormalizedTime;

    private float m_NextEventTime;
    private bool m_AttackEvent;
    private bool m_FinishedEvent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Attacking", true);
        m_NextEventTime = AttackNormalizedTime;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (stateInfo.normalizedTime >= m_NextEventTime)
        {
            m_AttackEvent = true;
            m_NextEventTime += 1f;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool("Attacking", false);
        m_FinishedEvent = true;
    }

    public bool PopAttackEvent()
    {
        var attackEvent = m_AttackEvent;
        m_AttackEvent = false;
        return attackEvent;
    }

    public bool PopFinishedEvent()
    {
        var finishedEvent = m_FinishedEvent;
        m_FinishedEvent = false;
        return finishedEvent;
    }
}
