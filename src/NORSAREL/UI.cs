/*
 * Drives the on-screen flow: intro fade, main menu, name entry, a yes/no confirmation page, pooled
 * answer buttons and a progress bar. Button handlers move the game forward through GameController
 * states, SavedDataManager profile calls and Character dialogue. The confirmationState field
 * records what the confirmation page is asking, and Confirmed routes yes or no by it.
 * EnableNameInputField and NameEntered set that field before the page is shown. Answer buttons are
 * reused from a pool that grows only when a question has more answers than there are buttons.
 */
using System;
using System.Text;
using System.Collections.Generic;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

namespace NORSAREL
{
    public class UI : MonoBehaviour
    {
        /// <summary>
        /// Null means nothing is pending, and Confirmed matches no case for it.
        /// </summary>
        public enum ConfirmationState
        {
            Null,
            NewUserOrRetriveOldUser,
            UserNameInput,
            SubjectNameInput,
            ContinueWithCurrentSavedProfile,
            DeleteProfile
        }

        private static UI instance;

        /// <summary>
        /// Button i shows the i-th answer after shuffling; buttons are added when needed and never
        /// removed.
        /// </summary>
        [SerializeField] private List<Answer> answersPool = new List<Answer>();

        [Header("General")]
        [SerializeField] private Image introductionBuildingImage;
        public Text consoleText;
        /// <summary>
        /// Set true when the name input opens and false once an answer button is chosen.
        /// </summary>
        public bool isWaitingForUserInput = false;

        [Header("Main Menu")]
        [SerializeField] private GameObject mainManuGO;

        [Header("Profile Selection")]
        public ProfilePageManager questionnaireProfilePage;

        [Header("Questionnaire")]
        [SerializeField] private GameObject progressBar;
        public Image progressBarFillImage;
        [SerializeField] private TMP_Text progressBarLabelText;

        [Header("Confirmation")]
        [SerializeField] private TMP_Text confirmationMessageText;
        [SerializeField] private GameObject confirmationPage;
        /// <summary>
        /// Also read by NameEntered to tell whether a user or a subject name is being entered.
        /// </summary>
        [SerializeField] private ConfirmationState confirmationState;

        [Header("Answer State")]
        [SerializeField] private Answer answerPrefab;
        [SerializeField] private DynamicGridLayoutGroup dynamicGridLayoutGroup;

        [Header("Input Name State")]
        [SerializeField] Dialogue shortName;
        public List<Dialogue> userNameInputDialogue;
        public List<Dialogue> subjectNameInputDialogue;
        [SerializeField] private Image nameInputImage;
        [SerializeField] private InputField nameInputField;
        [SerializeField] private TMP_Text nameInputPlaceholderMessageText;
        [SerializeField] private Text nameInputValueText;
        /// <summary>
        /// Holds the typed name between NameEntered and Confirmed; reopening the input clears it.
        /// </summary>
        private string nameInputValue = string.Empty;

        [Header("History")]
        [SerializeField] private Button mainPageHistoryButton;
        [SerializeField] private GameObject recordsPage;
        [SerializeField] private Button historyUserButton;
        [SerializeField] private Button historySubjectButton;

        [Header("Review")]
        public GameObject reviewGraph;

        [Header("Dialogue User Controls")]
        [SerializeField] private GameObject dialogueControlsContainer;
        [SerializeField] private Button skipButton;
        [SerializeField] private Image tapToContinueImage;

        public static UI Instance { get { return instance; } }

        public void ToggleDialogueControlContainer(bool enable)
        {
            dialogueControlsContainer.SetActive(enable);
        }

        public void ToggleTapToContinue(bool enable)
        {
            tapToContinueImage.gameObject.SetActive(enable);
        }

        /// <summary>
        /// The return stops a duplicate from overwriting the registered instance.
        /// </summary>
        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
        }

        /// <summary>
        /// Waits 2 s, fades the intro image out over 2.5 s, then deactivates it, so it is gone
        /// about 4.5 s after start.
        /// </summary>
        private void Start()
        {
            Sequence s = DOTween.Sequence();

            s.AppendInterval(2f);
            s.Append(introductionBuildingImage.DOFade(0f, 2.5f).OnComplete(() => {
                introductionBuildingImage.gameObject.SetActive(false);
            }));
        }

