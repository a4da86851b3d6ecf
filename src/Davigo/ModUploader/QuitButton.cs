/*
 * Quits the application when the Button on the same GameObject is clicked; Application.Quit has no
 * effect in the Editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class QuitButton : MonoBehaviour
    {
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
               Application.Quit(); 
            });
        }
    }
}
