using NORSAREL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RuleTests : SceneTest
    {
        private static void SetProfile(bool isUser, int[] score, int[] maxScore)
        {
            ProfileSaveData profile = new ProfileSaveData { isUser = isUser, name = "Ann", id = 1, categoryScore = score, categoryMaxScore = maxScore };
            GameController.Instance.activeProfileIsUser = isUser;
            if (isUser)
            {
                SavedDataManager.Instance.activeUserProfile = profile;
            }
            else
            {
                SavedDataManager.Instance.activeSubjectProfile = profile;
            }
        }

        [Theory]
        [InlineData(5, 300, 96)]
        [InlineData(4, 300, 145)]
        [InlineData(1, 200, 190)]
        public void GridCellsSplitTheRectIntoRowsLessTheirShareOfSpacing(int answers, float height, float cellHeight)
        {
            DynamicGridLayoutGroup grid = new GameObject("Grid", typeof(DynamicGridLayoutGroup)).GetComponent<DynamicGridLayoutGroup>();
            ((RectTransform)grid.transform).sizeDelta = new Vector2(600, height);
            grid.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 10);
            grid.ResizeGridElements(answers);
            Assert.Equal(new Vector2(300, cellHeight), grid.GetComponent<GridLayoutGroup>().cellSize);
        }

        [Theory]
        [InlineData(true, 1, 2, "cyan")]
        [InlineData(false, 1, 2, "red")]
        [InlineData(false, 2, 5, "cyan")]
        [InlineData(false, 1, 4, "green")]
        public void CategoryFeedbackFollowsTheGoodShareAndTheProfileKind(bool isUser, int score, int maxScore, string colour)
        {
            SetProfile(isUser, new[] { score, 0 }, new[] { maxScore, 0 });
            GameController.Instance.RunState(GameController.States.CategoryFeedbackDialogue);
            Assert.Contains("SpeechBubble: " + colour, Player.Screen());
        }

        [Theory]
        [InlineData(false, 2, "red")]
        [InlineData(false, 0, "green")]
        [InlineData(true, 2, "green")]
        public void CombinedFeedbackFlagsAPartnerWhoseLastCategoryIsAtRisk(bool isUser, int lastScore, string colour)
        {
            SetProfile(isUser, new[] { 0, lastScore }, new[] { 10, 2 });
            GameController.Instance.RunState(GameController.States.CombinedCategoriesFeedbackDialogue);
            Assert.Contains("SpeechBubble: " + colour, Player.Screen());
        }

        [Theory]
        [InlineData("U3", 3, 4)]
        [InlineData("S3", 4, 3)]
        public void AnExcludedQuestionLeavesTheQuestionnaireItsIdsLetterNames(string excluded, int userQuestions, int subjectQuestions)
        {
            SetProfile(true, new int[2], new int[2]);
            GameController.Instance.ActiveQuestion().answers[0].excludedQuestions = new[] { excluded };
            GameController.Instance.ProcessAnswerReceived(0);
            Assert.Equal(userQuestions, GameController.Instance.userQuestionnaire.categories[0].questions.Count);
            Assert.Equal(subjectQuestions, GameController.Instance.subjectQuestionnaire.categories[0].questions.Count);
        }
    }
}
