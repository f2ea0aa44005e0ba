/*
 * Provides a game-wide publish/subscribe hub keyed by MyEvent, where each event maps to one
 * UnityEvent that collects its listeners. The static instance getter finds the scene's
 * EventManager on first use and creates its dictionary. The scene must contain one active
 * EventManager before any static call.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
public enum MyEvent
{
	RedDot,
	CostumeUpdate,
	CoinUpdate,
	PartUpdate,
	GemUpdate,
	Pause,
	Upgrade,
	ZonePick,
	CoinText,
	Pick,
	Smash,
	Speed,
	BossUpdate,
	Mine,
	BossBattle1,
	BossBattle2,
	BossBattle3,
	BattleField,
	Battle,
	BoxUpdate,
	SummonUpdate,
	CreateMagician,
	HighScore,
	UpdateRes,
	UpdateCoin,
	ExpUpdate,
	LvUp,
	Dead,
	Heal,
	Damage,
	ReReward,
	ReTarget,
	MonDead,
	NextFloor,
	Mastery_Update,
	PetUpdate,
	NoGem,
	NoCan,
	Critical,
	RewardVideoDone,
}

public class EventManager : MonoBehaviour
{
	private Dictionary<MyEvent, UnityEvent> eventDictionary;
	private static EventManager eventManager;
	public static EventManager instance {
		get {
			if (!eventManager) {
				eventManager = FindObjectOfType (typeof (EventManager)) as EventManager;
				if (!eventManager) {
					Debug.LogError ("There needs to be one active EventManger script on a GameObject in your scene.");
				} else {
					eventManager.Init (); 
				}
			}
			return eventManager;
		}
	}
	void Init () {
		if (eventDictionary == null) {
			eventDictionary = new Dictionary<MyEvent, UnityEvent>();
		}
	}
	public static void StartListening(MyEvent eventName, UnityAction listener) {
		UnityEvent thisEvent = null;
		// The first listener for an event creates its UnityEvent, and later listeners are appended
		// to it.
		if (instance.eventDictionary.TryGetValue(eventName, out thisEvent)) {
			thisEvent.AddListener (listener);
		} else {
			thisEvent = new UnityEvent ();
			thisEvent.AddListener (listener);
			instance.eventDictionary.Add (eventName, thisEvent);
		}
	}
	public static void StopListening(MyEvent eventName, UnityAction listener) {
		// Returns without searching the scene when no instance has been resolved yet.
		if (eventManager == null) return;
		UnityEvent thisEvent = null;
		if (instance.eventDictionary.TryGetValue(eventName, out thisEvent)) {
			thisEvent.RemoveListener (listener);
		} 
	}
	public static void TriggerEvent(MyEvent eventName) {
		UnityEvent thisEvent = null;
		// Triggering an event that has no registered listeners does nothing.
		if (instance.eventDictionary.TryGetValue(eventName, out thisEvent)) {
			thisEvent.Invoke ();
		}
	}
}
