using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NORSAREL
{
    // Must implement those to be able to recieve raycasts
    [RequireComponent(typeof(Button))]
    [RequireComponent(typeof(Image))]
    public class Answer : MonoBehaviour
    {
        // These are inspector variables
        [SerializeField] public int id;
        [SerializeField] private float fadeSpeed = 0.15f;

        // These variables are only accessible within the class Answer
        [HideInInspector] private Button button;
        [HideInInspector] private Image image;
        [HideInInspector] private TMP_Text text;

        void Awake()
        {
            button = GetComponent<Button>();
            image = GetComponent<Image>();

            try{
                text = GetComponentInChildren<TMP_Text>();
            } catch (System.ArgumentNullException ex){
                Logger.Log(Logger.TYPE.ERROR, ex.ToString());
            }
        }
        
        // Togles the transparency of the panel and answers
        public void ToggleActive(bool enable, string message)
        {
            text.text = message;

            if (enable)
            {
                // Starting from fully transparent makes the fade-in run from zero even if the
                // answer was left partly visible.
                image.SetInvisible();
                text.SetInvisible();

                // The button stays non-interactive until it is fully visible, so a half-faded
                // answer cannot be clicked.
                button.interactable = false;
                gameObject.SetActive(true);

                // Both fades take the same time, so enabling the button when the text fade ends
                // also covers the image fade.
                image.DOFade(1, fadeSpeed);
                text.DOFade(1, fadeSpeed).OnComplete(() =>
                {
                    button.interactable = true;
                });
            }
            else
            {
                // Clicks are blocked at once on hide, not when the fade ends.
                button.interactable = false;

                image.DOFade(0, fadeSpeed);
                text.DOFade(0, fadeSpeed).OnComplete(() =>
                {
                    // The object is deactivated only after the fade-out, so the fade can play to
                    // the end.
                    gameObject.SetActive(false);
                });
            }
        }

        // Invoked fuction when clicked a button
        // Goes to method AnswerSelected within class UI
        public void AnswerSelected()
        {
            // Sends only this answer's id; what the id means is decided by UI.
            UI.Instance.AnswerSelected(id);
        }
    }
}
