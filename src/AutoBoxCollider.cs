/*
 * Converts the object's 3D box physics to 2D on Awake unless force3D is set, keeping the box's x/y
 * center and size and continuous detection; with force3D it only ensures a BoxCollider. The
 * component then destroys itself.
 */
using UnityEngine;

public class AutoBoxCollider : MonoBehaviour {
	public bool force3D = false;
	void Awake(){
		if (!force3D) {
			var rigid = GetComponent<Rigidbody> ();
			// Read before the Rigidbody is destroyed, because afterwards it can't be queried.
			var continuous = rigid != null && rigid.collisionDetectionMode == CollisionDetectionMode.Continuous;
			if (rigid != null) {
				DestroyImmediate (rigid);
			}
			var col = GetComponent<BoxCollider> ();
			var col2d = GetComponent<BoxCollider2D> ();
			// If a BoxCollider2D already exists, it is kept and the 3D collider is left in place.
			if (col != null && col2d == null) {
				Vector3 o = col.center;
				Vector3 size = col.size;
				DestroyImmediate (col);
				col2d = gameObject.AddComponent<BoxCollider2D> ();
				col2d.offset = new Vector2 (o.x, o.y);
				col2d.size = new Vector2 (size.x, size.y);
			} else if(col2d == null){
				col2d = gameObject.AddComponent<BoxCollider2D> ();
			}
			var rigid2d = GetComponent<Rigidbody2D> ();
			if (rigid2d == null) {
				rigid2d = gameObject.AddComponent<Rigidbody2D> ();
			}
			if (continuous) {
				rigid2d.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
			}
		} else {
			if (GetComponent<BoxCollider> () == null) {
				gameObject.AddComponent<BoxCollider> ();
			}
		}
		Destroy (this);
	}
}
