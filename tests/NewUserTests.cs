using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NORSAREL;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class NewUserTests : SceneTest
    {
        private ProfileSaveData SavedUser()
        {
            using FileStream file = File.OpenRead(Path.Combine(saveFolder, "SaveFiles", "User_Ann-1.xml"));
            return (ProfileSaveData)new XmlSerializer(typeof(ProfileSaveData)).Deserialize(file);
        }

        [Fact]
        public void LaunchFadesTheIntroAndShowsRecordsOnlyWithSavedProfiles()
        {
            string screen = Player.Screen();
            Image intro = Field<Image>(UI.Instance, "introductionBuildingImage");
            Assert.False(intro.gameObject.activeSelf);
            Assert.Equal(0f, intro.color.a);
            Assert.Contains("[1] Start", screen);
            Assert.Contains("[2] Quit", screen);
            Assert.DoesNotContain("Records", screen);

            Do("Start", "Tap", "type Ann", "OK", "Yes");
            Launch();
            Assert.Contains("[2] Records", Player.Screen());
        }

        [Fact]
        public void ANewUserNamesThemselvesAndIsSaved()
        {
            Assert.Contains("What is your name?", Do("Start"));
            Assert.Contains("input \"\"", Do("Tap"));
            string screen = Do("type A", "OK");
            Assert.Contains("That name is too short.", screen);
            Assert.Contains("input \"A\"", screen);
            Assert.Contains("\"Is your name <b>Ann</b>?\"", Do("type Ann", "OK"));
            Assert.Contains("input \"\"", Do("No"));
            Do("type Ann", "OK", "Yes");
            Assert.Equal("Ann", SavedUser().name);
        }

        [Fact]
        public void TheUsersQuestionnaireScoresFeedsBackAndSaves()
        {
            Assert.Contains("First I'd like to know a little about you.", Do("Start", "Tap", "type Ann", "OK", "Yes"));
            Assert.Contains("Pick the answer that fits you best.", Do("Tap"));
            Assert.Contains("Let's start with a few questions about you.", Do("Tap"));
            string screen = Do("Tap");
            Assert.Contains("How old are you?", screen);
            Assert.Contains("\"1-4 : 1-2\"", screen);
            Transform grid = Field<DynamicGridLayoutGroup>(UI.Instance, "dynamicGridLayoutGroup").transform;
            Assert.Equal(new[] { "18 or older", "Under 18" }, Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponentInChildren<TMPro.TMP_Text>().text).OrderBy(t => t));

            screen = Do("18 or older");
            Assert.Contains("SpeechBubble: green", screen);
            Assert.Contains("Thank you for telling me.", screen);
            Assert.Contains("fill 0.25", screen);
            Assert.Contains("Do you still see your friends?", Do("Tap"));
            Assert.Contains("SpeechBubble: yellow", Do("Not anymore"));
            Assert.Equal(new[] { 2, 0 }, SavedUser().categoryScore);
            Assert.Equal(new[] { 0, 2 }, SavedUser().feedbackRating);

            screen = Do("Tap");
            Assert.Contains("Do you feel safe at home?", screen);
            Assert.Contains("\"3-3 : 1-2\"", screen);
            Do("Yes");
            screen = Do("Tap");
            Assert.Contains("SpeechBubble: cyan", screen);
            Assert.Contains("Remember that your own needs matter too.", screen);
            Assert.Contains("Now a few questions about your relationship.", Do("Tap"));
            Assert.Contains("\"1-2 : 2-2\"", Do("Tap"));
            Assert.Contains("SpeechBubble: red", Do("No, I'm afraid to"));
            Do("Tap", "Never");
            ProfileSaveData saved = SavedUser();
            Assert.Equal(new[] { 2, 4 }, saved.categoryScore);
            Assert.Equal(new[] { 5, 4 }, saved.categoryMaxScore);
            Assert.Equal(5, saved.question.Length);
            Assert.True(saved.questionnaireCompleted);
            Assert.Contains("Some things in your relationship are worth talking over.", Do("Tap"));
            Assert.Contains("Some of them are worth thinking about.", Do("Tap"));
        }
    }
}
