/*
 * Shows live chat and reaction emojis: messages are prepended to one text block, and reaction
 * counts from an ISFSObject toggle one icon per reaction and drive the reaction animation.
 */
using System.Collections;
using System.Collections.Generic;
using MapboxAccounts;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class LiveComments : MonoBehaviour
{
    public ScrollRect chatScrollView;
    public Text chatText;

    public GameObject angryObject;
    public GameObject hahaObject;
    public GameObject likeObject;
    public GameObject loveObject;
    public GameObject sadObject;
    public GameObject wowObject;

    public ScreenAnimation reactionAnimation;

    IEnumerator Test()
    {
        while(true)
        {
            PrintLiveMessage("TestName", "message time dsa das dsa dsa sda last " + Time.time);
            yield return new WaitForSeconds(3);
        }
    }

    public void PrintLiveMessage(string UserName, string message)
    {
        // Newest message goes on top with the user name in bold rich text; the text grows with
        // every message.
        chatText.text = "<b>" + UserName + ":</b> " + message + "\n" + chatText.text;
    }

    public void PrintReaction(ISFSObject sfso)
    {
        // A reaction shows when its count is 1 or more, e.g. 3 likes shows the like icon and 0
        // hides it.
        bool angryActive = sfso.GetInt("reactions_angry") >= 1;
        bool hahaActive = sfso.GetInt("reactions_haha") >= 1;
        bool likeActive = sfso.GetInt("reactions_like") >= 1;
        bool loveActive = sfso.GetInt("reactions_love") >= 1;
        int pride = sfso.GetInt("reactions_pride");
        bool sadActive = sfso.GetInt("reactions_sad") >= 1;
        int thamkful = sfso.GetInt("reactions_thankful");
        bool wowActive = sfso.GetInt("reactions_wow") >= 1;

        angryObject.SetActive(angryActive);
        hahaObject.SetActive(hahaActive);
        likeObject.SetActive(likeActive);
        loveObject.SetActive(loveActive);
        sadObject.SetActive(sadActive);
        wowObject.SetActive(wowActive);

        // The animation takes flags in the order angry, like, love, haha, wow, sad, unlike the
        // icon order above.
        reactionAnimation.SetActiveEmojis(angryActive,likeActive,loveActive,hahaActive,wowActive, sadActive);
    }
}
