/*
 * Lists the questions answered in one saved profile as colored buttons and shows the details of
 * any one of them. The profile's question, answer, feedback and feedbackRating arrays are read at
 * the same index, so each must be at least as long as question. Each button keeps its index and
 * calls GoToReviewPage, which hides the list and shows that entry.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NORSAREL
{
    public class ProfileQuestionsPage : MonoBehaviour
    {
        public ProfileSaveData profile;

        [SerializeField] private QuestionButton questionButtonPrefab;
        [SerializeField] private Transform contentsContainer;

        [Header("Questions Page")]
        [SerializeField] private GameObject questionsSelection;
        [Header("Review Page")]
        [SerializeField] private GameObject reviewPage;
        [SerializeField] private Image colourImage;
        [SerializeField] private TMP_Text questionText, answerText, feedbackText;

        public void GenerateQuestionButtons()
        {
            // Buttons are added without clearing, so call ClearQuestions before generating for
            // another profile.
            for (int i = 0; i < profile.question.Length; i++)
            {
                QuestionButton questionButton = Instantiate(questionButtonPrefab, contentsContainer);
                questionButton.GetComponentInChildren<TMP_Text>().text = profile.question[i];
                questionButton.GetComponent<Image>().color = GetColorByType(profile.feedbackRating[i]);
                questionButton.id = i;
                questionButton.profileQuestionsPage = this;
            }
        }

        public void ClearQuestions()
        {
            // Destroy is deferred to the end of the frame, so childCount holds steady and every
            // button is removed.
            for (int c = 0; c < contentsContainer.childCount; c++)
            {
                Destroy(contentsContainer.GetChild(c).gameObject);
            }
        }

        public void GoToReviewPage(int i)
        {
            questionsSelection.SetActive(false);
            // The review header takes the same rating color as the button that opened it.
            colourImage.color = GetColorByType(profile.feedbackRating[i]);
            questionText.text = profile.question[i];
            answerText.text = profile.answer[i];
            feedbackText.text = profile.feedback[i];
            reviewPage.SetActive(true);
        }

        /// <summary>
        /// A Positive rating shows green, Neutral cyan, Concerned yellow, and any other value,
        /// including Null, shows red.
        /// </summary>
        public Color GetColorByType(int type)
        {
            switch (type)
            {
                case (int)Feedback.Type.Positive:
                    return Color.green;
                case (int)Feedback.Type.Neutral:
                    return Color.cyan;
                case (int)Feedback.Type.Concerned:
                    return Color.yellow;
                default:
                    return Color.red;
            }
        }
    }
}
