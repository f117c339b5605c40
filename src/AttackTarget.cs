using UnityEngine;

/// <summary>
/// Marks the child that heads look at.
/// </summary>
public class AttackTarget : MonoBehaviour
{
}
