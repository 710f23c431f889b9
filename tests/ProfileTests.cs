using System.IO;
using System.Text.RegularExpressions;
using NORSAREL;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests : SceneTest
    {
        [Fact]
        public void AReturningUserResumesSelectsCreatesAndDeletesProfiles()
        {
            Do(UserUpToAge);
            Do("18 or older");
            File.WriteAllText(Path.Combine(saveFolder, "SaveFiles", "User_-0.xml"), "<ProfileSaveData />");
            Launch();
            Assert.Contains("ProfileSelection(Clone): green  [2] 001  Ann  17 %  LAST SAVE: ", Do("Start"));
            Assert.Contains("What is your name?", Do("New profile"));
            Do("Tap", "type Cat", "OK", "Yes");

            Launch();
            Assert.Contains("green  [2] 002  Cat", Do("Start"));
            string screen = Click("001  Ann");
            Assert.Contains("cyan  [2] 002  Cat", screen);
            Assert.Contains("green  [3] 001  Ann", screen);
            screen = Do("Continue");
            Assert.Contains("Do you still see your friends?", screen);
            Assert.Contains("\"2-4 : 1-2\"", screen);

            Launch();
            Do("Start");
            Assert.Contains("\"Delete the profile of <b>Cat</b>?\"", Do("Delete"));
            Assert.Contains("002  Cat", Do("No"));
            screen = Do("Delete", "Yes");
            Assert.DoesNotContain("Cat", screen);
            Assert.Contains("green  [2] 001  Ann", screen);
            Assert.False(File.Exists(Path.Combine(saveFolder, "SaveFiles", "User_Cat-2.xml")));

            Assert.DoesNotContain("Continue", Do("Delete", "Yes"));
            Assert.DoesNotContain("Exception", Logged("Delete"));
        }

        [Fact]
        public void AFinishedUserMovesOnToTheSavedPartners()
        {
            Play("18 or older", "Under 18");
            Launch();
            Do("Start");
            Assert.Contains("green  [2] 001  Bob  100 %", Do("Continue"));
            Assert.Contains("Some of the ways your partner", Do("Continue"));
        }

        [Fact]
        public void ASecondGameInOneRunStartsFromTheUsersProfile()
        {
            Play("18 or older", "Under 18");
            Do("Tap", "Tap", "Tap", "Tap", "Tap", "Tap");
            string screen = Do("Start");
            Assert.True(GameController.Instance.activeProfileIsUser);
            Assert.Contains("001  Ann  100 %", screen);
            Assert.DoesNotContain("Bob", screen);
            Do("New profile", "Tap", "type Eve", "OK", "Yes", "Tap", "Tap", "Tap", "18 or older");
            Do(UserAfterAge);
            screen = Do("Tap");
            Assert.Contains("green  [3] 001  Bob  100 %", screen);
            Assert.Single(Regex.Matches(screen, "Bob"));
            Assert.DoesNotContain("000", screen);
        }

        [Fact]
        public void RecordsListTheProfilesAndReviewTheirAnswers()
        {
            Play("18 or older", "Under 18");
            Launch();
            string screen = Do("Records");
            Assert.Contains("[2] User", screen);
            Assert.Contains("[3] Partner", screen);
            Assert.Contains("green  [2] 001  Ann", Do("User"));
            screen = Do("Continue");
            Assert.Contains("QuestionButton(Clone): green  [2] How old are you?", screen);
            Assert.Contains("QuestionButton(Clone): yellow  [3] Do you still see your friends?", screen);
            Assert.Contains("QuestionButton(Clone): red  [5] Can you say no to your partner?", screen);
            screen = Do("Do you still see your friends?");
            Assert.Contains("Colour: yellow", screen);
            Assert.Contains("answerText: \"Not anymore\"", screen);
            Assert.Contains("feedbackText: \"It can be hard to keep in touch.", screen);
            Assert.Contains("[6] Does your partner check your phone?", Do("Back"));
            Do("Back", "Partner");
            Assert.Contains("QuestionButton(Clone): red  [3] Does your partner listen to you?", Do("Continue"));
            Assert.Contains("[1] Start", Do("RecordsBack"));
        }
    }
}
