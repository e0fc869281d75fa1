/*
 * Keeps one child of its transform active at a time. setCurrentChildIndex shows the child at the
 * index and hides the rest, and setRandomCurrentChildIndex picks any index below childCount.
 * children builds a new array from the transform on every read.
 */
using System.Linq;
using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// Shows one child of its transform at a time.
    /// </summary>
    public class ObjectSequence : MonoBehaviour
    {
        // Each child's ObjectSequence, filled in Awake.
        public Component[] SavedComponents;

        /// <summary>
        /// Starts at 0, so CurrentChild is the first child until an index is set, which is the
        /// child Scenes.Sequence leaves showing.
        /// </summary>
        private int currentChildIndex;

        public GameObject[] children
        {
            get
            {
                GameObject[] result = new GameObject[transform.childCount];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = transform.GetChild(i).gameObject;
                }
                return result;
            }
        }

        public int CurrentChildIndex
        {
            get { return currentChildIndex; }
        }

        public GameObject CurrentChild
        {
            get { return transform.GetChild(currentChildIndex).gameObject; }
        }

        void Awake()
        {
            SavedComponents = children.Select(x => x.GetComponent<ObjectSequence>()).Where(x => x != null).ToArray();
        }

        public void setCurrentChildIndex(int index)
        {
            currentChildIndex = index;
            for (int i = 0; i < transform.childCount; i++)
            {
                // An index outside the child range hides every child.
                transform.GetChild(i).gameObject.SetActive(i == index);
            }
        }

        public void setRandomCurrentChildIndex()
        {
            setCurrentChildIndex(Random.Range(0, transform.childCount));
        }
    }
}
