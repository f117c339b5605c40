using UnityEngine;

/// <summary>
/// A unit with another skin: Dino is the object that holds its Unit.
/// </summary>
public class CloneDinoWithDifferentSkin : MonoBehaviour
{
    public GameObject Dino;
}
