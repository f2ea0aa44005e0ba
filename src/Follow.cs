/*
 * Eases this transform toward Target each LateUpdate: with Speed 5 at 60 fps it closes about 8% of
 * the gap per frame.
 */
using UnityEngine;
public class Follow : MonoBehaviour
{
	public Transform Target;
	public float Speed;
	Transform myT;
	void Start()
	{
		myT = transform;
	}
	void LateUpdate()
	{
		transform.position = Vector3.Lerp (myT.position, Target.position, Time.deltaTime*Speed);
	}
}
