using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Util;
using Dissonance.Integrations.Smartfox;
using Dissonance;
using Dissonance.Audio.Codecs;

public class SmartfoxDissonanace : MonoBehaviour
{
    [Tooltip("IP address or domain name of the SmartFoxServer 2X instance")]
    [SerializeField]
    private string Host = "203.0.113.10";
    [Tooltip("TCP port listened by the SmartFoxServer 2X instance; used for regular socket connection in all builds except WebGL")]
    private int TcpPort = 9933;
    

    [Tooltip("WebSocket port listened by the SmartFoxServer 2X instance; used for in WebGL build only")]
    private int WSPort = 8888;

    [Tooltip("Name of the SmartFoxServer 2X Zone to join")]
    private string Zone = "Drone";
    public static SmartfoxDissonanace instance;
    public Text timeText;
    public Text navText;
    public Text cmdText;
    public Text cmdSentText;
    public SmartfoxDissonanceNetwork voipNetwork;
    public SmartfoxCommsNetwork commsNetwork;
    public string passcode;
    public bool isLeft = false;
    public bool readyStatus = false;
    private bool inControl = true;

    // Game instance
    public SmartFox sfs;
    // True if something or somebody has called connection shutdown
    private bool shuttingDown;
    public Room myRoom;
    public int myID;
    public bool udpIntialized = false;

    private int poolRoomId;
    private int recordRoomId = 0;
    public bool recordingObserver = false;
    public Text latecyText;
    private float prevUPONGTime;

    public bool serverPingTest = false;
    public float lastServerPing = 0;
    private float waitingTime;
    private bool isExitEnable;
    private float sendTime = 0;
    private float startLongitude;
    private float startLatitude;

