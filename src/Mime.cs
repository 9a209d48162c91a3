/*
 * Copies the target's position onto this object every frame, and removes this component once the
 * target is null.
 */
using UnityEngine;

public class Mime : MonoBehaviour {
  public Transform target;

  void Start () {
    Refresh();
  }

  void Update () {
    Refresh();
  }

  void Refresh() {
    if(target == null) { Destroy(this); return; }
    transform.position = target.position;
  }
}
