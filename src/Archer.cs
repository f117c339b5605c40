using UnityEngine;

/// <summary>
/// Marks an archer: archers never spread and don't count toward an enemy's attackers.
/// </summary>
public class Archer : MonoBehaviour
{
}
