/*
 * Holds a list of clips for a video player and steps through them in a loop.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
public class LocalVideoControl : MonoBehaviour
{
    
    public VideoPlayer videoPlayer;
    public VideoClip[] videoClips;
    int currentClip=0;
    public static LocalVideoControl   instace;
    public GameObject screenLeft;
    public GameObject screenRight;
    void Awake()
    {
        instace = this;
    }

    // Update is called once per frame
    void Update()
    {
       
    }
    void ChangeVideo()
    {
        // Wraps to the first clip after the last: with three clips, 0, 1, 2, 0. An empty array
        // makes the index lookup throw.
        currentClip++;
        if(currentClip>=videoClips.Length)
        {
            currentClip = 0;
        }
        videoPlayer.clip = videoClips[currentClip];
        
    }
}
