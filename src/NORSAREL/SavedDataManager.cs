/*
 * Stores questionnaire profiles as XML files in a SaveFiles folder under Unity's persistent data
 * path, and tracks one active user profile and one active subject profile. Awake registers the
 * singleton and scans the folder. Each scan reloads the readable files into the user and subject
 * lists and makes the saved user profile with the highest id active. currentProfile hands out a
 * reference to whichever active slot GameController's activeProfileIsUser selects. SaveAnswer,
 * Save, ClearCurrentProfile and DeleteProfile all work through it, so that flag must match the
 * intended profile before they run.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;

using UnityEngine;

namespace NORSAREL
{
    public class SavedDataManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake to run; later copies destroy themselves.
        /// </summary>
        private static SavedDataManager instance;

        /// <summary>
        /// Full paths of the top-level .xml files found by the last scan; UI shows its history
        /// button only when this is non-empty.
        /// </summary>
        public string[] profileSaveDirectoraries;
        /// <summary>
        /// Filled by InitializeDirectoraries, so Save and HasSaveData need a scan to have run
        /// first.
        /// </summary>
        public string directoraryPath = string.Empty;

        /// <summary>
        /// Profiles loaded from disk plus any archived in memory; the active user profile chosen by
        /// a scan stays in this list as well.
        /// </summary>
        public List<ProfileSaveData> userProfiles = new List<ProfileSaveData>();
        public List<ProfileSaveData> subjectProfiles = new List<ProfileSaveData>();

        /// <summary>
        /// An empty name in either slot means no profile of that kind is active.
        /// </summary>
        public ProfileSaveData activeUserProfile;
        public ProfileSaveData activeSubjectProfile;

        public static SavedDataManager Instance { get { return instance; } }
        public string userName { get {
                if(activeUserProfile == null)
                {
                    return string.Empty;
                }

                return activeUserProfile.name;
        } }
        public string subjectName
        {
            get
            {
                if (activeSubjectProfile == null)
                {
                    return string.Empty;
                }

                return activeSubjectProfile.name;
            }
        }

        /// <summary>
        /// A ref return, so writes through currentProfile land in the selected field itself,
        /// including whole-object assignment.
        /// </summary>
        public ref ProfileSaveData currentProfile
        {
            get
            {
                if (GameController.Instance.activeProfileIsUser)
                    return ref activeUserProfile;

                return ref activeSubjectProfile;
            }
        }

        /// <summary>
        /// Only name and id are reset; an empty name makes the slot count as inactive for
        /// ReturnActiveProfileToArchive.
        /// </summary>
        public void ClearCurrentProfile()
        {
            currentProfile.name = string.Empty;
            currentProfile.id = 0;
        }

        /// <summary>
        /// Builds a profile with the next free id and score arrays sized to the matching
        /// questionnaire's categories. For example, four user categories give two int arrays of
        /// length 4. It then saves the profile and moves the game to questionnaire setup.
        /// </summary>
        public void CreateProfile(string name, bool isUser)
        {
            ProfileSaveData data = new ProfileSaveData();
            data.id = GetNextProfileID(isUser);
            data.isUser = isUser;
            data.name = name;

            if (isUser)
            {
                // A new user profile moves any active subject profile into subjectProfiles and
                // leaves a cleared subject slot.
                if (activeSubjectProfile.name != string.Empty)
                {
                    // archive old subject profile
                    ReturnActiveProfileToArchive(false);
                }

                int numOfUserQuestionnaireCategory = GameController.Instance.userQuestionnaire.categories.Count;
                data.categoryScore = new int[numOfUserQuestionnaireCategory];
                data.categoryMaxScore = new int[numOfUserQuestionnaireCategory];
            }
            else
            {
                int numOfSubjectCategory = GameController.Instance.subjectQuestionnaire.categories.Count;
                data.categoryScore = new int[numOfSubjectCategory];
                data.categoryMaxScore = new int[numOfSubjectCategory];
            }

            data.creationDate = DateTime.Now;

            if (isUser)
                activeUserProfile = data;
            else
                activeSubjectProfile = data;

            // Save writes currentProfile, which follows activeProfileIsUser rather than isUser, so
            // callers set that flag first, as UI.Confirmed does for subjects.
            Save();
            GameController.Instance.RunState(GameController.States.QuestionnaireSetup);
        }

        /// <summary>
        /// Returns one above the highest id among the active slot and the loaded list of that kind.
        /// For example, saved ids 1 and 3 give 4, and no profiles at all gives 1.
        /// </summary>
        public int GetNextProfileID(bool isUser)
        {
            int output = 0;

            // The rescan rebuilds both lists from disk and, when any user file exists, replaces
            // activeUserProfile with the saved user of highest id.
            InitializeDirectoraries();
            InitializeDocuments();

            if(isUser)
            {
                if (activeUserProfile.id > output)
                    output = activeUserProfile.id;

                for (int i = 0; i < userProfiles.Count; i++)
                {
                    if (userProfiles[i].id > output)
                        output = userProfiles[i].id;
                }
            }
            else
            {
                if (activeSubjectProfile.id > output)
                    output = activeSubjectProfile.id;

                for (int i = 0; i < subjectProfiles.Count; i++)
                {
                    if (subjectProfiles[i].id > output)
                        output = subjectProfiles[i].id;
                }
            }

            return output + 1;
        }

        public bool HasSaveData()
        {
            // Needs directoraryPath from a prior scan; only .xml files count.
            return Directory.GetFiles(directoraryPath, "*.xml").Length > 0;
        }

        /// <summary>
        /// Creates the folder when missing, records its file list, then loads the documents.
        /// </summary>
        private void InitializeDirectoraries()
        {
            profileSaveDirectoraries = new string[0];

            string output = Application.persistentDataPath + "/SaveFiles";

            if (!Directory.Exists(output))
            {
                Directory.CreateDirectory(output);
            }

            directoraryPath = output;
            profileSaveDirectoraries = FileNames();

            InitializeDocuments();
        }

        private void InitializeDocuments()
        {
            string[] docPaths = Directory.GetFiles(directoraryPath, "*.xml", SearchOption.TopDirectoryOnly);

            userProfiles.Clear();
            subjectProfiles.Clear();

            for (int i = 0; i < docPaths.Length; i++)
            {
                try
                {
                    ProfileSaveData data = DeserializeObject(docPaths[i]);
                    // A profile with an empty name has its file deleted instead of loaded; files
                    // that fail to open or parse are skipped by the empty catch and left on disk.
                    if (data.name == string.Empty)
                    {
                        File.Delete(docPaths[i]);
                        continue;
                    }

                    if (data.isUser)
                        userProfiles.Add(data);
                    else
                        subjectProfiles.Add(data);
                }
                catch { }
            }

            // Only the user slot is chosen here, the subject slot is left unchanged; saved user
            // ids 2 and 5 make the id-5 profile active.
            if(userProfiles.Count > 0)
            {
                List <ProfileSaveData> reorderedProfiles = userProfiles.OrderByDescending(p => p.id).ToList();
                activeUserProfile = reorderedProfiles[0];
            }
        }

        /// <summary>
        /// Does nothing when no profile of that kind is active, which is marked by an empty name.
        /// The archived profile keeps its data, and a new cleared profile takes the active slot.
        /// </summary>
        public void ReturnActiveProfileToArchive(bool isUser)
        {
            if (isUser)
            {
                if (activeUserProfile.name == string.Empty)
                {
                    return;
                }

                // Archiving happens only in memory; the next scan rebuilds this list from disk.
                userProfiles.Add(activeUserProfile);
                activeUserProfile = new ProfileSaveData();
                ClearProfile(activeUserProfile);
            }
            else
            {
                if (activeSubjectProfile.name == string.Empty)
                {
                    return;
                }

                subjectProfiles.Add(activeSubjectProfile);
                activeSubjectProfile = new ProfileSaveData();
                ClearProfile(activeSubjectProfile);
            }
        }

        /// <summary>
        /// Blanks scores, counters and flags in place; question, answer, feedback and rating arrays
        /// are not touched.
        /// </summary>
        private void ClearProfile(ProfileSaveData profile)
        {
            profile.name = string.Empty;
            profile.id = 0;
            profile.activeCategory = 0;
            profile.numberOfQuestionsAnswered = 0;
            profile.progress = 0f;
            profile.categoryScore = new int[0];
            profile.categoryMaxScore = new int[0];
            profile.questionnaireCompleted = false;
            profile.questionnaireStarted = false;
        }

        public void UpdateDirectoriesAndDocuments()
        {
            InitializeDirectoraries();
            InitializeDocuments();
        }

        /// <summary>
        /// FileMode.Open throws on a missing file; InitializeDocuments' catch absorbs that.
        /// </summary>
        private ProfileSaveData DeserializeObject(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProfileSaveData));

            ProfileSaveData output;
            using (Stream reader = new FileStream(path, FileMode.Open))
            {
                output = (ProfileSaveData)serializer.Deserialize(reader);
            }

            return output;
        }

        /// <summary>
        /// Appends one entry to each of four parallel arrays, so index i of question, answer,
        /// feedback and feedbackRating describe the same answer. The existing arrays must be
        /// non-null, since their Length is read. Each array is copied and grown by one, then the
        /// profile is written.
        /// </summary>
        public void SaveAnswer(
            string question,
            string answer,
            string[] feedback,
            int feedbackRating,
            float progress)
        {
            currentProfile.progress = progress;

            if(!currentProfile.questionnaireStarted)
            {
                currentProfile.questionnaireStarted = true;
            }

            List<string> questions = new List<string>();
            for (int i = 0; i < currentProfile.question.Length; i++)
                questions.Add(currentProfile.question[i]);
            questions.Add(question);
            currentProfile.question = questions.ToArray();

            List<string> answers = new List<string>();
            for (int i = 0; i < currentProfile.answer.Length; i++)
                answers.Add(currentProfile.answer[i]);
            answers.Add(answer);
            currentProfile.answer = answers.ToArray();

            List<string> combinedFeedback = new List<string>();
            for (int i = 0; i < currentProfile.feedback.Length; i++)
                combinedFeedback.Add(currentProfile.feedback[i]);

            // Feedback parts are joined with no separator and a space is appended, so
            // {"Good","job"} becomes "Goodjob ".
            StringBuilder feedbackSB = new StringBuilder();
            for (int i = 0; i < feedback.Length; i++)
            {
                feedbackSB.Append(feedback[i]);
            }
            combinedFeedback.Add(feedbackSB.ToString() + " ");

            currentProfile.feedback = combinedFeedback.ToArray();


            List<int> feedbackRatings = new List<int>();
            for (int i = 0; i < currentProfile.feedbackRating.Length; i++)
                feedbackRatings.Add(currentProfile.feedbackRating[i]);
            feedbackRatings.Add(feedbackRating);
            currentProfile.feedbackRating = feedbackRatings.ToArray();

            Save();
        }

        /// <summary>
        /// The file name comes from kind, name and id with spaces stripped: user "Ann Lee" with id
        /// 3 is written to "/User_AnnLee-3.xml". FileMode.Create overwrites it on each save.
        /// </summary>
        public void Save()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ProfileSaveData));

            string prefix;
            if (currentProfile.isUser)
                prefix = string.Format("/User_{0}-{1}.xml", currentProfile.name, currentProfile.id);
            else
                prefix = string.Format("/Subject_{0}-{1}.xml", currentProfile.name, currentProfile.id);


            string fileName = prefix.Replace(" ", string.Empty);

            // The full path is stored on the profile before serializing, so the file records its
            // own location for DeleteProfile.
            currentProfile.directoryPath = directoraryPath + fileName;
            currentProfile.lastSaveTime = DateTime.Now;

            FileStream writer = new FileStream(currentProfile.directoryPath, FileMode.Create);

            serializer.Serialize(writer, currentProfile);
            writer.Close();
        }

        void Awake()
        {
            if(instance != null && instance != this)
            {
                Destroy(gameObject);
            }
            else
            {
                instance = this;
            }

            // Both the kept instance and a duplicate scan the folder here.
            InitializeDirectoraries();
        }

        private string[] FileNames()
        {
            string[] docs = Directory.GetFiles(directoraryPath, "*.xml", SearchOption.TopDirectoryOnly);

            List<string> docPaths = new List<string>();

            for (int i = 0; i < docs.Length; i++)
                docPaths.Add(docs[i]);

            return docPaths.ToArray();
        }

        /// <summary>
        /// Deletes the stored file, blanks the active slot, then rescans, which may make another
        /// saved user profile active.
        /// </summary>
        public void DeleteProfile()
        {
            File.Delete(currentProfile.directoryPath);
            ClearProfile(currentProfile);
            InitializeDirectoraries();
        }
    }
}
