/*
 * Opens the review page of the question at id, the index set when the button was generated.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace NORSAREL
{
    public class QuestionButton : MonoBehaviour
    {
        [HideInInspector] public int id;
        [HideInInspector] public ProfileQuestionsPage profileQuestionsPage;

        public void QuestionReview()
        {
            profileQuestionsPage.GoToReviewPage(id);
        }
    }
}
