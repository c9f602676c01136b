using System.Linq;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : GameTest
    {
        /// <summary>What the login screen does before the lobby: connects and logs into the zone.</summary>
        private SmartFox LogIn(string name)
        {
            SmartFox sfs = new SmartFox { ThreadSafeMode = true };
            bool connected = false, loggedIn = false;
            sfs.AddEventListener(SFSEvent.CONNECTION, e => connected = (bool)e.Params["success"]);
            sfs.AddEventListener(SFSEvent.LOGIN, e => loggedIn = true);
            sfs.Connect(new ConfigData { Host = Server.Host, Zone = "Drone" });
            Assert.True(RunUntil(() => { sfs.ProcessEvents(); return connected; }, 5f), "no connection");
            sfs.Send(new LoginRequest(name, "", "Drone"));
            Assert.True(RunUntil(() => { sfs.ProcessEvents(); return loggedIn; }, 5f), "no login");
            sfs.RemoveAllEventListeners();
            return sfs;
        }

        [Fact]
        public void WithoutAConnectionTheLobbyGoesToLogin()
        {
            SceneManager.LoadScene("Lobby");
            Assert.True(RunUntil(() => ActiveScene == "Login", 2f), "scene " + ActiveScene);
            AssertNoErrors();
        }

        [Fact]
        public void LobbyListsTheRoomsJoinsOneChatsAndLogsOut()
        {
            UsePrivateServer();
            using (DroneClient other = new DroneClient(Server, 7, "pilot"))
            {
                string privateMessage = null;
                other.Sfs.AddEventListener(SFSEvent.PRIVATE_MESSAGE, e => privateMessage = (string)e.Params["message"]);
                SmartFox me = LogIn("visitor");
                SmartFoxConnection.Connection = me;

                SceneManager.LoadScene("Lobby");
                Engine.Frame();
                LobbyController lobby = Find<LobbyController>();
                Assert.Equal("Logged in as id " + me.MySelf.Id, lobby.loggedInText.text);
                GameListItem[] rooms = lobby.gameListContent.GetComponentsInChildren<GameListItem>();
                Assert.Equal(new[] { "Room 7" }, rooms.Select(r => r.nameLabel.text));
                Assert.False(lobby.chatControls.interactable);

                rooms[0].button.onClick.Invoke();
                Assert.True(RunUntil(() => lobby.chatText.text.Contains("You joined a Room: Room 7"), 5f), lobby.chatText.text);
                Assert.True(lobby.chatControls.interactable && lobby.chatControlsPrivate.interactable);

                InputField message = lobby.chatControls.GetComponentInChildren<InputField>();
                message.text = "hello";
                lobby.OnSendMessageButtonClick();
                Assert.Equal("", message.text);
                Assert.True(RunUntil(() => lobby.chatText.text.Contains("<b>You:</b> hello\n") && other.Get("hello", DroneClient.Public) != null, 5f), lobby.chatText.text);

                message.text = "psst";
                lobby.chatControlsPrivate.GetComponentInChildren<InputField>().text = other.Id.ToString();
                lobby.OnSendPrivateButtonClick();
                Assert.True(RunUntil(() => privateMessage == "psst" && lobby.chatText.text.Contains("<b>You:</b> psst\n"), 5f), lobby.chatText.text);

                lobby.OnLogoutButtonClick();
                Assert.True(RunUntil(() => ActiveScene == "Login", 5f), "scene " + ActiveScene);
                Assert.False(SmartFoxConnection.IsInitialized);
                AssertNoErrors();
            }
        }
    }
}
