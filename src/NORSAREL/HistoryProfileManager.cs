/*
 * Keeps the linked questions page showing the chosen profile. After base initialization it takes
 * the selected button's profile, and on every selection change it takes the clicked button's
 * profile. Both steps are skipped when no page is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace NORSAREL
{
    public class HistoryProfileManager : ProfilePageManager
    {
        [SerializeField]
        private ProfileQuestionsPage profileQuestionsPage;

        public override void Initialize(bool isUser)
        {
            base.Initialize(isUser);
            if (profileQuestionsPage)
            {
                profileQuestionsPage.profile = selectedProfileButton.profile;
            }
        }

        public override void UpdateActiveUser(ProfileSelection profileButton)
        {
            base.UpdateActiveUser(profileButton);
            if (profileQuestionsPage)
            {
                profileQuestionsPage.profile = profileButton.profile;
            }
        }
    }
}
