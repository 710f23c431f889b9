using System;
using NORSAREL;
using RogoDigital.Lipsync;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The start: builds in code what the Unity scene would hold, and runs the engine stand-in's
/// player.
/// </summary>
public static class Program
{
    public static void Main()
    {
        BuildScene();
        Player.Run(Console.In, Console.Out);
    }

    /// <summary>
    /// Builds the scene under an inactive root, wires its fields and buttons, and activates the
    /// root, so that every Awake sees wired fields.
    /// </summary>
    public static GameObject BuildScene()
    {
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        Transform root = scene.transform;
        GameObject prefabs = Add("Prefabs", root);
        prefabs.SetActive(false);

        Add<SavedDataManager>("SavedDataManager", root);
        GameController gameController = Add<GameController>("GameController", root);
        AudioController audioController = Add<AudioController>("AudioController", root);
        Character character = Add<Character>("Character", root);
        UI ui = Add<UI>("UI", root);
        Transform uiTransform = ui.transform;

        // Audio
        Player.Set(audioController, "uiAudioSource", audioController.gameObject.AddComponent<AudioSource>());
        AudioSource music = audioController.gameObject.AddComponent<AudioSource>();
        music.clip = Clip("Music");
        Player.Set(audioController, "ambientMusicAudioSource", music);
        Player.Set(audioController, "buttonClickAudioClip", new[] { Clip("Click1"), Clip("Click2") });
        for (int i = 0; i < audioController.volumeSprites.Length; i++)
        {
            audioController.volumeSprites[i] = new Sprite { name = "Volume" + i };
        }

        // Character
        Player.Set(character, "audioSource", character.gameObject.AddComponent<AudioSource>());
        Image speechBubble = Add<Image>("SpeechBubble", character.transform);
        speechBubble.gameObject.SetActive(false);
        character.speechBubble = speechBubble;
        Player.Set(character, "speechText", AddText("SpeechText", speechBubble.transform));
        Button volume = AddButton("Volume", character.transform, audioController.VolumeButton);
        volume.GetComponent<Image>().sprite = audioController.volumeSprites[audioController.volumeIndex];
        volume.gameObject.SetActive(false);
        Player.Set(character, "volumeImage", volume.GetComponent<Image>());
        Player.Set(audioController, "volumeImage", volume.GetComponent<Image>());
        Player.Set(character, "isAutoPlayingDialogue", false);

        // General and main menu
        Player.Set(ui, "introductionBuildingImage", Add<Image>("IntroImage", uiTransform));
        ui.consoleText = Add<Text>("Console", uiTransform);
        GameObject mainMenu = Add("MainMenu", uiTransform);
        Player.Set(ui, "mainManuGO", mainMenu);
        AddButton("Start", mainMenu.transform, ui.Run_Start, audioController.Play_AmbientMusic);
        Player.Set(ui, "mainPageHistoryButton", AddButton("Records", mainMenu.transform, ui.Run_Records, ui.InitializeHistoryPage));
        AddButton("Quit", mainMenu.transform, ui.QuitApp);
        Add<Button>("Tap", uiTransform).onClick.AddListener(gameController.UserInput);

        // Dialogue controls
        GameObject dialogueControls = Add("DialogueControls", uiTransform, false);
        Player.Set(ui, "dialogueControlsContainer", dialogueControls);
        Player.Set(ui, "skipButton", AddButton("Skip", dialogueControls.transform, character.Skip));
        Image tapToContinue = Add<Image>("TapToContinue", dialogueControls.transform);
        AddText("Label", tapToContinue.transform, "Tap to continue");
        tapToContinue.gameObject.SetActive(false);
        Player.Set(ui, "tapToContinueImage", tapToContinue);
        AddButton("Play", dialogueControls.transform, character.AutoPlayDialogue);
        AddButton("Pause", dialogueControls.transform, character.PauseAutoPlayDialogue);

        // Questionnaire: progress bar and answers
        GameObject progressBar = Add("ProgressBar", uiTransform, false);
        Player.Set(ui, "progressBar", progressBar);
        ui.progressBarFillImage = Add<Image>("Fill", progressBar.transform);
        Player.Set(ui, "progressBarLabelText", AddText("Label", progressBar.transform));
        Answer answer = Add<Answer>("Answer", prefabs.transform);
        AddText("Text", answer.transform);
        answer.GetComponent<Button>().onClick.AddListener(answer.AnswerSelected);
        Player.Set(ui, "answerPrefab", answer);
        DynamicGridLayoutGroup answers = Add<DynamicGridLayoutGroup>("Answers", uiTransform);
        ((RectTransform)answers.transform).sizeDelta = new Vector2(600, 300);
        answers.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 10);
        Player.Set(ui, "dynamicGridLayoutGroup", answers);

