/*
 * Runs the client's startup menu. On start it checks the server version, then opens the resource
 * check, and only after that shows the main menu. From the menu a user can enter a session code,
 * join a crew, open the simulator menu or request a replay. Each path fetches JSON from a URL
 * built by DroneSettings.GetUrl, copies the response into static settings through LoadInfo or
 * LoadSectorData, and calls StartSession to log in through SmartfoxManager. Update then polls for
 * a joined room and, guarded by sceneLoading, moves to the cockpit or mission. Command-line
 * arguments can supply a passcode or mute sound at launch.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Globalization;

public class MainMenu : MonoBehaviour {
	public GameObject EnterCodeObject;
	public GameObject mainmenuObject;
	public GameObject versionCheckObject;
	public GameObject simulatorMenuObject;
	public GameObject loadingMenuObject;
	/// <summary>
	/// Static, so the value outlives this component. GotoCockpit sets it when the loaded config's
	/// startmode is fpv or cockpit.
	/// </summary>
	public static bool directCockpitflag = false;
	private MainmenuState state;
	public RalveLixSettings settings;

	public Text connectingStatus;

	public string passcode;
	public GameObject loadingObject;
	public Text loadingText;
	public GameObject passcodeKeyboard;
	public ResourceCheck resourceCheck;

	/// <summary>
	/// Set only when the version check succeeds. Until then OnSubmitClicked ignores submissions,
	/// although a --passcode argument in Start bypasses this gate.
	/// </summary>
	private bool _versionMatch = false;

	public TMP_InputField passcodeInput;

	/// <summary>
	/// Hides the main menu and keyboard so nothing can be used before VersionCheck finishes, and
	/// shows the simulator button only if the static DroneSettings.isSimulatorEnabled is already
	/// set.
	/// </summary>
	private void Awake() {
		JoinCrew.interactable = true;
		Application.runInBackground = true;
		Application.targetFrameRate = 90;
		mainmenuObject.SetActive(false);
		passcodeKeyboard.SetActive(false);
		CheckSimulatorButton();
		if(replayButton != null) {
			replayButton.SetActive(true);
		}
	}

	private enum MainmenuState {
		VersionCheck,
		MainMenu,
		CodeEntrty,
		JoinCrew,
		Simulator
	}

	/// <summary>
	/// The version check and the argument scan run concurrently. For example, "--passcode 1234
	/// --mute" starts GetData("1234") at once and then mutes sound. A trailing "--passcode" with no
	/// value is ignored.
	/// </summary>
	void Start() {
		Debug.Log("Gamepad " + Gamepad.all.Count);
		StartCoroutine(VersionCheck());
		string[] args = System.Environment.GetCommandLineArgs();
		if (args != null) {
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--passcode") {
					if (i + 1 < args.Length) {
						passcodeKeyboard.SetActive(false);
						loadingObject.SetActive(true);
						StartCoroutine(GetData(args[i + 1]));
					}
				} else if (args[i] == "--mute") {
					Debug.Log("mute");
					SoundVolumeUpdater.masterVolume = 0;
					SoundManager.instance.SetMasterVolume(0);
					SoundManager.instance.SetMute();
				}
			}
		}
	}

	/// <summary>
	/// Builds the query from build type, build number, app version and a timestamp, so each request
	/// URL differs from the previous one. On a network or HTTP error it appends a dot to the
	/// status, waits 5 s and starts a fresh copy of itself, retrying until a response arrives.
	/// </summary>
	private IEnumerator VersionCheck() {
		versionCheckObject.SetActive(true);
		connectingStatus.text = "Checking for Update";
		string buildType = "pcpilot";
		buildType = "vive";
		int buildId = settings.buildId;
		var str = DroneSettings.GetUrl("VersionCheck", (buildType + "&buildNo=" + buildId) + "&" + Application.version + "&t="
			+ System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
		using (UnityWebRequest uwr = UnityWebRequest.Get(str)) {
			// Send the request and wait for a response
			yield return uwr.SendWebRequest();

			if (uwr.isNetworkError || uwr.isHttpError) {
				connectingStatus.text += ".";
				yield return new WaitForSeconds(5f);
				StartCoroutine(VersionCheck());
			} else {
				JSONObject versionResultData = new JSONObject(uwr.downloadHandler.text);
				// A flag of 1 shows the server's message and leaves the menu blocked. Any other
				// flag marks the version as matched and opens the resource check; the main menu
				// appears only after ResourceTestDoneClicked.
				if (versionResultData["flag"].n == 1) {
					connectingStatus.text = versionResultData["msg"].str;
				} else {
					connectingStatus.text = "";
					_versionMatch = true;
					ResourceTestClicked();
					resourceCheck.StartTest();
					versionCheckObject.SetActive(false);
				}
			}
		}
	}


	private void Update() {
		// Pressing A sets the current gamepad's low-frequency motor to full speed and the
		// high-frequency motor to zero.
		if (Input.GetKeyDown(KeyCode.A) && Gamepad.current != null) {
			Gamepad.current.SetMotorSpeeds(1f, 0f);
		}
		// Fires once a room is joined. In free-flight mode it also waits for ConfigLoader, because
		// GotoCockpit reads the config. sceneLoading is set before the call, so the transition
		// starts only once.
		if (sceneLoading == false) {
			if (SmartfoxManager.instance != null && SmartfoxManager.instance.myRoom != null) {
				if (GameStateManager.IsFreeFlightMode) {
					if (ConfigLoader.isConfigLoaded) {
						sceneLoading = true;
						GotoCockpit();
					}
				} else {
					sceneLoading = true;
					GotoCockpit();
				}
			}
		}
	}

	public void LoadingMenuBackClicked() {
		loadingMenuObject.SetActive(false);
		EnableMainmenu();
	}

	/// <summary>
	/// Stores the typed code in DroneSettings before GetData runs, so other code can read it while
	/// the request is pending.
	/// </summary>
	public void OnSubmitClicked() {
		if (_versionMatch) {
			passcodeKeyboard.SetActive(false);
			loadingObject.SetActive(true);
			connectingStatus.text = "CONNECTING..";
			var str = passcodeInput.text;
			DroneSettings.passcodeStr = str;
			StartCoroutine(GetData(str));
		}
	}

	private bool sceneLoading = false;

	public Button JoinCrew;

	public GameObject SimulatorButton;
	public GameObject replayButton;

	/// <summary>
	/// Counts taps that come less than 1 s after the previous tap. cheatCount is never reset, so
	/// the six counted taps need not be consecutive. The sixth counted tap enables the simulator
	/// and shows its button.
	/// </summary>
	public void CheatButtonCliecked() {
		if (Time.time - cheatTimeStamp < 1) {
			cheatCount++;
			if (cheatCount > 5) {
				cheatDot.SetActive(true);
				DroneSettings.isSimulatorEnabled = true;
				CheckSimulatorButton();
			}
		}
		cheatTimeStamp = Time.time;
	}

	public GameObject cheatDot;
	int cheatCount = 0;
	float cheatTimeStamp = 0;

	public GameObject crewWelocme;
	public GameObject crewWelocme2D;
	public GameObject basicWelocme;
	/// <summary>
	/// Continues a basic-mode session that GetData held back to show the first-time welcome panel.
	/// </summary>
	public void OnBasicNextClicked() {
		StartSession();
		basicWelocme.SetActive(false);
	}

	private void ChangeStateToMainMenu() {
		state = MainmenuState.MainMenu;
		mainmenuObject.SetActive(true);
	}

	private void CheckSimulatorButton() {
		if (DroneSettings.isSimulatorEnabled) {
			if (SimulatorButton != null) {
				SimulatorButton.SetActive(true);
			}
		} else {
			if (SimulatorButton != null) {
				SimulatorButton.SetActive(false);
			}
		}
	}


	/// <summary>
	/// Places the camera by role, checked in this order: gunner, then observer (with separate
	/// one-seat and two-seat positions), then main pilot, and otherwise the other seat. Replay
	/// rooms and rooms flagged as cockpit by SmartfoxManager go straight to the cockpit. Other
	/// rooms use the config's startmode, and go to the mission when there is no config or no
	/// matching mode.
	/// </summary>
	private void GotoCockpit() {
		Debug.Log("goto cockpit");
		// The "location" preference counts as enabled only when it is stored as 1; a missing key
		// defaults to 0.
		DroneSettings.isShareLocation = PlayerPrefs.GetInt("location", 0) == 1 ? true : false;
		DroneSettings.isInCockpit = true;
		var camTransform = CameraController.Instance.transform;
		if (DroneSettings.isGunner) {
			camTransform.localPosition = new Vector3(0f, 0.168f, 0.07f);
		} else if (DroneSettings.isObserver) {
			if (!DroneSettings.twoseat) {
				camTransform.localPosition = new Vector3(0f, 0.627f, -0.845f);
			} else {
				camTransform.localPosition = new Vector3(0.5f, 0.627f, -0.615f);
			}
		} else if (DroneSettings.isMainPilot) {
			camTransform.localPosition = new Vector3(0f, 0.46f, -0.373f);
		} else {
			camTransform.localPosition = new Vector3(0.72f, 0.46f, -0.373f);
		}
		if (DroneSettings.isReplayRoom) {
			GameStateManager.instace.ChangeToCockpitFromCodeEntry();
		}else if (SmartfoxManager.instance.IsCockpit)
		{
			GameStateManager.instace.ChangeToCockpitFromCodeEntry();
		}
		else {
			if (ConfigLoader.configData != null && (ConfigLoader.configData["startmode"].str == "fpv" || ConfigLoader.configData["startmode"].str == "cockpit")) {
				directCockpitflag = true;
				GameStateManager.instace.ChangeToCockpitFromCodeEntry();
			} else {
				GameStateManager.instace.ChangeToMission();
			}
		}
	}

	public void OnExitClicked() {
		SoundManager.instance.PlayButtonClick();
		Application.Quit();
	}

	/// <summary>
	/// Result codes 3, 4 and 5 show a message with the loading menu, whose back button returns to
	/// the main menu. Any other result is treated as success. Push-to-talk is set before LoadInfo,
	/// which only ever sets it to true.
	/// </summary>
	private IEnumerator JoinCrewProcess() {
		connectingStatus.text = "Connecting..";
		using (UnityWebRequest uwr = UnityWebRequest.Get(DroneSettings.GetUrl("Joincrew", ""))) {
			yield return uwr.SendWebRequest();

			if (uwr.isNetworkError || uwr.isHttpError) {
				Debug.Log("Error");
				connectingStatus.text = "Connecting Error";
				loadingMenuObject.SetActive(true);
			} else {
				JSONObject resultData = new JSONObject(uwr.downloadHandler.text);
				int result = (int)resultData["result"].n;
				Debug.Log("result " + result);
				if (result == 3) {
					connectingStatus.text = "Check schedule for next session ";
					loadingMenuObject.SetActive(true);
				}
				else if (result == 4) {
					connectingStatus.text = "Session is full, please try again later. ";
					loadingMenuObject.SetActive(true);
				}
				else if (result == 5) {
					connectingStatus.text = "Connecting Error";
					loadingMenuObject.SetActive(true);
				}
				else {
					DroneSettings.isPushToTalk = true;
					LoadInfo(resultData);
					StartSession();
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// The first call only shows the crew welcome panel and stores the flag, so the join request
	/// starts on a later call.
	/// </summary>
	public void JoinCrewClicked() {
		mainmenuObject.SetActive(false);
		if (PlayerPrefs.GetInt("creWelcome", 0) == 0) {
			crewWelocme.SetActive(true);
			PlayerPrefs.SetInt("creWelcome", 1);
			PlayerPrefs.Save();
		} else {
			crewWelocme2D.SetActive(false);
			crewWelocme.SetActive(false);
			StartCoroutine(JoinCrewProcess());
		}
	}


	/// <summary>
	/// droneType is set after LoadInfo so it overrides the value LoadInfo parsed from the response.
	/// </summary>
	public void StartSimulator(JSONObject data) {
		LoadInfo(data);
		DroneSettings.droneType = DroneSettings.DRONE_SIMULATOR;
		StartSession();
	}

	public void SimulatorStartClicked() {
		mainmenuObject.SetActive(false);
		simulatorMenuObject.SetActive(true);
	}

	public void EnterCodeClicked() {
		connectingStatus.text = "";
		EnterCodeObject.SetActive(true);
		mainmenuObject.SetActive(false);
	}

	public void EnableMainmenu() {
		EnterCodeObject.SetActive(false);
		mainmenuObject.SetActive(true);
		simulatorMenuObject.SetActive(false);
	}

	/// <summary>
	/// Hides the menu and keyboard while the resource check panel is open. ResourceTestDoneClicked
	/// closes it and shows the main menu.
	/// </summary>
	public void ResourceTestClicked() {
		resourceCheck.OpenResoureCheck();
		mainmenuObject.SetActive(false);
		passcodeKeyboard.SetActive(false);
	}

	public void ResourceTestDoneClicked() {
		resourceCheck.CloseResourceCheck();
		ChangeStateToMainMenu();
	}

	/// <summary>
	/// Result 0 means an unknown code and brings back the keyboard. For result 1, a sector response
	/// takes the sector path first; otherwise status 0 loads the session and status 1 reports that
	/// the code is in use. Other result or status values change nothing, so the loading panel stays
	/// shown.
	/// </summary>
	private IEnumerator GetData(string passcode) {
		DroneSettings.passcodeStr = passcode;
		var url = DroneSettings.GetUrl(
			"Passcode", passcode + "&t=" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
		Debug.Log("passcodeapi " +url);
		WWW myWWW = new WWW(url);
		yield return myWWW;
		if (string.IsNullOrEmpty(myWWW.error)) {
			string resultStr = myWWW.text;
			JSONObject resultData = new JSONObject(resultStr);
			Debug.Log(resultStr);
			int passResult = (int)resultData["result"].n;
			if (passResult == 0) {
				// pass code not exists
				connectingStatus.text = "incorrect code, please try again";
				passcodeKeyboard.SetActive(true);
				loadingObject.SetActive(false);
			} else if (passResult == 1) {
				int statusResult = (int)resultData["status"].n;
				if ((int)resultData["isSector"].n == 1)
				{
					DroneSettings.isSector = true;
					LoadSectorData(resultData);
					StartSession();
				}
				else if (statusResult == 0)
				{
					// pass code available
					LoadInfo(resultData);
					// Applied after LoadInfo, so a simulator-mode session overrides the parsed
					// drone type.
					if (resultData["info"]["simulator_mode"].str == "1") {
						DroneSettings.droneType = DroneSettings.DRONE_SIMULATOR;
					}
					// LoadInfo sets basicMode from enterprise_mode. On the first basic session the
					// welcome panel is shown instead, and OnBasicNextClicked starts the session.
					if (DroneSettings.basicMode) {
						if (PlayerPrefs.GetInt("basicWelcome", 0) == 0) {
							basicWelocme.SetActive(true);
							PlayerPrefs.SetInt("basicWelcome", 1);
							PlayerPrefs.Save();
						} else {
							StartSession();
						}
					}else {
						StartSession();
					}
				} else if (statusResult == 1) {
					// pass code currently in use
					connectingStatus.text = "Sorry, your session code is currently in use.";
					passcodeKeyboard.SetActive(true);
					loadingObject.SetActive(false);
				}
			}
		} else {
			Debug.Log(myWWW.error);
			connectingStatus.text = myWWW.error;
			passcodeKeyboard.SetActive(true);
			loadingObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills sector map and camera settings for a control-room login and always starts a config
	/// load. It fixes the role as a pilot with the mic on. A failed int.TryParse leaves 0 in its
	/// target.
	/// </summary>
	private void LoadSectorData(JSONObject resultData)
	{
		DroneSettings.passcodeStr = resultData["info"]["passcode"].str;
		int val = 0;
		int.TryParse(resultData["info"]["passcode"].str, out val);
		DroneSettings.passcode = val;
		val = 0;
		int.TryParse(resultData["info"]["roomId"].str, out DroneSettings.roomID);
		Debug.Log(resultData["info"]["roomId"].str + " room id " + DroneSettings.roomID);
		if(resultData["info"]["pilotInfo"].HasField("pilotId"))
		{
			DroneSettings.pilotId = (int)resultData["info"]["pilotInfo"]["pilotId"].n;
		}
		if (resultData["info"]["pilotInfo"].HasField("nickName"))
		{
			DroneSettings.pilotName = resultData["info"]["pilotInfo"]["nickName"].str;
		}
		ControlRoomManager.sectorName = resultData["info"]["sectorInfo"]["sector_name"].str;
		// InvariantCulture makes "51.5" parse as 51.5 even where the system uses comma decimals. A
		// failed parse writes 0 to the static field.
		double.TryParse(resultData["info"]["sectorInfo"]["center_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out ControlRoomManager.centerLon);
		double.TryParse(resultData["info"]["sectorInfo"]["center_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out ControlRoomManager.centerLat);
		double.TryParse(resultData["info"]["sectorInfo"]["top_left_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out ControlRoomManager.topleftLon);
		double.TryParse(resultData["info"]["sectorInfo"]["top_left_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out ControlRoomManager.topleftLat);
		double.TryParse(resultData["info"]["sectorInfo"]["bottom_right_lng"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out ControlRoomManager.bottomrightLon);
		double.TryParse(resultData["info"]["sectorInfo"]["bottom_right_lat"].str, NumberStyles.Float, CultureInfo.InvariantCulture, out ControlRoomManager.bottomrightLat);
		int.TryParse(resultData["info"]["sectorInfo"]["zoom_level"].str,out ControlRoomManager.zoomLevel);
		ControlRoomManager.CameraListInfo = resultData["info"]["cameraInfo"];
		ConfigLoader.configurl = resultData["info"]["uiconf"].str;
		ConfigLoader.Load();
		DroneSettings.userType = UserType.PILOT;
		DroneSettings.micEnabled = true;
		DroneSettings.isObserver = false;
		
	}
	/// <summary>
	/// Copies the response's "info" fields into static settings. The order of steps matters.
	/// seatPlace is reset before the pilotType switch. The Mode switch runs first, so web_observer
	/// can override gameMode, and the camera case can read the basicMode it set. The can_speak
	/// check may clear isMainPilot before canControl is derived from it.
	/// </summary>
	public void LoadInfo(JSONObject resultData) {
		GameStateManager.isMapLoaded = false;
		DroneSettings.settingsData = resultData;
		Debug.Log("info time " + resultData["info"]["rtmp_link"].str);
		// A missing or non-numeric droneType becomes 0, because TryParse writes 0 on failure.
		int.TryParse(resultData["info"]["droneType"].str, out DroneSettings.droneType);
		Debug.Log(DroneSettings.droneType + "   type    " + resultData["info"]["droneType"].str);
		DroneSettings.videourl = resultData["info"]["rtmp_link"].str;
		DroneSettings.videoPCUrl = resultData["info"]["pc_rtmp_url"].str;
		DroneSettings.video360Url = resultData["info"]["rtmpurl2"].str;
		DroneSettings.follower_pc_rtmp_url = resultData["info"]["follower_pc_rtmp_url"].str;
		DroneSettings.transcoded_url = resultData["info"]["transcoded_url"].str;
		DroneSettings.streams = resultData["info"]["streams"];
		DroneSettings.videourl_observer = resultData["info"]["pilot_observer_small_rtmp_url"].str;
		DroneSettings.videoPCUrl_observer = resultData["info"]["pilot_observer_rtmp_url"].str;
		if (resultData["info"].HasField("stereo_stream_url")) { 
			DroneSettings.stereo_stream_url = resultData["info"]["stereo_stream_url"].str; 

			DroneSettings.stereo_stream_small_url = resultData["info"]["stereo_stream_small_url"].str;
		}
		if (resultData["info"].HasField("is_gimbal_rvr_mode")) {
			DroneSettings.isGimbal = resultData["info"]["is_gimbal_rvr_mode"].str == "1";
		}
		Debug.Log("360 url " + DroneSettings.video360Url);
		DroneSettings.teamName = resultData["info"]["team_name"].str;
		int temp = 1;
		// TryParse overwrites the initial 1 with 0 on failure. So "1" gives twoseatForServer
		// false, while "0" or an unparseable value gives true.
		int.TryParse(resultData["info"]["is_single_player"].str, out temp);
		DroneSettings.twoseatForServer = temp != 1;
		if (resultData["info"].HasField("is_replay_room"))
		{
			DroneSettings.isReplayRoom = resultData["info"]["is_replay_room"].str == "1";
			Debug.Log("is replay room " + DroneSettings.isReplayRoom);
		}
		// BACK is the default. Only pilot, copilot, and camera with a LEFT or RIGHT seat_role in
		// basic mode change it.
		DroneSettings.seatPlace = SeatPlace.BACK;
		if (resultData["info"].HasField("Mode"))
		{
			// An unknown Mode leaves gameMode as it was. basicMode is updated only for Enterprise
			// or Gimbal with an enterprise_mode field; otherwise it keeps its earlier static
			// value.
			switch (resultData["info"]["Mode"].str)
			{
				case "Race":
					GameStateManager.gameMode = GameStateManager.MissionMode;
					break;
				case "Tour":
					GameStateManager.gameMode = GameStateManager.TourismMode;
					break;
				case "Enterprise":
				{
					GameStateManager.gameMode = GameStateManager.FreeFlightMode;
					if (resultData["info"].HasField("enterprise_mode"))
					{
						DroneSettings.basicMode = (resultData["info"]["enterprise_mode"].str == "BASIC");
					}
				}

					break;
				case "Robot":
				{
					GameStateManager.gameMode = GameStateManager.RobotMode;
				}

					break;
				case "Gimbal":
				{
					GameStateManager.gameMode = GameStateManager.DiscoveryMode;
					DroneSettings.isGimbal = true;
					if (resultData["info"].HasField("enterprise_mode"))
					{
						DroneSettings.basicMode = (resultData["info"]["enterprise_mode"].str == "BASIC");
					}
				}

					break;
				case "GroundVehicle":
					GameStateManager.gameMode = GameStateManager.DiscoveryMode;
					GameStateManager.IsRvr = true;
					break;
			}
		}

		DroneSettings.roomJoinAccessKey = resultData["info"]["roomJoinAccessKey"].str;
		// A pilotType not listed here leaves the role fields as they were from earlier state.
		switch (resultData["info"]["pilotType"].str) {
			case "pilot":
				DroneSettings.userType = UserType.PILOT;
				DroneSettings.micEnabled = true;
				DroneSettings.isObserver = false;
				DroneSettings.isMainPilot = true;
				DroneSettings.seatPlace = SeatPlace.LEFT;
				break;
			case "copilot":
				DroneSettings.userType = UserType.COPILOT;
				DroneSettings.micEnabled = true;
				DroneSettings.isObserver = false;
				DroneSettings.seatPlace = SeatPlace.RIGHT;
				break;
			case "observer":
				DroneSettings.userType = UserType.OBSERVER;
				DroneSettings.isObserver = true;
				DroneSettings.micEnabled = false;
				break;
			case "pilot_observer":
				DroneSettings.userType = UserType.PUBLIC_OBSERVER;
				DroneSettings.isObserver = true;
				DroneSettings.isPushToTalk = true;
				DroneSettings.isCrew = true;
				DroneSettings.isObserver3d = true;
				DroneSettings.is2d = false;
				DroneSettings.micEnabled = false;
				break;
			case "camera":
					DroneSettings.userType = UserType.CAMERA_OBSERVER;
					DroneSettings.micEnabled = false;
					// In basic mode a camera user given a LEFT or RIGHT seat_role takes that seat
					// with the mic on. Any other role stays in the back seat with the mic off.
					if (DroneSettings.basicMode)
					{
						string place = resultData["info"]["seat_role"].str;
						if (place == "LEFT")
						{
							DroneSettings.seatPlace = SeatPlace.LEFT;
							DroneSettings.micEnabled = true;
						}
						else if (place == "RIGHT")
						{
							DroneSettings.seatPlace = SeatPlace.RIGHT;
							DroneSettings.micEnabled = true;
						}

					}
					break;
			case "web_observer":
				{
					DroneSettings.userType = UserType.WEB_PILOT;
					DroneSettings.micEnabled = true;
					DroneSettings.isObserver = false;
					DroneSettings.isMainPilot = true;
					GameStateManager.gameMode = GameStateManager.DiscoveryMode;
					SmartfoxManager.instance.isTakeOff = true;
					SmartfoxManager.instance.isControlsEnabled = true;
					break;
				}
		}

		Debug.Log("pilot Type " + DroneSettings.userType);
		// Replay rooms force push-to-talk and the 3D observer view, whatever the pilotType switch
		// set.
		if (DroneSettings.isReplayRoom)
		{
			DroneSettings.isPushToTalk = true;
			DroneSettings.isObserver3d = true;
			DroneSettings.is2d = false;
		}
		Debug.Log("userType read " + DroneSettings.userType);

		// The prefix is stored with the key, so the value can be appended to a query string as it
		// is.
		DroneSettings.session_api_key = "&sessionkey=" + resultData["info"]["session_api_key"].str;
		int.TryParse(resultData["info"]["roomId"].str, out DroneSettings.roomID);
		Debug.Log(resultData["info"]["roomId"].str + " room id " + DroneSettings.roomID);
		temp = 0;
		int.TryParse(resultData["info"]["is_gunner"].str, out temp);
		DroneSettings.isGunner = temp != 0;

		DroneSettings.passcodeStr = resultData["info"]["passcode"].str;
		int val = 0;
		int.TryParse(resultData["info"]["passcode"].str, out val);
		DroneSettings.passcode = val;
		val = 0;
		DroneSettings.version = resultData["info"]["apk_version"].str;
		// Only observers are affected. The mere presence of can_speak clears isMainPilot, even
		// when its value is 0.
		if (DroneSettings.isObserver) {
			if (resultData["info"].HasField("can_speak")) {
				DroneSettings.isMainPilot = false;
				int.TryParse(resultData["info"]["can_speak"].str, out val);
				DroneSettings.canSpeak = val != 0;
				DroneSettings.isPushToTalk = true;
				Debug.Log("can speak" + DroneSettings.canSpeak);
			}
		}

		DroneSettings.roomName = resultData["info"]["room"].str;
		if (DroneSettings.isMainPilot) {
			DroneSettings.canControl = true;
		} else {
			DroneSettings.canControl = false;
		}

		temp = 0;
		// The joystick threshold is stored as is and also divided by 10: "7" gives 7 and a factor
		// of 0.7, and a missing value gives 0.
		int.TryParse(resultData["info"]["threshold_joystick"].str, out temp);
		DroneSettings.joystickThresoldFacter = temp / 10f;
		DroneSettings.joystickThresold = temp;
		Debug.Log("thresold " + DroneSettings.joystickThresoldFacter);
		if (resultData["info"].HasField("is_recorded_room")) {
			if (resultData["info"]["is_recorded_room"].str == "1") {
				DroneSettings.isRecordedVideoStream = true;
				DroneSettings.recordedVideoStreamType = resultData["info"]["stereo_stream_video_source"].str;
			} else {
				DroneSettings.isRecordedVideoStream = false;
			}
		} else {
			DroneSettings.isRecordedVideoStream = false;
		}

		var channelName = resultData["info"]["channel_name"].str;
		Debug.Log("chanelName " + channelName);
		// An empty or missing channel name skips joining a Twitch channel.
		if (channelName != null && channelName != "") {
			DroneSettings.twichChannel = channelName;
			GameStateManager.instace.JoinTwitchChannel(channelName);
		}

		val = 0;
		int.TryParse(resultData["info"]["debug_mode"].str, out val);
		DroneSettings.debug = val != 0;

		if(resultData["info"]["pilotInfo"].HasField("pilotId"))
		{
			DroneSettings.pilotId = (int)resultData["info"]["pilotInfo"]["pilotId"].n;
		}
		if (resultData["info"]["pilotInfo"].HasField("nickName"))
		{
			DroneSettings.pilotName = resultData["info"]["pilotInfo"]["nickName"].str;
		}
		int avatarId = 0;
		int.TryParse(resultData["info"]["pilotInfo"]["avatar"].str, out avatarId);
		// Values above 2 fall back to 0: "5" gives 0, while "2" stays 2.
		if (avatarId > 2) {
			avatarId = 0;
		}

		DroneSettings.AvatarId = avatarId;
		// Mirrors this user into the left or right seat slot. The right slot takes no pilot id,
		// and a BACK seat writes neither slot.
		if (DroneSettings.seatPlace == SeatPlace.LEFT) {
			DroneSettings.leftPilotName = DroneSettings.pilotName;
			DroneSettings.leftPilotAvatarId = avatarId;
			DroneSettings.leftPilotId = DroneSettings.pilotId;
		}else if (DroneSettings.seatPlace == SeatPlace.RIGHT) {
			DroneSettings.rightpilotName = DroneSettings.pilotName;
			DroneSettings.rightPilotAvatarId = avatarId;
		}

        Debug.Log(DroneSettings.basicMode + " place" +DroneSettings.seatPlace+" "+DroneSettings.pilotName + " name " + DroneSettings.rightpilotName);
		if (resultData["info"].HasField("logo_url1")) {
			string url = resultData["info"]["logo_url1"].str;
			if (string.IsNullOrEmpty(url)==false) {
				GameStateManager.instace.LoadLogo(url);

			}
			if (resultData["info"].HasField("logo_txt1")) {
				GameStateManager.logoStr = resultData["info"]["logo_txt1"].str;

			}
		}

		if (resultData["info"].HasField("downloadable")) {
			AddressablesManager.Instance.LoadCatalogs(resultData["info"]["downloadable"]);
		}
		if (resultData["info"].HasField("main_stream")) {
			// Only the value "STEREO" changes the video size. Other values leave the earlier
			// dimensions.
			if (resultData["info"]["main_stream"].str == "STEREO") {
				DroneSettings.videoWidth = 3840;
				DroneSettings.videoHeight = 1080;
				DroneSettings.isStereoVideo = true;
			}
		}
		if(resultData["info"].HasField("ip")) {
			DroneSettings.ip = resultData["info"]["ip"].str;
			DroneSettings.longitude = resultData["info"]["longitude"].n;
			DroneSettings.latitude = resultData["info"]["latitude"].n;
		}
		if (resultData["info"].HasField("uiconf")) {
			ConfigLoader.configurl = resultData["info"]["uiconf"].str;
		}
		// The config loads only if none is loaded yet, so a later session in the same process
		// keeps the first config.
		if (ConfigLoader.isConfigLoaded == false)
		{
			ConfigLoader.Load();
		}
	}
	
	/// <summary>
	/// Every successful path ends here. The scene change itself waits for Update to see the joined
	/// room.
	/// </summary>
	private void StartSession() {
		Debug.Log("starting session");
		SmartfoxManager.instance.OnLoginButtonClick();
	}

	/// <summary>
	/// Stores the flight id before GetData starts, so it is already set when the session's room is
	/// joined.
	/// </summary>
	private IEnumerator StartReplayFlight(string flightId,string code) {
		connectingStatus.text = "Connecting..";
		int.TryParse(flightId, out DroneSettings.replayFlightId);
		StartCoroutine(GetData(code));
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// A success value of 1 starts the replay with the returned flight id and passcode. A failed
	/// request or any other value shows the error message and returns to the menu.
	/// </summary>
	private IEnumerator ReplayProcess() {
		connectingStatus.text = "Connecting..";
		using (UnityWebRequest uwr = UnityWebRequest.Get(DroneSettings.GetUrl("Replaycode", ""))) {
			yield return uwr.SendWebRequest();

			if (uwr.isNetworkError || uwr.isHttpError) {
				Debug.Log("Error");
				StartCoroutine(ReplayError());
			} else {
				JSONObject resultData = new JSONObject(uwr.downloadHandler.text);
				int success = (int)resultData["success"].n;
				Debug.Log("success " + success);
				if (success == 1) {
					Debug.Log("replay flight id" + resultData["flightID"].str);

					StartCoroutine(StartReplayFlight(resultData["flightID"].str,resultData["passcode"].str));
				} else {
					StartCoroutine(ReplayError());
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Keeps the message visible for 2 s before returning to the main menu.
	/// </summary>
	private IEnumerator ReplayError() {
		connectingStatus.text = "No replay available currently, try again later";
		yield return new WaitForSeconds(2f);
		EnableMainmenu();
	}

	public void ReplayStartClicked() {
		DroneSettings.isNormalVideo = false;
		mainmenuObject.SetActive(false);
		StartCoroutine(ReplayProcess());
	}
}
