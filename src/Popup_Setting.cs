/*
 * Runs the settings popup: it animates in and out, shows the battery-save, sound-effect and music
 * flags of the shared GameManager on button sprites, toggles sound, and backs up or restores game
 * data through Google Play saved games. Cloud calls are asynchronous. Each operation subscribes a
 * handler to a static GooglePlaySavedGamesManager event, and the handler unsubscribes itself when
 * it runs, so repeated presses do not stack handlers. A save calls GM.Save and sends the
 * "DataJson" pref. A load writes that pref, calls GM.Load, and then leads to the Intro scene.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using SA.Common.Models;
using SA.Common.Pattern;

public class Popup_Setting : MonoBehaviour
{
	public Image bg;
	public Transform popup;
	GameManager GM;
	public GameObject cloudsavebtn;
	public GameObject cloudloadbtn;
	public Text ver;

	public Sprite music_on;
	public Sprite music_off;
	public Sprite fx_on;
	public Sprite fx_off;
	public Sprite save_on;
	public Sprite save_off;

	public Image savebt;
	public Image music;
	public Image fx;
	public Texture2D Screenshot;
	// Use this for initialization
	void Awake()
	{
		GM = GameManager.Instance;
	}
	private void OnEnable()
	{


		// Running tweens are killed first so a half-finished Close tween cannot run its OnComplete
		// later and hide the popup that was just reopened. The background then jumps to
		// transparent and fades to 0.6 alpha over half a second.
		bg.DOKill();
		bg.DOFade(0, 0);
		bg.DOFade(0.6f, 0.5f);

		popup.DOKill();
		popup.localScale = Vector3.one;
		// From() runs the scale tween from 0 up to the scale set just above, so the popup grows in
		// with an overshoot.
		popup.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);

		ver.text = "Ver." + Application.version;
	}
	void LateUpdate()
	{
		// Sprites are reassigned every frame from the GM flags, so the buttons also follow flag
		// changes made outside this popup.
		if (GM.isSaveBattery)
		{
			savebt.sprite = save_on;
		}
		else
		{
			savebt.sprite = save_off;
		}

		if (GM.FxOn)
		{
			fx.sprite = fx_on;
		}
		else
		{
			fx.sprite = fx_off;
		}

		if (GM.BgmOn)
		{
			music.sprite = music_on;
		}
		else
		{
			music.sprite = music_off;
		}

	}
	public void SoundOnOff(bool isBGM)
	{
		if (isBGM)
		{
			GM.BgmOn = !GM.BgmOn;
		}
		else
		{
			GM.FxOn = !GM.FxOn;
		}
		// SetVol is called after either branch, once the flag has been flipped.
		GM.SetVol();
	}
	public void Close()
	{

		bg.DOKill();
		bg.DOFade(0, 0.5f);

		popup.DOKill();
		popup.DOScale(0, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
		{
			gameObject.SetActive(false);
		});
	}

	public void Save()
	{
		// Saving goes ahead only while connected. Otherwise the player sees a notice and a
		// connection attempt starts, so a later press can succeed.
		if (GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED)
		{
			GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;

			MNP.ShowPreloader("Cat Tower", "Saving to Cloud");
			//Creating new game and saving one to cloud, as we don't have any in list
			ActionNewGameSaveRequest();
		}
		else
		{
			MNPopup popup = new MNPopup("Google Play", "Not Connected");
			popup.AddAction("Ok", delegate { return; });

			popup.AddDismissListener(delegate
			{
				Debug.Log("dismiss listener");
			});
			popup.Show();

			Singleton<GooglePlayConnection>.Instance.Connect();
		}
	}
	public void AskSave()
	{
		MNPopup popup = new MNPopup("WARNING", LocalizeManager.Instance.translate("cloud_overwrite"));
		popup.AddAction("No", delegate { Debug.Log("close"); });
		popup.AddAction("Yes", delegate { Save(); });
		popup.Show();
	}
	public void Load()
	{

		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;


		GooglePlaySavedGamesManager.Instance.ShowSavedGamesUI("Saved Data", 1, true, true);
	}
	//--------------------------------------
	// Private Methods
	//--------------------------------------

	void closeUI()
	{
		GooglePlaySavedGamesManager.ActionGameSaveUIClosed -= closeUI;
		MNP.HidePreloader();
	}
	void ActionNewGameSaveRequest()
	{

		GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;

		Debug.Log("New  Game Save Requested, Creating newsave..");
		string fileName = "CatTower_BackUP";
		string description = DateTime.Now.ToString("MM/dd/yyyy H:mm:ss");

		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;

		Debug.Log(fileName);

		GM.Save();
		// GM.Save runs first so the pref read next holds the current state. If the key is absent,
		// the read yields an empty string.
		string data = ObscuredPrefs.GetString("DataJson", string.Empty);
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(fileName, description, Screenshot, data, 0);
	}
	private void ActionGameSaveLoaded(GP_SpanshotLoadResult result)
	{

		MNP.HidePreloader();

		Debug.Log("ActionGameSaveLoaded: " + result.Message);
		GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
		if (result.IsSucceeded)
		{
			// The loaded string replaces the local pref before GM.Load reads it. Pressing Ok
			// afterwards loads the Intro scene.
			ObscuredPrefs.SetString("DataJson", result.Snapshot.stringData);
			GM.Load();
			Debug.Log("로드 완료");
			MNPopup popup = new MNPopup("LOAD", "COMPLETE");
			popup.AddAction("Ok", delegate
			{
				SceneManager.LoadScene("Intro");
			});

			popup.AddDismissListener(delegate
			{
				Debug.Log("dismiss listener");
			});
			popup.Show();
		}
		else
		{
			MNP.HidePreloader();
			MNPopup popup = new MNPopup("LOAD", "Failed");
			popup.AddAction("Ok", delegate { Debug.Log("Ok action callback"); });

			popup.AddDismissListener(delegate
			{
				Debug.Log("dismiss listener");
			});
			popup.Show();
		}
	}
	private void ActionGameSaveResult(GP_SpanshotLoadResult result)
	{

		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		Debug.Log("ActionGameSaveResult:" + result.Message);
		MNP.HidePreloader();

		if (result.IsSucceeded)
		{
			Debug.Log("Games Saved: " + result.Snapshot.meta.Title);
			MNPopup popup = new MNPopup("SAVE", "COMPLETE");
			popup.AddAction("Ok", delegate { Debug.Log("Ok action callback"); });

			popup.AddDismissListener(delegate
			{
				Debug.Log("dismiss listener");
			});
			popup.Show();
		}
		else
		{
			Debug.Log("Games Save Failed");
			MNPopup popup = new MNPopup("SAVE", "Failed");
			popup.AddAction("Ok", delegate { Debug.Log("Ok action callback"); });

			popup.AddDismissListener(delegate
			{
				Debug.Log("dismiss listener");
			});
			popup.Show();
		}
	}
	void ActionConflict(GP_SnapshotConflict result)
	{
		Debug.Log("Conflict Detected:");
		GP_Snapshot local_snapshot = result.Snapshot;
		GP_Snapshot server_snapshot = result.ConflictingSnapshot;
		//---------------------------
		// resolve using last modifed win
		//---------------------------
		GP_Snapshot resolveTo = local_snapshot;
		// The newer timestamp wins, and a tie keeps the local snapshot. Example: local 100 and
		// server 250 resolve to the server snapshot.
		if (local_snapshot.meta.LastModifiedTimestamp < server_snapshot.meta.LastModifiedTimestamp)
		{
			resolveTo = server_snapshot;
		}

		result.Resolve(resolveTo);

	}

}
