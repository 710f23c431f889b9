/*
 * Shows the subject's category results as animated bars, one per category of the subject
 * questionnaire, plus a combined bar after an equals-sign spacer. Initialize queues the
 * introduction dialogue, then builds the bars on the first visit or empties them on later visits.
 * Either way FillGraphsCoroutine fills the bars in order, then sets the next state to
 * CombinedCategoriesFeedbackDialogue and queues proceedDialogue. Bars are matched to scores by
 * index, so the active subject profile's categoryScore and categoryMaxScore must have one entry
 * per category.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NORSAREL
{
    public class ReviewGraphPage : MonoBehaviour
    {
        [SerializeField] private List<Dialogue> introductionDialogue;
        [SerializeField] private Dialogue proceedDialogue;

        [SerializeField] private Sprite equalsSprite;
        [SerializeField] private GameObject barPrefab;
        [SerializeField] private RectTransform barsTransform;
        /// <summary>
        /// Holds the category bars in order, followed by the combined bar; the spacer is not in the
        /// list.
        /// </summary>
        public List<Image> barImages = new List<Image>();
        /// <summary>
        /// Seconds waited after each 0.01 step of fill.
        /// </summary>
        [SerializeField][Range(0.01f, 0.1f)] private float fillRate = 0.01f;

        public void Initialize()
        {
            // The blocks are parsed again on each visit, in place of the last visit's.
            introductionDialogue.Clear();
            Parser.ParseSpeechBlocks(ref introductionDialogue, Parser.GeneralXMLDocument.SelectSingleNode("Root/CategoriesPerformanceGraph"));
            Character.Instance.ResetSpeechBubbleColor();
            Character.Instance.EnqueueMessage(introductionDialogue);
            gameObject.SetActive(true);

            // The list is empty only on the first visit. CreateBarGraph starts the coroutine
            // itself, so it is started here only in the other branch.
            if (barImages.Count < 1)
            {
                CreateBarGraph();
            }
            else
            {
                ResetBarGraph();
                StartCoroutine(FillGraphsCoroutine());
            }
        }


        private IEnumerator FillGraphsCoroutine()
        {
            //Fill individual categories
            for (int i = 0; i < SavedDataManager.Instance.activeSubjectProfile.categoryScore.Length; i++)
            {
                Image bar = barImages[i];
                // The bar grows as the score falls: a score of 6 of 10 gives 1 - 0.6 = 0.4, and a
                // full score gives 0.
                float fillAmt = 1f - (float)SavedDataManager.Instance.activeSubjectProfile.categoryScore[i] / SavedDataManager.Instance.activeSubjectProfile.categoryMaxScore[i];

                // if fill amt is empty apply a minimal fill so user can still see the name of the bar. 
                if (fillAmt == 0f)
                {
                    fillAmt = 0.02f;
                }

                // Each step adds 0.01 and waits fillRate, so a fill of 0.4 takes 40 steps. The
                // color is taken from the fill before each step, so the bar turns yellow from 0.5
                // and green from 0.7.
                while (bar.fillAmount < fillAmt)
                {
                    bar.color = GetBarColor(bar.fillAmount);
                    bar.fillAmount += 0.01f;
                    yield return new WaitForSeconds(fillRate);
                }

                // A one-second pause separates each bar from the next.
                yield return new WaitForSeconds(1f);
            }

            //Fill combined category
            int combinedIndex = SavedDataManager.Instance.activeSubjectProfile.categoryScore.Length;
            if (barImages[combinedIndex] != null)
            {
                Image bar = barImages[combinedIndex];
                float totalScore = 0, totalMaxScore = 0;
                for (int a = 0; a < SavedDataManager.Instance.activeSubjectProfile.categoryScore.Length; a++)
                {
                    totalScore += SavedDataManager.Instance.activeSubjectProfile.categoryScore[a];
                    totalMaxScore += SavedDataManager.Instance.activeSubjectProfile.categoryMaxScore[a];
                }
                // The combined fill divides summed scores by summed maxima rather than averaging
                // the bar ratios, so 3 of 10 and 9 of 10 give 1 - 12/20 = 0.4. It gets no 0.02
                // minimum.
                float fillAmt = 1f - (totalScore / totalMaxScore);

                while (bar.fillAmount < fillAmt)
                {
                    bar.color = GetBarColor(bar.fillAmount);
                    bar.fillAmount += 0.01f;
                    yield return new WaitForSeconds(fillRate);
                }
            }
            GameController.Instance.SetNextState = GameController.States.CombinedCategoriesFeedbackDialogue;
            Character.Instance.EnqueueMessage(proceedDialogue);
        }

        /// <summary>
        /// Below 0.5 is red, 0.5 up to 0.7 is yellow, and 0.7 and above is green.
        /// </summary>
        private Color GetBarColor(float fillAmt)
        {
            Color color;
            if (fillAmt < 0.5f)
            {
                color = Color.red;
            }
            else if (fillAmt >= 0.5f && fillAmt < 0.7f)
            {
                color = Color.yellow;
            }
            else
            {
                color = Color.green;
            }
            return color;
        }


        private void CreateBarGraph()
        {
            //Individual categories
            for (int i = 0; i < GameController.Instance.subjectQuestionnaire.categories.Count; i++)
            {
                GameObject barGO = Instantiate(barPrefab, barsTransform);
                barGO.GetComponentInChildren<TMP_Text>().text = GameController.Instance.subjectQuestionnaire.categories[i].categoryName;
                // The fill image must be the prefab's first child, and the label is the first
                // TMP_Text found beneath it.
                Image bar = barGO.transform.GetChild(0).GetComponent<Image>();
                barImages.Add(bar);
            }

            //Spacer
            GameObject newChild = new GameObject("Spacer", typeof(Image));
            newChild.transform.SetParent(barsTransform);
            Image equalsImage = newChild.GetComponent<Image>();
            equalsImage.preserveAspect = true;
            equalsImage.sprite = equalsSprite;
            equalsImage.raycastTarget = false;
            equalsImage.color = Color.white;

            //Combined category
            GameObject combinedBarGO = Instantiate(barPrefab, barsTransform);
            combinedBarGO.GetComponentInChildren<TMP_Text>().text = "Combined Average";
            Image combinedBar = combinedBarGO.transform.GetChild(0).GetComponent<Image>();
            barImages.Add(combinedBar);

            StartCoroutine(FillGraphsCoroutine());
        }

        private void ResetBarGraph()
        {
            for (int a = 0; a < barImages.Count; a++)
            {
                // Only the fill is reset, so each bar keeps its color from the last visit until
                // its first fill step recolors it.
                barImages[a].fillAmount = 0;
            }
        }
    }
}
