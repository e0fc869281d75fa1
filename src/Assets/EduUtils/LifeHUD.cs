using UnityEngine;

namespace EduUtils.Visual
{
    /// <summary>
    /// Shows the lives left: one child icon a life.
    /// </summary>
    public class LifeHUD : MonoBehaviour
    {
        /// <summary>
        /// Hides one life icon and returns the lives left.
        /// </summary>
        public int decreaseLifes()
        {
            int lifes = 0;
            GameObject lastLife = null;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    lifes++;
                    lastLife = transform.GetChild(i).gameObject;
                }
            }
            if (lastLife != null)
            {
                lastLife.SetActive(false);
                lifes--;
            }
            return lifes;
        }
    }
}
