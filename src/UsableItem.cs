using UnityEngine;

/// <summary>
/// An item that damages a TopDown_AI it hits fast enough.
/// </summary>
public class UsableItem : MonoBehaviour
{
    public float damage = 1;
}
