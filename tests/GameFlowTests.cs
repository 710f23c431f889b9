using System;
using System.IO;
using System.Linq;
using NORSAREL;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GameFlowTests : SceneTest
    {
        [Fact]
        public void ThePartnerFollowsAndAMinorHearsTheWarningBeforeTheFeedback()
        {
            Do(UserUpToAge);
            Do("Under 18");
            Do(UserAfterAge);
            Assert.Contains("What is your partner's name?", Do("Tap"));
            Assert.Contains("\"Your partner's name...\"", Do("Tap"));
            Assert.Contains("\"Is your partners name <b>Bob</b>?\"", Do("type Bob", "OK"));
            Assert.Contains("Now I'd like to know about your partner.", Do("Yes"));
            Assert.True(File.Exists(Path.Combine(saveFolder, "SaveFiles", "Subject_Bob-1.xml")));
            Assert.Contains("How old is your partner?", Do("Tap", "Tap", "Tap"));
            string screen = Do("18 or older");
            Assert.Contains("You are under 18 and your partner is an adult.", screen);
            Assert.DoesNotContain("Thank you for telling me.", screen);
            Assert.Contains("Talk to someone you trust.", Do("Tap"));
            screen = Do("Tap");
            Assert.Contains("SpeechBubble: cyan", screen);
            Assert.Contains("Thank you for telling me.", screen);
        }

        [Fact]
        public void TheReviewFillsTheBarsThenTheCombinedFeedbackAndOutroLeadToTheMainMenu()
        {
            Play("18 or older", "Under 18");
            string screen = Do("Tap");
            ReviewGraphPage page = Field<ReviewGraphPage>(GameController.Instance, "reviewGraphPage");
            Assert.Contains("Now let's see what this means for you.", screen);
            Assert.Equal(new[] { "Respect", "Control", "Combined Average" }, page.barImages.Select(b => b.transform.parent.GetComponentInChildren<TMPro.TMP_Text>().text));
            Assert.Equal(new[] { 0.61f, 0.02f, 0.34f }, page.barImages.Select(b => MathF.Round(b.fillAmount, 2)));
            Assert.Equal(new[] { Color.yellow, Color.red, Color.red }, page.barImages.Select(b => b.color));
            Assert.Contains("Let's look at the whole picture.", Do("Tap"));
            screen = Do("Tap");
            Assert.Contains("SpeechBubble: red", screen);
            Assert.Contains("Some answers worry me.", screen);
            Assert.Contains("Remember, you can come back", Do("Tap"));
            Assert.Contains("Thank you for answering all the questions.", Do("Tap"));
            Assert.Contains("[2] Start", Do("Tap"));
        }

        [Fact]
        public void AMainMenuThatComesBackShowsAnAdvertisement()
        {
            Play("18 or older", "Under 18");
            Assert.Contains("Advertisement shown.", Logged("Tap", "Tap", "Tap", "Tap", "Tap", "Tap"));
        }

        [Fact]
        public void TapSkipPlayAndPauseControlTheDialogue()
        {
            Do("Start", "Tap", "type Ann", "OK", "Yes");
            Assert.Contains("Pick the answer that fits you best.", Do("Tap"));
            Assert.Contains("Let's start with a few questions about you.", Do("Skip"));

            Directory.Delete(saveFolder, true);
            Launch();
            Do("Start", "Tap", "type Ann", "OK", "Yes");
            string screen = Do("Skip");
            Assert.DoesNotContain("Pick the answer", screen);
            Assert.Contains("Let's start with a few questions about you.", screen);
            Assert.Contains("How old are you?", Do("Play"));
            Assert.Contains("Do you still see your friends?", Do("18 or older"));
            Do("Yes, often", "Yes", "Yes", "Yes");
            screen = Do("Never");
            Assert.Contains("What is your partner's name?", screen);
            Assert.Contains("input \"\"", screen);
            Do("Pause", "type Bob", "OK");
            Assert.Contains("Now I'd like to know about your partner.", Do("Yes"));
            Assert.Contains("Think about how your partner", Do("Tap"));

            Directory.Delete(saveFolder, true);
            Launch();
            Do("Start", "Tap", "type Ann", "OK", "Yes");
            Character.Instance.AutoPlayDialogue();
            Assert.Contains("Volume: [1] Volume", Do("Skip"));

            Directory.Delete(saveFolder, true);
            Launch();
            Do("Start", "Tap", "type Ann", "OK", "Yes");
            GameController.Instance.UserInput();
            GameController.Instance.UserInput();
            Assert.Contains("Volume: [1] Volume", Do("Play"));
        }

        [Fact]
        public void VolumeStepsItsSpriteAndTheListenersVolume()
        {
            Do("Start");
            foreach ((string sprite, float volume) in new[] { ("Volume0", 0f), ("Volume1", 1f / 3f), ("Volume2", 2f / 3f), ("Volume3", 1f) })
            {
                Assert.Contains("[1] Volume  " + sprite, Do("Volume"));
                Assert.Equal(volume, AudioListener.volume, 5);
            }
        }

        [Fact]
        public void QuitAndEscapeEndTheRun()
        {
            StringWriter output = new StringWriter();
            Player.Run(new StringReader("Quit\nStart\n"), output);
            Assert.EndsWith("> Quit\nThe game has quit.\n", output.ToString());

            Launch();
            output = new StringWriter();
            Player.Run(new StringReader("key Escape\nStart\n"), output);
            Assert.EndsWith("> key Escape\nThe game has quit.\n", output.ToString());
        }
    }
}
