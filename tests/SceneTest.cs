using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Builds the start's scene over a fresh save folder and unloads it after the test.
    /// </summary>
    public abstract class SceneTest : IDisposable
    {
        protected static readonly string[] UserUpToAge = { "Start", "Tap", "type Ann", "OK", "Yes", "Tap", "Tap", "Tap" };
        protected static readonly string[] UserAfterAge = { "Tap", "Not anymore", "Tap", "Yes", "Tap", "Tap", "Tap", "No, I'm afraid to", "Tap", "Never", "Tap", "Tap" };
        protected static readonly string[] PartnerUpToAge = { "Tap", "Tap", "type Bob", "OK", "Yes", "Tap", "Tap", "Tap" };
        protected static readonly string[] PartnerAfterAge = { "Tap", "No, never", "Tap", "Never", "Tap", "Tap", "Tap", "Yes, always", "Tap", "Never", "Tap", "Tap" };

        protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        protected SceneTest()
        {
            Launch();
        }

        protected void Launch()
        {
            Player.Unload();
            Application.persistentDataPath = saveFolder;
            Program.BuildScene();
            Player.Settle();
        }

        /// <summary>
        /// Runs each command as the player takes it, and returns the screen after the last.
        /// </summary>
        protected static string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Assert.True(Player.Command(command), command + " was not taken:\n" + Player.Screen());
            }
            return Player.Screen();
        }

        /// <summary>
        /// Runs the commands as Do does, and returns what the game logged meanwhile.
        /// </summary>
        protected static string Logged(params string[] commands)
        {
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                Do(commands);
            }
            finally
            {
                Console.SetError(error);
            }
            return log.ToString();
        }

        /// <summary>
        /// Clicks the button shown on the first screen line that holds the text.
        /// </summary>
        protected static string Click(string text)
        {
            string line = Player.Screen().Split('\n').First(l => l.Contains(text));
            return Do(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
        }

        /// <summary>
        /// Plays both questionnaires up to the partner's profile feedback; the warning's two lines
        /// are tapped through where the ages call for it.
        /// </summary>
        protected static string Play(string userAge, string partnerAge)
        {
            Do(UserUpToAge);
            Do(userAge);
            Do(UserAfterAge);
            Do(PartnerUpToAge);
            Do(partnerAge);
            if (userAge == "Under 18" && partnerAge == "18 or older")
            {
                Do("Tap", "Tap");
            }
            return Do(PartnerAfterAge);
        }

        protected static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        public void Dispose()
        {
            Player.Unload();
            Directory.Delete(saveFolder, true);
        }
    }
}
