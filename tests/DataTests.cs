using System.Collections.Generic;
using System.IO;
using System.Linq;
using NORSAREL;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class DataTests
    {
        [Fact]
        public void ShippedFilesBuildBothQuestionnairesAndTheGeneralDialogue()
        {
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            new GameObject("SavedDataManager", typeof(SavedDataManager));
            try
            {
                Questionnaire user = Parser.InitializeQuestionnaire(isUser: true);
                Questionnaire subject = Parser.InitializeQuestionnaire(isUser: false);
                List<Dialogue> dialogues = new List<Dialogue>();
                foreach (string node in new[] { "UserNameInput", "SubjectNameInput", "PredatorWarning", "Outro", "CategoriesPerformanceGraph" })
                {
                    Parser.ParseSpeechBlocks(ref dialogues, Parser.GeneralXMLDocument.SelectSingleNode("Root/" + node));
                }
                List<Feedback> combined = Parser.ParseFeedbackContainer(Parser.GeneralXMLDocument.SelectSingleNode("Root/CombinedFeedback"), GameController.States.QuestionnaireOutroDialogue);

                Assert.Equal(new[] { Feedback.Type.Positive, Feedback.Type.Neutral, Feedback.Type.Negative }, combined.Select(f => f.type));
                Assert.Equal(6, dialogues.Count);
                foreach ((Questionnaire questionnaire, string letter) in new[] { (user, "U"), (subject, "S") })
                {
                    Assert.Equal(new[] { 4, 2 }, questionnaire.categories.Select(c => c.questions.Count));
                    Assert.Equal(6, questionnaire.totalNumberOfQuestions);
                    Assert.True(questionnaire.introductionDialogue.Count >= 2);
                    Assert.True(questionnaire.categories[0].questions[0].isAgeQuestion);
                    foreach (Questionnaire.Category category in questionnaire.categories)
                    {
                        Assert.Equal(3, category.categoryFeedback.Count);
                        foreach (Questionnaire.Category.Question question in category.questions)
                        {
                            Assert.StartsWith(letter, question.id);
                            Assert.Equal(question.answers.Max(a => a.points), question.maxScore);
                            GameController.States next = question == category.questions.Last() ? GameController.States.CategoryFeedbackDialogue : GameController.States.AskQuestion;
                            Assert.All(question.answers, a => Assert.All(a.feedback.dialogues, d => Assert.Equal(next, d.NextStage)));
                            dialogues.Add(question.questionDialogue);
                            dialogues.AddRange(question.answers.SelectMany(a => a.feedback.dialogues));
                        }
                        dialogues.AddRange(category.introductionDialogue);
                        dialogues.AddRange(category.categoryFeedback.SelectMany(f => f.dialogues));
                    }
                    Assert.Equal(GameController.States.GoToNextCategory, questionnaire.categories[0].categoryFeedback[0].dialogues[0].NextStage);
                    Assert.Equal(GameController.States.CurrentProfileFeedbackDialogue, questionnaire.categories[1].categoryFeedback[0].dialogues[0].NextStage);
                    dialogues.AddRange(questionnaire.introductionDialogue);
                    dialogues.AddRange(questionnaire.feedback.SelectMany(f => f.dialogues));
                }
                dialogues.AddRange(combined.SelectMany(f => f.dialogues));

                Assert.Equal(79, dialogues.Select(d => d.id).Distinct().Count());
                Assert.All(dialogues, d => Assert.True(d.audioClip != null && d.audioClip.length > 0f && d.lipSyncData != null, d.id));
            }
            finally
            {
                Player.Unload();
                Directory.Delete(Application.persistentDataPath, true);
            }
        }
    }
}
