/*
 * Persistent singleton that moves the game between its screens (code entry, mission room, cockpit
 * and control room) and also loads the map and mission data from the server, manages the Twitch
 * chat panels and relays voice levels. A public ChangeTo method calls ChangeGameState, which
 * records nextState, hides remote avatars, starts LoadMap if the map is not yet loaded and sets
 * loadingState to Intro. Update then runs Intro, SceneLoading, Waiting, SceneSetting and Outro in
 * that order. During SceneLoading it polls ChangeState every frame until that method has started a
 * scene load. The map results go into DroneSettings.mapData and DroneSettings.missionData and the
 * static isMapLoaded flag, which ChangeState checks before it loads the cockpit or mission scenes.
 */
using Mapbox.Json;
using Mapbox.Unity.Map;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using TwitchChat;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// Principal Script to manage State Level loads and in Game events.
/// </summary>
public class GameStateManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; if more than one instance wakes, the last one to wake is the one stored here.
	/// </summary>
	public static GameStateManager instace;
	public DroneManager droneManager;
	public Transform twitchTrans;
	public RectTransform twitchTrans2d;
	public Sprite twitchMissionBG;
	public Sprite twitchCockpitBG;
	public GameObject twitchChatTitle;

	/// <summary>
	/// The Current  Game Mode
	/// </summary>
	public static String gameMode = FreeFlightMode;
	/// <summary>
	/// Mode codes are strings, and gameMode is compared against them by value in the Is properties
	/// below.
	/// </summary>
	public const String MissionMode = "0";
	public const String FreeFlightMode = "1";
	public const String CollectionMode = "2";
	public const String TourismMode = "3";
	public const String DiscoveryMode = "6";
	public const String RobotMode = "9";



	/// <summary>
	/// String == compares the contents, so a code built at runtime such as "1" still matches
	/// FreeFlightMode.
	/// </summary>
	public static bool IsFreeFlightMode { get { return gameMode == FreeFlightMode; } }
	public static bool IsDiscoveryMode { get { return gameMode == DiscoveryMode; } }
	public static bool IsRaceMode { get { return gameMode == MissionMode; } }
	public static bool IsTourMode { get { return gameMode == TourismMode; } }
	public static bool IsRobotMode { get { return gameMode == RobotMode; } }
	/// <summary>
	/// True if the mode is RVR
	/// </summary>
	public static bool IsRvr;
	/// <summary>
	/// gameState is the screen in effect and nextState is the requested target. ChangeState copies
	/// nextState into gameState, so after a transition the two are equal.
	/// </summary>
	public DroneGameState gameState;
	public DroneGameState nextState;
	public CanvasGroup loadingGroup;
	public GameObject mouseIcons;
	public GameObject virtualObject;
	public GameObject droneSound;
	public CockpitLoader cockpitLoader;
	public ClientARObjectManager arObjectManager;
	public Renderer laserBeamRender;
	/// <summary>
	/// The loading Text Object
	/// </summary>
	public Text loadingText;
	public GameObject followerDrone;
	public GameObject virtualCamera;
	/// <summary>
	/// The main drone transform.
	/// </summary>
	public Transform mainDrone;

	/// <summary>
	/// Events occur on mission Completed
	/// </summary>
	public static event Action onMissionEnd = () => { };
	/// <summary>
	/// Events Action Triggered When The Map Server data Laoded.
	/// </summary>
	public static event Action MapDataLoaded = () => { };
	/// <summary>
	/// Events Action Triggered When The Map Image Laoded.
	/// </summary>
	public static event Action MapImageLoaded = () => { };

	/// <summary>
	/// Loading States Enum
	/// </summary>
	enum LoadingState
	{
		/// <summary>
		/// Update does not step through these in declaration order. The path is Intro,
		/// SceneLoading, Waiting, SceneSetting, Outro and then back to None, which means idle.
		/// </summary>
		None,
		Intro,
		SceneLoading,
		SceneSetting,
		Outro,
		Waiting
	}

	/// <summary>
	/// Current Loading Status State
	/// </summary>
	private LoadingState loadingState = LoadingState.None;
	/// <summary>
	/// Time durations in each loading state in seconds.
	/// </summary>
	private float stateTime = 0;

	/// <summary>
	/// Time since the loading text was last updated.
	/// </summary>
	private float loadingUpdate;
	/// <summary>
	/// Number of dots shown in the loading text.
	/// </summary>
	private int loadingCount;

	/// <summary>
	/// Variable to check whether mission is completed.
	/// </summary>
	public bool isMissionCompleted;

	/// <summary>
	/// Shown or hidden to match DroneSettings.debug whenever ChangeGameState accepts a new target.
	/// </summary>
	[SerializeField]
	private GameObject debug;

	public Dictionary<string, string> messagesTypes = new Dictionary<string, string>();

	/// <summary>
	/// Intialize Variables .
	/// </summary>
	void Awake()
	{

		instace = this;

		// ChangeState calls SceneManager.LoadScene; without this the manager and its loading state
		// machine would be destroyed by the very scene load it starts.
		DontDestroyOnLoad(this);
		// Update drives the alpha of this 3D fade group; the 2D group is turned off here.
		loadingGroup = LoadingFade.Instance.loadingGroup3d;
		LoadingFade.Instance.loadingGroup2d.gameObject.SetActive(false);
		LoadingFade.Instance.loadingGroup3d.gameObject.SetActive(true);
		mouseIcons.SetActive(false);
		StartCoroutine(AllowHaptics());
	}

	private IEnumerator AllowHaptics()
	{
		// Haptics are enabled one second after Awake and not in the same frame.
		yield return new WaitForSeconds(1f);
		HapticsManager.AllowHapticswithMic();
	}


	/// <summary>
	/// Signature shared by the three voice level events below, each of which is handed a single
	/// float level.
	/// </summary>
	public delegate void VoiceUpdate(float val);
	/// <summary>
	/// Events Action Triggered Event Trigger As Local Voice Is Updated For Visualization.
	/// </summary>
	public event VoiceUpdate remoteVoiceUpdateLeft;
	public event VoiceUpdate remoteVoiceUpdateRight;
	public event VoiceUpdate localVoiceUpdate;

	public void UpdateLocalVoice(float val)
	{
		// An event with no subscribers is null, so each relay checks before invoking.
		if (localVoiceUpdate != null)
		{
			localVoiceUpdate(val);
		}
	}
	public void UpdateRemoteVoiceLeft(float val)
	{
		if (remoteVoiceUpdateLeft != null)
		{
			remoteVoiceUpdateLeft(val);
		}

	}

	public void UpdateRemoteVoiceRight(float val)
	{
		if (remoteVoiceUpdateRight != null)
		{
			remoteVoiceUpdateRight(val);
		}

	}


	/// <summary>
	/// The flag is set before the server is told and before onMissionEnd is raised, so handlers
	/// already see it as true. Outro sets it back to false once a cockpit transition finishes.
	/// </summary>
	public void MissionEnd()
	{
		isMissionCompleted = true;
		if (DroneSettings.isMainPilot || DroneSettings.isReplayRoom)
		{
			SmartfoxManager.instance.SendCockpitState(false);

		}

		// onMissionEnd starts with an empty handler, so it can be raised without a null check.
		onMissionEnd();

	}

	/// <summary>
	/// Unity Per Frame Update Function, Manage Loading States Text .
	/// </summary>
	void Update()
	{
		// Push to talk: holding LeftControl turns the mic on and releasing it turns the mic off.
		// The server is told only on the press.
		if (DroneSettings.isPushToTalk)
		{
			if (Input.GetKeyDown(KeyCode.LeftControl))
			{
				DroneSettings.micEnabled = true;
				UIMic.UpdateMicIcon();
				SmartfoxManager.instance.SendPushToTalk();
				Debug.Log("push to talk checking mic enabled");
			}
			if (Input.GetKeyUp(KeyCode.LeftControl))
			{
				DroneSettings.micEnabled = false;
				UIMic.UpdateMicIcon();
			}
		}


		// While any loading state is active, the dot count moves every 0.5 s and wraps after 3.
		// After 2 s the text has shown ".", ".." and "..." and is back to "Loading ".
		if (loadingState != LoadingState.None)
		{
			loadingUpdate += Time.deltaTime;
			if (loadingUpdate > 0.5f)
			{
				loadingUpdate = 0;
				loadingCount++;
				if (loadingCount > 3)
				{
					loadingCount = 0;
				}
				switch (loadingCount)
				{
					case 0:
						loadingText.text = "Loading ";
						break;
					case 1:
						loadingText.text = "Loading .";
						break;
					case 2:
						loadingText.text = "Loading ..";
						break;
					case 3:
						loadingText.text = "Loading ...";
						break;
					default:
						break;
				}
			}
		}



		switch (loadingState)
		{
			// stateTime is not reset when Intro starts. After a finished Outro it is at or just
			// below 0, so Intro lasts about one second. If a new transition starts during Waiting
			// with, say, 3 s left, Intro ends on the next frame.
			case LoadingState.Intro:
				stateTime += Time.deltaTime;
				if (stateTime > 1)
				{
					loadingState = LoadingState.SceneLoading;
				}
				break;
			// ChangeState returns false while the map, the config or the cockpit video is not
			// ready, so this state can last any number of frames.
			case LoadingState.SceneLoading:
				if (ChangeState())
				{
					// The hold before SceneSetting is 5 s for the mission room and 1 s for every
					// other state.
					if (gameState == DroneGameState.MissionRoom)
					{
						loadingState = LoadingState.Waiting;
						stateTime = 5;

					}
					else
					{
						stateTime = 1;
						loadingState = LoadingState.Waiting;
					}
				}
				break;
			// Runs for a single frame. It frees unused assets, makes the fade fully opaque, arms a
			// one-second Outro and places the camera rig for the new state.
			case LoadingState.SceneSetting:

				Resources.UnloadUnusedAssets();

				loadingGroup.alpha = 1;
				stateTime = 1;
				loadingState = LoadingState.Outro;
				Transform tr = CameraController.Instance.transform;
				// For the control room the rig sits at its origin and the main camera is 200 units
				// up, pitched 90 degrees so that it looks straight down.
				if (gameState == DroneGameState.ControlRoom)
				{
					tr.localPosition = Vector3.zero;
					tr.rotation = Quaternion.identity;
					Camera.main.transform.localPosition = new Vector3(0f, 200, 0f);
					Camera.main.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

					Debug.Log("camera set");

				}
				else if (gameState == DroneGameState.CodeEntry)
				{
					tr.localPosition = new Vector3(0.09f, 0.583f, -0.261f);
					tr.rotation = Quaternion.Euler(13.3f, 0, 0);
				}
				else
				{
					// For a gunner the position is zeroed first, but any of the three seat cases
					// below overwrites it.
					if (DroneSettings.isGunner)
					{
						tr.localPosition = new Vector3(0f, 0f, 0.0f);
					}
					switch (DroneSettings.seatPlace)
					{
						case SeatPlace.LEFT:
							tr.localPosition = new Vector3(0, 0.46f, -0.373f);
							break;
						case SeatPlace.RIGHT:
							tr.localPosition = new Vector3(0.72f, 0.46f, -0.373f);
							break;
						case SeatPlace.BACK:
							tr.localPosition = new Vector3(0.311f, 0.819f, -1.143f);
							break;
					}
				}
				break;
			// Counts down the 5 s or 1 s hold set in SceneLoading. The 1 s assigned here is
			// replaced by SceneSetting on the next frame.
			case LoadingState.Waiting:
				stateTime -= Time.deltaTime;
				if (stateTime < 0)
				{
					loadingState = LoadingState.SceneSetting;
					stateTime = 1f;
				}
				break;
			// The fade alpha follows the remaining time, going from 1 to 0 over about a second;
			// half a second in, the alpha is 0.5.
			case LoadingState.Outro:
				stateTime -= Time.deltaTime;
				loadingGroup.alpha = stateTime;
				if (stateTime <= 0)
				{
					// Remote avatars come back here after being hidden in ChangeGameState. Only a
					// cockpit transition also enables stick movement, turns on the drone sound and
					// clears the mission flag.
					loadingState = LoadingState.None;
					loadingGroup.alpha = 0f;
					Debug.Log("enable avatars");
					AvatarManager.Instance.SetRemoteAvatarActive(true);
					if (gameState == DroneGameState.Cockpit)
					{
						RalveLixInputManager.leftStickMovementEnable = true;
						droneSound.SetActive(true);
						isMissionCompleted = false;
					}
				}
				break;
		}
	}



	/// <summary>
	/// A sector session goes to the control room and any other session goes to the mission room.
	/// Checking both the current and the pending state keeps a repeated call from restarting the
	/// transition or replacing droneMissionState again.
	/// </summary>
	public void ChangeToMission()
	{
		if (DroneSettings.isSector)
		{
			if (nextState != DroneGameState.ControlRoom && gameState != DroneGameState.ControlRoom)
			{
				ChangeGameState(DroneGameState.ControlRoom);
				droneMissionState = new DroneMissionState();
				SmartfoxManager.instance.gameState = null;
			}
		}
		else
		{
			if (nextState != DroneGameState.MissionRoom && gameState != DroneGameState.MissionRoom)
			{
				ChangeGameState(DroneGameState.MissionRoom);
				droneMissionState = new DroneMissionState();
				SmartfoxManager.instance.gameState = null;
			}
		}

		// This runs whether or not a transition was started above.
		if (DroneSettings.isMainPilot && IsRobotMode)
		{
			SmartfoxManager.instance.SendCockpitState(false);
		}

	}

	/// <summary>
	/// Changes to cockpit from code entry.
	/// bypassing lobby room
	/// </summary>
	public void ChangeToCockpitFromCodeEntry()
	{
		// Unlike ChangeToCockpit, this leaves userControl unchanged and tells the server only in a
		// replay room.
		ChangeGameState(DroneGameState.Cockpit);
		if (DroneSettings.isReplayRoom)
		{
			SmartfoxManager.instance.SendCockpitState(true);
		}
	}

	/// <summary>
	/// Changes to code entry.
	/// </summary>
	public void ChangeToCodeEntry()
	{
		// The joined channel is left on the client that matches the 2D setting before that client
		// is switched off. joinedChannel is then cleared so that JoinTwitchChannel will not try to
		// leave it again.
		if (joinedChannel != null)
		{
			if (DroneSettings.is2d)
			{
				twitchChatClient2d.LeaveChannel(joinedChannel);
			}
			else
			{
				twitchChatClient.LeaveChannel(joinedChannel);
			}
		}
		if (DroneSettings.is2d)
		{
			twitchChatClient2d.gameObject.SetActive(false);
		}
		else
		{
			twitchChatClient.gameObject.SetActive(false);
		}
		joinedChannel = null;
		Debug.Log("change to code entry");
		ChangeGameState(DroneGameState.CodeEntry);

	}

	/// <summary>
	/// Changes to cockpit.
	/// </summary>
	public void ChangeToCockpit()
	{
		// userControl goes back to 0 on every cockpit entry. The server is told about the cockpit
		// unless this is an observer outside a replay room.
		DroneSettings.userControl = 0;
		ChangeGameState(DroneGameState.Cockpit);
		if (!DroneSettings.isObserver || DroneSettings.isReplayRoom)
		{
			SmartfoxManager.instance.SendCockpitState(true);
		}
	}

	/// <summary>
	/// Change Game State 
	/// </summary>
	/// <param name="newState">Droned Game States as Code Entry,Lobby,Cockpit,Missionn</param>
	private void ChangeGameState(DroneGameState newState)
	{
		Debug.Log("Change State" + newState.ToString());

		// A request for the pending target is ignored. Because nextState equals gameState once a
		// transition finishes, asking for the current state is ignored as well.
		if (newState == nextState)
		{
			return;
		}
		debug.SetActive(DroneSettings.debug);
		nextState = newState;
		// Audio is set by target: a low volume for code entry, and for the mission room and
		// cockpit a race-mode background track or silence in the other modes.
		if (nextState == DroneGameState.CodeEntry)
		{
			SoundManager.instance.SetValume(0.1f);
		}
		else if (nextState == DroneGameState.MissionRoom)
		{
			if (!IsRaceMode)
				SoundManager.instance.SetValume(0f);
			else
				SoundManager.instance.ChangeBGMission(0.1f);
		}
		else if (nextState == DroneGameState.Cockpit)
		{
			if (!IsRaceMode)
			{
				SoundManager.instance.SetValume(0f);
				SoundManager.instance.SetMasterVolume(0f);
			}
			else
				SoundManager.instance.ChangeBGCockpit(0.1f);
		}
		// Remote avatars stay hidden until the Outro step of Update ends.
		AvatarManager.Instance.SetRemoteAvatarActive(false);
		// isMapLoaded is static and only LoadMap sets it, so the map is fetched once. LoadMap
		// retries on its own while loading continues.
		if (!isMapLoaded)
		{
			StartCoroutine(LoadMap());
		}
		// Any accepted request restarts the state machine from Intro, even in the middle of
		// another transition.
		loadingState = LoadingState.Intro;
		Transform tr = CameraController.Instance.transform;
		// Puts the camera rig at a fixed parking position; SceneSetting gives it its final place
		// for the new state.
		tr.localPosition = new Vector3(-2000f, 0.168f, 0.07f);
		tr.rotation = Quaternion.identity;
		loadingGroup.alpha = 0f;
		// Cleared so that the next cockpit load starts the AR object and cockpit loaders exactly
		// once.
		ARObjectsLoaded = false;
		if (nextState == DroneGameState.MissionRoom || nextState == DroneGameState.CodeEntry)
		{
			virtualObject.SetActive(false);
			droneSound.SetActive(false);
		}
	}


	/// <summary>
	///    Whether the state is not code entry
	/// </summary>
	/// <returns>
	///   <c>true</c> if this instance is not code entry otherwise, <c>false</c>.
	/// </returns>
	public bool IsNotCodeEntry()
	{
		// True in every state other than code entry, including while a transition to code entry is
		// still pending.
		if (gameState != DroneGameState.CodeEntry)
		{
			return true;
		}

		return false;
	}
	/// <summary>
	///    Whether the is cockpit state
	/// </summary>
	/// <returns>
	///   <c>true</c> if this instance is cockpit otherwise, <c>false</c>.
	/// </returns>
	public bool IsCockpit()
	{
		return gameState == DroneGameState.Cockpit;
	}
	/// <summary>
	/// Determines whether is loading state.
	/// </summary>
	/// <returns><c>true</c> if this instance is loading; otherwise, <c>false</c>.</returns>
	public bool IsLoading()
	{
		// True from the moment a transition is accepted until Outro finishes.
		if (loadingState != LoadingState.None)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Determines whether is state is loading fade.
	/// </summary>
	/// <returns><c>true</c> if this instance is loading fade; otherwise, <c>false</c>.</returns>
	public bool IsLoadingFade()
	{
		// True only during Outro, the final fade-in.
		if (loadingState == LoadingState.Outro)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Variable check whether loading Ar Object.
	/// </summary>
	bool ARObjectsLoaded = false;
	/// <summary>
	/// Changes the state by Loading Scenes.
	/// </summary>
	/// <returns><c>true</c>, if state was changed, <c>false</c> otherwise.</returns>
	bool ChangeState()
	{
		// gameState takes the target on every call, even when this returns false. While
		// SceneLoading waits, IsCockpit and similar queries already report the target.
		gameState = nextState;
		switch (gameState)
		{
			// Code entry loads at once and does not wait for map or config.
			case DroneGameState.CodeEntry:
				Debug.Log("loading code entry ");
				cockpitLoader.ReleaseObjects();

				SceneManager.LoadScene("MenuPC");

				if (DroneSettings.is2d)
				{
					twitchChatClient2d.gameObject.SetActive(false);
				}
				else
				{
					twitchChatClient.gameObject.SetActive(false);
				}
				return true;
			case DroneGameState.Cockpit:
				// Returning false makes Update call again on the next frame, so the cockpit scene
				// waits until both the map and the config are loaded.
				if (!isMapLoaded || !ConfigLoader.isConfigLoaded)
					return false;
				// The AR objects and the cockpit loader are started only on the first poll of each
				// transition, even though polling repeats.
				if (!ARObjectsLoaded)
				{
					ARObjectsLoaded = true;

					virtualObject.SetActive(true);
					arObjectManager.Load();
					cockpitLoader.Load();

				}

				// The cockpit scene loads only after the cockpit video is ready. After a video
				// error the code shows it in the loading text and still falls through to return
				// false, so polling goes on.
				if (CockpitLoader.instance.isVideoLoaded)
				{
					if (DroneSettings.is2d)
					{

						// Places the chat panel for the cockpit, with a different layout for the
						// 2D and 3D views.
						twitchTrans2d.anchoredPosition = new Vector2(-767f, -430);
						twitchTrans2d.localScale = new Vector3(0.6f, 0.6f, 0.6f);
						twitchTrans2d.GetComponent<Image>().sprite = twitchCockpitBG;
						twitchTrans2d.GetComponent<Image>().enabled = false;
						twitchChatTitle.SetActive(false);
						twitchTrans2d.sizeDelta = new Vector2(636.5f, 359);
					}
					else
					{
						twitchTrans.position = new Vector3(2.68f, 0.2396859f, 0.067f);
						twitchTrans.localScale = Vector3.one;
						twitchTrans.rotation = Quaternion.Euler(0f, 88.6f, 0f);
					}
					DroneSettings.isInCockpit = true;
					SceneManager.LoadScene("cockpit");
					isMissionCompleted = false;
					return true;
				}
				else if (CockpitLoader.instance.isVideoLoadError)
				{
					loadingText.text = "Video loading Error " + CockpitLoader.instance.videoErrorCode.ToString();
				}
				break;
			case DroneGameState.MissionRoom:
				if (!isMapLoaded || !ConfigLoader.isConfigLoaded)
					return false;
				cockpitLoader.ReleaseObjects();

				DroneSettings.isInCockpit = false;
				// The 2D mission room gets the larger chat panel with background and title. A 3D
				// observer in 2D mode loads the 3D mission scene with the 3D chat placement.
				if (DroneSettings.is2d)
				{
					twitchTrans2d.anchoredPosition = new Vector2(654f, -339f);
					twitchTrans2d.localScale = new Vector3(1f, 1f, 1f);
					twitchTrans2d.GetComponent<Image>().sprite = twitchMissionBG;
					twitchTrans2d.GetComponent<Image>().enabled = true;
					twitchChatTitle.SetActive(true);
					twitchTrans2d.sizeDelta = new Vector2(594f, 403f);

					if (DroneSettings.isObserver3d)
					{
						twitchTrans.position = new Vector3(2.79f, 0.363f, 1.77f);
						twitchTrans.localScale = new Vector3(0.9f, 0.9f, 0.9f);
						twitchTrans.rotation = Quaternion.Euler(0f, 65, 0f);
						SceneManager.LoadScene("mission");
					}
					else
					{
						SceneManager.LoadScene("mission2d");
					}
				}
				else
				{
					twitchTrans.position = new Vector3(2.79f, 0.363f, 1.77f);
					twitchTrans.localScale = new Vector3(0.9f, 0.9f, 0.9f);
					twitchTrans.rotation = Quaternion.Euler(0f, 65, 0f);
					SceneManager.LoadScene("mission");
				}

				return true;

			// The control room waits for neither the map nor the config.
			case DroneGameState.ControlRoom:
				cockpitLoader.ReleaseObjects();
				SceneManager.LoadScene("ControlRoom");
				return true;
		}


		// Reached while the cockpit is still waiting for its video, or for a state with no case
		// above. Update keeps polling.
		return false;
	}

	/// <summary>
	/// Static, so it survives scene loads and later managers. Only a successful LoadMap sets it to
	/// true.
	/// </summary>
	public static bool isMapLoaded = false;
	/// <summary>
	/// Loads the map from server.
	/// </summary>
	/// <returns>The map.</returns>
	IEnumerator LoadMap()
	{
		Debug.Log("loading Map data");
		// The appended timestamp changes every second, so repeated requests do not use the same
		// URL.
		string url = DroneSettings.GetUrl("Map", DroneSettings.roomID.ToString() + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
		Debug.Log("loading Map data " + url);
		WWW myWWW = new WWW(url);
		yield return myWWW;
		if (string.IsNullOrEmpty(myWWW.error))
		{
			string resultString = myWWW.text;
			JSONObject resultData = new JSONObject(resultString);
			Debug.Log(resultString);

			Debug.Log("loading Map result  " + resultData["success"].n.ToString());
			// Any success value other than 1 leaves isMapLoaded false, so the load is tried again
			// below.
			if ((int)resultData["success"].n == 1)
			{
				// The new MapData replaces DroneSettings.mapData before the images are fetched,
				// because the image loaders write their textures into whatever
				// DroneSettings.mapData holds when they finish.
				MapData mapData = new MapData();
				DroneSettings.mapData = mapData;
				mapData.mapJsonData = resultData;
				if (!IsRaceMode)
				{
					SoundManager.instance.SetValume(0f);
				}
				if (gameMode == FreeFlightMode)
				{
					DroneSettings.freeFlight = true;
					SoundManager.instance.SetValume(0f);
					SoundManager.instance.SetMasterVolume(0f);

					if (DroneSettings.isMainPilot)
						ARMarkerManager.Instance.Load();
				}


				// When a field is missing or will not parse, TryParse sets its out value to 0, so
				// that coordinate becomes 0.
				double lon1 = 0;
				double lat1 = 0;
				double lon2 = 0;
				double lat2 = 0;
				double lon3 = 0;
				double lat3 = 0;

				double.TryParse(resultData["info"][0]["top_left"]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon1);
				double.TryParse(resultData["info"][0]["top_left"]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat1);
				double.TryParse(resultData["info"][0]["top_right"]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon2);
				double.TryParse(resultData["info"][0]["top_right"]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat2);
				double.TryParse(resultData["info"][0]["bottom_right"]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon3);
				double.TryParse(resultData["info"][0]["bottom_right"]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat3);

				// The centre is the midpoint of the top-left and bottom-right corners; longitudes
				// of 10.00 and 10.02 give 10.01. The value passes through float before it is
				// stored in the double field.
				mapData.centerLongitude = (float)((lon3 + lon1) / 2);
				mapData.centerLatitude = (float)((lat3 + lat1) / 2);
				Debug.Log("center lat" + mapData.centerLatitude + " lon " + mapData.centerLongitude.ToString());

				mapData.topLeftLongitude = lon1;
				mapData.topLeftLatitude = lat1;
				mapData.bottomRightLongitude = lon3;
				mapData.bottomRightLatitude = lat3;

				double.TryParse(resultData["info"][0]["takeoff_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out mapData.takeoffLatitude);
				double.TryParse(resultData["info"][0]["takeoff_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out mapData.takeoffLongitude);

				// Length is measured along the top edge, from top-left to top-right, and breadth
				// along the right edge, from top-right to bottom-right.
				float length = equirectangular((float)lon1, (float)lat1, (float)lon2, (float)lat2);
				float breadth = equirectangular((float)lon2, (float)lat2, (float)lon3, (float)lat3);

				// Scene units per degree of longitude, negated. A length of 1000 across a
				// longitude span of 0.01 gives an arXFactor of -100000.
				mapData.arXFactor = -length / (lon3 - lon1);
				mapData.arYFactor = breadth / (lat3 - lat1);
				// Map image pixels per degree. A width of 1280 over a longitude span of 0.02 gives
				// -64000. The Y factor divides the height by the latitude difference from top to
				// bottom.
				mapData.mapXFactor = -(MapData.mapImageWidth / (mapData.bottomRightLongitude - mapData.topLeftLongitude));
				mapData.mapYFactor = (MapData.mapImageHeight / (mapData.bottomRightLatitude - mapData.topLeftLatitude));
				Debug.Log("length breadth " + length.ToString() + "   " + breadth.ToString());

				// Each declination is parsed separately and defaults to 0 when the field is absent
				// or does not parse.
				float parsedValue = 0;
				float.TryParse(resultData["info"][0]["magnetic_declination"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue);
				Debug.Log("magnetic_declination " + parsedValue.ToString());
				DroneSettings.magnetic_declination = parsedValue;
				parsedValue = 0;
				float.TryParse(resultData["info"][0]["magnetic_declination_follower"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue);
				DroneSettings.magnetic_declination_follower = parsedValue;
				parsedValue = 0;
				float.TryParse(resultData["info"][0]["ground_level"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out parsedValue);

				// The cast truncates toward zero: 12.7 becomes 12 and -3.5 becomes -3.
				DroneSettings.groundLevel = (int)parsedValue;

				// Only the first mission is read. Its object file is awaited before the images, so
				// the mission objects are in place before isMapLoaded turns true.
				if (resultData["info"][0]["missions"].Count > 0)
				{
					MisiionData missionData = new MisiionData();
					DroneSettings.missionData = missionData;
					missionData.mission_name = resultData["info"][0]["missions"][0]["mission_name"].str;
					missionData.missionDescription = resultData["info"][0]["missions"][0]["mission_description"].str;
					// Unlike the coordinate parses, this uses the current culture.
					int.TryParse(resultData["info"][0]["missions"][0]["missionID"].str, out missionData.missionId);

					yield return LoadObjects(resultData["info"][0]["missions"][0]["json_link"].str);
					Debug.Log("mission ID" + missionData.mission_name);
				}

				// Satellite and normal images are fetched one after the other. Either may fail
				// silently, and isMapLoaded is still set.
				yield return LoadImageStatilite(resultData["info"][0]["map_satellite_download_link"].str);

				yield return LoadImageNormal(resultData["info"][0]["map_download_link"].str);


				isMapLoaded = true;
				// Once the first load is complete, ReloadMap runs whenever SmartfoxManager raises
				// OnMapReady.
				SmartfoxManager.OnMapReady += ReloadMap;
				// A replay room announces the mission to the server: mId is the mission id, rId
				// the room id and lId is fixed at 1.
				if (DroneSettings.isReplayRoom)
				{
					ISFSObject objOut = new SFSObject();
					objOut.PutInt("mId", DroneSettings.missionData.missionId);
					objOut.PutInt("lId", 1);
					objOut.PutInt("rId", DroneSettings.roomID);
					SmartfoxManager.instance.SendExtentionResponce("$Unity.mset", objOut, false);
				}

				// On a direct cockpit start, only the left seat sends the same message and then
				// posts CrewReady.
				if (MainMenu.directCockpitflag)
				{
					if (DroneSettings.seatPlace == SeatPlace.LEFT)
					{
						ISFSObject objOut = new SFSObject();
						objOut.PutInt("mId", DroneSettings.missionData.missionId);
						objOut.PutInt("lId", 1);
						objOut.PutInt("rId", DroneSettings.roomID);
						SmartfoxManager.instance.SendExtentionResponce("$Unity.mset", objOut, false);
						SmartfoxManager.instance.SendPublicMessage("CrewReady");

					}
				}
			}

		}
		else
		{
			Debug.Log("loading Map failed");
		}
		// A failed load is tried again while the loading screen waits for the map.
		if (!isMapLoaded && IsLoading())
		{
			// A failed load is tried again one second later, but only while the loading screen is
			// still waiting, so an idle manager does not keep retrying.
			yield return new WaitForSeconds(1f);
			StartCoroutine(LoadMap());
		}
	}


	/// <summary>
	/// Reload Server Map Data on broadcast data from Server.
	/// </summary>
	public void ReloadMap()
	{
		// Starts the reload as a coroutine so that the network wait does not block the caller.
		StartCoroutine(ReloadMapData());
	}

	/// <summary>
	/// Reloads the map data.
	/// </summary>
	/// <returns>The map data.</returns>
	IEnumerator ReloadMapData()
	{
		// Repeats the corner and factor parse from LoadMap without declinations, ground level or
		// mission data and without changing isMapLoaded. It ends by raising MapDataLoaded, which
		// LoadMap never raises.
		Debug.Log("Reloading map data");
		string url = DroneSettings.GetUrl("Map", DroneSettings.roomID.ToString() + "&t=" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
		WWW myWWW = new WWW(url);
		yield return myWWW;
		if (string.IsNullOrEmpty(myWWW.error))
		{
			string resultString = myWWW.text;
			JSONObject resultData = new JSONObject(resultString);
			Debug.Log(resultString);
			Debug.Log("result  " + resultData["success"].n.ToString());
			if ((int)resultData["success"].n == 1)
			{
				// The image coroutines yield at their download before writing a texture, so the
				// DroneSettings.mapData assigned just below is already in place when they store
				// their textures.
				StartCoroutine(LoadImageStatilite(resultData["info"][0]["map_satellite_download_link"].str));

				StartCoroutine(LoadImageNormal(resultData["info"][0]["map_download_link"].str));

				MapData mapData = new MapData();
				DroneSettings.mapData = mapData;
				mapData.mapJsonData = resultData;


				double lon1 = 0;
				double lat1 = 0;
				double lon2 = 0;
				double lat2 = 0;
				double lon3 = 0;
				double lat3 = 0;
				double.TryParse(resultData["info"][0]["top_left"]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon1);
				double.TryParse(resultData["info"][0]["top_left"]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat1);
				double.TryParse(resultData["info"][0]["top_right"]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon2);
				double.TryParse(resultData["info"][0]["top_right"]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat2);
				double.TryParse(resultData["info"][0]["bottom_right"]["longitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lon3);
				double.TryParse(resultData["info"][0]["bottom_right"]["latitude"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out lat3);

				mapData.centerLongitude = (float)((lon3 + lon1) / 2);
				mapData.centerLatitude = (float)((lat3 + lat1) / 2);

				mapData.topLeftLongitude = lon1;
				mapData.topLeftLatitude = lat1;
				mapData.bottomRightLongitude = lon3;
				mapData.bottomRightLatitude = lat3;

				double.TryParse(resultData["info"][0]["takeoff_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out mapData.takeoffLatitude);
				double.TryParse(resultData["info"][0]["takeoff_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out mapData.takeoffLongitude);

				float length = equirectangular((float)lon1, (float)lat1, (float)lon2, (float)lat2);
				float breadth = equirectangular((float)lon2, (float)lat2, (float)lon3, (float)lat3);
				// MapData stores doubles; these casts narrow each value to float before it is
				// stored.
				mapData.arXFactor = (float)(-length / (lon3 - lon1));
				mapData.arYFactor = (float)(breadth / (lat3 - lat1));
				mapData.mapXFactor = (float)(-(MapData.mapImageWidth / (mapData.bottomRightLongitude - mapData.topLeftLongitude)));
				mapData.mapYFactor = (float)(MapData.mapImageHeight / (mapData.bottomRightLatitude - mapData.topLeftLatitude));
				MapDataLoaded();
			}
		}
	}

	/// <summary>
	/// Equirectangular approximation of the distance between two coordinates.
	/// </summary>
	/// <returns>The distance in scene units.</returns>
	/// <param name="lon1">Lon1.</param>
	/// <param name="lat1">Lat1.</param>
	/// <param name="lon2">Lon2.</param>
	/// <param name="lat2">Lat2.</param>
	float equirectangular(float lon1, float lat1, float lon2, float lat2)
	{
		//convert to radians
		float coslat = Mathf.Cos((lat1 * Mathf.PI) / 180);
		// Only the first latitude sets the cosine, so the longitude difference is scaled as if
		// both points lay at lat1.
		float lon = (lon2 - lon1) * coslat;
		float lat = (lat2 - lat1);

		// Straight-line distance in degrees times a fixed scale. A longitude difference of 0.01 at
		// latitude 0 gives 0.01 × 364173 ≈ 3641.7 units.
		float length = Mathf.Sqrt((lon * lon) + (lat * lat)) * 364173f;
		return length;
	}

	/// <summary>
	/// Loads the satellite map image from server.
	/// </summary>
	/// <returns></returns>
	IEnumerator LoadImageStatilite(string url)
	{
		// On success the texture goes into the current DroneSettings.mapData and MapImageLoaded is
		// raised; on failure nothing changes and no event is raised.
		WWW myWWW = new WWW(url);
		yield return myWWW;
		if (string.IsNullOrEmpty(myWWW.error))
		{
			DroneSettings.mapData.satiliteTexture = myWWW.texture;
			MapImageLoaded();
		}
	}

	/// <summary>
	/// Same as the satellite loader but with no event, so MapImageLoaded listeners hear only of the
	/// satellite image.
	/// </summary>
	IEnumerator LoadImageNormal(string url)
	{
		WWW myWWW = new WWW(url);
		yield return myWWW;
		if (string.IsNullOrEmpty(myWWW.error))
		{
			DroneSettings.mapData.normalTexture = myWWW.texture;
		}
	}

	public Texture2D logoTexture;
	public static string logoStr;
	/// <summary>
	/// Downloads in the background. logoTexture keeps its previous value until a download succeeds.
	/// </summary>
	public void LoadLogo(string url)
	{
		StartCoroutine(LoadLogoImage(url));
	}

	IEnumerator LoadLogoImage(string url)
	{
		WWW myWWW = new WWW(url);
		yield return myWWW;
		if (string.IsNullOrEmpty(myWWW.error))
		{
			logoTexture = myWWW.texture;
		}

	}

	/// <summary>
	/// Load Server Mission Data as Mission Name,Objects,TimeLimit.
	/// </summary>
	/// <returns>The objects.</returns>
	IEnumerator LoadObjects(string url)
	{
		// The whole response is kept in DroneSettings.modeData. missionTimeLimit is set only when
		// the field is present, and the objects node is stored in DroneSettings.missionData, which
		// LoadMap creates before calling this.
		Debug.Log("load objects " + url);

		WWW myWWW = new WWW(url);
		yield return myWWW;

		if (string.IsNullOrEmpty(myWWW.error))
		{
			string resultString = myWWW.text;
			Debug.Log("load objects " + resultString);
			JSONObject resultObject = new JSONObject(resultString);
			DroneSettings.modeData = resultObject;
			if (resultObject.HasField("missionTimeLimit"))
				DroneSettings.missionData.missionTimeLimit = (int)resultObject["missionTimeLimit"].i;

			DroneSettings.missionData.objects = resultObject["objects"];

			if (DebugText.instance != null)
			{
				DebugText.instance.SetText(resultString);
			}
		}
	}

	/// <summary>
	/// Enables the mixer channel to write Twitch Message .
	/// </summary>
	public void EnableMixerChannel()
	{
		// Gunners never get the chat client. For everyone else the client matching the 2D setting
		// is turned on and its text object is hidden.
		if (DroneSettings.isGunner)
		{
			return;
		}
		if (DroneSettings.is2d)
		{
			twitchChatClient2d.gameObject.SetActive(true);
			twitchTextObject2d.SetActive(false);
		}
		else
		{
			twitchChatClient.gameObject.SetActive(true);
			twitchTextObject.SetActive(false);
		}
	}


	/// <summary>
	/// The twitch chat client.
	/// </summary>
	[SerializeField]
	private TwitchChatManager twitchChatClient;
	/// <summary>
	/// The twitch chat client2d.
	/// </summary>
	[SerializeField]
	private TwitchChatManager twitchChatClient2d;
	/// <summary>
	/// The twitch text object.
	/// </summary>
	[SerializeField]

	private GameObject twitchTextObject;
	[SerializeField]
	private GameObject twitchTextObject2d;

	/// <summary>
	/// Unlike EnableMixerChannel and JoinTwitchChannel, this has no gunner check and leaves the
	/// text object alone.
	/// </summary>
	public void EnableTwitchChat()
	{

		if (DroneSettings.is2d)
		{
			twitchChatClient2d.gameObject.SetActive(true);
		}
		else
		{
			twitchChatClient.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Null means no channel is joined. JoinTwitchChannel sets it and ChangeToCodeEntry clears it.
	/// </summary>
	private string joinedChannel;

	/// <summary>
	/// Joins the twitch channel.
	/// </summary>
	/// <param name="channelName">Channel name.</param>
	public void JoinTwitchChannel(string channelName)
	{

		// A previous channel is left before the new one is joined, so joining the same name again
		// leaves it and rejoins it.
		if (DroneSettings.isGunner)
		{
			return;
		}
		if (joinedChannel != null)
		{

			if (DroneSettings.is2d)
			{
				twitchChatClient2d.LeaveChannel(joinedChannel);
			}
			else
			{
				twitchChatClient.LeaveChannel(joinedChannel);
			}
		}
		if (DroneSettings.is2d)
		{
			twitchChatClient2d.gameObject.SetActive(true);
			twitchChatClient2d.JoinChannel(channelName);
		}
		else
		{
			twitchChatClient.gameObject.SetActive(true);
			twitchChatClient.JoinChannel(channelName);
		}

		joinedChannel = channelName;
	}


	/// <summary>
	/// redraw button selections of the current active GameObject.Required to Update On Each Scene Changes.
	/// </summary>
	public void SelectGamePadButton(GameObject buttonGameObject)
	{
		// Runs as a coroutine so that the selection can wait one frame after the call.
		StartCoroutine(SelectTheButton(buttonGameObject));
	}

	/// <summary>
	/// Selects the button wait befor drawing.
	/// </summary>
	/// <returns>The the button.</returns>
	/// <param name="buttonGameObject">Object of new active scene.</param>
	IEnumerator SelectTheButton(GameObject buttonGameObject)
	{
		// Waits a frame, then clears the selection before setting it, so the EventSystem treats
		// the button as newly selected even if it was already selected.
		yield return null;
		if (IsGamePadActive)
		{
			EventSystem.current.SetSelectedGameObject(null);
			EventSystem.current.SetSelectedGameObject(buttonGameObject);

		}

	}


	/// <summary>
	/// Whether The game pad Is Active .
	/// </summary>
	public static bool IsGamePadActive
	{
		// True whenever the Input System reports a current gamepad.
		get { return Gamepad.current != null; }
	}

	/// <summary>
	/// The mission state.
	/// </summary>
	public DroneMissionState droneMissionState = new DroneMissionState();

}
