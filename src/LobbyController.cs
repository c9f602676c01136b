using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;

/// <summary>
/// Lobby screen that lists open game rooms, handles chat, and moves to the game scene when a game
/// room is joined.
/// </summary>
public class LobbyController : MonoBehaviour
{
    public ScrollRect chatScrollView;
    public Text chatText;
    public CanvasGroup chatControls;
    public CanvasGroup chatControlsPrivate;
    public Text loggedInText;
    public Transform gameListContent;
    public GameObject gameListItem;
    SmartFox sfs;

    bool shuttingDown;

    /// <summary>
    /// Without an initialised connection it loads the Login scene and registers no listeners.
    /// </summary>
    void OnEnable()
    {
        // Reference the SmartFox instance
        if (SmartFoxConnection.IsInitialized)
        {
            sfs = SmartFoxConnection.Connection;
        }
        else
        {
            SceneManager.LoadScene("Login");
            return;
        }

        loggedInText.text = "Logged in as id " + sfs.MySelf.Id;

        // Register callback delegates
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdded);
        sfs.AddEventListener(SFSEvent.ROOM_REMOVE, OnRoomRemoved);

        populateGamesList();
        // Disable chat controls
        chatControls.interactable = false;
        // Disables only the public chat controls until a room is joined; the private controls are
        // left as they are.
        foreach(var user in sfs.UserManager.GetUserList())
        {
            Debug.Log(" userid "+user.Id);
        }
        
    }

    void Update()
    {
        // As Unity is not thread safe, we process the queued up callbacks on every frame
        if (sfs != null)
            sfs.ProcessEvents();
    }

    /// <summary>
    /// Marks an intentional quit so the connection loss that follows does not switch to the login
    /// state.
    /// </summary>
    void OnApplicationQuit()
    {
        shuttingDown = true;
    }

    public void OnSendMessageButtonClick()
    {
        InputField input = chatControls.GetComponentInChildren<InputField>();

        if (input.text != "")
        {
            // Send public message
            sfs.Send(new PublicMessageRequest(input.text));
            input.text = "";

            // Keep focus on the input field
            input.ActivateInputField();
            input.Select();
        }
    }

    public void OnSendPrivateButtonClick()
    {
        InputField input = chatControlsPrivate.GetComponentInChildren<InputField>();
        InputField messageInput = chatControls.GetComponentInChildren<InputField>();

        // A non-numeric recipient id parses to 0, and the message is still sent to id 0.
        if (input.text != "" && messageInput.text != "")
        {
            int id = 0;
            int.TryParse(input.text, out id);
            sfs.Send(new PrivateMessageRequest(messageInput.text, id));
            messageInput.text = "";

            // Keep focus on the input field
            messageInput.ActivateInputField();
            messageInput.Select();
        }
    }

    public void OnSendMessageKeyPress()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            // Send the message by simulating a press on the "Send Message" button
            OnSendMessageButtonClick();
    }

    public void OnLogoutButtonClick()
    {
        sfs.Disconnect();
    }

    public void OnGameItemClick(int roomId)
    {
        chatControls.interactable = false;
        // Join the selected game
        sfs.Send(new JoinRoomRequest(roomId));
    }

    /// <summary>
    /// Removes every listener on the shared connection, including ones added by other scripts.
    /// </summary>
    private void reset()
    {
        sfs.RemoveAllEventListeners();
    }

    private void printSystemMessage(string message)
    {
        // Setting the position to 0 scrolls to the newest line at the bottom.
        chatText.text += "<color=#808080ff>" + message + "</color>\n";
        chatScrollView.verticalNormalizedPosition = 0;
    }

    private void printUserMessage(User user, string message)
    {
        chatText.text += "<b>" + (user == sfs.MySelf ? "You" : user.Name) + ":</b> " + message + "\n";
        chatScrollView.verticalNormalizedPosition = 0;
    }

    private void populateGamesList()
    {
        // Populate a Button list with all the rooms available in the current Zone
        // We can also filter rooms and use only those within a specific Group
        foreach (Room r in sfs.RoomManager.GetRoomList())
        {
            // Reference the room ID - important: local parameters in anonymous delegates can be "spoiled" so make sure to use a local reference
            if(r.IsHidden||r.IsPasswordProtected)
            {
                Debug.Log("room is busy "+r.Name);
                continue;
            }
            // The lambda captures this per-iteration copy so each button joins its own room.
            int roomId = r.Id;
            GameObject g = Instantiate(gameListItem);

            // Set the button label with the room's name
            GameListItem item = g.GetComponent<GameListItem>();
            item.nameLabel.text = r.Name;
            item.roomId = roomId;
            // Add button click listener
            item.button.onClick.AddListener(() => OnGameItemClick(roomId));

            // Add button to layout
            g.transform.SetParent(gameListContent, false);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old items are still children while the
    /// list is rebuilt right after.
    /// </summary>
    private void clearGamesList()
    {
        // Destroy all buttons in the list
        foreach (Transform child in gameListContent.transform)
        {
            Destroy(child.gameObject);
        }
    }

    // --------------------------------------------------
    // SmartFoxServer event listeners
    // --------------------------------------------------

    private void OnConnectionLost(BaseEvent evt)
    {
        reset();
        if (shuttingDown)
            return;
        SmartfoxStateManager.instace.ChangeLoginState();
    }

    /// <summary>
    /// Joining a game room removes the listeners and loads the Game scene. Joining any other room
    /// enables chat.
    /// </summary>
    private void OnRoomJoin(BaseEvent evt)
    {
        // Look for a Game room joined while being in the Lobby, ignore any other Room (including the Lobby)
        Room room = (Room)evt.Params["room"];

        if (room.IsGame)
        {
            // Enter the game
            // Disable this scene's controller before loading the new one
            reset();
            SceneManager.LoadScene("Game");
            return;
        }
        else
        {
            printSystemMessage("\nYou joined a Room: " + room.Name);
            for(int i=0;i<room.UserList.Count;i++)
                {
                    Debug.Log(i.ToString()+ "user "+room.UserList[i].Name);
                }
        }

        // Enable chat controls
        chatControls.interactable = true;
        chatControlsPrivate.interactable = true;
    }

    private void OnRoomJoinError(BaseEvent evt)
    {
        // Show error message
        printSystemMessage("Room join failed: " + (string)evt.Params["errorMessage"]);

    }
    
    private void OnPrivateMessage(BaseEvent evt)
    {
        Debug.Log("private message");
        User sender = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];
        printUserMessage(sender, message);
    }

    private void OnPublicMessage(BaseEvent evt)
    {
        // Print public chat message
        User sender = (User)evt.Params["sender"];
        string message = (string)evt.Params["message"];
        printUserMessage(sender, message);
    }

    private void OnUserEnterRoom(BaseEvent evt)
    {
        // A user has entered the current room
        User user = (User)evt.Params["user"];

        printSystemMessage("User " + user.Name + " entered the room");
        foreach (var user1 in sfs.UserManager.GetUserList())
        {
            Debug.Log(user1.Name + " userid " + user1.Id);
        }
    }

    private void OnUserExitRoom(BaseEvent evt)
    {
        // A user has left the current room
        User user = (User)evt.Params["user"];
        if (user != sfs.MySelf)
        {
            printSystemMessage("User " + user.Name + " left the room");
        }
    }

    /// <summary>
    /// The list is rebuilt only when the new room is a game room. Any room removal always triggers
    /// a rebuild.
    /// </summary>
    private void OnRoomAdded(BaseEvent evt)
    {
        // When a new Room is added make sure to check if it's a Game and update the games list accordingly
        Room room = (Room)evt.Params["room"];

        if (room.IsGame)
        {
            clearGamesList();
            populateGamesList();
        }
    }

    public void OnRoomRemoved(BaseEvent evt)
    {
        clearGamesList();
        populateGamesList();
    }
}
