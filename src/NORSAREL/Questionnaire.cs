/*
 * Holds a parsed questionnaire: its introduction, its own feedback and its categories, each with
 * an introduction, questions and feedback, down to answers with points and their own feedback.
 * Parser fills it, and its feedback lists are null when the XML has no FeedbackContainer for them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NORSAREL
{
    public class Questionnaire : MonoBehaviour
    {
        /// <summary>
        /// Summed by Parser over the questions of every category.
        /// </summary>
        public int totalNumberOfQuestions;

        public List<Dialogue> introductionDialogue = new List<Dialogue>();

        public List<Feedback> feedback = new List<Feedback>();

        public List<Category> categories = new List<Category>();

        [System.Serializable]
        public class Category
        {
            public bool fail;
            public string categoryName = string.Empty;

            public List<Dialogue> introductionDialogue = new List<Dialogue>();

            public List<Question> questions = new List<Question>();

            // Dialogue to give advice to the participant
            public List<Feedback> categoryFeedback = new List<Feedback>();

            [System.Serializable]
            public class Question
            {
                public string id;
                public Dialogue questionDialogue;
                public List<Answer> answers = new List<Answer>();
                /// <summary>
                /// The highest points of any one answer, floored at zero.
                /// </summary>
                public int maxScore;
                // Is this question used for age selection?
                public bool isAgeQuestion;

                [System.Serializable]
                public class Answer
                {
                    /// <summary>
                    /// The answer's position among its question's answers, starting at 0.
                    /// </summary>
                    public int id;
                    public Dialogue answer;
                    public Feedback feedback;
                    public int points;
                    public bool isAutoFail;
                    /// <summary>
                    /// Ids of other questions, taken from a space-separated attribute.
                    /// </summary>
                    public string[] excludedQuestions = new string[0];
                }
            }
        }
    }
}
