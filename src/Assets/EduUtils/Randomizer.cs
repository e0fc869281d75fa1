using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

namespace EduUtils.GameUtil
{
    /// <summary>
    /// Draws numbers from min..max (inclusive), or from the indices of an array.
    /// </summary>
    public class Randomizer
    {
        public RandomRule randomRule;

        public Randomizer(int min, int max, bool autoReset = true)
        {
            randomRule = new RandomRule(min, max, autoReset);
        }

        public Randomizer(Array array, bool autoReset = true) : this(0, array.Length - 1, autoReset)
        {
        }

        /// <summary>
        /// A unique draw takes a number that was not drawn since the last Reset; any other draw takes any number.
        /// </summary>
        public int getRandom(bool unique = true)
        {
            return randomRule.Draw(unique);
        }
    }

    /// <summary>
    /// The bag of numbers behind a Randomizer. With autoReset it fills itself again once it runs dry;
    /// without, a dry bag draws any number until Reset.
    /// </summary>
    public class RandomRule
    {
        private readonly int min;
        private readonly int max;
        private readonly bool autoReset;
        private readonly List<int> drawn = new List<int>();
        private int lastBlock;

        public RandomRule(int min, int max, bool autoReset)
        {
            this.min = min;
            this.max = max;
            this.autoReset = autoReset;
        }

        public bool hasNumbersLeft()
        {
            return drawn.Count <= max - min;
        }

        public void Reset()
        {
            drawn.Clear();
        }

        public int getLastBlock()
        {
            return lastBlock;
        }

        internal int Draw(bool unique)
        {
            if (unique && autoReset && !hasNumbersLeft())
            {
                Reset();
            }
            if (unique && hasNumbersLeft())
            {
                int[] left = Enumerable.Range(min, max - min + 1).Except(drawn).ToArray();
                lastBlock = left[Random.Range(0, left.Length)];
                drawn.Add(lastBlock);
            }
            else
            {
                lastBlock = Random.Range(min, max + 1);
            }
            return lastBlock;
        }
    }
}
