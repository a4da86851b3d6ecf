/*
 * Marks a GameObject as an app screen, tagged in the Inspector with its ScreenType.
 */
using UnityEngine;

namespace Davigo.ModUploader
{
    public class AppScreen : MonoBehaviour
    {
        [SerializeField]
        private ScreenType screenType;
        public ScreenType ScreenType => screenType;
    }
}
