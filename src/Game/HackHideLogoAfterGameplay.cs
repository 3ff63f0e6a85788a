/*
 * When the object is enabled after gameplay has run this session, the logo image is made fully
 * transparent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class HackHideLogoAfterGameplay : MonoBehaviour
    {
        [SerializeField]
        private Image logoImage;

        void OnEnable()
        {
            if (GameplayManager.HasPlayedThisSession)
                logoImage.color = new Color(0f, 0f, 0f, 0f);
        }

    }
}
