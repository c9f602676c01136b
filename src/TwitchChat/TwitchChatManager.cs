/*
 * Shows Twitch chat in a UI panel. JoinChannel opens an anonymous IRC connection with tags
 * enabled; Update reads the bytes that have arrived, and ReadChat splits them into lines for
 * ProcessMessage. For each PRIVMSG, ProcessMessage builds a text object from the display name and
 * message, places an image over each emote and keeps the 15 newest messages. On the main pilot it
 * also relays the raw line over Smartfox, and in a replay room relayed lines arrive through
 * OnMessageReceived and are shown the same way. PING lines get a PONG reply.
 */
using PathCreation.Utility;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace TwitchChat
{
	public class TwitchChatManager : MonoBehaviour
	{
		string str = "@badge-info=;badges=broadcaster/1;client-nonce=649202830686c1f2c731719afa66e8f5;color=;display-name=sampleviewer;emotes=88:3-10/41:16-23;flags=;id=31f5976a-0c7f-4921-8e62-9e538defe130;mod=0;room-id=100000001;subscriber=0;tmi-sent-ts=1597070536126;turbo=0;user-id=100000001;user-type= :sampleviewer!sampleviewer@sampleviewer.tmi.twitch.tv PRIVMSG #sampleviewer :Hi PogChamp hey Kreygasm";


		TcpClient twitchClient;
		StreamReader reader;
		StreamWriter writer;
		NetworkStream networkStream;

		

		[SerializeField] RawImage emotPrefab;
		[SerializeField] TMP_Text textPrefab;
		[SerializeField] Transform parentTransform;

		[SerializeField] GameObject uiRoot;

		[SerializeField] string ircHost = "irc.chat.twitch.tv";
		[SerializeField] int ircPort = 6667;

		private Dictionary<string, Texture> emojiTextureChache = new Dictionary<string, Texture>();
		private Queue<ChatMessage> messages = new Queue<ChatMessage>();
		/// <summary>
		/// Keeps any partial UTF-8 sequence between reads, so a character split across two reads
		/// decodes correctly; it is replaced on each join.
		/// </summary>
		private Decoder decoder;
		private string received = "";




		void Start()
		{
			SmartfoxPublicMessages.OnTCHAT += OnMessageReceived;
			CockpitChangeButton.onCockpitChange += CockpitChanged;
		}

		private void OnDestroy()
		{
			SmartfoxPublicMessages.OnTCHAT -= OnMessageReceived;
			CockpitChangeButton.onCockpitChange -= CockpitChanged;
			// All four are created together in JoinChannel, so a non-null client means the others
			// are set too.
			if (twitchClient != null)
			{
				twitchClient.Close();
				networkStream.Close();
				writer.Close();
				reader.Close();
			}
		}

		private void CockpitChanged(bool isCockpit3D)
		{
			uiRoot.SetActive(isCockpit3D);
		}

		private void Update()
		{
			if (twitchClient != null)
			{
				// ReadChat runs only when bytes are waiting, so its Read returns at once.
				if (twitchClient.Available > 0 && networkStream.DataAvailable)
				{
					ReadChat();
				}
			}
		}
		private void OnMessageReceived(string msg)
		{
			if (DroneSettings.isReplayRoom)
			{
				ProcessMessage(msg);
			}
		}

		void Connect()
		{
			JoinChannel("test");
		}


		public void JoinChannel(string channelName)
		{
			Debug.Log("join channel" + channelName);
			// Joining again drops the old connection first; the new TcpClient connects
			// synchronously, so this call waits for the host.
			if (twitchClient != null)
			{
				twitchClient.Close();
				networkStream.Close();
				writer.Close();
				reader.Close();
			}

			twitchClient = new TcpClient(ircHost, ircPort);
			networkStream = twitchClient.GetStream();

			reader = new StreamReader(networkStream);
			writer = new StreamWriter(networkStream);
			decoder = Encoding.UTF8.GetDecoder();
			received = "";



			writer.WriteLine("NICK justinfan12345");
			writer.WriteLine("JOIN #" + channelName);
			// The tags capability supplies the display-name and emotes fields that ProcessMessage
			// parses.
			writer.WriteLine("CAP REQ :twitch.tv/tags");
			writer.Flush();
		}

		public void LeaveChannel(string channelName)
		{
			Debug.Log("leave channel" + channelName);
			writer.WriteLine("PART #" + channelName);
			writer.Flush();
		}

		private void ReadChat()
		{
			float startTime = Time.time;
			// Only the bytes that have come in are read, so the frame never waits. Every whole line
			// among them is handled now; a line still arriving waits in received for its end.
			byte[] bytes = new byte[twitchClient.Available];
			int count = networkStream.Read(bytes, 0, bytes.Length);
			char[] chars = new char[Encoding.UTF8.GetMaxCharCount(count)];
			received += new string(chars, 0, decoder.GetChars(bytes, 0, count, chars, 0));
			int end;
			// E.g. with A, CR, LF, B buffered, line A is handled with its CR trimmed, and B waits
			// for its newline.
			while ((end = received.IndexOf('\n')) >= 0)
			{
				string message = received.Substring(0, end).TrimEnd('\r');
				received = received.Substring(end + 1);

				float processTime = Time.time;
				ProcessMessage(message);


				print("readTime  " + (processTime - startTime) + " process " + (Time.time - processTime) + "total    " + (Time.time - startTime) + " " + message);
			}
		}

		void ProcessMessage(string messageLine)
		{
			if (messageLine.Contains("PRIVMSG"))
			{
				// Only the main pilot relays; other clients receive the line through OnTCHAT and
				// show it only in a replay room.
				if (DroneSettings.isMainPilot)
				{
					SmartfoxManager.instance.sfsPublicMessages.SendTCHAT(messageLine);

				}

				// 13 and 7 are the lengths of "display-name=" and "emotes="; each value runs up to
				// the next semicolon.
				int nameIndex = messageLine.IndexOf("display-name=", 1);
				int temp = nameIndex + 13;
				int EndnameIndex = messageLine.IndexOf(";", temp);
				string displayName = messageLine.Substring(temp, EndnameIndex - temp);

				int emojiIndex = messageLine.IndexOf("emotes=", 0);
				temp = emojiIndex + 7;
				int EndemojiIndex = messageLine.IndexOf(";", temp);
				string emojiLine = messageLine.Substring(temp, EndemojiIndex - temp);

				print(messageLine);
				print(emojiLine);


				// Skips "PRIVMSG #" (9 characters), then the channel name up to the next colon;
				// what follows is the chat text.
				int messageStartIndex = messageLine.IndexOf("PRIVMSG #", 0);
				string mess = messageLine.Substring(messageStartIndex + 9);
				messageStartIndex = mess.IndexOf(":", 1);
				mess = mess.Substring(messageStartIndex + 1);
				print(displayName + ": " + mess);




				ChatMessage chatMessage = new ChatMessage();

				TMP_Text text = Instantiate(textPrefab, parentTransform);
				text.text = "<color=#3391B7ff>" + displayName + ":</color> ";

				string nameString = displayName + ": ";


				chatMessage.text = text;

				if (emojiLine != "")
				{
					//  "emotes=25:0-4/145315:6-15,17-26;"


					string[] emojiStrings = emojiLine.Split('/');

					foreach (string emojiString in emojiStrings)
					{
						// Splitting on colon, comma and dash gives the id followed by start/end
						// pairs: "145315:6-15,17-26" becomes id 145315 with ranges 6–15 and 17–26,
						// each added under its start.
						string[] textArrays = emojiString.Split(':', ',', '-');

						for (int i = 1; i < textArrays.Length; i += 2)
						{
							int first = 0;
							int end = 0;
							int.TryParse(textArrays[i], out first);
							int.TryParse(textArrays[i + 1], out end);
							Debug.Log(textArrays[0] + " :  " + first + " " + end);

							EmojiData emojiData = new EmojiData();
							emojiData.emojiId = textArrays[0];
							emojiData.firstIndex = first;
							emojiData.lastIndex = end;
							chatMessage.emojis.Add(first, emojiData);
						}
					}

					int index = 0;
					foreach (KeyValuePair<int, EmojiData> entry in chatMessage.emojis)
					{
						EmojiData data = entry.Value;

						// Each emote's text is replaced by "  -  "; nameString mirrors the visible
						// text without the colour tag, and Length - 3 lands on the dash, where
						// CreateEmoji centres the image. E.g. name "ab" and mess "Hi XYZ" with an
						// emote at 3–5 give nameString "ab: Hi   -  " (12 characters), so the
						// index is 9.
						string tempString = mess.Substring(index, data.firstIndex - index) + "  -  ";

						chatMessage.text.text += tempString;
						text.ForceMeshUpdate();

						nameString += tempString;

						data.emojiIndex = nameString.Length - 3;
						Debug.Log(data.emojiIndex + " " + nameString.Length + "   " + tempString);
						index = data.lastIndex + 1;

						if (emojiTextureChache.ContainsKey(data.emojiId))
						{
							CreateEmoji(emojiTextureChache[data.emojiId], text, data);
						}
						else
						{
							StartCoroutine(LoadImage(text, data));
						}


					}

					if (index < mess.Length)
					{
						chatMessage.text.text += mess.Substring(index, mess.Length - index);
						text.ForceMeshUpdate();
					}
				}
				else
				{
					chatMessage.text.text += mess;
					text.ForceMeshUpdate();
				}

				messages.Enqueue(chatMessage);

				// Only the 15 newest messages are kept; the oldest text object is destroyed,
				// taking its emote children with it.
				if (messages.Count > 15)
				{
					Destroy(messages.Dequeue().text.gameObject);
				}

				RectTransform rt = text.GetComponent<RectTransform>();
				Vector2 size = rt.sizeDelta;
				// Height is sized to the laid-out lines at fontSize plus 3 per line, which relies
				// on the ForceMeshUpdate calls above.
				size.y = text.textInfo.lineCount * (text.fontSize + 3);
				rt.sizeDelta = size;
				return;
			}

			if (messageLine.StartsWith("PING "))
			{
				writer.WriteLine(messageLine.Replace("PING", "PONG"));
				writer.Flush();
				Debug.Log("twich ping");
			}
		}

		void CreateEmoji(Texture texture, TMP_Text text, EmojiData emojidata)
		{
			RawImage child = Instantiate(emotPrefab, text.transform);
			child.texture = texture;

			emojidata.emojiTrans = child.rectTransform;


			if (emojidata.emojiIndex < text.textInfo.characterInfo.Length)
			{

				TMP_CharacterInfo charInfo = text.textInfo.characterInfo[emojidata.emojiIndex];
				// The average of the character's four corners is its centre in the text's local
				// space, and the text is the image's parent.
				emojidata.emojiTrans.anchoredPosition = (charInfo.topLeft + charInfo.topRight + charInfo.bottomLeft + charInfo.bottomRight) / 4;
			}
			else
			{
				Debug.LogError("emoji possiton wrong" + emojidata.emojiIndex);

				// An index past the laid-out characters hides the image instead of placing it.
				emojidata.emojiTrans.gameObject.SetActive(false);
			}
		}






		IEnumerator LoadImage(TMP_Text text, EmojiData emojidata)
		{
			string url = "https://static-cdn.jtvnw.net/emoticons/v1/" + emojidata.emojiId + "/1.0";
			float startT = Time.time;

			using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
			{

				yield return uwr.SendWebRequest();


				if (uwr.isNetworkError || uwr.isHttpError)
				{
					Debug.Log("twitch " + uwr.error);
				}
				else
				{
					Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
					// Only successful downloads are cached; a failure stores nothing and the emote
					// gets no image.
					emojiTextureChache[emojidata.emojiId] = texture;

					CreateEmoji(texture, text, emojidata);
				}
			}
		}
	}

}
