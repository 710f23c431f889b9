/*
 * Turns the questionnaire XML resources into Questionnaire, Category, Question, Answer, Feedback
 * and Dialogue objects. InitializeQuestionnaire(bool) loads the user or subject file and passes
 * its Profile root to the overload, which walks Category, then Question, then Answers, then
 * AnswerFeedback, with most lines of speech built by SpeechBlock. Each Dialogue carries the
 * GameController state to enter after it, so the parse also sets the flow: profile introduction,
 * category introduction, question, answers, answer feedback, then the next question or the
 * category feedback, then the next category or the profile feedback. GeneralXMLDocument is a
 * separate, cached file for dialogue outside the questionnaires.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using RogoDigital.Lipsync;

namespace NORSAREL
{
    public static class Parser
    {
        #region Parse XML
        /// <summary>
        /// Stays null until the GeneralXMLDocument property is first read, then holds the parsed
        /// document for all later reads.
        /// </summary>
        private static XmlDocument generalXMLDocument;

        public static XmlDocument GeneralXMLDocument
        {
            get
            {
                // XML/General is loaded from Resources only on first access, and the text asset
                // must exist because temp is dereferenced without a check.
                if (generalXMLDocument == null)
                {
                    TextAsset temp = Resources.Load<TextAsset>("XML/General");
                    generalXMLDocument = new XmlDocument();
                    // With no resolver, external DTDs and entities referenced by the XML are not
                    // fetched while loading.
                    generalXMLDocument.XmlResolver = null;
                    generalXMLDocument.LoadXml(temp.text);
                }

                return generalXMLDocument;
            }
        }

        #region Initialize Questionnaire
        /// <summary>
        /// Creates a NORSAREL.Questionnaire object to populate
        /// </summary>
        /// <param name="isUser"> Whether to load the user questionnaire instead of the subject questionnaire</param>
        /// <returns> An Questionnaire object </returns>
        public static Questionnaire InitializeQuestionnaire(bool isUser)
        {
            // The object is named Questionnaire-User or Questionnaire-Subject to match the XML
            // resource chosen below.
            string gameObjectName = "Questionnaire";
            string xmlPath;
            if (isUser)
            {
                gameObjectName += "-User";
                xmlPath = "XML/UserQuestionnaire";
            }
            else
            {
                gameObjectName += "-Subject";
                xmlPath = "XML/SubjectQuestionnaire";
            }

            // Creating the GameObject with the component type attached gives the Questionnaire
            // instance that the parse then fills in.
            Questionnaire questionnaire = new GameObject(gameObjectName, typeof(Questionnaire)).GetComponent<Questionnaire>();

            TextAsset temp = Resources.Load<TextAsset>(xmlPath);
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(temp.text);
            // The file's root element must be Profile, otherwise profile is null and the overload
            // fails on its first lookup.
            XmlNode profile = xmlDocument.SelectSingleNode("Profile");

            InitializeQuestionnaire(ref questionnaire, profile, isUser);

            return questionnaire;
        }
        #endregion //Initialize Questionnaire

        #region Dialogue
        public static Dialogue SpeechBlock(XmlNode speechBlockNode, GameController.States nextState = GameController.States.Null, bool isAutoProceed = false)
        {
            // Names are substituted from SavedDataManager at parse time, so later name changes
            // don't reach dialogue that is already parsed; each pipe becomes a line break, so "Hi
            // [USERNAME]|Ready?" becomes two lines.
            Dialogue dialogue = new Dialogue(speechBlockNode.InnerText.Replace(
                "[USERNAME]", SavedDataManager.Instance.userName).Replace(
                "[SUBJECTNAME]", SavedDataManager.Instance.subjectName).Replace("|", "\n"), nextState, isAutoProceed);

            if (speechBlockNode.Attributes["id"] != null)
            {
                dialogue.id = speechBlockNode.Attributes["id"].Value;

                // Audio and lip-sync share one path whose folder is the id's first three
                // characters, e.g. id ABC12 loads Dialogue/ABC/ABC12; an id shorter than three
                // characters makes Substring throw.
                string name = "Dialogue/" + dialogue.id.Substring(0, 3) + "/" + dialogue.id;
                dialogue.audioClip = Resources.Load<AudioClip>(name);
                dialogue.lipSyncData = Resources.Load<LipSyncData>(name);

                // A missing asset is only logged, and the dialogue is still returned with that
                // field null.
                if (dialogue.audioClip == null || dialogue.lipSyncData == null)
                {
                    Logger.Log(Logger.TYPE.ERROR, $"{speechBlockNode.Attributes["id"].Value} audio:{dialogue.audioClip}, sync:{dialogue.lipSyncData}");
                }
            }
            else
            {
                // Without an id, no audio or lip-sync is loaded, but the text dialogue is still
                // returned.
                Logger.Log(Logger.TYPE.ERROR, speechBlockNode.InnerText + " is missing ID");
            }

            return dialogue;
        }

        #region Feedback
        /// <summary>
        /// Builds the feedback spoken after one answer; Answers passes the Answer element, which
        /// must have a Feedback child or the attribute access throws. Without a type attribute the
        /// feedback keeps its Neutral default.
        /// </summary>
        public static Feedback AnswerFeedback(XmlNode questionNode, bool isLastQuestion)
        {
            Feedback feedback = new Feedback();

            XmlNode feedbackNode = questionNode.SelectSingleNode("Feedback");

            if (feedbackNode.Attributes["type"] != null)
            {
                feedback.type = GetFeedbackType(feedbackNode.Attributes["type"].Value);
            }

            XmlNodeList speechBlockNodes = feedbackNode.SelectNodes("SpeechBlock");
            // A Feedback element with SpeechBlock children gives one dialogue per block, and one
            // without them is read as a single block of its own text. Either way each dialogue
            // leads to the next question, or after the category's last question to the category
            // feedback.
            if (speechBlockNodes.Count > 0)
            {
                for (int s = 0; s < speechBlockNodes.Count; s++)
                {
                    if (isLastQuestion)
                    {
                        feedback.dialogues.Add(SpeechBlock(speechBlockNodes[s], GameController.States.CategoryFeedbackDialogue));
                    }
                    else
                    {
                        feedback.dialogues.Add(SpeechBlock(speechBlockNodes[s], GameController.States.AskQuestion));
                    }
                }
            }
            else
            {
                if (isLastQuestion)
                {
                    feedback.dialogues.Add(SpeechBlock(feedbackNode, GameController.States.CategoryFeedbackDialogue));
                }
                else
                {
                    feedback.dialogues.Add(SpeechBlock(feedbackNode, GameController.States.AskQuestion));
                }
            }

            return feedback;
        }

        /// <summary>
        /// Builds one Feedback per Feedback child, each framed by the container's Intro and Outro
        /// blocks, all leading to nextState. For example, one intro, one outro and a Feedback with
        /// two blocks give that Feedback four dialogues: intro, block, block, outro.
        /// </summary>
        public static List<Feedback> ParseFeedbackContainer(XmlNode feedbackContainerNode, GameController.States nextState = GameController.States.Null)
        {
            // A missing container gives null rather than an empty list, so feedback lists filled
            // from here can be null.
            if (feedbackContainerNode == null) return null;

            List<Feedback> feedbacks = new List<Feedback>();

            List<Dialogue> intros = new List<Dialogue>(), outros = new List<Dialogue>();
            // Intro and outro blocks are parsed once, before the loop, and the same parsed entries
            // are added to every Feedback.
            XmlNodeList intro = feedbackContainerNode.SelectNodes("Intro/SpeechBlock");
            for (int n = 0; n < intro.Count; n++)
            {
                intros.Add(SpeechBlock(intro[n], nextState));
            }
            XmlNodeList outro = feedbackContainerNode.SelectNodes("Outro/SpeechBlock");
            for (int n = 0; n < outro.Count; n++)
            {
                outros.Add(SpeechBlock(outro[n], nextState));
            }

            XmlNodeList fNodes = feedbackContainerNode.SelectNodes("Feedback");
            for (int f = 0; f < fNodes.Count; f++)
            {
                Feedback feedback = new Feedback();
                XmlNode fNode = fNodes[f];

                if (fNode.Attributes["type"] != null)
                {
                    feedback.type = GetFeedbackType(fNode.Attributes["type"].Value);
                }

                XmlNodeList speechBlockNodes = fNode.SelectNodes("SpeechBlock");
                for (int n = 0; n < intros.Count; n++)
                {
                    feedback.dialogues.Add(intros[n]);
                }
                for (int n = 0; n < speechBlockNodes.Count; n++)
                {
                    feedback.dialogues.Add(SpeechBlock(speechBlockNodes[n], nextState));
                }
                for (int n = 0; n < outros.Count; n++)
                {
                    feedback.dialogues.Add(outros[n]);
                }

                feedbacks.Add(feedback);
            }

            return feedbacks;
        }

        /// <summary>
        /// Matching ignores case, and both "concern" and "concerned" map to Concerned; any other
        /// text is logged and returns Null, which is -1.
        /// </summary>
        public static Feedback.Type GetFeedbackType(string type)
        {
            switch (type.ToLower())
            {
                case ("positive"):
                    return Feedback.Type.Positive;
                case ("concerned"):
                case ("concern"):
                    return Feedback.Type.Concerned;
                case ("neutral"):
                    return Feedback.Type.Neutral;
                case ("negative"):
                    return Feedback.Type.Negative;
                default:
                    Logger.Log(Logger.TYPE.ERROR, $"\"{type}\" is not a feedback type.");
                    return Feedback.Type.Null;
            }
        }

        #endregion //Feedback
        #endregion //Dialogue

        #region Questionnaire
        /// <summary>
        /// Initializes this questionnaire, creating all the categories, questions, and answers.
        /// </summary>
        public static void InitializeQuestionnaire(ref Questionnaire questionnaire, XmlNode profileNode, bool isUser)
        {
            // The profile introduction leads into the first category introduction, and the
            // profile's own feedback ends the profile; questionnaire.feedback becomes null when
            // the Profile has no FeedbackContainer.
            ParseSpeechBlocks(ref questionnaire.introductionDialogue, profileNode.SelectSingleNode("Introduction"), GameController.States.CategoryIntroductionDialogue);
            questionnaire.feedback = ParseFeedbackContainer(profileNode.SelectSingleNode("FeedbackContainer"), GameController.States.CurrentProfileCompleted);

            XmlNodeList categoryNodes = profileNode.SelectNodes("Category");
            // Only the last Category is flagged, so only its feedback leads to profile feedback or
            // completion instead of the next category.
            for (int c = 0; c < categoryNodes.Count; c++)
            {
                questionnaire.categories.Add(Category(ref questionnaire, categoryNodes[c], c == categoryNodes.Count - 1));
            }
        }

        /// <summary>
        /// Initializes a category, its questions, its answers...etc
        /// </summary>
        public static Questionnaire.Category Category(ref Questionnaire questionnaire, XmlNode categoryNode, bool isLastCategory)
        {
            Questionnaire.Category category = new Questionnaire.Category();

            // Category introductions auto-proceed into the first question.
            ParseSpeechBlocks(ref category.introductionDialogue, categoryNode.SelectSingleNode("Introduction"), GameController.States.AskQuestion, true);

            // Every Category element needs a name attribute, and without it this line throws.
            category.categoryName = categoryNode.Attributes["name"].Value;

            GameController.States nextState;
            if (isLastCategory)
            {
                // On the last category, its feedback leads to the profile feedback only if the
                // parent Profile node has a FeedbackContainer; otherwise it goes straight to
                // completion.
                if (categoryNode.ParentNode.SelectSingleNode("FeedbackContainer") != null)
                {
                    nextState = GameController.States.CurrentProfileFeedbackDialogue;
                }
                else
                {
                    nextState = GameController.States.CurrentProfileCompleted;
                }
            }
            else
            {
                nextState = GameController.States.GoToNextCategory;
            }
            category.categoryFeedback = ParseFeedbackContainer(categoryNode.SelectSingleNode("FeedbackContainer"), nextState);

            XmlNodeList qNodes = categoryNode.SelectNodes("Question");
            for (int q = 0; q < qNodes.Count; q++)
            {
                // Counted across every category on the same questionnaire, so after parsing it
                // holds the total question count.
                questionnaire.totalNumberOfQuestions++;

                category.questions.Add(new Questionnaire.Category.Question());
                Questionnaire.Category.Question question = category.questions[q];
                // Only the presence of the age attribute matters; its value is ignored.
                if (qNodes[q].Attributes["age"] != null)
                    question.isAgeQuestion = true;
                // Every Question element needs an id attribute, and without it this line throws.
                question.id = qNodes[q].Attributes["id"].Value;
                // The first SpeechBlock child is the question text, and it auto-proceeds to
                // showing the answers.
                question.questionDialogue = SpeechBlock(qNodes[q].SelectSingleNode("SpeechBlock"), GameController.States.DisplayingAnswers, true);
                // Answers of the last question send their feedback on to the category feedback
                // instead of the next question.
                question.answers = Answers(qNodes[q], q == qNodes.Count - 1);
                // maxScore is the highest points of any single answer, not their sum, and never
                // below zero: answers worth 0, 2 and 5 give 5, and answers that are all negative
                // give 0.
                int maxPoints = 0;
                for (int a = 0; a < category.questions[q].answers.Count; a++)
                {
                    if (category.questions[q].answers[a].points > maxPoints)
                        maxPoints = category.questions[q].answers[a].points;
                }
                category.questions[q].maxScore = maxPoints;
            }
            return category;
        }

        #region Answers
        /// <summary>
        /// Appends and never clears, so a caller that parses into the same list again must clear it
        /// first. Every child except comments becomes a dialogue, whatever its element name, and a
        /// null parent leaves the list unchanged.
        /// </summary>
        public static void ParseSpeechBlocks(ref List<Dialogue> dialogues, XmlNode parentNode, GameController.States nextState = GameController.States.Null, bool isAutoProceed = false)
        {
            if (parentNode == null) return;

            for (int s = 0; s < parentNode.ChildNodes.Count; s++)
            {
                if (parentNode.ChildNodes[s].NodeType != XmlNodeType.Comment)
                {
                    dialogues.Add(SpeechBlock(parentNode.ChildNodes[s], nextState, isAutoProceed));
                }
            }
        }

        /// <summary>
        /// Initializes and constructs all of the possible answers for a question.
        /// </summary>
        public static List<Questionnaire.Category.Question.Answer> Answers(XmlNode questionContainerNode, bool isLastQuestion)
        {
            List<Questionnaire.Category.Question.Answer> answers = new List<Questionnaire.Category.Question.Answer>();

            XmlNodeList aNodes = questionContainerNode.SelectNodes("Answer");

            for (int a = 0; a < aNodes.Count; a++)
            {
                Questionnaire.Category.Question.Answer answer = new Questionnaire.Category.Question.Answer();

                // The answer id is its position among the question's Answer elements, starting at
                // 0, and is not read from the XML.
                answer.id = a;

                // Answer text only gets pipes turned into line breaks: unlike SpeechBlock, it gets
                // no name substitution and no audio. The first SpeechBlock child must exist.
                string answerText = aNodes[a].SelectSingleNode("SpeechBlock").InnerText;
                answerText = answerText.Replace("|", "\n");
                answer.answer = new Dialogue(answerText, GameController.States.AnswerFeedbackDialogue, true);
                // The pts attribute must be present and a valid integer, or this throws.
                answer.points = int.Parse(aNodes[a].Attributes["pts"].Value);
                answer.feedback = AnswerFeedback(aNodes[a], isLastQuestion);

                if (aNodes[a].Attributes["exclude"] != null)
                {
                    // exclude is a space-separated list, so "q4 q5" gives two entries, and two
                    // spaces in a row give an empty entry.
                    answer.excludedQuestions = aNodes[a].Attributes["exclude"].Value.Split(' ');
                }

                // The presence of the fail attribute alone marks the answer; its value is ignored.
                if (aNodes[a].Attributes["fail"] != null)
                {
                    answer.isAutoFail = true;
                }
                answers.Add(answer);
            }

            return answers;
        }
        #endregion //Answers
        #endregion //Questionnaire
        #endregion //Parse XML
    }
}
