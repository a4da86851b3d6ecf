using System;
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class SelectableListItem : MonoBehaviour
    {
        public event Action OnSelect;
        public event Action OnDeselect;

        private void Awake()
        {
            // A click selects the item, or deselects it when it is already the list's current item.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (GetComponentInParent<SelectableList>().CurrentItem == this)
                {
                    OnDeselect?.Invoke();
                }
                else
                {
                    OnSelect?.Invoke();
                }
            });
        }
    }
}
