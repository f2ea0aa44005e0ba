/*
 * Flies a UI coin from where it spawns to a target in three timed phases, then deactivates it for
 * reuse. Init gives the arrow child a random heading and restarts the move coroutine. Each phase
 * steers the arrow's z angle toward the target and moves the coin along the arrow's right vector.
 */
using UnityEngine;
using System.Collections;

public class CoinMove : MonoBehaviour
{
	private Transform myT;
	public Transform arrow;
	private GameManager GM;
	float speed = 8f;

	void Awake()
	{
		myT = GetComponent<RectTransform>();
		GM = GameManager.Instance;
	}
	void OnEnable()
	{
		// Each enable picks a new speed between 8 and 15, so coins spawned together spread apart.
		speed = UnityEngine.Random.Range (8f, 15f);
	}
	Vector3 ran2;
	Transform target;
	Vector3 rot;

	public void Init (Transform targetPos)
	{
		myT.localScale = Vector3.one;
		rot=Vector3.zero;
		rot.z= Random.Range(-180,180);
		arrow.eulerAngles = rot;
		target = targetPos;
		if (co != null) {
			StopCoroutine (co);
		}
		co = StartCoroutine (move ());
	}
	Coroutine co;
	IEnumerator move()
	{	
		float t = 0;
		while (true) {
			myT.Translate (arrow.right * speed * Time.deltaTime);
			t += Time.deltaTime;
			// The lerp factor grows with t: at speed 10 it reaches 0.1 after 0.2 s, so this first
			// phase only nudges the heading.
			rot.z = Mathf.LerpAngle (rot.z, GetAngle (myT.position, target.position), t * speed * 0.05f);

			arrow.eulerAngles = rot;
			if (t >= 0.2f) {
				break;
			}
			yield return new WaitForFixedUpdate ();
		}

		t = 0;
		while (t < 0.3f) {
			t += Time.deltaTime;
			rot.z = Mathf.LerpAngle (rot.z, GetAngle (myT.position, target.position), t * speed * 0.15f);
			myT.Translate (arrow.right * speed * Time.deltaTime * 1.5f,Space.World);
			arrow.eulerAngles = rot;
			yield return new WaitForFixedUpdate ();
		}
		t = 0;
		while (t < 0.3f) {
			t += Time.deltaTime;
			// The factor t*3.34 reaches about 1 at 0.3 s, which settles the coin onto its parent's
			// local origin before it is hidden.
			myT.localPosition = Vector3.Lerp (myT.localPosition, Vector3.zero, t * 3.34f);
			yield return new WaitForFixedUpdate ();
		}
		gameObject.SetActive (false);

	}
	private float GetAngle(Vector3 vStart, Vector3 vEnd)
	{
		Vector2 v = (vEnd - vStart);
		return Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
	}
}