    void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // Make sure to always set this to True, it will avoid many checks
        // on whether we are on the main thread or not.
        sfs = new SmartFox();
        sfs.ThreadSafeMode = true;
        // Register callback delegates
        sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
        sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
        sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
        sfs.AddEventListener(SFSEvent.UDP_INIT, OnUDPInit);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdded);
        sfs.AddEventListener(SFSEvent.ROOM_REMOVE, OnRoomRemoved);
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, onUserVarsUpdate);
        sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, onRoomVarsUpdate);
        DroneSettings.passcodeStr = passcode;
        DroneSettings.twoseatForServer = true;
        DroneSettings.isMainPilot= isLeft;
        DroneSettings.isObserver = false;
        DroneSettings.roomID = 5;

        OnLoginButtonClick();
        if (!DroneSettings.debug)
        {
            cmdText.gameObject.SetActive(false);
            cmdSentText.gameObject.SetActive(false);

        }

    }

    public void OnLoginButtonClick()
    {
        ConfigData cfg = new ConfigData();

        // check if it's a WebGL build
#if (PLATFORM_WEBGL)
        cfg.Host = Host;
        cfg.Port = WSPort;
#else
        cfg.Host = Host;
        cfg.Port = TcpPort;
#endif

        cfg.Zone = Zone;

        // Connect to SFS2X
        sfs.Connect(cfg);
    }

  
    void reset()
    {
    }

    // -----------------------------------------------------------------------------------
    // SmartFox delegates
    // -----------------------------------------------------------------------------------

    void OnConnection(BaseEvent evt)
    {
        Debug.Log("OnConnection ");
        if ((bool)evt.Params["success"])
        {

            Debug.Log("SFS2X API version: " + sfs.Version);
            Debug.Log("Connection mode is: " + sfs.ConnectionMode);
            SmartFoxConnection.Connection = sfs;
            ISFSObject param = new SFSObject();
            param.PutUtfString("passcode", DroneSettings.passcodeStr);
            param.PutInt("is_single_player", DroneSettings.twoseatForServer ? 0 : 1);
            param.PutInt("is_right_seat",DroneSettings.isMainPilot ? 0: 1);
            param.PutInt("is_observer", DroneSettings.isObserver?1:0);
            sfs.Send(new LoginRequest("", "", "Drone",param));
            
        }
        else
        {
            reset();
        }
    }
    
    IEnumerator waitForConnection()
    {
        while (true)
        {
            if (voipNetwork.IsInitialized == false)
            {
                yield return new WaitForSeconds(1.0f);
                continue;

            }
            else
                break;
        }
        
        ISFSObject playerInfo = new SFSObject();
        playerInfo.PutInt("sid", sfs.MySelf.Id);
        playerInfo.PutBool("ob", DroneSettings.isObserver);
        playerInfo.PutBool("isLeft", DroneSettings.isMainPilot);
        CodecSettings codecSettings = voipNetwork.CodecSettings;
        playerInfo.PutByte("Codec", (byte)codecSettings.Codec);
        playerInfo.PutInt("FrameSize", (int)codecSettings.FrameSize);
        playerInfo.PutInt("SampleRate", codecSettings.SampleRate);
        UserVariable usrVar = new SFSUserVariable("us", playerInfo);
        sfs.MySelf.SetVariable(usrVar);
        sfs.Send(new SetUserVariablesRequest(sfs.MySelf.GetVariables()));
        


        OnGameItemClick(DroneSettings.roomID);
        yield return null;
    }

    void OnLogin(BaseEvent evt)
    {
        reset();
         Debug.Log("property count  " + sfs.MySelf.Properties.Count.ToString());

       

        DissonanceGlobals.LocaluserID = sfs.MySelf.Id;
        myID = sfs.MySelf.Id;
        Debug.Log("OnLogin ");
        StartCoroutine(waitForConnection());

        sfs.InitUDP(Host, 9936);
    }

    void OnUDPInit(BaseEvent evt)
    {
        Debug.Log("OnUDPInit");
        Debug.Log("success  " + evt.Params["success"]);
        if ((bool)evt.Params["success"])
        {
            udpIntialized = true;
        }
        else
        {
            Debug.Log("UDP init failed!");
        }
    }

    private void onRoomVarsUpdate(BaseEvent evt)
    {
       
        RoomVariable takeControlVar = myRoom.GetVariable("jc");
        if (takeControlVar == null)
            return;
        if(DroneSettings.isObserver)
        {
            foreach (User user in myRoom.UserList)
            {
                if (takeControlVar.GetIntValue() == 1)
                {
                    UserVariable usrVar = user.GetVariable("us");
                    if (usrVar != null)
                    {
                        ISFSObject userInfo = usrVar.GetSFSObjectValue();
                        DroneModelManager.instance.OnTakeControl();
                    }
                }

            }
        }
        else if(!DroneSettings.isMainPilot)
        {
            DroneSettings.canControl = takeControlVar.GetIntValue() == 1;
        }
       
     
    }

    private void onUserVarsUpdate(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
    }



    void OnLoginError(BaseEvent evt)
    {

        sfs.Disconnect();

        Debug.Log("OnLoginError " + (string)evt.Params["errorMessage"]);
        foreach (string key in evt.Params.Keys)
        {
            Debug.Log("key " + key);
        }
       reset();



    }

    // -----------------------------------------------------------------------------------
    // Update is called once per frame
    // -----------------------------------------------------------------------------------

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.U))
        {
           
            Debug.Log("send command");
        }
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }
        if (null == myRoom)
        {
            return;

        }
        sendTime += Time.deltaTime;
        if (sendTime > 1.0f)
        {
            sendTime = 0;
            ISFSObject param = new SFSObject();
            param.PutInt("id", sfs.MySelf.Id);
            param.PutFloat("time", Time.time);
            sfs.Send(new PublicMessageRequest("UPING",param));
        }


        if (serverPingTest)
        {
            
            if ((Time.time - lastServerPing) > 11.0f)
            {
                waitingTime += Time.deltaTime;
                if (!isExitEnable && waitingTime > 5)
                {
                    CameraController.Instance.transform.localPosition = new Vector3(-20.0f, 1.34f, 0);
                    isExitEnable = true;
                }

            }
            else
            {
                waitingTime = 0;
            }
        }
    }

    // -----------------------------------------------------------------------------------
    // Unity callbacks
    // -----------------------------------------------------------------------------------

    // When the application quits, be sure to disconnect if we're still connected.
    // Note that OnApplicationQuit is called also on stop play in the Editor.
    void OnApplicationQuit()
    {
        shuttingDown = true;
        Debug.Log("Smartfox dissconnect");
        if (sfs != null)
        {
            sfs.Disconnect();
        }
    }

    // -----------------------------------------------------------------------------------
    // GUI callbacks
    // -----------------------------------------------------------------------------------

    // Send speed
    public void SendSpeed(int speed)
    {
        ISFSObject o = new SFSObject();

        o.PutInt("set_custom_speed", speed);
        sfs.Send(new PublicMessageRequest("SV", o));
    }
    public void SendButttonStatus(int buttonId,int option)
    {
        ISFSObject o = new SFSObject();

        o.PutInt("id", buttonId);
        o.PutInt("op", option);
        sfs.Send(new PublicMessageRequest("button", o));
    }

    // Send chat message with command
    public void SendCommand(string command)
    {
        sfs.Send(new PublicMessageRequest(command));

        cmdSentText.text = "Command Sent: " + command;
    }

    public void SendCommand(string command, int value)
    {
        Debug.Log("cmd " + command);
        sfs.Send(new PublicMessageRequest(command+":"+ value.ToString()));

        cmdSentText.text = "Command Sent: " + command;

    }
    public void PUNRoomCreated()
    {
        sfs.Send(new PublicMessageRequest("AudioReset"));
    }

    public void SendLandCommand()
    {
        Debug.Log("landing ");

        sfs.Send(new PublicMessageRequest("t0"));

        cmdSentText.text = "Command Sent: t0";

    }

    public void SendHomeCommand()
    {
        Debug.Log("landing ");

        sfs.Send(new PublicMessageRequest("nh_start"));

        cmdSentText.text = "Command Sent: nh_start";

    }

    public void SendRecordCommand()
    {
        Debug.Log("record ");

        sfs.Send(new PublicMessageRequest("record"));

    }

    public void SendStopRecordCommand()
    {
        Debug.Log("stoprecord ");

        sfs.Send(new PublicMessageRequest("stoprecord"));

    }


    // Logout
    public void OnLogoutButtonClick()
    {
        if (sfs != null)
        {
            sfs.Disconnect();
        }
    }

    // -----------------------------------------------------------------------------------
    // SmartFox callbacks
    // -----------------------------------------------------------------------------------

    // Join a game room and enter the game, or join a matchmacking request
    public void OnGameItemClick(int roomId)
    {
        sfs.Send(new JoinRoomRequest(roomId));

    }

    void OnDestroy()
    {
        Debug.Log("Destroy");
    }

    void printSystemMessage(string message)
    {
    }

    void printUserMessage(User user, string message)
    {
    }

    void clearGamesList()
    {
    }

    // Manage disconnection
    void OnConnectionLost(BaseEvent evt)
    {
      Debug.Log("OnConnectionLost");

        reset();

        // Ignore this event if triggered by an explicit disconnection
        if (shuttingDown)
        {
            return;
        }
        string reason = (string)evt.Params["reason"];
        Debug.Log("OnConnectionLost reason " + reason);
        bool manual = reason != ClientDisconnectionReason.MANUAL;
    }

    void OnRoomJoin(BaseEvent evt)
    {

        Room room = (Room)evt.Params["room"];
        myRoom = room;
        Debug.Log(" my id " + sfs.MySelf.Id.ToString());
        Debug.Log(" room users list ");
        foreach (User user in myRoom.UserList)
        {

            if (!user.IsItMe)
            {
               
                UserVariable userVar = user.GetVariable("us");
                if (userVar != null)
                {
                    ISFSObject userInfo = userVar.GetSFSObjectValue();
                    bool isObserver = userInfo.GetBool("ob");
                    Vector3 pos = Vector3.zero;
                    if (!isObserver)
                    {
                        if (userInfo.GetBool("isLeft"))
                        {
                            DroneSettings.leftPilotName = userInfo.GetUtfString("name");
                            pos = new Vector3(-1, 0, 0);
                        }
                        else
                        {
                            DroneSettings.rightpilotName = userInfo.GetUtfString("name");
                            pos = new Vector3(1, 0, 0);
                        }
                    }
                    byte codecByte = userInfo.GetByte("Codec");
                    int fsize = userInfo.GetInt("FrameSize");
                    int srate = userInfo.GetInt("SampleRate");
                    CodecSettings codecSettings = new CodecSettings((Codec)codecByte, (uint)fsize, srate);
                    voipNetwork.ConnectPlayer(user.Id.ToString(), codecSettings, pos);
                }
            }
            Debug.Log(" userid " + user.Id.ToString());
        }

        if (room.IsGame)
        {
            reset();
            return;
        }

        printSystemMessage("\nYou joined a Room: " + room.Name);

        Debug.Log(room.Id.ToString() + "room joined " + room.Name);
    }

    void OnRoomJoinError(BaseEvent evt)
    {
        Debug.Log("Room join failed: " + (string)evt.Params["errorMessage"]);
    }

    public bool IsUserInRoom()
    {
        return myRoom == null ? false : myRoom.ContainsUser(sfs.MySelf);
    }



    public void ChangeVideoPart()
    {
        if (null == myRoom)
        {
            return;

        }
       
            foreach (User user in myRoom.UserList)
            {
                if (sfs.MySelf.Id != user.Id)
                {
                    Debug.Log(" send to userid " + user.Id.ToString());
                    sfs.Send(new PrivateMessageRequest("videopart:" + DroneSettings.localUserVideoPart.ToString(), user.Id));
                    
                }
            }
        
        Debug.Log(" send failed ");
      


    }


    public bool GiveJoystickControl(bool val)
    {
        Debug.Log(" my id " + sfs.MySelf.Id.ToString());
        foreach (User user in myRoom.UserList)
        {
            if (sfs.MySelf.Id != user.Id)
            {
                UserVariable userVar = user.GetVariable("us");
                if(userVar !=null)
                {
                    ISFSObject userInfo = userVar.GetSFSObjectValue();
                   
                    if(!userInfo.GetBool("ob"))
                    {
                        RoomVariable takeControlVar = new SFSRoomVariable("jc", val?1:0);
                        sfs.Send(new SetRoomVariablesRequest(new RoomVariable[] { takeControlVar }));
                        return true;

                    }
                    
                    Debug.Log(" send to userid " + user.Id.ToString());
                }

            }
        }
        Debug.Log(" send failed ");
        return false;
    }



    void OnPrivateMessage(BaseEvent evt)
    {
        Debug.Log("private message");
        User user = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];
        Debug.Log(user.Id.ToString()+" private  " + message);
        if (message == "START_REC")
        {
            poolRoomId = myRoom.Id;
            foreach (string key in evt.Params.Keys)
            {

                Debug.Log("key " + key);

            }
            ISFSObject messageData = (SFSObject)evt.Params["data"];
            recordRoomId = messageData.GetInt("sfsRoomId");
            recordingObserver = true;
            DroneSettings.roomID = recordRoomId;
            Debug.Log("roomid to join " + recordRoomId.ToString());
            StartCoroutine(waitForConnection());
        }
        if (message == "audiop")
        {
            ISFSObject messageData = (SFSObject)evt.Params["data"];
            ByteArray voiceData = messageData.GetByteArray("da");
            int code = messageData.GetInt("code");
            int userId = messageData.GetInt("sfsUserId");
            commsNetwork.OnReceiveEvent(code, voiceData.Bytes, userId);
        }

        if (user.Id == sfs.MySelf.Id)
        {
            return;
        }
        if (message.StartsWith("video"))
        {
            string[] words = (message).Split(':');
            int vpart = 0;
            Int32.TryParse(words[1], out vpart);
            if (!DroneSettings.isObserver)
            {
                DroneModelManager.instance.OnRemoteVideoChanged(vpart);
            }
            else
            {
                ISFSObject userInfo = user.GetVariable("us").GetSFSObjectValue();
                if (userInfo.GetBool("isLeft"))
                    DroneModelManager.instance.OnLeftVideoChanged(vpart);
                else
                    DroneModelManager.instance.OnRemoteVideoChanged(vpart);
            }
        }
        printUserMessage(user, message);
    }


    void OnExtensionResponse(BaseEvent evt)
    {
        string cmd = (string)evt.Params["cmd"];
        if(cmd == "$Udp.au")
        {
            ISFSObject messageData = (SFSObject)evt.Params["params"];
            ByteArray voiceData = messageData.GetByteArray("da");
            int code = messageData.GetInt("code");
            int userId = messageData.GetInt("sfsUserId");

            if (sfs.MySelf.Id == userId)
                return;
            commsNetwork.OnReceiveEvent(code, voiceData.Bytes, userId);
        }
        else if(cmd == "$Udp.av")
        {
            ISFSObject messageData = (SFSObject)evt.Params["params"];
            if (AvatarDataSender.Instance.p2pManager != null)
                AvatarDataSender.Instance.p2pManager.GetRemotePackets(messageData);

            return;
        }
        else if (cmd == "$Unity.PING")
        {
           
            ISFSObject messageData = new SFSObject();
            sfs.Send(new ExtensionRequest("$Unity.PONG", messageData));
            serverPingTest = true;
            lastServerPing = Time.time;

        }
        Debug.Log("cmd ext  " + cmd);

        if (cmd == "CMT")
        {
            Debug.Log("ex CMT");
            ISFSObject messageData = (SFSObject)evt.Params["params"];
            if(LiveCommentsManager.instance !=null)
            {
                LiveCommentsManager.instance.PrintLiveMessage(messageData.GetUtfString("from"), messageData.GetUtfString("message"));
            }

            Debug.Log(messageData.GetUtfString("from") + "   " + messageData.GetUtfString("message"));
        }
        else if (cmd == "RET")
        {
            ISFSObject messageData = (SFSObject)evt.Params["params"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.PrintReaction(messageData);
            }
            Debug.Log(" angry  " + messageData.GetInt("reactions_angry").ToString());
        }
        else if (cmd == "xy")
        {
            SFSObject requestObject = (SFSObject)evt.Params["params"];

            float xpos = (float)requestObject.GetDouble("x");
            float ypos = (float)requestObject.GetDouble("y");
            DroneUIManager.instance.SetRadarPosition(xpos, ypos);
            float alt = (float)requestObject.GetDouble("a");
            DroneUIManager.instance.SetAltitude(alt);

        }
        else if (cmd == "s_xyz")
        {
            SFSObject requestObject = (SFSObject)evt.Params["params"];

            float speed = (float)requestObject.GetDouble("speed");
            DroneUIManager.instance.SetSpeed(speed);


        }
        else if(cmd =="NOTREADY")
        {
            
            readyStatus = false;

        }
        else if(cmd == "READY")
        {
            readyStatus = true;

        }
    }

    void OnPublicMessage(BaseEvent evt)
    {
        
        User user = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];
        if(message == "UPING")
        {
            return;
        }
        if(message == "avatar")
        {
            return;
        }
        Debug.Log(user + " public  " + message);
        if (message == "$Admin.clientStatus")
        {
            bool isAudioConnected = false;
            SFSObject o = new SFSObject();
            o.PutInt("clienttype", DroneSettings.isObserver == true ? 1 : 0);
            o.PutInt("isleftseat", DroneSettings.isMainPilot == true ? 1 : 0);
            o.PutInt("status", DroneSettings.isInCockpit == true ? 1 : 0);
            o.PutInt("audioStatus", isAudioConnected == true ? 1 : 0);
            o.PutInt("videoStatus", 0);
            o.PutInt("passcode", DroneSettings.passcode);
            
            sfs.Send(new PublicMessageRequest("clientStatusResponse", o));
            return;

        }

        else if (message == "audio")
        {
            SFSObject messageData = (SFSObject)evt.Params["data"];
            ByteArray voiceData = messageData.GetByteArray("da");
            int code = messageData.GetInt("code");
            voipNetwork.OnReceiveEvent(code, voiceData.Bytes, user.Id);
            return;

        }
        else if (message == "SV")
        {
            SFSObject messageData = (SFSObject)evt.Params["data"];
            int speed = messageData.GetInt("set_custom_speed");
            OnSpeedChange(speed);
            return;
        }
        else if (message == "UPONG")
        {
            ISFSObject messageData = (SFSObject)evt.Params["data"];
            int id = messageData.GetInt("id");
            if (sfs.MySelf.Id == id)
            {
                float time = (float)messageData.GetDouble("time");
                if (time < prevUPONGTime)
                {
                    return;
                }
                prevUPONGTime = time;
                int latecy = (int)((Time.time - time) * 1000);
                if (latecyText != null)
                {
                    latecyText.text = latecy.ToString();
                    if (latecy > 1000)
                        latecyText.color = Color.red;
                    else if (latecy > 500)
                        latecyText.color = Color.yellow;

                    else
                        latecyText.color = Color.green;
                }

            }
            return;
        }
        else if (message == "rssi")
        {
            SFSObject messageData = (SFSObject)evt.Params["data"];
            int wifiStrength = messageData.GetInt("v");
            DroneUIManager.instance.SetWifiStrength(wifiStrength);
            return;

        }
       
        else if (message == "button")
        {
            if (user.Id == sfs.MySelf.Id)
            {
                return;
            }
            SFSObject messageData = (SFSObject)evt.Params["data"];
            int id = messageData.GetInt("id");
            int op = messageData.GetInt("op");
            ButtonManager.instance.ReceiveButtonClick(id, op);
            return;

        }
        else if (message == "fc")
        {
            if(DroneModelManager.instance!=null)
                DroneModelManager.instance.SetEndMessage();
            return;
        }
        else if (message == "bc")
        {
            SFSObject messageData = (SFSObject)evt.Params["data"];
            int battery = messageData.GetInt("battery_charge");
            DroneUIManager.instance.SetBattery(battery);
            return;
        }
        else if (message == "rpy")
        {
            SFSObject messageData = (SFSObject)evt.Params["data"];
            float pitch = (float)messageData.GetDouble("pitch");
            float roll = (float)messageData.GetDouble("roll");
            float yaw = (float)messageData.GetDouble("yaw");
            Debug.Log("rotation " + pitch.ToString() + "   " + roll.ToString() + "  " + yaw.ToString());
            if (DroneUIManager.instance != null)
                DroneUIManager.instance.SetRotation(pitch * 57.29578f, roll * 57.29578f, yaw * 57.29578f);
            return;

        }
        else if (message == "CMT")
        {
            ISFSObject messageData = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.PrintLiveMessage(messageData.GetUtfString("from"), messageData.GetUtfString("message"));
            }
            return;
        }
        else if (message == "RET")
        {
            ISFSObject messageData = (SFSObject)evt.Params["data"];
            if (LiveCommentsManager.instance != null)
            {
                LiveCommentsManager.instance.PrintReaction(messageData);
            }
            Debug.Log(" angry  " + messageData.GetInt("reactions_angry").ToString());
            return;
        }
        else if (message == "t0")
        {

            InputCotrol.instance.OnLand();
            timeText.text = string.Format("{0:0}:{1:00}", 0, 0);
        }
        else if (message == "aguc")
        {
            if(InputCotrol.instance!=null)
                InputCotrol.instance.enabled = true;
            inControl = true;
            return;
        }
        else if(message == "atc")
        {
            if (InputCotrol.instance != null)
                InputCotrol.instance.enabled = false;
            inControl = false;
            return;
        }


        if (DroneModelManager.instance != null)
        {
            if (user.Id != sfs.MySelf.Id)
            {
                UserVariable userVar = user.GetVariable("us");
                bool isLeft = true;
                if (userVar != null)
                {
                    isLeft = userVar.GetSFSObjectValue().GetBool("isLeft");
                }
                DroneModelManager.instance.AnimateRemoteUserJoystics(message, isLeft);

            }
        }
        if (DroneSoundManager.instace != null)
        {
            DroneSoundManager.instace.UpdateSound(message);
        }
        printUserMessage(user, message);
  }

    void OnUserEnterRoom(BaseEvent evt)
    {



        User user = (User)evt.Params["user"];
        if (!user.IsItMe)
        {
            UserVariable userVar = user.GetVariable("us");
            if (userVar != null)
            {
                ISFSObject userInfo = userVar.GetSFSObjectValue();
                bool isObserver = userInfo.GetBool("ob");
                Vector3 pos = Vector3.zero;
                if (!isObserver)
                {
                    if (userInfo.GetBool("isLeft"))
                    {
                        DroneSettings.leftPilotName = userInfo.GetUtfString("name");
                        pos = new Vector3(-1,0, 0);
                    }
                    else
                    {
                        DroneSettings.rightpilotName = userInfo.GetUtfString("name");
                        pos = new Vector3(1, 0, 0);
                    }
                }
                byte codecByte = userInfo.GetByte("Codec");
                int fsize = userInfo.GetInt("FrameSize");
                int srate = userInfo.GetInt("SampleRate");
                CodecSettings codecSettings = new CodecSettings((Codec)codecByte, (uint)fsize, srate);
                voipNetwork.ConnectPlayer(user.Id.ToString(), codecSettings, pos);

            }
        }

        printSystemMessage("User " + user.Name + " entered the room");
    }



    void OnUserExitRoom(BaseEvent evt)
    {
        User user = (User)evt.Params["user"];
        Debug.Log( user.Id.ToString()+"User " + user.Name + " left the room");

        if (user != sfs.MySelf)
        {
            printSystemMessage("User " + user.Name + " left the room");
        }


    }

    void OnRoomAdded(BaseEvent evt)
    {
        Room room = (Room)evt.Params["room"];
        Debug.Log("OnRoomAdded ");
        if (room.IsGame)
        {
            clearGamesList();
        }
    }

    // Room was removed from the Zone Room list.
    public void OnRoomRemoved(BaseEvent evt)
    {
        Debug.Log("OnRoomRemoved ");
        clearGamesList();
    }
    public void ChangeSpeedSetting()
    {
        int speed = 50;
        if (speedSetting == 50)
            speed = 100;
        else if(speedSetting == 100)
            speed = 25;
        else if (speedSetting == 25)
            speed = 50;
        SendSpeed(speed);

    }

    public ButtonToggleList buttonSpeedSetting;
    private int speedSetting = 50;

    public void OnSpeedChange(int speed)
    {
        int speedOption = 0;
        speedSetting = speed;
        if (speedSetting == 25)
            speedOption = 0;
        else if (speedSetting == 50)
            speedOption = 1;
        else if (speedSetting == 100)
            speedOption = 2;
        buttonSpeedSetting.SetOption(speedOption);
    }

    public void SendAudioData(int eventCode, byte[] sendBuffer, bool isReliable)
    {
        ISFSObject messageData = new SFSObject();
        ByteArray voiceData = new ByteArray(sendBuffer);
        messageData.PutByteArray("da", voiceData);
        messageData.PutInt("code", eventCode);
        messageData.PutInt("sfsUserId", sfs.MySelf.Id);

        sfs.Send(new ExtensionRequest("$Udp.au", messageData, null, !isReliable));
    }


    public void SendAudioPrivate(int userId, int eventCode, byte[] sendBuffer, bool isReliable)
    {
        ISFSObject messageData = new SFSObject();
        ByteArray voiceData = new ByteArray(sendBuffer);
        messageData.PutByteArray("da", voiceData);
        messageData.PutInt("code", eventCode);
        messageData.PutInt("sfsUserId", sfs.MySelf.Id);

        sfs.Send(new PrivateMessageRequest("audiop", userId,messageData));
    }
}
