/*
 * Opens a fixed store page address through Application.OpenURL when openurl is called.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class Review : MonoBehaviour
{
	string url;

	// Use this for initialization
	void Start()
	{
	}
	public void openurl()
	{
		url = "https://play.google.com/store/apps/details?id=com.example.cattower";
		Application.OpenURL(url);


	}
}
