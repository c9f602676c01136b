/*
 * Plain data holders for a chat line: sender name, its text component, and emoji entries in a
 * SortedList that iterates in ascending key order.
 */
namespace TwitchChat {
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;

    internal class ChatMessage
    {
        public string user;
        public TMP_Text text;
        public SortedList<int, EmojiData> emojis = new SortedList<int, EmojiData>();
    }

    internal class EmojiData
    {
        public RectTransform emojiTrans;
        public int emojiIndex;
        public string emojiId;
        public int firstIndex;
        public int lastIndex;
    }
}