        /// <summary>
        /// Relies on SavedDataManager's folder scan; the button appears only when .xml files were
        /// found.
        /// </summary>
        public void OnEnable()
        {
            mainPageHistoryButton.gameObject.SetActive(
                SavedDataManager.Instance.profileSaveDirectoraries.Length != 0);
        }

        public void Run_Start()
        {
            ToggleMainMenu(false);
            AudioController.Instance.Play_ButtonClick();

            GameController.Instance.RunState(GameController.States.InitializeUser);
        }

        public void Run_Records()
        {
            ToggleMainMenu(false);
            recordsPage.SetActive(true);
        }

        /// <summary>
        /// Queues the user or subject name prompt depending on which profile kind is active.
        /// </summary>
        public void Run_CreateNewProfile()
        {
            GameController.Instance.ToggleQuestionnaireProfileSelection(false);
            AudioController.Instance.Play_ButtonClick();

            if (GameController.Instance.activeProfileIsUser)
                Character.Instance.EnqueueMessage(userNameInputDialogue);
            else
                Character.Instance.EnqueueMessage(subjectNameInputDialogue);
        }

        private void ToggleMainMenu(bool enable)
        {
            mainManuGO.SetActive(enable);
        }

        /// <summary>
        /// Rescans first so the buttons reflect disk; each kind's button shows when it has an
        /// active profile or any loaded one.
        /// </summary>
        public void InitializeHistoryPage()
        {
            SavedDataManager.Instance.UpdateDirectoriesAndDocuments();

            if (SavedDataManager.Instance.activeUserProfile.name != string.Empty ||
                SavedDataManager.Instance.userProfiles.Count > 0)
            {
                historyUserButton.gameObject.SetActive(true);
            }
            else
            {
                historyUserButton.gameObject.SetActive(false);
            }

            if (SavedDataManager.Instance.activeSubjectProfile.name != string.Empty ||
                SavedDataManager.Instance.subjectProfiles.Count > 0)
            {
                historySubjectButton.gameObject.SetActive(true);
            }
            else
            {
                historySubjectButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Enabling is ignored for subject profiles, so skip appears only for users; disabling
        /// always applies.
        /// </summary>
        public void ToggleSkipButton(bool enabled)
        {
            if(enabled && !SavedDataManager.Instance.currentProfile.isUser)
            {
                return;
            }

            skipButton.gameObject.SetActive(enabled);
        }

        public void EnableMainMenu()
        {
            Character.Instance.ToggleSpeechBubble(false);
            GameController.Instance.PlayAdvertisement();
            mainManuGO.SetActive(true);
        }

        /// <summary>
        /// Every pooled button is hidden before the answer is processed, so the old set does not
        /// stay visible.
        /// </summary>
        public void AnswerSelected(int answerID)
        {
            foreach(Answer ans in answersPool)
            {
                ans.ToggleActive(false,"");
            }
            GameController.Instance.ProcessAnswerReceived(answerID);
            isWaitingForUserInput = false;
        }

        /// <summary>
        /// Takes the ids of the first numOfAnswers answers, shuffles them, and fills one button per
        /// id. It then resizes the grid to that count.
        /// </summary>
        public void SetAnswersText(int numOfAnswers)
        {
            List<int> randomKeys = new List<int>();

            for (int i = 0; i < numOfAnswers; i++)
            {
                randomKeys.Add(GameController.Instance.ActiveQuestion().answers[i].id);
            }

            for(int i = 0; i < randomKeys.Count; i++)
            {
                int temp = randomKeys[i];
                // Integer Random.Range excludes the maximum, so the swap partner comes from i to
                // Count-1, a Fisher–Yates shuffle; ids 0,1,2 might become 2,0,1.
                int randomIndex = UnityEngine.Random.Range(i, randomKeys.Count);
                randomKeys[i] = randomKeys[randomIndex];
                randomKeys[randomIndex] = temp;
            }

            for (int i = 0; i < numOfAnswers; i++)
            {
                // The shuffled id is used as an index into answers, so each answer's id must equal
                // its position in that list.
                int activeAnswerIndex = randomKeys[i];

                string answerMessage = GameController.Instance.ActiveQuestion().answers[activeAnswerIndex].answer.message;

                if (i < answersPool.Count)
                {
                    answersPool[i].id = GameController.Instance.ActiveQuestion().answers[activeAnswerIndex].id;
                    answersPool[i].ToggleActive(true, answerMessage);
                }
                else if(i >= answersPool.Count)
                {
                    // New buttons are parented to the grid so ResizeGridElements lays them out
                    // with the rest.
                    Answer a = Instantiate(answerPrefab, dynamicGridLayoutGroup.transform);
                    a.id = GameController.Instance.ActiveQuestion().answers[activeAnswerIndex].id;
                    a.ToggleActive(true, answerMessage);
                    answersPool.Add(a);
                }
            }

            dynamicGridLayoutGroup.ResizeGridElements(numOfAnswers);
        }

        /// <summary>
        /// Message and state are stored even when hiding; showing the page also hides the name
        /// input.
        /// </summary>
        public void ToggleConfirmation(bool enabled, string message = "", ConfirmationState confirmationState = ConfirmationState.Null)
        {
            confirmationMessageText.text = message;
            this.confirmationState = confirmationState;

            if (enabled)
                ToggleNameInput(false);

            confirmationPage.SetActive(enabled);
        }

        public void Confirmed(bool yes)
        {
            if(yes)
            {
                switch (confirmationState)
                {
                    // CreateProfile saves the new user and moves on to questionnaire setup.
                    case ConfirmationState.UserNameInput:
                        SavedDataManager.Instance.CreateProfile(nameInputValue, true);
                        break;
                    case ConfirmationState.NewUserOrRetriveOldUser:
                        GameController.Instance.RunState(GameController.States.InputUserNameDialogue);
                        break;
                    case ConfirmationState.SubjectNameInput:
                        // Set before CreateProfile because Save writes through currentProfile,
                        // which follows this flag.
                        GameController.Instance.activeProfileIsUser = false;
                        SavedDataManager.Instance.CreateProfile(nameInputValue, false);
                        break;
                    case ConfirmationState.ContinueWithCurrentSavedProfile:
                        GameController.Instance.RunState(GameController.States.QuestionnaireSetup);
                        break;
                    case ConfirmationState.DeleteProfile:
                        SavedDataManager.Instance.DeleteProfile();
                        Character.Instance.ToggleSpeechBubble(false);
                        UI.Instance.ToggleConfirmation(false, "", ConfirmationState.Null);
                        // Rebuilds the profile list for the current kind so the deleted profile
                        // disappears.
                        questionnaireProfilePage.Initialize(GameController.Instance.activeProfileIsUser);
                        GameController.Instance.ToggleQuestionnaireProfileSelection(true);
                        break;
                }
            }
            else
            {
                switch (confirmationState)
                {
                    case ConfirmationState.UserNameInput:
                    case ConfirmationState.SubjectNameInput:
                        // Declining the shown name reopens an empty input for another try.
                        ToggleNameInput(true);
                        break;
                    case ConfirmationState.DeleteProfile:
                        Character.Instance.ToggleSpeechBubble(false);
                        UI.Instance.ToggleConfirmation(false, "", ConfirmationState.Null);
                        AudioController.Instance.Play_ButtonClick();
                        questionnaireProfilePage.Initialize(GameController.Instance.activeProfileIsUser);
                        GameController.Instance.ToggleQuestionnaireProfileSelection(true);
                        break;
                    case ConfirmationState.ContinueWithCurrentSavedProfile:
                        // Declining the saved profile leads to the name dialogue for a new one.
                        if(GameController.Instance.activeProfileIsUser)
                            GameController.Instance.RunState(GameController.States.InputUserNameDialogue);
                        else
                            GameController.Instance.RunState(GameController.States.InputSubjectNameDialogue);
                        break;
                    case ConfirmationState.NewUserOrRetriveOldUser:
                        print("TODO: display list of old user profiles");
                        break;
                }
            }

            // Passes the current state back in, so after a declined name the reopened input still
            // knows which kind it asks for; the DeleteProfile branches set it to Null first.
            ToggleConfirmation(false, "", confirmationState);
        }

        /// <summary>
        /// Names under two characters, such as "A", bring up the shortName dialogue and leave the
        /// input open; "Al" is accepted. The question asked then depends on confirmationState.
        /// </summary>
        public void NameEntered()
        {
            if (nameInputField.text.Length < 2)
            {
                Character.Instance.EnqueueMessage(shortName);
                return;
            }

            Character.Instance.ToggleSpeechBubble(false);
            nameInputValue = nameInputField.text;

            if (confirmationState == ConfirmationState.UserNameInput)
            {
                ToggleConfirmation(true, "Is your name <b>" + nameInputValue + "</b>?", ConfirmationState.UserNameInput);
            }
            else if(confirmationState == ConfirmationState.SubjectNameInput)
            {
                ToggleConfirmation(true, "Is your partners name <b>" + nameInputValue + "</b>?", ConfirmationState.SubjectNameInput);
            }
        }

        /// <summary>
        /// Must run before NameEntered, since it sets the state that NameEntered and Confirmed
        /// branch on.
        /// </summary>
        public void EnableNameInputField()
        {
            if (GameController.Instance.activeProfileIsUser)
            {
                nameInputPlaceholderMessageText.text = "Your name...";
                confirmationState = ConfirmationState.UserNameInput;
            }
            else
            {
                nameInputPlaceholderMessageText.text = "Your partner's name...";
                confirmationState = ConfirmationState.SubjectNameInput;
            }

            ToggleNameInput(true);
        }

        /// <summary>
        /// Showing clears old text and fades in the parts; hiding deactivates the field only after
        /// the 0.5 s image fade ends.
        /// </summary>
        void ToggleNameInput(bool enabled)
        {
            if (enabled)
            {
                isWaitingForUserInput = true;
                nameInputValue = string.Empty;
                nameInputField.text = string.Empty;

                nameInputField.gameObject.SetActive(true);
                nameInputImage.DOFade(0.8f, 0.5f);
                nameInputPlaceholderMessageText.DOFade(0.6f, 0.5f);
                nameInputValueText.DOFade(0.9f, 0.5f);
            }
            else
            {
                nameInputValueText.DOFade(0f, 0.4f);
                nameInputImage.DOFade(0f, 0.5f).OnComplete(() => {
                    nameInputField.gameObject.SetActive(false);
                });
            }
        }

        public void UpdateProgressBarImage()
        {
            // Question index 2 in a category of 8 gives (2+1)/8 = 0.375 fill.
            float currentProgress = (float)(SavedDataManager.Instance.currentProfile.activeQuestion + 1) / GameController.Instance.ActiveCategory().questions.Count;
            progressBarFillImage.fillAmount = currentProgress;
            progressBarFillImage.color = CategoryFeedbackColor(); 
        }

        public void UpdateProgressBarLabel()
        {
            StringBuilder sb = new StringBuilder();
            // With 8 questions at index 2 this gives "3-8 ", and with four categories at index 1
            // it gives "3-8 : 2-4".
            sb.Append(string.Format("{0}-{1} ", SavedDataManager.Instance.currentProfile.activeQuestion + 1, GameController.Instance.ActiveCategory().questions.Count));

            if (GameController.Instance.activeQuestionnaire.categories.Count > 1)
                sb.Append(string.Format(": {0}-{1}", SavedDataManager.Instance.currentProfile.activeCategory + 1, GameController.Instance.activeQuestionnaire.categories.Count));

            progressBarLabelText.text = sb.ToString();
        }

        /// <summary>
        /// At or above 0.75 is green, above 0.5 is cyan, and above 0.25 up to 0.5 is yellow.
        /// Anything lower is yellow for users and red for subjects: exactly 0.5 gives yellow, while
        /// 0.2 on a subject gives red.
        /// </summary>
        private Color CategoryFeedbackColor()
        {
            float scorePercentage = GameController.Instance.categoryScorePercentage();
            Color c = Color.green;

            if(scorePercentage >= 0.75f)
            {
                c = Color.green;
            }
            else if(scorePercentage > 0.5f && scorePercentage < 0.75f)
            {
                c = Color.cyan;
            }
            else if(scorePercentage > 0.25f && scorePercentage <= 0.5f)
            {
                c = Color.yellow;
            }
            else if(GameController.Instance.activeProfileIsUser)
            {
                c = Color.yellow;
            }
            else
            {
                c = Color.red;
            }

            return c;
        }

        /// <summary>
        /// Returns early when already in the requested state; hiding also resets fill and label for
        /// the next use.
        /// </summary>
        public void ToggleProgressBar(bool enable)
        {
            if (progressBar.activeInHierarchy == enable)
                return;

            progressBar.SetActive(enable);
            if (!enable)
            {
                progressBarFillImage.fillAmount = 0;
                progressBarLabelText.text = "";
            }
        }

        public void QuitApp()
        {
            // Ends the player build; the editor ignores this call.
            Application.Quit();
        }
    }
}