        // Name input
        InputField nameInputField = Add<InputField>("NameInput", uiTransform);
        nameInputField.gameObject.SetActive(false);
        Player.Set(ui, "nameInputField", nameInputField);
        Player.Set(ui, "nameInputImage", Invisible(Add<Image>("Background", nameInputField.transform)));
        Player.Set(ui, "nameInputPlaceholderMessageText", Invisible(AddText("Placeholder", nameInputField.transform)));
        Player.Set(ui, "nameInputValueText", Invisible(Add<Text>("Value", nameInputField.transform)));
        AddButton("OK", nameInputField.transform, ui.NameEntered);
        Player.Set(ui, "shortName", new Dialogue("That name is too short. Please type at least two letters.", GameController.States.Null) { audioClip = Clip("ShortName"), lipSyncData = ScriptableObject.CreateInstance<LipSyncData>() });

        // Confirmation
        GameObject confirmation = Add("Confirmation", uiTransform, false);
        Player.Set(ui, "confirmationPage", confirmation);
        Player.Set(ui, "confirmationMessageText", AddText("Message", confirmation.transform));
        AddButton("Yes", confirmation.transform, () => ui.Confirmed(true));
        AddButton("No", confirmation.transform, () => ui.Confirmed(false));

        // Questionnaire profile page
        ProfileSelection profileSelection = Add<ProfileSelection>("ProfileSelection", prefabs.transform);
        profileSelection.image = profileSelection.gameObject.AddComponent<Image>();
        profileSelection.gameObject.AddComponent<Button>().onClick.AddListener(profileSelection.SelectProfile);
        foreach (string text in new[] { "idText", "nameText", "percentageText", "lastSavedDateText" })
        {
            Player.Set(profileSelection, text, AddText(text, profileSelection.transform));
        }
        ui.questionnaireProfilePage = ProfilePage<ProfilePageManager>("ProfilePage", uiTransform, profileSelection, out Button profileContinue);
        profileContinue.onClick.AddListener(ui.questionnaireProfilePage.ContinueWithSelectedProfile);
        AddButton("New profile", ui.questionnaireProfilePage.transform, ui.Run_CreateNewProfile);
        AddButton("Delete", ui.questionnaireProfilePage.transform, ui.questionnaireProfilePage.DeleteSelectedProfile);

