/*
 * One row in the profile list: Initialize colors it, keeps its profile and fills its labels, and a
 * click passes the row to its ProfilePageManager through SelectProfile.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NORSAREL
{
    public class ProfileSelection : MonoBehaviour
    {
        public ProfilePageManager userProfilesPage;
        public Image image;
        public ProfileSaveData profile;
        public bool isActive;

        [SerializeField] private TMP_Text idText, nameText, percentageText, lastSavedDateText;

        public void Initialize(ProfilePageManager userProfilesPage, ref ProfileSaveData saveData, bool isActive)
        {
            this.userProfilesPage = userProfilesPage;
            if (isActive)
            {
                this.image.color = Color.green;
            }
            else
            {
                this.image.color = Color.cyan;
            }
            this.profile = saveData;
            this.isActive = isActive;

            // D3 pads the id to three digits, so 7 shows as 007.
            idText.text = profile.id.ToString("D3");
            nameText.text = profile.name;
            // A progress of 0.5 shows as "50 %"; the escaped percent sign is literal text, so the
            // value is not scaled by 100 a second time.
            percentageText.text = (profile.progress * 100f).ToString("#00 \\%");
            lastSavedDateText.text = "LAST SAVE: " + profile.lastSaveTime.ToString("dd/MMMM/yyyy HH:mm:ss");
        }

        public void SelectProfile()
        {
            userProfilesPage.UpdateActiveUser(this);
        }

    }
}
