/*
 * Runs a questionnaire app as a singleton state machine that takes an adult "user" profile and
 * then a child "subject" profile through category intros, questions, answer feedback, score-based
 * feedback, a review graph and an outro. Start parses both questionnaires and the shared
 * dialogues. A caller stores a pending state (RunState, SetNextState, or a Run_ method writing
 * nextState), and GoToNextState moves it into currentState and calls the matching Run_ method, but
 * only once Character has no queued messages. UserInput turns taps into typing skips, dialogue
 * steps or state advances. Progress and per-category scores live in
 * SavedDataManager.Instance.currentProfile and are saved after each answer.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.Advertisements;
using TMPro;
using UnityEngine.UI;

namespace NORSAREL
{
    public class GameController : MonoBehaviour
    {
        #region Variables

        /// <summary>
        /// Set by the first GameController to run Awake; any later copy destroys its own
        /// GameObject, so Instance keeps pointing at the first one.
        /// </summary>
        private static GameController instance;

        /// <summary>
        /// Initialized when CategoryPerformanceGraph runs and hidden again when
        /// CombinedCategoriesFeedbackDialogue runs.
        /// </summary>
        [SerializeField]
        private ReviewGraphPage reviewGraphPage;

        public static GameController Instance { get { return instance; } }

        /// <summary>
        /// True while the adult's profile is being answered. Run_InitializeSubject sets it false
        /// for the child, and Run_InitializeUser sets it back to true.
        /// </summary>
        public bool activeProfileIsUser = true;
        /// <summary>
        /// Filled in Start by Parser. RemoveQuestion deletes excluded questions from these lists in
        /// place, so later index lookups see the shortened lists.
        /// </summary>
        public Questionnaire userQuestionnaire,
                             subjectQuestionnaire;

        /// <summary>
        /// Parsed from Root/PredatorWarning with AnswerFeedbackDialogue as its state argument. It
        /// is enqueued by ProcessAnswerReceived when a subject gives answer 1 to an age question
        /// and the active user profile's age is 0.
        /// </summary>
        [SerializeField]
        private List<Dialogue> predatorWarningDialogue = new List<Dialogue>() { };
        
        /// <summary>
        /// Replaced by InitializeGeneralXML; Run_CombinedCategoriesFeedback takes the first entry
        /// of the chosen type through FindFeedback.
        /// </summary>
        public List<Feedback> combinedFeedback = new List<Feedback>() { };
        /// <summary>
        /// Parsed from Root/Outro with MainMenu as its state argument and enqueued by the
        /// QuestionnaireOutroDialogue state.
        /// </summary>
        public List<Dialogue> quesionnaireOutroDialogue = new List<Dialogue>() { };

        #region State Controls

        /// <summary>
        /// Set true by states that show dialogue to tap through and false by states that wait for a
        /// name, an answer or the graph; this class only writes it.
        /// </summary>
        public bool canShowInputPrompt;

        /// <summary>
        /// Flow between states comes from explicit writes to nextState, not from the order of these
        /// values. Null (0) means no transition is pending.
        /// </summary>
        [Serializable]
        public enum States
        {
            Null = 0,
            MainMenu,
            InputUserNameDialogue,
            DisplayNameInputField,
            InputSubjectNameDialogue,
            InitializeUser,
            InitializeSubject,
            QuestionnaireSetup,
            CategoryIntroductionDialogue,
            AskQuestion,
            DisplayingAnswers,
            CategoryFeedbackDialogue,
            CombinedCategoriesFeedbackDialogue,
            GoToNextCategory,
            AnswerFeedbackDialogue,
            CurrentProfileFeedbackDialogue,
            CurrentProfileCompleted,
            CategoryPerformanceGraph,
            QuestionnaireOutroDialogue
        }
        /// <summary>
        /// Serialized so both can be watched in the Inspector. nextState goes back to Null as soon
        /// as GoToNextState consumes it.
        /// </summary>
        [SerializeField]
        private States currentState, nextState;
        public States CurrentState { get { return currentState; } }
        public States NextState { get { return nextState; } }
        /// <summary>
        /// Rejects a value equal to currentState with a warning. RunState and Run_DisplayAnswers
        /// write nextState directly, so they skip this check and can re-enter the current state.
        /// </summary>
        public States SetNextState { set {
                if (value == currentState)
                {
                    Logger.Log(Logger.TYPE.WARNING, string.Format("Cannot set nextState to {0} as that is the current state.", value)); 
                    return;
                }
                nextState = value;
            } }
        public bool HasNextState()
        {
            if (nextState == States.Null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion
        /// <summary>
        /// Index into ActiveQuestion().answers. ProcessAnswerReceived sets it before it runs
        /// AnswerFeedbackDialogue, and Run_AnswerFeedbackDialogue reads it to pick the feedback.
        /// </summary>
        [SerializeField]
        private int currentAnswerID = 0;

        #region Questionnaire Controls
        
        /// <returns>The Questionnaire for the active user profile.</returns>
        public Questionnaire activeQuestionnaire
        {
            // Returns userQuestionnaire only when it exists and activeProfileIsUser is true.
            // Otherwise it falls back to subjectQuestionnaire, even during the adult profile if
            // userQuestionnaire is null. It logs and returns null only when that fallback is null
            // too.
            get
            {
                if (userQuestionnaire != null && activeProfileIsUser)
                {
                    return userQuestionnaire;
                }
                else if (subjectQuestionnaire != null)
                {
                    return subjectQuestionnaire;
                }
                else
                {
                    Logger.Log(Logger.TYPE.ERROR, "\"userQuestionnaire\" or \"subjectQuestionnaire\" is NULL.");
                    return null;
                }
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Keeps a single GameController. A duplicate destroys its GameObject but still finishes
        /// this Awake, and Start is not called on a destroyed object.
        /// </summary>
        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = this;
            }
        }
        /// <summary>
        /// Both questionnaires must exist before any state reads activeQuestionnaire, so they are
        /// parsed here ahead of the general dialogues.
        /// </summary>
        private void Start()
        {
            userQuestionnaire = Parser.InitializeQuestionnaire(isUser: true);
            subjectQuestionnaire = Parser.InitializeQuestionnaire(isUser: false);
            Initialize();
        }
        private void Update()
        {
            // Application.Quit has no effect in the Unity editor.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        
        }


        public void Initialize()
        {
            InitializeGeneralXML();
        }

        #region State Controller Methods

        /// <summary>
        /// Runs the provided state and then calls the GoToNextState() method.
        /// </summary>
        /// <param name="state">State to Run</param>
        public void RunState(States state)
        {
            // Writes the field directly instead of using SetNextState. If Character still has
            // queued messages, GoToNextState returns at once and the state stays pending until a
            // later call.
            nextState = state;
            GoToNextState(nameof(RunState));
        }
        /// <summary>
        /// invokerMethodsName is only used in the log line.
        /// </summary>
        public void GoToNextState(string invokerMethodsName)
        {
            // Silence callers who try to call this too early
            if (!HasNextState() || Character.Instance.HasMessagesQueued()) { return; }

            // Transition current state
            currentState = nextState;
            // Cleared before the switch because several Run_ methods store a new pending state
            // (Run_DisplayAnswers) or call RunState recursively (Run_ProfileCompleted). Clearing
            // after the switch would erase those.
            nextState = States.Null;

            Logger.Log(Logger.TYPE.MESSAGE, string.Format("{0}() method set the current state to {1}.", invokerMethodsName, currentState));
            switch (currentState)
            {
                default: // Silence compiler warning (case States.Null)
                    break;
                case States.MainMenu: // Init & Change to main menu
                    UI.Instance.EnableMainMenu();
                    break;
                case States.InputUserNameDialogue: // Character: asks for user's name
                    Run_UserNameInputDialogue();
                    break;
                case States.InputSubjectNameDialogue: // Character: asks for subject's name
                    Run_SubjectNameInputDialogue();
                    break;
                case States.DisplayNameInputField: // Input field appears
                    UI.Instance.EnableNameInputField();
                    break;
                case States.InitializeUser: // Select or load user profile
                    Run_InitializeUser();
                    break;
                case States.InitializeSubject: // Select or load subject profile
                    Run_InitializeSubject();
                    break;
                case States.QuestionnaireSetup: // Sets up the questionnaire and calls the next dialogue, questionnaire, or outro screens
                    Run_QuestionnaireSetup();
                    break;
                case States.CategoryIntroductionDialogue: // Initial prompt or subsequent category dialogue
                    Run_CategoryIntroDialogue();
                    break;
                case States.AskQuestion: // Char asks question and question / answer cards appear
                    Run_AskQuestion();
                    break;
                case States.DisplayingAnswers: // User waiting for answer choice
                    Run_DisplayAnswers();
                    break;
                case States.AnswerFeedbackDialogue: // Feedback for selection
                    Run_AnswerFeedbackDialogue();
                    break;
                case States.CategoryFeedbackDialogue:
                    Run_CategoryFeedbackDialogue();
                    break;
                case States.CombinedCategoriesFeedbackDialogue:
                    Run_CombinedCategoriesFeedback();
                    break;
                case States.CurrentProfileCompleted:
                    Run_ProfileCompleted();
                    break;
                case States.CurrentProfileFeedbackDialogue:
                    Run_CurrentProfileFeedbackDialogue();
                    break;
                case States.CategoryPerformanceGraph:
                    Run_CategoryPerformanceGraph();
                    break;
                case States.GoToNextCategory:
                    Run_ProceedToNextCategory();
                    break;
                case States.QuestionnaireOutroDialogue:
                    Run_QuestionnaireOutroDialogue();
                    break;
            }
        }
        /// <summary>
        /// The name dialogue was parsed with DisplayNameInputField as its state, which leads to the
        /// name field once the messages are done. The tap prompt stays hidden while the character
        /// asks.
        /// </summary>
        private void Run_UserNameInputDialogue()
        {
            UI.Instance.ToggleTapToContinue(false);
            canShowInputPrompt = false;
            Character.Instance.EnqueueMessage(UI.Instance.userNameInputDialogue);
        }
        /// <summary>
        /// Same as the user prompt, but also hides the skip button.
        /// </summary>
        private void Run_SubjectNameInputDialogue()
        {
            UI.Instance.ToggleTapToContinue(false);
            canShowInputPrompt = false;
            UI.Instance.ToggleSkipButton(false);
            Character.Instance.EnqueueMessage(UI.Instance.subjectNameInputDialogue);
        }
        /// <summary>
        /// Picks where to resume from saved progress. A started and completed adult profile
        /// switches to the child; a started unfinished profile resumes at its saved question; a
        /// started and completed child goes to profile feedback; an unstarted profile hears the
        /// questionnaire intro with skip enabled. These calls run the target methods directly, so
        /// currentState stays QuestionnaireSetup.
        /// </summary>
        private void Run_QuestionnaireSetup()
        {
            UI.Instance.isWaitingForUserInput = false;
            if (SavedDataManager.Instance.currentProfile.questionnaireStarted)
            {
                if (activeProfileIsUser && SavedDataManager.Instance.currentProfile.questionnaireCompleted)
                {
                    activeProfileIsUser = false;
                    UI.Instance.ToggleSkipButton(false);
                    UI.Instance.ToggleTapToContinue(false);
                    Run_InitializeSubject();
                }
                else if (!SavedDataManager.Instance.currentProfile.questionnaireCompleted)
                {
                    Run_AskQuestion();
                }
                else
                { 
                    // This is where we go when started a profile, but it is saved as COMPLETED / didn't go through IF statements above that
                    UI.Instance.ToggleDialogueControlContainer(true); 
                    Run_CurrentProfileFeedbackDialogue();
                }
            }
            else
            {
                UI.Instance.ToggleSkipButton(true);
                // activeQuestionnaire resolves through activeProfileIsUser, so the intro matches
                // whichever profile is active.
                Character.Instance.EnqueueMessage(activeQuestionnaire.introductionDialogue);
                canShowInputPrompt = true;
                UI.Instance.ToggleDialogueControlContainer(true);
            }
        }
        /// <summary>
        /// Needs both a non-empty profile name and a category at the saved index. Otherwise it
        /// re-enters the flow at the subject name prompt through RunState.
        /// </summary>
        private void Run_CategoryIntroDialogue()
        {
            canShowInputPrompt = true;
            Character.Instance.StylizeFeedback(Feedback.Type.Null);
            UI.Instance.ToggleDialogueControlContainer(true);
            // Only the adult profile may skip a category intro.
            if (SavedDataManager.Instance.currentProfile.isUser) { UI.Instance.ToggleSkipButton(true); }

            if (SavedDataManager.Instance.currentProfile.name != string.Empty && ActiveCategory() != null)
            {
                Character.Instance.EnqueueMessage(ActiveCategory().introductionDialogue);
            }
            else
            {
                RunState(GameController.States.InputSubjectNameDialogue);
            }
        }
        /// <summary>
        /// Hides the dialogue controls, tap prompt and skip button so the question and answer cards
        /// are the only input. The progress bar label is refreshed before the bar is shown.
        /// </summary>
        private void Run_AskQuestion()
        {
            canShowInputPrompt = false;
            UI.Instance.ToggleDialogueControlContainer(false);
            UI.Instance.ToggleTapToContinue(false);
            UI.Instance.ToggleSkipButton(false);
            UI.Instance.UpdateProgressBarLabel();
            UI.Instance.ToggleProgressBar(true);
            // reset color
            Character.Instance.ResetSpeechBubbleColor();
            Character.Instance.EnqueueMessage(ActiveQuestion().questionDialogue);
        }
        /// <summary>
        /// Stores AnswerFeedbackDialogue as the pending state and sets isWaitingForUserInput, so
        /// taps in UserInput cannot advance until an answer arrives through ProcessAnswerReceived.
        /// </summary>
        private void Run_DisplayAnswers()
        {
            nextState = GameController.States.AnswerFeedbackDialogue;
            canShowInputPrompt = false;
            UI.Instance.ToggleTapToContinue(false);
            UI.Instance.isWaitingForUserInput = true;
            UI.Instance.SetAnswersText(ActiveQuestion().answers.Count);
        }
        /// <summary>
        /// Shows the feedback for the answer at currentAnswerID and starts talking at once. The
        /// question index moves forward only while it is below the last index. For example, with 5
        /// questions, index 3 becomes 4, but index 4 stays at 4. That keeps the last question
        /// active, which the completion check in ProcessAnswerReceived relies on.
        /// </summary>
        private void Run_AnswerFeedbackDialogue()
        {
            canShowInputPrompt = true;
            UI.Instance.ToggleDialogueControlContainer(true);
            Character.Instance.StylizeFeedback(ActiveQuestion().answers[currentAnswerID].feedback.type);
            Character.Instance.EnqueueMessage(ActiveQuestion().answers[currentAnswerID].feedback.dialogues);
            Character.Instance.ContinueTalking();
            if (SavedDataManager.Instance.currentProfile.activeQuestion < ActiveCategory().questions.Count - 1) // and save the progress
            {
                SavedDataManager.Instance.currentProfile.activeQuestion++;
            }
            // Persists the advanced question index, so a resumed profile continues at the next
            // question.
            SavedDataManager.Instance.Save(); // record progress to live profile
        }
        /// <summary>
        /// Moves to the next category with its first question and an empty progress bar.
        /// Run_CategoryIntroDialogue is called directly, so currentState remains GoToNextCategory.
        /// </summary>
        private void Run_ProceedToNextCategory()
        {
            SavedDataManager.Instance.currentProfile.activeCategory++;
            SavedDataManager.Instance.currentProfile.activeQuestion = 0;
            UI.Instance.progressBarFillImage.fillAmount = 0f;
            Run_CategoryIntroDialogue();
        }
        /// <summary>
        /// categoryScorePercentage is inverted (1 - score/max), so more points give a lower value.
        /// At 0.5 or below, an adult gets Neutral and a child gets Negative; above 0.5 and below
        /// 0.75 gives Neutral; 0.75 and up gives Positive. Example: 8/10 points gives 0.2, so
        /// Negative for a child; 2/10 gives 0.8, so Positive.
        /// </summary>
        private void Run_CategoryFeedbackDialogue()
        {
            float percentage = categoryScorePercentage();
            if (percentage <= .50f)
            {
                if (SavedDataManager.Instance.currentProfile.isUser)
                {
                    Character.Instance.StylizeFeedback(Feedback.Type.Neutral);
                    Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Neutral, Instance.ActiveCategory().categoryFeedback.ToArray()).dialogues);
                }
                else
                {
                    Character.Instance.StylizeFeedback(Feedback.Type.Negative);
                    Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Negative, Instance.ActiveCategory().categoryFeedback.ToArray()).dialogues);
                }
            }
            else if (percentage < .75f && percentage > .50f)
            {
                Character.Instance.StylizeFeedback(Feedback.Type.Neutral);
                Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Neutral, Instance.ActiveCategory().categoryFeedback.ToArray()).dialogues);
            }
            else
            {
                Character.Instance.StylizeFeedback(Feedback.Type.Positive);
                Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Positive, Instance.ActiveCategory().categoryFeedback.ToArray()).dialogues);
            }
        }
        /// <summary>
        /// Adds score and max over every category of the active questionnaire and uses the raw
        /// ratio, not inverted. At 0.5 or above, an adult gets Neutral and a child gets Negative;
        /// between 0.3 and 0.5 gives Neutral; 0.3 or below gives Positive. Example: 6 of 10 total
        /// gives 0.6, so Negative for a child.
        /// </summary>
        private void Run_CurrentProfileFeedbackDialogue()
        {
            UI.Instance.ToggleProgressBar(false);
            float categoryScore = 0f;
            float categoryMaxScore = 0f;
            for (int i = 0; i < activeQuestionnaire.categories.Count; i++)
            {
                categoryScore += SavedDataManager.Instance.currentProfile.categoryScore[i];
                categoryMaxScore += SavedDataManager.Instance.currentProfile.categoryMaxScore[i];
            }
            float percentage = categoryScore / categoryMaxScore;

            if (percentage >= .50f)
            {
                if (SavedDataManager.Instance.currentProfile.isUser)
                {
                    Character.Instance.StylizeFeedback(Feedback.Type.Neutral);
                    Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Neutral, activeQuestionnaire.feedback.ToArray()).dialogues);
                }
                else
                {
                    Character.Instance.StylizeFeedback(Feedback.Type.Negative);
                    Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Negative, activeQuestionnaire.feedback.ToArray()).dialogues);
                }
            }
            else if (percentage > .3f && percentage < .5f)
            {
                Character.Instance.StylizeFeedback(Feedback.Type.Neutral);
                Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Neutral, activeQuestionnaire.feedback.ToArray()).dialogues);
            }
            else
            {
                Character.Instance.StylizeFeedback(Feedback.Type.Positive);
                Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Positive, activeQuestionnaire.feedback.ToArray()).dialogues);
            }
        }
        /// <summary>
        /// Finishing the adult profile moves straight on to choosing or naming the child. Finishing
        /// the child profile runs the review graph state.
        /// </summary>
        private void Run_ProfileCompleted()
        {
            if (activeProfileIsUser)
            {
                canShowInputPrompt = false;
                activeProfileIsUser = false;
                Run_InitializeSubject();
            }
            else
            {
                RunState(GameController.States.CategoryPerformanceGraph);
            }
        }
        /// <summary>
        /// Hides the dialogue controls and tap prompt so the graph page handles input.
        /// reviewGraphPage.Initialize builds the page each time this state runs.
        /// </summary>
        private void Run_CategoryPerformanceGraph()
        {
            UI.Instance.reviewGraph.SetActive(true);
            UI.Instance.ToggleDialogueControlContainer(false);
            canShowInputPrompt = false;
            UI.Instance.ToggleTapToContinue(false);
            reviewGraphPage.Initialize();
        }
        private void Run_QuestionnaireOutroDialogue()
        {
            Character.Instance.ResetSpeechBubbleColor();
            Character.Instance.EnqueueMessage(quesionnaireOutroDialogue);
        }
        /// <summary>
        /// Closes the review graph and gives combined feedback over all categories of the saved
        /// profile, using the raw ratio. For a child, the last category alone can force the
        /// Negative branch: 1 - score/max &lt;= 0.5 means score/max &gt;= 0.5. Example: an overall
        /// 2/10 (0.2) would give Positive, but a last category of 6/10 gives 1 - 0.6 = 0.4, so the
        /// child is flagged and gets Negative.
        /// </summary>
        private void Run_CombinedCategoriesFeedback()
        {
            UI.Instance.ToggleDialogueControlContainer(true);
            UI.Instance.reviewGraph.SetActive(false);
            reviewGraphPage.gameObject.SetActive(false);
            float categoryScore = 0f;
            float categoryMaxScore = 0f;
            for (int i = 0; i < SavedDataManager.Instance.currentProfile.categoryScore.Length; i++)
            {
                categoryScore += SavedDataManager.Instance.currentProfile.categoryScore[i];
                categoryMaxScore += SavedDataManager.Instance.currentProfile.categoryMaxScore[i];
            }
            float percentage = categoryScore / categoryMaxScore;
            Logger.Log(Logger.TYPE.MESSAGE, string.Format("Profile Feedback Score: {0}%", percentage * 100));
            // identify subjects of some risk
            bool highRiskSubject = false;
            if (!SavedDataManager.Instance.currentProfile.isUser)
            {
                // Index Length - 1 is the last category in the saved score arrays.
                int score = SavedDataManager.Instance.currentProfile.categoryScore[SavedDataManager.Instance.currentProfile.categoryScore.Length - 1];
                int maxScore = SavedDataManager.Instance.currentProfile.categoryMaxScore[SavedDataManager.Instance.currentProfile.categoryMaxScore.Length - 1];
                float consideration = (float)score / maxScore;

                if (1f - consideration <= .50f)
                {
                    highRiskSubject = true;
                }
            }
            if (percentage >= .50 || highRiskSubject)
            {
                if (SavedDataManager.Instance.currentProfile.isUser)
                {
                    Character.Instance.StylizeFeedback(Feedback.Type.Neutral);
                    Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Neutral, combinedFeedback.ToArray()).dialogues);
                }
                else
                {
                    Character.Instance.StylizeFeedback(Feedback.Type.Negative);
                    Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Negative, combinedFeedback.ToArray()).dialogues);
                }
            }
            else if (percentage > .3f && percentage < 0.5)
            {
                Character.Instance.StylizeFeedback(Feedback.Type.Neutral);
                Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Neutral, combinedFeedback.ToArray()).dialogues);
            }
            else
            {
                Character.Instance.StylizeFeedback(Feedback.Type.Positive);
                Character.Instance.EnqueueMessage(FindFeedback(Feedback.Type.Positive, combinedFeedback.ToArray()).dialogues);
            }
        }

        #endregion

        #region User/Subject Profiles

        /// <summary>
        /// Dialogue controls and the tap prompt are hidden whether the page is being shown or
        /// hidden.
        /// </summary>
        public void ToggleQuestionnaireProfileSelection(bool enable)
        {
            UI.Instance.ToggleDialogueControlContainer(false);
            UI.Instance.ToggleTapToContinue(false);
            UI.Instance.questionnaireProfilePage.gameObject.SetActive(enable);
        }
        /// <summary>
        /// Runs before questionnaire start
        /// </summary>
        private void Run_InitializeUser()
        {
            // A profile without a name is asked for one. A named profile with saved user profiles
            // gets the selection page; with none saved, it gets a confirmation naming the profile
            // and its last save time.
            activeProfileIsUser = true;
            if (SavedDataManager.Instance.currentProfile.name == string.Empty)
            {
                Character.Instance.EnqueueMessage(UI.Instance.userNameInputDialogue);
            }
            else
            {
                if (SavedDataManager.Instance.userProfiles.Count > 0)
                {
                    UI.Instance.questionnaireProfilePage.Initialize(true);
                    ToggleQuestionnaireProfileSelection(true);
                }
                else
                {                    
                    string confirmMessage = string.Format("Hello {0}.\nWould you like to continue with your profile last saved on {1}?", SavedDataManager.Instance.currentProfile.name, SavedDataManager.Instance.currentProfile.lastSaveTime);
                    UI.Instance.ToggleConfirmation(true, confirmMessage, UI.ConfirmationState.ContinueWithCurrentSavedProfile);
                }
            }
        }
        /// <summary>
        /// Runs before questionnaire start
        /// </summary>
        public void Run_InitializeSubject()
        {
            // Hides the progress bar and switches to the child profile. With saved subject
            // profiles, the selection page replaces the speech bubble; with none saved, the
            // character asks for the child's name.
            UI.Instance.ToggleProgressBar(false);
            activeProfileIsUser = false;
            if (SavedDataManager.Instance.subjectProfiles.Count > 0)
            {
                UI.Instance.questionnaireProfilePage.Initialize(isUser: false);
                ToggleQuestionnaireProfileSelection(true);
                Character.Instance.ToggleSpeechBubble(false);
            }
            else
            {
                Character.Instance.EnqueueMessage(UI.Instance.subjectNameInputDialogue);
            }
        }

        #endregion
        #region Questionnaire & Question Methods

        /// <summary>
        /// Removes the question from the questionnaire list of questions
        /// </summary>
        /// <param name="isUser">If the question is for the User</param>
        /// <param name="id">Question to exclude</param>
        private void RemoveQuestion(bool isUser, string id)
        {
            // Picks the questionnaire from the flag, then scans every category for questions with
            // this id and removes them from the in-memory list.
            Questionnaire questionnaire;
            if (isUser)
            {
                questionnaire = userQuestionnaire;
            }
            else
            {
                questionnaire = subjectQuestionnaire;
            }
            for (int i = 0; i < questionnaire.categories.Count; i++)
            {
                for (int j = 0; j < questionnaire.categories[i].questions.Count; j++)
                {
                    if (questionnaire.categories[i].questions[j].id == id)
                    {
                        Logger.Log(Logger.TYPE.MESSAGE, "Removing question \"" + questionnaire.categories[i].questions[j].questionDialogue.message + "\"");
                        questionnaire.categories[i].questions.RemoveAt(j);
                    }
                }
            }
        }

        /// <summary>
        /// Records one answer in a fixed order: exclusions, max score, points, save, answer
        /// history, completion check, age handling, and then the feedback state. currentAnswerID is
        /// stored first because Run_AnswerFeedbackDialogue reads it.
        /// </summary>
        public void ProcessAnswerReceived (int answerID)
        {
            currentAnswerID = answerID;
            for (int i = ActiveQuestion().answers[answerID].excludedQuestions.Length; i > 0; i--)
            {
                string excludedQuestion = ActiveQuestion().answers[answerID].excludedQuestions[i - 1];
                // An id starting with "U" is removed from the user questionnaire; any other first
                // character targets the subject questionnaire.
                RemoveQuestion(excludedQuestion.Substring(0, 1) == "U", excludedQuestion);
            }

            // The question's max score is added even on an auto-fail, so the category maximum
            // counts every answered question.
            SavedDataManager.Instance.currentProfile.categoryMaxScore[SavedDataManager.Instance.currentProfile.activeCategory] += ActiveQuestion().maxScore;

            int pointsAdded = ActiveQuestion().answers[answerID].points;

            // A failed category stays failed. Every later answer in it sets the score equal to the
            // running maximum. Example: with a running max of 12, the score becomes 12, so
            // categoryScorePercentage gives 0.
            if (ActiveQuestion().answers[answerID].isAutoFail || ActiveCategory().fail)
            {
                ActiveCategory().fail = true;
                SavedDataManager.Instance.currentProfile.categoryScore[SavedDataManager.Instance.currentProfile.activeCategory] = SavedDataManager.Instance.currentProfile.categoryMaxScore[SavedDataManager.Instance.currentProfile.activeCategory];
            }
            else
            {
                SavedDataManager.Instance.currentProfile.categoryScore[SavedDataManager.Instance.currentProfile.activeCategory] += pointsAdded;
            }

            UI.Instance.UpdateProgressBarImage();
            Logger.ConsoleMessage(string.Format("pts+{0}:{1}/{2}:C{3}", pointsAdded, SavedDataManager.Instance.currentProfile.categoryScore[SavedDataManager.Instance.currentProfile.activeCategory], SavedDataManager.Instance.currentProfile.categoryMaxScore[SavedDataManager.Instance.currentProfile.activeCategory], Instance.categoryScorePercentage().ToString("P2")));
            SavedDataManager.Instance.Save(); // record total score

            string answeredQuestion = ActiveQuestion().questionDialogue.message;
            string chosenAnswer = ActiveQuestion().answers[answerID].answer.message;
            List<string> feedbackThoughts = new List<string>() { };
            for (int i = 0; i < ActiveQuestion().answers[answerID].feedback.dialogues.Count; i++)
            {
                feedbackThoughts.Add(ActiveQuestion().answers[answerID].feedback.dialogues[i].message);
            }
            string[] feedbackDialogue = feedbackThoughts.ToArray();
            int feedbackType = (int)ActiveQuestion().answers[answerID].feedback.type;
            SavedDataManager.Instance.currentProfile.numberOfQuestionsAnswered++;
            // Fraction of the whole questionnaire answered. Example: 3 answered out of 12 gives
            // 0.25.
            float progress = (float)SavedDataManager.Instance.currentProfile.numberOfQuestionsAnswered / activeQuestionnaire.totalNumberOfQuestions;

            SavedDataManager.Instance.SaveAnswer(answeredQuestion, chosenAnswer, feedbackDialogue, feedbackType, progress);
            #region Finish Questionnaire
            //                                                      CORRECT for 0 Indexed Lists
            if (SavedDataManager.Instance.currentProfile.activeQuestion + 1 == ActiveCategory().questions.Count && SavedDataManager.Instance.currentProfile.activeCategory == activeQuestionnaire.categories.Count - 1)
            {
                // Reached when the question just answered is the last in the last category.
                // Example: with 4 categories and 5 questions in the last one, activeCategory 3 and
                // activeQuestion 4 match. This works because the question index has not yet been
                // advanced by Run_AnswerFeedbackDialogue.
                SavedDataManager.Instance.currentProfile.progress = 1f;
                SavedDataManager.Instance.currentProfile.questionnaireCompleted = true;
                SavedDataManager.Instance.Save();
            }
            #endregion
            // For an adult, the chosen answer index itself is stored as the age. For a child,
            // answer 1 with an adult age of 0 enqueues the warning and sets AskQuestion as
            // pending. The RunState call below then overwrites nextState with
            // AnswerFeedbackDialogue, and GoToNextState waits while messages are queued.
            if (ActiveQuestion().isAgeQuestion)
            {
                if (SavedDataManager.Instance.currentProfile.isUser)
                {
                    SavedDataManager.Instance.currentProfile.age = answerID;
                }
                else if (answerID == 1 && SavedDataManager.Instance.activeUserProfile.age == 0)
                {
                    SetNextState = GameController.States.AskQuestion;
                    Character.Instance.EnqueueMessage(predatorWarningDialogue);
                }
            }

            RunState(GameController.States.AnswerFeedbackDialogue);
        }

        public void PlayAdvertisement()
        {
            // Shows an ad through the Unity Ads Advertisement API.
            Advertisement.Show();
        }
        /// <summary>
        /// Returns 1 - score/max for the active category. Example: 3 of 12 gives 0.75. With both at
        /// 0, the division gives NaN. NaN fails every comparison in Run_CategoryFeedbackDialogue,
        /// so that method falls through to Positive.
        /// </summary>
        public float categoryScorePercentage()
        {
            float categoryScore = SavedDataManager.Instance.currentProfile.categoryScore[SavedDataManager.Instance.currentProfile.activeCategory];
            float categoryMaxScore = SavedDataManager.Instance.currentProfile.categoryMaxScore[SavedDataManager.Instance.currentProfile.activeCategory];
            float outPercentage = categoryScore / categoryMaxScore;
            return 1f - outPercentage;
        }

        /// <summary>
        /// Returns null only when no profile is loaded. Otherwise it indexes the active
        /// questionnaire by the saved category index.
        /// </summary>
        public Questionnaire.Category ActiveCategory()
        {
            if (SavedDataManager.Instance.currentProfile == null)
            {
                return null;
            }
            return activeQuestionnaire.categories[SavedDataManager.Instance.currentProfile.activeCategory];
        }

        /// <summary>
        /// Clamps an index past the end to the last question and logs a warning. Example: with 5
        /// questions and a saved index of 7, it returns questions[4].
        /// </summary>
        public Questionnaire.Category.Question ActiveQuestion()
        {
            if (SavedDataManager.Instance.currentProfile.activeQuestion > ActiveCategory().questions.Count - 1)
            {
                Logger.Log(Logger.TYPE.WARNING, string.Format("{0} active_question_index({1}) is > than this.active_category().questions.Count = {2}", ActiveCategory(), SavedDataManager.Instance.currentProfile.activeQuestion, ActiveCategory().questions.Count));
                return ActiveCategory().questions[ActiveCategory().questions.Count - 1];
            }
            else
            {
                return ActiveCategory().questions[SavedDataManager.Instance.currentProfile.activeQuestion];
            }

        }

        #endregion

        #region Setup / Dialogue Logic

        /// <summary>
        /// Returns the first feedback of the given type, or null if there is none.
        /// </summary>
        private Feedback FindFeedback(Feedback.Type type, Feedback[] feedbacks)
        {
            for (int i = 0; i < feedbacks.Length; i++)
            {
                if (feedbacks[i].type == type)
                {
                    return feedbacks[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the name input, warning, combined feedback and outro dialogues from the general xml file
        /// </summary>
        public void InitializeGeneralXML()
        {
            // Writes the name prompts by ref into UI.Instance fields, so the UI singleton must
            // exist before Start runs. Each block is parsed with the state it leads to: the name
            // prompts lead to DisplayNameInputField, the warning to AnswerFeedbackDialogue, the
            // combined feedback to QuestionnaireOutroDialogue and the outro to MainMenu.
            Parser.ParseSpeechBlocks(ref UI.Instance.userNameInputDialogue, Parser.GeneralXMLDocument.SelectSingleNode("Root/UserNameInput"), GameController.States.DisplayNameInputField, true);
            Parser.ParseSpeechBlocks(ref UI.Instance.subjectNameInputDialogue, Parser.GeneralXMLDocument.SelectSingleNode("Root/SubjectNameInput"), GameController.States.DisplayNameInputField, true);

            Parser.ParseSpeechBlocks(ref predatorWarningDialogue, Parser.GeneralXMLDocument.SelectSingleNode("Root/PredatorWarning"), GameController.States.AnswerFeedbackDialogue);
            combinedFeedback = Parser.ParseFeedbackContainer(Parser.GeneralXMLDocument.SelectSingleNode("Root/CombinedFeedback"), GameController.States.QuestionnaireOutroDialogue);
            Parser.ParseSpeechBlocks(ref quesionnaireOutroDialogue, Parser.GeneralXMLDocument.SelectSingleNode("Root/Outro"), GameController.States.MainMenu);
        }

        /// <summary>
        /// Advances the dialogue or the state in response to user input.
        /// </summary>
        public void UserInput()
        {
            // During auto-play, taps are ignored unless everything has stalled: a state is
            // pending, nothing is queued, nothing is typing and no answer is awaited. Only then
            // does a tap force the transition.
            if (Character.Instance.IsAutoPlayingDialogue)
            {
                // Sometimes a freeze would occur, this fixes those
                if (nextState != GameController.States.Null && !Character.Instance.HasMessagesQueued() && !Character.Instance.IsTyping && !UI.Instance.isWaitingForUserInput)
                {
                    Logger.Log(Logger.TYPE.WARNING, "Suspected freeze, auto dialogue did not proceed to next state. User input forced next state.");
                    GoToNextState("UserInput");
                }
                return; // Skips if check is auto playing dialogue
            }
            
            // A tap does one thing, in priority order: finish the typing line, then show the next
            // queued message, and only when both are done advance the state. It never advances
            // while an answer is awaited.
            if (Character.Instance.IsTyping)
            {
                Character.Instance.SkipTyping();
            }
            else if (Character.Instance.HasMessagesQueued())
            {
                Character.Instance.ContinueTalking();
            }
            else
            {
                if (!UI.Instance.isWaitingForUserInput)
                {
                    GoToNextState("UserInput");
                }
            }
        }
        #endregion
    }
}
