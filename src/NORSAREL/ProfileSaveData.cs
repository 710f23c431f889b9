/*
 * Serializable record of one saved profile. The question, answer, feedback and feedbackRating
 * arrays hold one entry per answered question at the same index, with ratings stored as
 * Feedback.Type values.
 */
using System;

namespace NORSAREL
{
    [Serializable]
    public class ProfileSaveData
    {
        public int id;
        public DateTime creationDate;
        public DateTime lastSaveTime;
        public int age;
        public int numberOfQuestionsAnswered;
        /// <summary>
        /// Stored as a fraction and shown multiplied by 100 as a percentage.
        /// </summary>
        public float progress;
        public bool isUser;
        public int activeCategory;
        public int[] categoryScore;
        public int[] categoryMaxScore;
        public int activeQuestion;
        public bool questionnaireStarted;
        public bool questionnaireCompleted;
        public string directoryPath = string.Empty;
        public string name = string.Empty;
        public string[] question = new string[0];
        public string[] answer = new string[0];
        public string[] feedback = new string[0];
        public int[] feedbackRating = new int[0];
    }
}
