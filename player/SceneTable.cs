// The scene table: stands in for the program's Unity scenes. Each scene names its root components
// (each on its own object named after the type) and, one per line, what the scene file wired together.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

/// <summary>
/// Rows lists the scenes in build order. Install turns each row into a registration with Scenes and
/// registers the Resources prefabs, after which FirstScene and Scenes.Has can answer. Resolve is
/// where type names become types: Install uses it for components, and Commands uses it for the
/// components and plain classes named in script lines. The lines of a row stay text here: nothing
/// in this class reads them, and they go to Scenes.Register as written. Program calls Install
/// before it reads FirstScene, so installing must come before choosing and loading a scene.
/// </summary>
public static class SceneTable
{
    /// <summary>
    /// One scene: its name, the type names of its root components and its wiring lines. Only
    /// Install reads rows. Rows may share an array: mission2d uses the Briefing array itself, while
    /// mission builds a new array that concatenates Briefing with its own lines.
    /// </summary>
    private sealed class Row
    {
        /// <summary>
        /// The key passed to Scenes.Register. It is also what FirstScene returns, and what Program
        /// checks a --scene argument against through Scenes.Has.
        /// </summary>
        public string Scene;
        /// <summary>
        /// Type names, simple or namespace-qualified such as "MissileBehaviours.Triggers.OnTime".
        /// Each goes through Resolve at install, and names that do not resolve are dropped without
        /// a message, keeping the order of the rest. A name may appear in several rows, as
        /// SmartfoxManager does in Loading and Replay, and a row may list none, as Login and Game
        /// do.
        /// </summary>
        public string[] Components;
        /// <summary>
        /// Lines go to Register exactly as written, repeats included, so the four identical
        /// avatarSprites lines stay four entries. Lines that mention a type which did not resolve
        /// are still handed on. Quotes inside a line, as in the tag lines, are part of its text.
        /// </summary>
        public string[] Lines;
    }

    // What the mission briefing holds in both the 3D and the 2D mission scene.
    private static readonly string[] Briefing =
    {
        "MapWaypoints + UnityEngine.RectTransform",
        "MissionMenu.readyButton = new UnityEngine.UI.Button",
        "MissionMenu.avatarSprites = new UnityEngine.Sprite",
        "MissionMenu.avatarSprites = new UnityEngine.Sprite",
        "MissionMenu.avatarSprites = new UnityEngine.Sprite",
        "MissionMenu.avatarSprites = new UnityEngine.Sprite",
        "MissionMenu.LeftPilotImage.gameObject.activeSelf = false",
        "MissionMenu.rightPilotImage.gameObject.activeSelf = false",
        "MissionSelection.missionItemPrefab = prefab MissionItem + UnityEngine.UI.Button",
        "MissionSelection.tabControlScanMode = TabControl",
        "MissionSelection.groundCamerasParent.parent = MissionSelection.groundCameraTab",
        "MissionSelection.groundCameraTab.activeSelf = false",
        "TabControl.tabButtons = new UnityEngine.UI.Button",
        "TabControl.tabButtons = new UnityEngine.UI.Button",
        "TabControl.tabButtons = new UnityEngine.UI.Button",
        "TabControl.tabButtons = new UnityEngine.UI.Button",
        "TabControl.tabPages = MissionSelection.circleParent",
        "TabControl.tabPages = MissionSelection.panoParent",
        "TabControl.tabPages = MissionSelection.waypointParent",
        "TabControl.tabPages = MissionSelection.areaParent",
        "MapWaypoints.wayPointPrefab = prefab UnityEngine.UI.Image",
        "MapWaypoints.LinePrefab = prefab UnityEngine.UI.Image",
        "MapTourisimEnable.mapNormal = MissionMenu.map",
        "MapTourisimEnable.mapTourisim.activeSelf = false",
        "MapTourishItem.transform.parent = MapTourisimEnable.mapTourisim",
    };

