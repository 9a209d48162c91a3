using UnityEngine;

/// <summary>
/// Damage dealt by a trigger tagged Danger to what enters it (see RC_CollisionManager).
/// </summary>
public class RC_DamageArea : MonoBehaviour
{
    public float damage = 1;
}
