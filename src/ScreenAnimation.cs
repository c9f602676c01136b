using UnityEngine;

/// <summary>
/// Reaction emojis floating over the video screen. Each reaction's animation runs while its object
/// is active.
/// </summary>
public class ScreenAnimation : MonoBehaviour
{
    [SerializeField] private GameObject angryObject;
    [SerializeField] private GameObject likeObject;
    [SerializeField] private GameObject loveObject;
    [SerializeField] private GameObject hahaObject;
    [SerializeField] private GameObject wowObject;
    [SerializeField] private GameObject sadObject;

    public void SetActiveEmojis(bool angry, bool like, bool love, bool haha, bool wow, bool sad)
    {
        angryObject.SetActive(angry);
        likeObject.SetActive(like);
        loveObject.SetActive(love);
        hahaObject.SetActive(haha);
        wowObject.SetActive(wow);
        sadObject.SetActive(sad);
    }
}