    // Build order = build index. Type names are looked up in the program's assembly when the table is
    // installed; a name that is not compiled (yet) is left out of its scene.
    private static readonly Row[] Rows =
    {
        new Row
        {
            // FirstScene picks the scene holding a component whose simple name is Loading, which
            // is this row while that type compiles, and this row is also the first in Rows. If
            // Loading does not compile, the row still registers its other resolved components, and
            // FirstScene's fallback, the first scene with any compiled component, may land here
            // again.
            Scene = "Loading",
            // The first scene also holds the managers kept for the whole run (DontDestroyOnLoad): it is loaded once,
            // while MenuPC is loaded again at each return to the code entry.
            Components = new[] { "Loading", "ServerSettingsPopup", "PrivayPolicyTC", "XRManager", "LoadingFade", "SoundManager", "CameraController", "SmartfoxManager", "GameStateManager", "ClientARObjectManager" },
            Lines = new[]
            {
                "LoadingFade + DontDestroyOnLoad",
                "CameraController + DontDestroyOnLoad",
                "SmartfoxManager + DontDestroyOnLoad",
                "CameraController > ViveTrackerManager + ViveTrackerManager",
                "CameraController > TrackersControl + TrackersControl",
                "GameStateManager > CockpitLoader + CockpitLoader",
                "GameStateManager > AvatarManager + AvatarManager",
                "GameStateManager > ARMarkerManager + ARMarkerManager",
                "GameStateManager > virtualObject + DroneManager",
                "GameStateManager > WarningMessages + WarningMessages",
                "GameStateManager > VideoStreamsList + VideoStreamsList",
                "GameStateManager > virtualObject/mainDrone + MainDrone",
                "GameStateManager.mainDrone = MainDrone",
                "GameStateManager.virtualObject = GameStateManager > virtualObject",
                "GameStateManager.virtualObject.activeSelf = false",
                "GameStateManager.twitchTrans2d = new UnityEngine.UI.Image",
                "GameStateManager.droneManager = DroneManager",
                "GameStateManager.logoTexture = null",
                "DroneManager.dronePrefab = prefab VirtualDroneControl",
                "DroneManager.droneLocalPrefab = prefab VirtualDroneControl",
                "ClientARObjectManager.ringPrefab = prefab Collectable",
                "ClientARObjectManager.ringPrefab.Collectable.type = 1",
                "ClientARObjectManager.ringPrefab.Collectable.rendererObject = new UnityEngine.MeshRenderer",
                "ClientARObjectManager.energyBallPrefab = prefab OnCollisionEnergyBall + Weapon",
                "ClientARObjectManager.energyBallPrefab.OnCollisionEnergyBall.collisionMask = -1",
                "ClientARObjectManager.missilePrefab = prefab MissileBehaviours.Controller.MissileController + MissileBehaviours.Misc.DestroyAfterTime + UnityEngine.Rigidbody + Weapon",
                "ClientARObjectManager.missilePrefab.Weapon.type = 1",
                "ClientARObjectManager.laserPrefab = prefab MissileBehaviours.Controller.MissileController + MissileBehaviours.Misc.DestroyAfterTime + UnityEngine.Rigidbody + Weapon",
                "ClientARObjectManager.flarePrefab = prefab MissileBehaviours.Controller.MissileController + MissileBehaviours.Misc.DestroyAfterTime + UnityEngine.Rigidbody + Flare + Weapon",
                "ClientARObjectManager.flarePrefab.Weapon.type = 2",
                "ClientARObjectManager.energyBallPrefab.Weapon.type = 3",
                "ClientARObjectManager.defensePrefab = prefab ARObject + ARObjectSilo + UnityEngine.BoxCollider",
                "ClientARObjectManager.defensePrefab.ARObject.targetObject = new UnityEngine.MeshRenderer",
                "ClientARObjectManager.bunkerPrefab = prefab ARObject + UnityEngine.BoxCollider",
                "ClientARObjectManager.bunkerPrefab.ARObject.targetObject = new UnityEngine.MeshRenderer",
                "ClientARObjectManager.portalPrefab = prefab ARObject + UnityEngine.BoxCollider",
                "ClientARObjectManager.portalPrefab.ARObject.targetObject = new UnityEngine.MeshRenderer",
                "ClientARObjectManager.diskPrefab = prefab ARObject + ARAirObject + UnityEngine.BoxCollider",
                "ClientARObjectManager.diskPrefab.ARObject.targetObject = new UnityEngine.MeshRenderer",
                "ClientARObjectManager.skyDefensePrefab = prefab ARObject + ARObjectSilo + ARAirObject + UnityEngine.BoxCollider",
                "ClientARObjectManager.skyDefensePrefab.ARObject.targetObject = new UnityEngine.MeshRenderer",
                "ClientARObjectManager.tourismObjectPrefab = prefab TourismARItem",
                "ClientARObjectManager.colors = #FF0000",
                "ClientARObjectManager.colors = #FF3300",
                "ClientARObjectManager.colors = #FF6600",
                "ClientARObjectManager.colors = #FF9900",
                "ClientARObjectManager.colors = #FFCC00",
                "ClientARObjectManager.colors = #FFFF00",
                "ClientARObjectManager.colors = #CCFF00",
                "ClientARObjectManager.colors = #99FF00",
                "ClientARObjectManager.colors = #66FF00",
                "ClientARObjectManager.colors = #00FF00",
                "CockpitLoader > prefabs/screenFlat + CockpitObjectLoader",
                "CockpitLoader > prefabs/screenFlat + DontDestroyOnLoad",
                "CockpitLoader > prefabs/screenFlat + StereoEnabler",
                "StereoEnabler.screenStereo.activeSelf = false",
                "CockpitLoader > prefabs/photoButton + PhotoButton",
                "CockpitLoader > prefabs/photoButton/TakePhoto + UnityEngine.UI.Button",
                "CockpitLoader > prefabs/photoButton/TakePhotoMulti + UnityEngine.UI.Button",
                "CockpitLoader > prefabs/photoButton/MediaCountText + TMPro.TextMeshProUGUI",
                "CockpitObjectLoader.photoButtonPrefab = CockpitLoader > prefabs/photoButton",
                "CockpitLoader > prefabs/referencePoint + ReferencePointSet",
                "CockpitLoader > prefabs/referencePoint + UnityEngine.UI.Button",
                "CockpitLoader > prefabs/referencePoint/RadiusfText + TMPro.TextMeshProUGUI",
                "CockpitObjectLoader.referencePointPrefab = CockpitLoader > prefabs/referencePoint",
                "CockpitLoader > prefabs/scanButton + ToggleButtonColor",
                "CockpitLoader > prefabs/scanButton + UnityEngine.UI.Button",
                "CockpitLoader > prefabs/scanButton + UnityEngine.UI.Image",
                "CockpitLoader > prefabs/scanButton + ScanButton",
                "CockpitLoader > prefabs/scanButton + ScanModeIconChange",
                "CockpitObjectLoader.scanButtonPrefab = CockpitLoader > prefabs/scanButton",
                "CockpitLoader > prefabs/videoButton + UnityEngine.UI.Button",
                "CockpitLoader > prefabs/videoButton + RecordVideoButton",
                "CockpitObjectLoader.videoButtonPrefab = CockpitLoader > prefabs/videoButton",
                "CockpitLoader > prefabs/imagePreview + MediaGetImage",
                "CockpitObjectLoader.imagePreviewPrefab = CockpitLoader > prefabs/imagePreview",
                "CameraController > Main Camera + UnityEngine.Camera",
                "CameraController > AvatarBase + AvatarBase",
                "XRManager.headTransform = CameraController > Main Camera",
                "XRManager.headTransform.gameObject.tag = \"MainCamera\"",
                "CockpitObjectLoader.transform.parent.gameObject.activeSelf = false",
                "CockpitObjectLoader.settingsButton.activeSelf = false",
                "CockpitObjectLoader.takeofflandButton.activeSelf = false",
                "CockpitObjectLoader.fpvcockpitButton.activeSelf = false",
                "CockpitObjectLoader.racingPrefab = prefab RacingController",
                "CockpitObjectLoader.racingPrefab.RacingController.sheildFrontCollect = new PowerUpCollect",
                "CockpitObjectLoader.racingPrefab.RacingController.sheildBackCollect = new PowerUpCollect",
                "CockpitObjectLoader.racingPrefab.RacingController.sheildLeftCollect = new PowerUpCollect",
                "CockpitObjectLoader.racingPrefab.RacingController.sheildRightCollect = new PowerUpCollect",
                "CockpitObjectLoader.weaponSelectionPrefab = prefab WeaponSelection",
                "CockpitObjectLoader.RacePositionPrefab = prefab PositionUI",
                "CockpitObjectLoader.RaceEndResultPrefab = prefab RaceEndResults",
                "GameStateManager.cockpitLoader = CockpitLoader",
                "GameStateManager.arObjectManager = ClientARObjectManager",
                "GameStateManager.twitchChatClient = new TwitchChat.TwitchChatManager",
                "GameStateManager.twitchChatClient2d = new TwitchChat.TwitchChatManager",
                "GameStateManager.twitchChatClient2d.gameObject.activeSelf = false",
                "CockpitLoader.screenFlatPrefab = CockpitObjectLoader",
                "GameStateManager > virtualObject/mainDrone/virtualCamera + UnityEngine.Camera",
                "CockpitLoader.virtualCamera = GameStateManager > virtualObject/mainDrone/virtualCamera",
                "GameStateManager.virtualCamera = CockpitLoader.virtualCamera",
                "CockpitLoader.virtualCameraRight = new UnityEngine.Camera",
                "CockpitLoader.videoObject = prefab MediaPlayerCtrl + UnityEngine.Camera + LiveVideoScreens + DontDestroyOnLoad",
                "CockpitLoader.videoStereo = prefab MediaPlayerCtrl + UnityEngine.Camera + LiveVideoScreens + DontDestroyOnLoad",
                "CockpitLoader.screen360Prefab = prefab MediaPlayerCtrl + GunnerData + UnityEngine.MeshFilter + SphereMirror + DontDestroyOnLoad",
                "CockpitLoader.localVideoObject = prefab LocalVideoControl + DontDestroyOnLoad",
                "CockpitLoader.simulatorPrefab = prefab SimulationManager",
                "PrivayPolicyTC + TMPro.TextMeshProUGUI",
                "ServerSettingsPopup.popupObject.activeSelf = false",
                "Loading.settingsPopup = ServerSettingsPopup.popupObject",
                "Loading.TC_PrivacypolicyWindow = PrivayPolicyTC",
                "SmartfoxManager.voipNetwork = new Dissonance.DissonanceComms + Dissonance.Integrations.Smartfox.SmartfoxDissonanceNetwork",
                "CameraController > AvatarBase + AvatarDataSender",
                "AvatarManager.remoteCustomAvatarPrefab = prefab CustomAvatar",
                "AvatarManager.remoteCustomAvatarPrefab2 = prefab CustomAvatar",
                "AvatarManager.remoteCustomAvatarPrefab3 = prefab CustomAvatar",
                "GameStateManager.twitchChatClient.ircHost = \"127.0.0.1\"",
                "GameStateManager.twitchChatClient2d.ircHost = \"127.0.0.1\"",
                "GameStateManager.twitchChatClient.textPrefab = prefab UnityEngine.RectTransform + TMPro.TextMeshProUGUI",
                "GameStateManager.twitchChatClient2d.textPrefab = prefab UnityEngine.RectTransform + TMPro.TextMeshProUGUI",
            },
        },
        new Row
        {
            Scene = "LoadingScene",
            Components = new[] { "LoadingScreen" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "MenuPC",
            Components = new[] { "ResourceCheck", "MainMenu", "CockpitSelection", "ScheduleLoader" },
            Lines = new[]
            {
                "ScheduleLoader.scheduleItemPrefab = prefab ScheduleItem",
                "ScheduleLoader.scheduleItemPrefab.ScheduleItem.modeText = new TMPro.TextMeshProUGUI",
                "ScheduleLoader.scheduleItemPrefab.ScheduleItem.dateText = new TMPro.TextMeshProUGUI",
                "ScheduleLoader.scheduleItemPrefab.ScheduleItem.timeText = new TMPro.TextMeshProUGUI",
                "ResourceCheck > ResourceCanvas",
                "MainMenu.resourceCheck = ResourceCheck",
                "MainMenu.EnterCodeObject.activeSelf = false",
                "MainMenu.loadingObject.activeSelf = false",
                "MainMenu.loadingMenuObject.activeSelf = false",
                "MainMenu.simulatorMenuObject.activeSelf = false",
                "MainMenu.crewWelocme.activeSelf = false",
                "MainMenu.crewWelocme2D.activeSelf = false",
                "MainMenu.basicWelocme.activeSelf = false",
                "MainMenu.cheatDot.activeSelf = false",
            },
        },
        new Row
        {
            Scene = "mission",
            Components = new[] { "SmartfoxConnectionMessage", "MissionMenu", "TabControl", "MissionSelection", "MapWaypoints", "GroundCameraButtonEnabler", "LoadObjectsMission3D", "ObserverMovement", "LoadLeaderBoard", "HandRaiseController", "CrewCockpitController3D", "CrewVoiceButton", "ARMarkerMap", "ARObjectAddDeleteUI", "StreamSettings", "LogoImage", "LogoMesh", "LogoText", "MapTourisimEnable", "MapTourishItem" },
            Lines = new[]
            {
                "StreamSettings + TMPro.TMP_Dropdown",
                "StreamSettings.gameObject.TMP_Dropdown.m_Options = \"High\"",
                "StreamSettings.gameObject.TMP_Dropdown.m_Options = \"Medium\"",
                "StreamSettings.gameObject.TMP_Dropdown.m_Options = \"Low\"",
                "LogoImage + UnityEngine.UI.RawImage",
                "LogoMesh + UnityEngine.MeshRenderer",
                "LogoText + TMPro.TextMeshProUGUI",
                "ARMarkerMap + UnityEngine.RectTransform",
                "ARMarkerMap.ARMakerMapItemLPrefab = prefab ARMarkerMapItem + UnityEngine.UI.Button + UnityEngine.UI.Image",
                "ARObjectAddDeleteUI > Add + UnityEngine.UI.Button",
                "ARObjectAddDeleteUI > Add + UnityEngine.UI.Image",
                "ARObjectAddDeleteUI > Delete + UnityEngine.UI.Button",
                "CrewVoiceButton + UnityEngine.UI.Image",
                "CrewVoiceButton + UnityEngine.UI.Button",
                "LoadLeaderBoard > LastRace + LastRaceDisplay",
                "LoadLeaderBoard.LastRaceObject = LoadLeaderBoard > LastRace",
                "LoadLeaderBoard.leaderBoardItemPrefab = prefab LeaderBoardItem",
                "LoadLeaderBoard.leaderBoardItemCollectionPrefab = prefab LeaderBoardItem",
                "LoadLeaderBoard.leaderBoardPilotItemPrefab = prefab LeaderBoardPilotItem",
                "LoadLeaderBoard.lastRaceToggle.group = new UnityEngine.UI.ToggleGroup",
                "LoadLeaderBoard.leaderBoardToggle.group = LoadLeaderBoard.lastRaceToggle.group",
                "LoadLeaderBoard.leaderBoardPilotToggle.group = LoadLeaderBoard.lastRaceToggle.group",
                "LoadLeaderBoard.leaderBoardAll.group = new UnityEngine.UI.ToggleGroup",
                "LoadLeaderBoard.leaderBoardRecent.group = LoadLeaderBoard.leaderBoardAll.group",
                "LoadLeaderBoard.leaderBoardPilotAll.group = new UnityEngine.UI.ToggleGroup",
                "LoadLeaderBoard.leaderBoardPilotRecent.group = LoadLeaderBoard.leaderBoardPilotAll.group",
                "LoadLeaderBoard.leaderBoardAll.isOn = true",
                "LoadLeaderBoard.leaderBoardPilotAll.isOn = true",
                "LoadLeaderBoard.lastRaceToggle.onValueChanged = LoadLeaderBoard.OnBoardChange",
                "LoadLeaderBoard.leaderBoardToggle.onValueChanged = LoadLeaderBoard.OnBoardChange",
                "LoadLeaderBoard.leaderBoardPilotToggle.onValueChanged = LoadLeaderBoard.OnBoardChange",
                "LoadLeaderBoard.leaderBoardAll.onValueChanged = LoadLeaderBoard.OnLeaderBoardChange",
                "LoadLeaderBoard.leaderBoardPilotAll.onValueChanged = LoadLeaderBoard.OnLeaderBoardPilotChange",
                "LoadLeaderBoard.leaderBoardParent.parent = LoadLeaderBoard.leaderBoard",
                "LoadLeaderBoard.leaderBoardRecentParent.parent = LoadLeaderBoard.leaderBoard",
                "LoadLeaderBoard.leaderBoardPilotParent.parent = LoadLeaderBoard.leaderBoardPilot",
                "LoadLeaderBoard.leaderBoardPilotRecentParent.parent = LoadLeaderBoard.leaderBoardPilot",
                "LoadLeaderBoard.leaderBoardRecentParent.gameObject.activeSelf = false",
                "LoadLeaderBoard.leaderBoardPilotRecentParent.gameObject.activeSelf = false",
                "LoadLeaderBoard.AvatarSprites = new UnityEngine.Sprite",
                "LoadLeaderBoard.AvatarSprites = new UnityEngine.Sprite",
                "LastRaceDisplay.LastRaceItemPrefab = prefab LastRaceItem",
            }.Concat(Briefing).Concat(new[]
            {
                "LoadObjectsMission3D.publicObserverSeat = prefab ObserverSeat + UIMic + UnityEngine.UI.Button + PublicObserverController",
                "LoadObjectsMission3D.publicObserverSeat.ObserverSeat.uiMic = LoadObjectsMission3D.publicObserverSeat.UIMic",
                "LoadObjectsMission3D.publicObserverSeat.ObserverSeat.help.activeSelf = false",
                "LoadObjectsMission3D.publicObserverSeat.PublicObserverController.ControllerPanelRace.activeSelf = false",
                "LoadObjectsMission3D.publicObserverSeat.PublicObserverController.ControllerPanelTour.activeSelf = false",
                "LoadObjectsMission3D.crewHelp = new CrewHelpScreen",
                "LoadObjectsMission3D.crewHelp.activeSelf = false",
                "LoadObjectsMission3D.crewHelp.CrewHelpScreen.helpId = 1",
                "LoadObjectsMission3D.crewHelp.CrewHelpScreen.helpScreen.activeSelf = false",
                "ObserverMovement.singleSeatpoints = new UnityEngine.Transform",
                "ObserverMovement.singleSeatpoints = new UnityEngine.Transform",
                "ObserverMovement.twoSeatpoints = new UnityEngine.Transform",
                "ObserverMovement.twoSeatpoints = new UnityEngine.Transform",
            }).ToArray(),
        },
        new Row
        {
            Scene = "mission2d",
            Components = new[] { "MissionMenu", "TabControl", "MissionSelection", "MapWaypoints", "GroundCameraButtonEnabler", "MapTourisimEnable", "MapTourishItem" },
            Lines = Briefing,
        },
        new Row
        {
            Scene = "cockpit",
            Components = new[] { "MessageDisplay", "AltitudeDisplay", "SpeedDisplay", "CompassDisplay", "SignalStrength", "TimeDisplay", "WindWarning", "AlertIcons", "BeepAlertButton", "FollowerDrone", "CockpitMap", "MapWaypoints", "ARObjectsRadar", "Video360Rotation", "GroundCameraSwitchButton", "DeviceCameraSwitchButton", "GroundCameraButtonEnabler", "TakeoffLanding", "InputCotrol", "InputCommands", "GamepadDroneControls", "MobileJoysticInput", "CameraTiltControl", "ZoomControl", "PilotControlUserChange", "PresetControls", "PresetSettings", "SettingsButton", "HelpControl", "MapSizeController", "CompassVideoCalibration", "VideoVolume", "CockpitTitleText", "CockpitChangeButton", "CockpitObjectsController", "ComponentsLoader", "VoiceCommandsManager", "CockpitController", "ShootTargets", "RaceInteractiveEvents", "Enterprise.RightPanel", "PopupWindowManager", "MissionSelection", "AutoFlight", "AutoFlightButtons", "MediaPreviewControl", "ExtraSettings", "BoundaySettings", "VideoScreenRect", "ScreenPointers", "ScreenRotation", "SourceVideoStreamOnOff", "VideoFocusSetting", "ShareGPSButton", "ScreenModeChange", "ARMarkerMap", "ARMakerListMenu", "ARMakerList3DObjects", "ARObjectAddDeleteUI", "PlaceARObject", "LocationAddress", "HandRaiseController", "CrewCockpitController", "HandRaiseCounts", "LiveCommentsManager", "TourInteractiveEvents", "UserList", "RoboControl", "RoboHandControl", "RobotMap", "SensorData", "SenseGloveManager", "SenseGloveLeftHand", "SenseGloveRightHand", "SenseGloveTracker", "HapticsManager", "VibrationSettings", "GamePadCursor", "GamePadIcon", "PCPointerVisualize", "StandaloneRaycast", "JsonUI.Menu", "TextBoxesControl", "VideoBoxesController", "WeatherReport", "BasicModeHelp", "BasicModeHelpWelcome", "BasicModeHelpGimbal" },
            Lines = new[]
            {
                "WeatherReport.temparatureText = new TMPro.TextMeshProUGUI",
                "WeatherReport.windText = new TMPro.TextMeshProUGUI",
                "WeatherReport.windDirectionText = new TMPro.TextMeshProUGUI",
                "WeatherReport.cloudsText = new TMPro.TextMeshProUGUI",
                "WeatherReport.cloudsCeilingText = new TMPro.TextMeshProUGUI",
                "WeatherReport.humidityText = new TMPro.TextMeshProUGUI",
                "WeatherReport.rainText = new TMPro.TextMeshProUGUI",
                "WeatherReport.visibilityText = new TMPro.TextMeshProUGUI",
                "WeatherReport.reportObject.activeSelf = false",
                "BasicModeHelp.helpId = \"basic_help\"",
                "BasicModeHelp.helpScreen.activeSelf = false",
                "BasicModeHelpWelcome.transform.parent = BasicModeHelp.helpScreen",
                "BasicModeHelpGimbal.transform.parent = BasicModeHelp.helpScreen",
                "Menu > menu/items + UnityEngine.RectTransform",
                "Menu.menuObject = Menu > menu",
                "Menu.menuParent = Menu > menu/items",
                "Menu.menuObject.activeSelf = false",
                "Menu.buttonPrefab = prefab JsonUI.ButtonItem",
                "Menu.buttonPrefab.buttonText = new TMPro.TextMeshProUGUI",
                "Menu.singelSelectionPrefab = prefab JsonUI.SelectionItem",
                "Menu.singelSelectionPrefab.selectItemText = new TMPro.TextMeshProUGUI",
                "Menu.singelSelectionPrefab.toggleItem = new UnityEngine.UI.Toggle + TMPro.TextMeshProUGUI",
                "Menu.multiSelectionPrefab = prefab JsonUI.SelectionItem",
                "Menu.multiSelectionPrefab.selectItemText = new TMPro.TextMeshProUGUI",
                "Menu.multiSelectionPrefab.toggleItem = new UnityEngine.UI.Toggle + TMPro.TextMeshProUGUI",
                "TextBoxesControl.textboxPrefab = prefab TextBoxDisplay",
                "TextBoxesControl.textboxPrefab.text = new TMPro.TextMeshProUGUI",
                "VideoBoxesController.videoBox = prefab VideoBox + MediaPlayerCtrl",
                "CrewCockpitController.pilotCockpit = new CockpitObjectLoader",
                "CrewCockpitController.pilotCockpit.activeSelf = false",
                "CrewCockpitController > prefabs/photoButton + PhotoButton",
                "CrewCockpitController > prefabs/photoButton/TakePhoto + UnityEngine.UI.Button",
                "CrewCockpitController > prefabs/photoButton/TakePhotoMulti + UnityEngine.UI.Button",
                "CrewCockpitController > prefabs/photoButton/MediaCountText + TMPro.TextMeshProUGUI",
                "CrewCockpitController > panels/left",
                "CrewCockpitController > panels/right",
                "PhotoButton.transform.parent.gameObject.activeSelf = false",
                "CrewCockpitController.pilotCockpit.CockpitObjectLoader.photoButtonPrefab = CrewCockpitController > prefabs/photoButton",
                "CrewCockpitController.pilotCockpit.CockpitObjectLoader.leftParent = CrewCockpitController > panels/left",
                "CrewCockpitController.pilotCockpit.CockpitObjectLoader.rightParent = CrewCockpitController > panels/right",
                "CrewCockpitController.pilotCockpit.CockpitObjectLoader.rightParent.parent.parent = CrewCockpitController.pilotCockpit",
                "HandRaiseCounts.crewCountText = new TMPro.TextMeshProUGUI",
                "HandRaiseCounts.observerCountText = new TMPro.TextMeshProUGUI",
                "HandRaiseCounts.activeVoiceCountText = new TMPro.TextMeshProUGUI",
                "HandRaiseCounts.handRaiseCountText = new TMPro.TextMeshProUGUI",
                "LiveCommentsManager.leftSeat = new LiveComments",
                "LiveCommentsManager.rightSeat = new LiveComments",
                "LiveCommentsManager.leftSeat.reactionAnimation = new ScreenAnimation",
                "LiveCommentsManager.rightSeat.reactionAnimation = new ScreenAnimation",
                "TourInteractiveEvents + SwipeThroughButtons",
                "TourInteractiveEvents.smileSelectable = new SelectableCustom + UnityEngine.UI.Button",
                "TourInteractiveEvents.tour1Selectable = new SelectableCustom + UnityEngine.UI.Button",
                "TourInteractiveEvents.userNameText = new TMPro.TextMeshProUGUI",
                "SwipeThroughButtons.currentSelectable = TourInteractiveEvents.tour1Selectable",
                "UserList.userListItemPrefab = prefab UserListItem",
                "RightPanel > ReferenceSet + UnityEngine.UI.Button",
                "RightPanel > ReferenceSet/RadiusfText + TMPro.TextMeshProUGUI",
                "RightPanel > Scan + ToggleButtonColor",
                "RightPanel > Scan + UnityEngine.UI.Button",
                "RightPanel > photo/TakePhoto + UnityEngine.UI.Button",
                "RightPanel > photo/TakePhotoMulti + UnityEngine.UI.Button",
                "RightPanel > photo/MediaCountText + TMPro.TextMeshProUGUI",
                "RightPanel > RecordVideo + UnityEngine.UI.Button",
                "RightPanel > Panorama + UnityEngine.UI.Button",
                "PopupWindowManager.popup2d = prefab PopupWindow",
                "PopupWindowManager.popup3d = prefab PopupWindow",
                "MessageDisplay.boxText = new TMPro.TextMeshProUGUI",
                "MessageDisplay.boxText.transform.parent = MessageDisplay.box",
                "MessageDisplay.box.activeSelf = false",
                "AltitudeDisplay.AltitudeText = new TMPro.TextMeshProUGUI",
                "AltitudeDisplay.AltitudeUnits = new TMPro.TextMeshProUGUI",
                "SpeedDisplay.speedText = new TMPro.TextMeshProUGUI",
                "SpeedDisplay.speedUnits = new TMPro.TextMeshProUGUI",
                "SignalStrength.wifiText = new TMPro.TextMeshProUGUI",
                "SignalStrength.wifiSprites = new UnityEngine.Sprite",
                "SignalStrength.wifiSprites = new UnityEngine.Sprite",
                "SignalStrength.wifiSprites = new UnityEngine.Sprite",
                "WindWarning + UnityEngine.UI.Image",
                "WindWarning.levelSprites = new UnityEngine.Sprite",
                "WindWarning.levelSprites = new UnityEngine.Sprite",
                "WindWarning.levelSprites = new UnityEngine.Sprite",
                "AlertIcons.compassSprite = new UnityEngine.Sprite",
                "AlertIcons.compassSprite = new UnityEngine.Sprite",
                "AlertIcons.gpsSprite = new UnityEngine.Sprite",
                "AlertIcons.gpsSprite = new UnityEngine.Sprite",
                "AlertIcons.networkSprite = new UnityEngine.Sprite",
                "AlertIcons.networkSprite = new UnityEngine.Sprite",
                "AlertIcons.collisionSprite = new UnityEngine.Sprite",
                "AlertIcons.collisionSprite = new UnityEngine.Sprite",
                "AlertIcons.signalSprite = new UnityEngine.Sprite",
                "AlertIcons.signalSprite = new UnityEngine.Sprite",
                "AlertIcons.weatherSprite = new UnityEngine.Sprite",
                "AlertIcons.weatherSprite = new UnityEngine.Sprite",
                "CockpitMap + UnityEngine.RectTransform",
                "MapWaypoints + UnityEngine.RectTransform",
                "MapWaypoints.wayPointPrefab = prefab UnityEngine.RectTransform + UnityEngine.UI.Image",
                "MapWaypoints.LinePrefab = prefab UnityEngine.RectTransform",
                "GroundCameraSwitchButton + UnityEngine.UI.Image",
                "DeviceCameraSwitchButton + UnityEngine.UI.Image",
                "GroundCameraButtonEnabler.groundCamera = GroundCameraSwitchButton",
                "TakeoffLanding + UnityEngine.UI.Image",
                "InputCommands.joystick = new UnityEngine.RectTransform + VRDraggable",
                "InputCommands.thumbPos = new UnityEngine.RectTransform",
                "CameraTiltControl.tiltUp = new UnityEngine.UI.Image",
                "CameraTiltControl.tiltDown = new UnityEngine.UI.Image",
                "CameraTiltControl.tiltReset = new UnityEngine.UI.Button + UnityEngine.UI.Image",
                "CameraTiltControl.tiltText = new TMPro.TextMeshProUGUI",
                "ZoomControl.zoomSlider.gameObject.PointerDown = ZoomControl.OnSliderPointerDown",
                "ZoomControl.zoomSlider.gameObject.PointerUp = ZoomControl.OnSliderPointerUp",
                "ZoomControl.zoomSlider.maxValue = 100",
                "ZoomControl.zoomSlider.onValueChanged = ZoomControl.OnSliderValueChange",
                "ZoomControl.zoomText = new TMPro.TextMeshProUGUI",
                "ZoomControl.zoomInObject = new UnityEngine.UI.Image",
                "ZoomControl.zoomOutObject = new UnityEngine.UI.Image",
                "ZoomControl.resetObject = new UnityEngine.UI.Button + UnityEngine.UI.Image",
                "PilotControlUserChange + UnityEngine.UI.Image",
                "PilotControlUserChange + UnityEngine.UI.Button",
                "PresetControls.p1Rect = new UnityEngine.RectTransform + UnityEngine.UI.Button + UnityEngine.UI.Image",
                "PresetControls.p2Rect = new UnityEngine.RectTransform + UnityEngine.UI.Button + UnityEngine.UI.Image",
                "PresetControls.p3Rect = new UnityEngine.RectTransform + UnityEngine.UI.Button + UnityEngine.UI.Image",
                "PresetSettings.tabControl = new TabControl",
                "PresetSettings + ScanSettings",
                "ScanSettings.settingTabControl = PresetSettings.tabControl",
                "ScanSettings.imageCapturefrequency = new ValueChange",
                "ScanSettings.angularRate = new ValueChange",
                "ScanSettings.speed = new ValueChange",
                "ScanSettings.waypointPhotoDistance = new ValueChange",
                "MissionSelection.missionItemPrefab = prefab MissionItem + UnityEngine.UI.Button",
                "MissionSelection.tabControlScanMode = new TabControl",
                "MissionSelection.groundCamerasParent.parent = MissionSelection.groundCameraTab",
                "MissionSelection.groundCameraTab.activeSelf = false",
                "ExtraSettings.imageCategoryDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "ExtraSettings.hoverTimeDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "ExtraSettings.returnHomeTimeDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "ExtraSettings.returnHomeAltitudeDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "BoundaySettings.takeOffDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "BoundaySettings.minAltitudeDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "BoundaySettings.maxAltitudeDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "BoundaySettings.boundaryWidthDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "BoundaySettings.mapScaleDropdown = new BoundaryDropDown + UnityEngine.UI.Dropdown",
                "ARMarkerMap + UnityEngine.RectTransform",
                "ARMarkerMap.ARMakerMapItemLPrefab = prefab ARMarkerMapItem + UnityEngine.UI.Button + UnityEngine.UI.Image",
                "ARMakerListMenu > AutoFly/FlyButton + UnityEngine.UI.Button",
                "ARMakerListMenu.ARMakerMenuItemLPrefab = prefab ARMarkerMenuItem + UnityEngine.UI.Button",
                "ARMakerListMenu.ARMakerMenuItemGroundPrefab = prefab ARMarkerMenuItem + UnityEngine.UI.Button",
                "ARMakerListMenu.AdminItemPrefab = prefab ARMarkerMenuItem + UnityEngine.UI.Button",
                "ARMakerListMenu.NextButton = new UnityEngine.UI.Button",
                "ARMakerListMenu.PrevButton = new UnityEngine.UI.Button",
                "ARMakerList3DObjects.arMakerPrefab = prefab ARMarker3DItem",
                "ARMakerList3DObjects.arMakerPrefab.ARMarker3DItem.descriptionText = new TMPro.TextMeshProUGUI",
                "ARMakerList3DObjects.arMakerGround = prefab ARMarker3DItem",
                "ARMakerList3DObjects.arMakerGround.ARMarker3DItem.descriptionText = new TMPro.TextMeshProUGUI",
                "ARMakerList3DObjects.arMakerAdmin = prefab ARMarker3DItem",
                "ARMakerList3DObjects.arMakerAdmin.ARMarker3DItem.descriptionText = new TMPro.TextMeshProUGUI",
                "ARObjectAddDeleteUI > Add + UnityEngine.UI.Button",
                "ARObjectAddDeleteUI > Add + UnityEngine.UI.Image",
                "ARObjectAddDeleteUI > Delete + UnityEngine.UI.Button",
                "PlaceARObject > ground + UnityEngine.BoxCollider",
                "PlaceARObject.gameObject.ground.layer = 9",
                "PlaceARObject.gameObject.ground.BoxCollider.size = (20000, 1, 20000)",
                "PlaceARObject.gameObject.ground.BoxCollider.center = (0, -0.5, 0)",
                "LocationAddress.addressLabel = new AddressLabel",
                "VideoScreenRect.panel = new UnityEngine.RectTransform + UnityEngine.BoxCollider",
                "VideoScreenRect.panel.gameObject.tag = \"screen\"",
                "ScreenModeChange + UnityEngine.UI.Image",
                "ScreenModeChange + UnityEngine.UI.Button",
                "MediaPreviewControl.internalStorage = new ToggleButtonColor",
                "MediaPreviewControl.sdStorage = new ToggleButtonColor",
                "AutoFlight > groups + ScanGroups",
                "AutoFlight > groupDialog + ScanGroupDialog",
                "AutoFlight > steps + ScanSteps",
                "AutoFlight.scanGroups = ScanGroups",
                "AutoFlight.scanGroupDialog = ScanGroupDialog",
                "AutoFlight.steps = ScanSteps",
                "AutoFlightButtons.startButtonObject = new UnityEngine.UI.Button",
                "AutoFlightButtons.listButtonObject = new UnityEngine.UI.Button",
                "ScanGroups.itemPrefab = prefab StepGroupMenuItem",
                "ScanGroups.closeButton = new UnityEngine.UI.Button",
                "ScanGroups.gameObject.activeSelf = false",
                "ScanGroupDialog.closeButton = new UnityEngine.UI.Button",
                "ScanGroupDialog.confirmButton = new UnityEngine.UI.Button",
                "ScanGroupDialog.gameObject.activeSelf = false",
                "ScanSteps.closeButton = new UnityEngine.UI.Button",
                "ScanSteps.confirmButton = new UnityEngine.UI.Button",
                "ScanSteps.nextButton = new UnityEngine.UI.Button",
                "ScanSteps.prevButton = new UnityEngine.UI.Button",
                "ScanSteps.upButton = new UnityEngine.UI.Button",
                "ScanSteps.downButton = new UnityEngine.UI.Button",
                "ScanSteps.gameObject.activeSelf = false",
                "SettingsButton + UnityEngine.UI.Button",
                "HelpControl.helpPanel.activeSelf = false",
                "MapSizeController + UnityEngine.UI.Button",
                "VideoVolume + CockpitSettingConfig",
                "CockpitTitleText + TMPro.TextMeshProUGUI",
                "CockpitChangeButton + UnityEngine.UI.Button",
                "CockpitChangeButton + UnityEngine.UI.Image",
                "VideoVolume.sliderObject = new UnityEngine.UI.Slider",
                "CockpitSettingConfig.settingsTab.activeSelf = false",
                "CockpitSettingConfig.missionTab.activeSelf = false",
                "CockpitSettingConfig.photoPreview.activeSelf = false",
                "CockpitSettingConfig.enterpriseTab.activeSelf = false",
                "CockpitObjectsController.robotLeftHand = prefab ColorSetter",
                "CockpitObjectsController.robotLeftHand.ColorSetter.materials = new UnityEngine.Material",
                "ShootTargets.bulletPrefab = prefab MissileBehaviours.Controller.MissileController + MissileBehaviours.Misc.DestroyAfterTime + UnityEngine.Rigidbody + Weapon",
                "ShootTargets.bulletPrefab.Weapon.type = 1",
                "ShootTargets.lazer = prefab MissileBehaviours.Controller.MissileController + MissileBehaviours.Misc.DestroyAfterTime + UnityEngine.Rigidbody + Weapon",
                "ShootTargets.flarePrefab = prefab MissileBehaviours.Controller.MissileController + MissileBehaviours.Misc.DestroyAfterTime + UnityEngine.Rigidbody + Flare + Weapon",
                "ShootTargets.flarePrefab.Weapon.type = 2",
                "RoboControl.leftArm = new RobotHandControl",
                "RoboControl.rightArm = new RobotHandControl",
                "RoboControl.leftGripper = new LeftGripperControl",
                "RoboControl.leftGripper.joints = new UnityEngine.Transform",
                "RoboControl.leftGripper.joints = new UnityEngine.Transform",
                "RoboControl.leftGripper.joints = new UnityEngine.Transform",
                "RoboControl.leftGripper.joints = new UnityEngine.Transform",
                "RoboControl.leftGripper.joints = new UnityEngine.Transform",
                "RoboControl.leftGripper.joints = new UnityEngine.Transform",
                "SensorData.materials = new UnityEngine.Material",
                "SensorData.materials = new UnityEngine.Material",
                "SensorData.materials = new UnityEngine.Material",
                "RoboHandControl.handRoot.activeSelf = false",
                "SensorData.startColor = #00FF00",
                "SensorData.endColor = #FF0000",
                "SenseGloveTracker + SG.SG_TrackedHand",
                "SenseGloveLeftHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveLeftHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveLeftHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveLeftHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveLeftHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveRightHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveRightHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveRightHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveRightHand.fingerMaterials = new UnityEngine.Material",
                "SenseGloveRightHand.fingerMaterials = new UnityEngine.Material",
                "VibrationSettings.sliderObject = new UnityEngine.UI.Slider",
                "GamePadCursor + UnityEngine.RectTransform",
                "GamePadIcon + UnityEngine.UI.Image",
                "PCPointerVisualize + UnityEngine.LineRenderer",
                "PCPointerVisualize.layerMask = -1",
                "StandaloneRaycast.layerMask = -1",
                "SettingsButton + UIHapticEffect",
            },
        },
        new Row
        {
            Scene = "VoiceCommandClient",
            Components = new[] { "SmartfoxDissonanace", "DroneUIManager", "InputCotrol", "ButtonToggleList" },
            Lines = new[]
            {
                "ButtonToggleList > 25 + TMPro.TextMeshProUGUI",
                "ButtonToggleList > 50 + TMPro.TextMeshProUGUI",
                "ButtonToggleList > 100 + TMPro.TextMeshProUGUI",
                "ButtonToggleList.gameObject.25.TextMeshProUGUI.text = \"25\"",
                "ButtonToggleList.gameObject.50.TextMeshProUGUI.text = \"50\"",
                "ButtonToggleList.gameObject.100.TextMeshProUGUI.text = \"100\"",
                "ButtonToggleList.options = ButtonToggleList > 25",
                "ButtonToggleList.options = ButtonToggleList > 50",
                "ButtonToggleList.options = ButtonToggleList > 100",
                "SmartfoxDissonanace.buttonSpeedSetting = ButtonToggleList",
                "SmartfoxDissonanace.Host = \"127.0.0.1\"",
                "SmartfoxDissonanace.passcode = \"1001\"",
                "SmartfoxDissonanace.isLeft = true",
                "SmartfoxDissonanace.voipNetwork = new Dissonance.DissonanceComms + Dissonance.Integrations.Smartfox.SmartfoxDissonanceNetwork",
                "SmartfoxDissonanace.commsNetwork = new Dissonance.DissonanceComms + Dissonance.Integrations.Smartfox.SmartfoxCommsNetwork",
                "DroneUIManager.altitudeText = new TMPro.TextMeshProUGUI",
                "DroneUIManager.speedText = new TMPro.TextMeshProUGUI",
                "DroneUIManager.wifiText = new TMPro.TextMeshProUGUI",
                "DroneUIManager.batteryText = new TMPro.TextMeshProUGUI",
            },
        },
        new Row
        {
            Scene = "ControlRoom",
            Components = new[] { "ARSystem", "MapMarkersMapbox", "ControlRoomManager", "SectorRoomLeftWindow", "ARDrone", "ControlRoomVideoManager" },
            Lines = new[]
            {
                "SectorRoomLeftWindow > speedRow",
                "SectorRoomLeftWindow > signalRow",
                "SectorRoomLeftWindow > altitudeRow",
                "SectorRoomLeftWindow > observerRow",
                "ARSystem.droneMaker3Dprefab = prefab DroneMarker3D",
                "ARSystem.ARObjects3DListPrefab = prefab ARObjects3DList",
                "ARSystem.ARObjects3DListPrefab.ARObjects3DList.arMakerPrefab = prefab ARMarker3DItem",
                "ARSystem.ARObjects3DListPrefab.ARObjects3DList.arMakerPrefab.ARMarker3DItem.descriptionText = new TMPro.TextMeshProUGUI",
                "MapMarkersMapbox.map.gameObject.activeSelf = false",
                "MapMarkersMapbox.map = ControlRoomManager._mapManager",
                "MapMarkersMapbox.droneMarkerPrefab = prefab DroneMarker",
                "MapMarkersMapbox.cameraMarkerPrefab = prefab CameraMarker",
                "MapMarkersMapbox.mapLinePrefab = prefab UnityEngine.LineRenderer",
                "ControlRoomManager.markerManager = MapMarkersMapbox",
                "ControlRoomManager.listItemPrefab = prefab ControlListItem + UnityEngine.UI.Button",
                "ControlRoomManager.listItemPrefab.ControlListItem.bg = new UnityEngine.UI.Image",
                "SectorRoomLeftWindow.videoPlayerPrefab = prefab MediaPlayerCtrl",
                "SectorRoomLeftWindow.cameraTypeSprite = new UnityEngine.Sprite",
                "SectorRoomLeftWindow.cameraTypeSprite = new UnityEngine.Sprite",
                "SectorRoomLeftWindow.speedText.transform.parent = SectorRoomLeftWindow > speedRow",
                "SectorRoomLeftWindow.signalText.transform.parent = SectorRoomLeftWindow > signalRow",
                "SectorRoomLeftWindow.altitudeText.transform.parent = SectorRoomLeftWindow > altitudeRow",
                "SectorRoomLeftWindow.observerCodeText.transform.parent = SectorRoomLeftWindow > observerRow",
                "SectorRoomLeftWindow.speedText.transform.parent.parent = SectorRoomLeftWindow.dronePanel",
                "SectorRoomLeftWindow.signalText.transform.parent.parent = SectorRoomLeftWindow.dronePanel",
                "SectorRoomLeftWindow.altitudeText.transform.parent.parent = SectorRoomLeftWindow.dronePanel",
                "SectorRoomLeftWindow.observerCodeText.transform.parent.parent = SectorRoomLeftWindow.dronePanel",
            },
        },
        new Row
        {
            Scene = "PathCreation",
            Components = new[] { "GeneratePathExample", "PathFollower", "PathSpawner", "PathPlacer" },
            Lines = new[]
            {
                "PathFollower.pathCreator = GeneratePathExample",
                "PathPlacer.pathCreator = GeneratePathExample",
                "PathSpawner.followerPrefab = prefab PathCreation.Examples.PathFollower",
                "PathSpawner.spawnPoints = PathSpawner",
            },
        },
        new Row
        {
            Scene = "Missiles",
            Components = new[] { "MissileBehaviours.Triggers.OnTime", "MissileBehaviours.Triggers.OnHeight", "MissileBehaviours.Triggers.OnDistanceToTarget", "MissileBehaviours.Triggers.OnTargetLost", "MissileBehaviours.Triggers.OnLevelFlight", "MissileBehaviours.Triggers.OnProximity", "MissileBehaviours.Triggers.OnCollision", "OnGroundCollision", "MissileBehaviours.Controller.BallisticGuidance", "MissileBehaviours.Scene.FireDreadnought", "MissileBehaviours.Scene.FlyingCircles", "MissileBehaviours.Scene.ToggleExhaust", "MissileBehaviours.Scene.ToggleTrails", "MissileBehaviours.Scene.ImpactDust" },
            Lines = new[]
            {
                "OnTime.initialTime = 0.3",
                "OnHeight.initialTime = 0.3",
                "OnDistanceToTarget.initialTime = 0.3",
                "OnTargetLost.initialTime = 0.3",
                "OnLevelFlight.initialTime = 0.3",
                "OnProximity.initialTime = 0.3",
                "OnCollision.initialTime = 0.3",
                "OnGroundCollision.initialTime = 0.3",
                "OnTime.time = 0.1",
                "OnHeight.height = 50",
                "OnDistanceToTarget.distance = 10",
                "OnProximity.proximityDistance = 2",
                "BallisticGuidance + UnityEngine.Rigidbody",
                "BallisticGuidance.activeOnceFuelGone = false",
                "FireDreadnought.missilePrefab = prefab MissileBehaviours.Controller.MissileController",
                "FireDreadnought.silos = FlyingCircles",
                "FireDreadnought.fireKey = 32",
                "FlyingCircles.turnSpeed = 90",
                "ToggleExhaust + MissileBehaviours.Controller.MissileController",
                "ToggleTrails + UnityEngine.TrailRenderer",
            },
        },
        new Row
        {
            Scene = "EventsTester",
            Components = new[] { "EventsTester" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "Lobby",
            Components = new[] { "SmartfoxStateManager", "LobbyController" },
            Lines = new[]
            {
                "LobbyController.gameListItem = prefab GameListItem",
                "LobbyController.chatControls = new UnityEngine.CanvasGroup + UnityEngine.UI.InputField",
                "LobbyController.chatControlsPrivate = new UnityEngine.CanvasGroup + UnityEngine.UI.InputField",
            },
        },
        new Row
        {
            Scene = "Login",
            Components = new string[0],
            Lines = new string[0],
        },
        new Row
        {
            Scene = "Game",
            Components = new string[0],
            Lines = new string[0],
        },
        new Row
        {
            Scene = "Replay",
            Components = new[] { "SmartfoxManager", "PlayData", "RecordData" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "AltitudeTest",
            Components = new[] { "AltitudeTest" },
            // Five ladder items: the ladder keeps them between 3 below and 2 above the value.
            Lines = new[]
            {
                "AltitudeTest.values = new LaderItem",
                "AltitudeTest.values = new LaderItem",
                "AltitudeTest.values = new LaderItem",
                "AltitudeTest.values = new LaderItem",
                "AltitudeTest.values = new LaderItem",
            },
        },
        new Row
        {
            Scene = "ARParameterTest",
            Components = new[] { "CameraProjection", "ARParameterTest" },
            Lines = new[] { "ARParameterTest.cameraprojection = CameraProjection" },
        },
        new Row
        {
            Scene = "AddressableTest",
            Components = new[] { "AddressableTest" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "DeviceCameraTest",
            Components = new[] { "DeviceCameraTest" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "DeviceBackCamera",
            Components = new[] { "DeviceCameraSwitchButton", "DeviceBackCamera" },
            Lines = new[] { "DeviceCameraSwitchButton + UnityEngine.UI.Image" },
        },
        new Row
        {
            Scene = "DeviceCameraSettings",
            Components = new[] { "DeviceCameraSettings" },
            Lines = new[] { "DeviceCameraSettings > SettingsMenu" },
        },
        new Row
        {
            Scene = "VRInputTest",
            Components = new[] { "VRInputTest" },
            Lines = new[] { "VRInputTest + UnityEngine.Camera", "VRInputTest.gameObject.tag = \"MainCamera\"" },
        },
        new Row
        {
            Scene = "SoundTest",
            Components = new[] { "SoundManager", "SoundTest" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "MicrophoneTest",
            Components = new[] { "MicrophoneTest" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "GunnerControl",
            Components = new[] { "GunnerControl" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "UiWidgets",
            Components = new[] { "SelectableCustom", "SelectedButtonWhenEnable", "ValueChange", "PopupWindowManager", "ColorSetter", "FirstSelectedButton", "ButtonLink", "DisableFor_iOS", "MobileGroundUnits" },
            Lines = new[]
            {
                "SelectableCustom + UnityEngine.UI.Button",
                "SelectableCustom > Tooltip/Label + UnityEngine.UI.Text",
                "SelectableCustom > Tooltip + UITooltip",
                "SelectedButtonWhenEnable + UnityEngine.EventSystems.EventSystem",
                "PopupWindowManager.popup2d = prefab PopupWindow",
                "PopupWindowManager.popup3d = prefab PopupWindow",
                "ColorSetter.materials = new UnityEngine.Material",
                "ColorSetter.materials = new UnityEngine.Material",
            },
        },
        new Row
        {
            Scene = "DroneModel",
            Components = new[] { "GimbalAnimation", "FlyingDrone", "LookAtMainCamera" },
            Lines = new[]
            {
                "FlyingDrone.flyTime = 1",
                "GimbalAnimation > gimbalPivot",
                "GimbalAnimation > Camera + UnityEngine.Camera",
                "GimbalAnimation.gimbalPivot = GimbalAnimation > gimbalPivot",
                "GimbalAnimation.gameObject.Camera.tag = \"MainCamera\"",
            },
        },
        new Row
        {
            Scene = "CurvedUIDemo",
            Components = new[] { "CUI_CameraController", "CUI_AnimateCurvedFillOnStart", "CUI_ChangeColor" },
            Lines = new[]
            {
                "CUI_AnimateCurvedFillOnStart + CurvedUI.CurvedUISettings",
                "CUI_AnimateCurvedFillOnStart > Label + UnityEngine.UI.Text",
                "CUI_ChangeColor + UnityEngine.MeshRenderer",
            },
        },
        new Row
        {
            Scene = "DontDestroyOnLoad",
            Components = new[] { "DontDestroyOnLoad" },
            Lines = new string[0],
        },
        new Row
        {
            Scene = "ClutchDisplay",
            Components = new[] { "XRManager", "ClutchDisplay" },
            Lines = new string[0],
        },
        new Row
        {
            // The all-in-one race cockpit screen: shields, weapons, presets, stick and time in one component. It has a
            // scene of its own, away from RacingController, WeaponSelection, InputCommands and PresetControls, which send
            // the same messages.
            Scene = "PilotCockpit",
            Components = new[] { "PilotCockpitUI" },
            Lines = new[]
            {
                "PilotCockpitUI.sheildFrontCollect = new PowerUpCollect",
                "PilotCockpitUI.sheildBackCollect = new PowerUpCollect",
                "PilotCockpitUI.sheildLeftCollect = new PowerUpCollect",
                "PilotCockpitUI.sheildRightCollect = new PowerUpCollect",
                "PilotCockpitUI.warnigMessages = new WarningMessages",
                "PilotCockpitUI.raceEndResults = new RaceEndResults",
                "PilotCockpitUI.p1Rect = new UnityEngine.RectTransform + UnityEngine.UI.Image",
                "PilotCockpitUI.p2Rect = new UnityEngine.RectTransform + UnityEngine.UI.Image",
                "PilotCockpitUI.p3Rect = new UnityEngine.RectTransform + UnityEngine.UI.Image",
            },
        },
    };

    /// <summary>The scene the player starts with: the one holding Loading (or, while Loading is not compiled, the first scene that has a compiled component).</summary>
    public static string FirstScene
    {
        // The scene is chosen in three tiers, each searched in the order Scenes.All yields: first
        // the scene with a component whose simple name is Loading, else the first scene with any
        // resolved component, else the first scene of all, even an empty one such as Login. It
        // reads the registry, so it answers only after Install.
        get
        {
            // Matching is by simple Name, so any type called Loading counts, whatever its
            // namespace.
            SceneSpec holder = Scenes.All.FirstOrDefault(s => s.Components.Any(t => t.Name == "Loading"))
                ?? Scenes.All.FirstOrDefault(s => s.Components.Count > 0)
                ?? Scenes.All.FirstOrDefault();
            // Null only when Scenes.All is empty; Program then prints that the table has no scene
            // and exits with 1. A --scene argument skips this property, because Program evaluates
            // it only on the right of ??.
            return holder?.Name;
        }
    }

    /// <summary>Installs the table into the engine's scene registry (replacing what was there).</summary>
    public static void Install()
    {
        Scenes.Clear();
        // Rows are registered in array order, the build order described above the Rows field.
        foreach (Row row in Rows)
        {
            List<Type> types = new List<Type>();
            foreach (string name in row.Components)
            {
                // Resolve returns null rather than throwing for an unknown name, so a missing type
                // only shrinks the list. A row whose types all fail is still registered, with an
                // empty list.
                Type t = Resolve(name);
                if (t != null) types.Add(t);
            }
            // The lines go along unfiltered, even those that name types dropped above.
            Scenes.Register(row.Scene, types, row.Lines);
        }
        // Each Resources path gets a factory, not an object: the lambda runs only when something
        // asks ResourceTable for that path, and each run calls Scenes.Prefab. The foreach variable
        // is a fresh copy per iteration in C#, so each lambda keeps its own key and value.
        foreach (KeyValuePair<string, string> prefab in ResourcePrefabs)
        {
            // The prefab is named after the last path segment: "Cockpits/cockpit0" gives a prefab
            // called cockpit0 built from "CockpitData + DontDestroyOnLoad".
            ResourceTable.Register(prefab.Key, () => Scenes.Prefab(prefab.Key.Substring(prefab.Key.LastIndexOf('/') + 1), prefab.Value));
        }
    }

    // What Resources.Load finds by path: a prefab holding the listed components.
    private static readonly Dictionary<string, string> ResourcePrefabs = new Dictionary<string, string>
    {
        { "Cockpits/cockpit0", "CockpitData + DontDestroyOnLoad" },
        { "Cockpits/cockpit1", "CockpitData + DontDestroyOnLoad" },
    };

    /// <summary>A type of the program (the Game assembly) by full or simple name; null when it is not compiled.</summary>
    public static Type Resolve(string typeName)
    {
        Assembly game = GameAssembly;
        // The full, namespace-qualified name is tried first. The false argument makes GetType
        // return null instead of throwing when no such type exists.
        Type t = game.GetType(typeName, false);
        if (t != null) return t;
        // Falls back to the first type whose simple name matches, in the order GetTypes returns
        // them, so "OnTime" and "MissileBehaviours.Triggers.OnTime" reach the same type. When two
        // namespaces share a simple name, only the first found is reachable by that name. Any type
        // can be returned, not only components, and Commands.Call relies on that to reach plain
        // classes.
        return game.GetTypes().FirstOrDefault(x => x.Name == typeName);
    }

    /// <summary>
    /// The program assembly, loaded once and then reused by every Resolve call, whether it comes
    /// from Install or from Commands.
    /// </summary>
    private static Assembly s_Game;

    /// <summary>
    /// Assembly.Load throws, rather than returning null, when no assembly named Game can be found,
    /// so Resolve's null result covers only a missing type. After a failed load s_Game stays null,
    /// and the next access tries to load again.
    /// </summary>
    private static Assembly GameAssembly => s_Game ?? (s_Game = Assembly.Load("Game"));
}
