using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Interface
{
    /// <summary>
    /// The games' link to the platform: questions and answers are recorded, die ends the game.
    /// </summary>
    public abstract class MainGameScript<T> : MonoBehaviour
    {
        public bool gameIsDead;

        private readonly List<T> badAnswers = new List<T>();
        private int questionCount;
        private int goodAnswerCount;
        private int badAnswerCount;

        /// <summary>
        /// Ends the game once: 1 won, 0 lost.
        /// </summary>
        public void die(int result)
        {
            if (gameIsDead)
            {
                return;
            }
            gameIsDead = true;
            Debug.Log($"die({result}): {(result == 1 ? "won" : "lost")} after {questionCount} questions, {goodAnswerCount} good and {badAnswerCount} bad answers");
        }

        /// <summary>
        /// Starts the record of a new question. The platform's flag is kept in its signature only.
        /// </summary>
        public void RegisterQuestion(bool newRecord = true)
        {
            questionCount++;
            badAnswers.Clear();
        }

        public void RegisterAnswer(bool good, T answer)
        {
            if (good)
            {
                goodAnswerCount++;
                return;
            }
            badAnswerCount++;
            badAnswers.Add(answer);
        }

        /// <summary>
        /// False once this answer was registered bad for the current question.
        /// </summary>
        public bool IsUniqueBadAnswer(T answer)
        {
            return !badAnswers.Contains(answer);
        }
    }
}
