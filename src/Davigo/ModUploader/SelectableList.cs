/*
 * Keeps the list's items and the selected one. SelectElement tells OnElementSelected listeners,
 * SelectElementWithoutNotify only moves the selection, and Clear destroys each item's game object
 * and forgets the selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Davigo.ModUploader
{
    /// <summary>
    /// Holds the list's items and which one of them is selected; -1 stands for none.
    /// </summary>
    public class SelectableList : MonoBehaviour
    {
        public event Action<SelectableListItem> OnElementSelected;

        public List<SelectableListItem> ListItems { get; } = new List<SelectableListItem>();
        public SelectableListItem CurrentItem { get; private set; }

        public void Clear()
        {
            foreach (var item in ListItems)
            {
                Destroy(item.gameObject);
            }

            ListItems.Clear();
            CurrentItem = null;
        }

        public void SelectElement(SelectableListItem item)
        {
            CurrentItem = item;
            OnElementSelected?.Invoke(item);
        }

        public void SelectElement(int index)
        {
            // Any negative index clears the selection, while an index past the end throws from the
            // List indexer.
            SelectElement(index < 0 ? null : ListItems[index]);
        }

        public void SelectElementWithoutNotify(int index)
        {
            CurrentItem = index < 0 ? null : ListItems[index];
        }
    }
}
