using UnityEngine;

namespace EduUtils.Common
{
    public static class ArrayUtils
    {
        /// <summary>
        /// Shuffles the array in place.
        /// </summary>
        public static void randomize<T>(ref T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                T swap = array[i];
                array[i] = array[j];
                array[j] = swap;
            }
        }
    }

    /// <summary>
    /// Shows a field in the inspector without letting it be edited.
    /// </summary>
    public class ReadOnlyAttribute : PropertyAttribute
    {
    }
}
