// Stand-in for the TextMeshPro text and input field components.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        /// <summary>
        /// A plain field; TextMeshPro's text property also redraws the mesh.
        /// </summary>
        public string text;
    }

    public class TMP_InputField : MonoBehaviour
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        private string inputText = "";

        public string text
        {
            get => inputText;
            set
            {
                if (inputText == value)
                    return;

                inputText = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
