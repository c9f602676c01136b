using System.Linq;
using System.Reflection;
using Sfs2X;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class LobbyTests : SessionTest
    {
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
                // the standalone voice and command client makes the connection that the lobby takes over
                Scenes.Load("VoiceCommandClient");
                typeof(SmartfoxDissonanace).GetField("Host", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Find<SmartfoxDissonanace>(), Server.Host);
                Assert.True(RunUntil(() => Find<SmartfoxDissonanace>().myRoom != null, 10f), "no connection");
                // The lobby loaded next takes over this shared connection; its own user id is the
                // one the login label must show.
                SmartFox me = SmartFoxConnection.Connection;

                Do("load Lobby");
                // One frame lets LobbyController fill its label and room list.
                Engine.Frame();
                LobbyController lobby = Find<LobbyController>();
                Assert.Equal("Logged in as id " + me.MySelf.Id, lobby.loggedInText.text);
                GameListItem[] rooms = lobby.gameListContent.GetComponentsInChildren<GameListItem>();
                // The names are sorted first, so the order of the list items does not matter.
                Assert.Equal(new[] { "Room 5", "Room 7" }, rooms.Select(r => r.nameLabel.text).OrderBy(n => n));
                // Chat stays disabled until a room is joined.
                Assert.False(lobby.chatControls.interactable);

                rooms.Single(r => r.nameLabel.text == "Room 7").button.onClick.Invoke();
                Assert.True(RunUntil(() => lobby.chatText.text.Contains("You joined a Room: Room 7"), 5f), lobby.chatText.text);
                Assert.True(lobby.chatControls.interactable && lobby.chatControlsPrivate.interactable);

                Do("set LobbyController.chatControls hello");
                Do("call LobbyController.OnSendMessageButtonClick");
                // A sent message empties the input field.
                Assert.Equal("", lobby.chatControls.GetComponentInChildren<InputField>().text);
                Assert.True(RunUntil(() => lobby.chatText.text.Contains("<b>You:</b> hello\n") && other.Get("hello", DroneClient.Public) != null, 5f), lobby.chatText.text);

                Do("set LobbyController.chatControls psst");
                // The private message is addressed by the other client's id.
                Do("set LobbyController.chatControlsPrivate " + other.Id);
                Do("call LobbyController.OnSendPrivateButtonClick");
                Assert.True(RunUntil(() => other.Get("psst", DroneClient.Private) != null && lobby.chatText.text.Contains("<b>You:</b> psst\n"), 5f), lobby.chatText.text);

                lobby.OnLogoutButtonClick();
                Assert.True(RunUntil(() => ActiveScene == "Login", 5f), "scene " + ActiveScene);
                // Logging out also tears down the shared connection.
                Assert.False(SmartFoxConnection.IsInitialized);
                AssertNoErrors();
            }
        }
    }
}