        // Records
        GameObject records = Add("Records", uiTransform, false);
        Player.Set(ui, "recordsPage", records);
        ProfileQuestionsPage questionsPage = Add<ProfileQuestionsPage>("Questions", records.transform);
        HistoryProfileManager history = ProfilePage<HistoryProfileManager>("History", records.transform, profileSelection, out Button historyContinue);
        history.gameObject.SetActive(false);
        Player.Set(history, "profileQuestionsPage", questionsPage);
        Player.Set(ui, "historyUserButton", AddButton("User", records.transform, () => history.Initialize(true), () => history.gameObject.SetActive(true)));
        Player.Set(ui, "historySubjectButton", AddButton("Partner", records.transform, () => history.Initialize(false), () => history.gameObject.SetActive(true)));
        AddButton("RecordsBack", records.transform, () => records.SetActive(false), () => mainMenu.SetActive(true));
        GameObject questionList = Add("QuestionList", questionsPage.transform, false);
        Player.Set(questionsPage, "questionsSelection", questionList);
        Player.Set(questionsPage, "contentsContainer", Add("Contents", questionList.transform).transform);
        AddButton("ListBack", questionList.transform, () => questionList.SetActive(false), () => history.gameObject.SetActive(true));
        historyContinue.onClick.AddListener(questionsPage.ClearQuestions);
        historyContinue.onClick.AddListener(questionsPage.GenerateQuestionButtons);
        historyContinue.onClick.AddListener(() => history.gameObject.SetActive(false));
        historyContinue.onClick.AddListener(() => questionList.SetActive(true));
        QuestionButton questionButton = Add<QuestionButton>("QuestionButton", prefabs.transform);
        questionButton.gameObject.AddComponent<Image>();
        questionButton.gameObject.AddComponent<Button>().onClick.AddListener(questionButton.QuestionReview);
        AddText("Text", questionButton.transform);
        Player.Set(questionsPage, "questionButtonPrefab", questionButton);
        GameObject review = Add("Review", questionsPage.transform, false);
        Player.Set(questionsPage, "reviewPage", review);
        Player.Set(questionsPage, "colourImage", Add<Image>("Colour", review.transform));
        foreach (string text in new[] { "questionText", "answerText", "feedbackText" })
        {
            Player.Set(questionsPage, text, AddText(text, review.transform));
        }
        AddButton("ReviewBack", review.transform, () => review.SetActive(false), () => questionList.SetActive(true));

        // Review graph
        GameObject reviewGraph = Add("ReviewGraph", uiTransform, false);
        ui.reviewGraph = reviewGraph;
        ReviewGraphPage reviewGraphPage = Add<ReviewGraphPage>("ReviewGraphPage", reviewGraph.transform);
        reviewGraphPage.gameObject.SetActive(false);
        Player.Set(gameController, "reviewGraphPage", reviewGraphPage);
        GameObject bar = Add("Bar", prefabs.transform);
        Image barFill = Add<Image>("Fill", bar.transform);
        barFill.fillAmount = 0f;
        AddText("Label", bar.transform);
        Player.Set(reviewGraphPage, "barPrefab", bar);
        Player.Set(reviewGraphPage, "barsTransform", (RectTransform)Add("Bars", reviewGraphPage.transform).transform);
        Player.Set(reviewGraphPage, "equalsSprite", new Sprite { name = "Equals" });
        Player.Set(reviewGraphPage, "proceedDialogue", new Dialogue("Now let's see what this means for you.", GameController.States.CombinedCategoriesFeedbackDialogue) { audioClip = Clip("Proceed"), lipSyncData = ScriptableObject.CreateInstance<LipSyncData>() });

        scene.SetActive(true);
        return scene;
    }

    private static T ProfilePage<T>(string name, Transform parent, ProfileSelection prefab, out Button continueButton) where T : ProfilePageManager
    {
        T page = Add<T>(name, parent);
        page.gameObject.SetActive(false);
        Player.Set(page, "profileSelectionPrefab", prefab);
        Player.Set(page, "contentsContainer", Add("Contents", page.transform).transform);
        continueButton = AddButton("Continue", page.transform);
        Player.Set(page, "continueButton", continueButton);
        return page;
    }

    private static GameObject Add(string name, Transform parent, bool active = true)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(active);
        return gameObject;
    }

    private static T Add<T>(string name, Transform parent) where T : Component => Add(name, parent).AddComponent<T>();

    private static TMP_Text AddText(string name, Transform parent, string text = "")
    {
        TMP_Text label = Add<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button with an image and a label, its name the label's text unless it ends in "Back".
    /// </summary>
    private static Button AddButton(string name, Transform parent, params UnityAction[] onClick)
    {
        Button button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        AddText("Label", button.transform, name.EndsWith("Back") ? "Back" : name);
        foreach (UnityAction action in onClick)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    private static T Invisible<T>(T graphic) where T : Graphic
    {
        graphic.color = new Color(1, 1, 1, 0);
        return graphic;
    }

    private static AudioClip Clip(string name) => AudioClip.Create(name, 4000, 1, 8000, false);
}
