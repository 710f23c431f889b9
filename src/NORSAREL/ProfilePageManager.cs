using UnityEngine;
using UnityEngine.UI;

namespace NORSAREL
{
    /// <summary>
    /// Highlights one selected profile button, and shows the continue button only while a selection
    /// exists.
    /// </summary>
    public class ProfilePageManager : MonoBehaviour
    {
        [SerializeField] private ProfileSelection profileSelectionPrefab;
        [SerializeField] private Transform contentsContainer;
        [SerializeField] private Button continueButton;
        [SerializeField] protected ProfileSelection selectedProfileButton;

        public virtual void UpdateActiveUser(ProfileSelection profileButton)
        {
            if (selectedProfileButton != null)
            {
                // The previous selection reverts to cyan, the colour used for unselected profiles.
                selectedProfileButton.image.color = Color.cyan;
            }
            selectedProfileButton = profileButton;
            selectedProfileButton.image.color = Color.green;
        }

        public void ClearProfiles()
        {
            for (int c = 0; c < contentsContainer.childCount; c++)
            {
                // Destroy is deferred until the end of the frame, so childCount stays stable
                // during this loop.
                Destroy(contentsContainer.GetChild(c).gameObject);
            }
        }

        private void Update()
        {
            continueButton.gameObject.SetActive(selectedProfileButton != null);
        }
    }
}
