/*
 * Makes an enemy fire pooled projectiles at the player. FixedUpdate casts a 5-unit ray toward the
 * muzzle and sets isOK only when the first collider hit is tagged Player. A coroutine restarted on
 * each enable fires at random intervals while isOK holds.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System;

public class Shoot : MonoBehaviour
{
	Transform myT;
	public Transform shootpos;
	public AudioSource audios;
	public GameObject bullet;
	public Monster MS;
	Vector3 flip = new Vector3(0, 0, 180);
	Coroutine co;
	float sec;
	EZObjectPools.EZObjectPool pool;
	RaycastHit2D hit;
	public bool isOK;
	int layerMask;
	Vector2 dir;

	void Awake()
	{
		myT = transform;
		pool = GameObject.Find("BulletGenerator").GetComponent<EZObjectPools.EZObjectPool>();
		// The ray stops at a Character or Wall collider, so a wall in between blocks the shot.
		layerMask = (1 << LayerMask.NameToLayer("Character")) | (1 << LayerMask.NameToLayer("Wall"));
	}

	void OnEnable()
	{
		sec = UnityEngine.Random.Range(1f, 1.5f);
		audios.enabled = false;
		if (co != null)
			StopCoroutine(co);
		co = StartCoroutine(GenShoot());
	}

	IEnumerator GenShoot()
	{
		// The first shot waits 1 to 1.5 seconds and later shots 1 to 2 seconds. Gen hides the held
		// bullet, which is shown again 0.1 seconds later.
		yield return new WaitForSeconds(sec);
		while (true)
		{
			if (isOK)
				Gen();
			sec = UnityEngine.Random.Range(1f, 2f);
			yield return new WaitForSeconds(0.1f);
			bullet.SetActive(true);
			yield return new WaitForSeconds(sec);
		}
	}
	void Gen()
	{
		bullet.SetActive(false);
		audios.enabled = false;
		audios.enabled = true;

		GameObject tmp;
		pool.TryGetNextObject(shootpos.position, Quaternion.identity, out tmp);
		tmp.SetActive(true);
		if (MS.isLeft)
		{
			// When facing left, 180 degrees around z are added to the projectile's rotation.
			tmp.transform.eulerAngles = myT.eulerAngles + flip;
		}
		else
		{
			tmp.transform.eulerAngles = myT.eulerAngles;
		}
		tmp.GetComponent<Rigidbody2D>().AddForce(dir.normalized * 12f, ForceMode2D.Impulse);
	}

	void FixedUpdate()
	{
		dir = (Vector2)(shootpos.position - myT.position);
		hit = Physics2D.Raycast(myT.position, dir.normalized, 5, layerMask);
		if (hit.collider != null)
		{
			if (hit.collider.CompareTag("Player"))
			{
				isOK = true;
				
			}
			else
			{
				isOK = false;
			}
		}
		else
		{
			isOK = false;
		}
	}
}
