using UnityEngine;

namespace Davigo.ModUploader
{
    /// <summary>
    /// Finds the one T in the scene, inactive ones included, and keeps it until it is destroyed.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>(true);
                }

                return instance;
            }
        }
    }
}
