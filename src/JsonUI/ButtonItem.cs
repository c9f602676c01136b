using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JsonUI
{
    /// <summary>
    /// Menu button that the server defines by id and text. A click flips its clicked state and
    /// reports it through OnItemUpdated; a state from the server is shown without reporting.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonItem : MenuItem
    {
        [SerializeField] TMP_Text buttonText = default;
        [SerializeField] GameObject clickedObject = default;

        public bool isClicked { get; private set; }

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(OnClicked);
        }

        /// <summary>
        /// Sets the label; called again on every update from the server.
        /// </summary>
        public void Load(string text)
        {
            buttonText.text = text;
        }

        public void SetButtonState(bool clicked)
        {
            isClicked = clicked;
            clickedObject.SetActive(clicked);
        }

        public void OnClicked()
        {
            SetButtonState(!isClicked);
            NotifyUpade();
        }
    }
}
