/*
 * Hands MC the transform of a live Monster tagged TargetTag that enters or stays in this trigger.
 * It does this only while MC.isNearEnemy is false.
 */
using UnityEngine;
public class DetectOther : MonoBehaviour
{
	public string TargetTag;
	public MyCharacter MC;

	void Start()
	{
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (other.CompareTag(TargetTag) && !MC.isNearEnemy && other.GetComponent<Monster>() != null && !other.GetComponent<Monster>().isDead)
		{
			MC.NearEnemys = other.transform;
		}
	}
	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag(TargetTag) && !MC.isNearEnemy && other.GetComponent<Monster>() != null && !other.GetComponent<Monster>().isDead)
		{
			MC.NearEnemys = other.transform;
		}
	}
}
