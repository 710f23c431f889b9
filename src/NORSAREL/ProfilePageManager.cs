/*
 * Fills the profile list page with one ProfileSelection row per saved user or subject profile and
 * tracks the highlighted row, green when selected and cyan otherwise. Rows call UpdateActiveUser
 * when clicked. Continue and Delete then act on the selected row's profile, either starting
 * questionnaire setup or asking UI for confirmation. Update shows the continue button only while a
 * row is selected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace NORSAREL
{
    public class ProfilePageManager : MonoBehaviour
    {
        [SerializeField] private ProfileSelection profileSelectionPrefab;
        [SerializeField] private Transform contentsContainer;
        [SerializeField] private Button continueButton;
        /// <summary>
        /// Null until a row is chosen or Initialize picks one; ContinueWithSelectedProfile doesn't
        /// check it and relies on the continue button being hidden while it is null.
        /// </summary>
        [SerializeField] protected ProfileSelection selectedProfileButton;

        /// <summary>
        /// Lists the saved profiles of one kind. The active profile's row is selected, else the
        /// first row.
        /// </summary>
        public virtual void Initialize(bool isUser)
        {
            // Old rows are destroyed before new ones are made, so repeated calls don't stack rows.
            ClearProfiles();
            selectedProfileButton = null;

            List<ProfileSaveData> profiles = isUser ? SavedDataManager.Instance.userProfiles : SavedDataManager.Instance.subjectProfiles;
            ProfileSaveData activeProfile = isUser ? SavedDataManager.Instance.activeUserProfile : SavedDataManager.Instance.activeSubjectProfile;
            ProfileSelection firstRow = null;
            for (int i = 0; i < profiles.Count; i++)
            {
                ProfileSaveData profile = profiles[i];
                // A profile archived after its file was read is in the list twice, and is listed
                // once.
                if (profiles.FindIndex(p => p.id == profile.id) < i)
                {
                    // With ids 4, 7, 4, FindIndex returns 0 for the third entry, so that entry is
                    // skipped.
                    continue;
                }
                // activeProfile must not be null, because its id is read for every row.
                bool isActive = profile.id == activeProfile.id;
                ProfileSelection row = Instantiate(profileSelectionPrefab, contentsContainer);
                row.Initialize(this, ref profile, isActive);
                if (firstRow == null)
                {
                    firstRow = row;
                }
                if (isActive)
                {
                    selectedProfileButton = row;
                }
            }

            if (selectedProfileButton == null && firstRow != null)
            {
                // With no active row, the first row is highlighted through UpdateActiveUser so
                // that one row is selected; an empty list leaves nothing selected.
                UpdateActiveUser(firstRow);
            }
        }

        public virtual void UpdateActiveUser(ProfileSelection profileButton)
        {
            // Only the previous row is reset to cyan, so no more than one row is green at a time.
            if (selectedProfileButton != null)
            {
                selectedProfileButton.image.color = Color.cyan;
            }
            selectedProfileButton = profileButton;
            selectedProfileButton.image.color = Color.green;
        }

        /// <summary>
        /// Resumes the selected profile where it was saved.
        /// </summary>
        public void ContinueWithSelectedProfile()
        {
            SavedDataManager.Instance.currentProfile = selectedProfileButton.profile;
            GameController.Instance.ToggleQuestionnaireProfileSelection(false);
            GameController.Instance.RunState(GameController.States.QuestionnaireSetup);
        }

        /// <summary>
        /// Asks whether to delete the selected profile; UI.Confirmed does the rest.
        /// </summary>
        public void DeleteSelectedProfile()
        {
            if (selectedProfileButton == null)
            {
                return;
            }
            SavedDataManager.Instance.currentProfile = selectedProfileButton.profile;
            GameController.Instance.ToggleQuestionnaireProfileSelection(false);
            UI.Instance.ToggleConfirmation(true, "Delete the profile of <b>" + selectedProfileButton.profile.name + "</b>?", UI.ConfirmationState.DeleteProfile);
        }

        public void ClearProfiles()
        {
            for (int c = 0; c < contentsContainer.childCount; c++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same
                // through the loop and every old child is removed, while rows made later in the
                // same call are kept.
                Destroy(contentsContainer.GetChild(c).gameObject);
            }
        }

        private void Update()
        {
            continueButton.gameObject.SetActive(selectedProfileButton != null);
        }
    }
}
