/*
 * Assigns a random sprite from Images to target each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomImage : MonoBehaviour
{
	public Image target;
	public Sprite[] Images;

	private void OnEnable()
	{
		target.sprite =	Images[Random.Range(0, Images.Length)];
	}
}
