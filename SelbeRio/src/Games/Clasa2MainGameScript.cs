namespace Games
{
    using SelbeRio.Interface.Navigation;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Generic game script.
    /// </summary>
    public class Clasa2MainGameScript<AnswerType> : MonoBehaviour
    {
        #region dataVariables
        private int goodAnswerCount;
        private int totalAskedQuestions;
        private List<AnswerType> badAnswers;
        #endregion

        #region actionlseldingFlags
        /// <summary>
        /// Starts true so answers given before the first RegisterQuestion are not counted.
        /// </summary>
        private bool alreadyAnswered = true;
        #endregion

        #region gameStateVariables
        public bool gameIsDead;
        #endregion

        #region loadingAction
        /// <summary>
        /// Called to signal end of game, calculate score and move to outro.
        /// </summary>
        public virtual void die()
        {
            gameIsDead = true;

            if (goodAnswerCount > totalAskedQuestions)
            {
                Debug.LogError("Something went wrong! Correct answer count cannot be bigger than the number of questions asked!");
                return;
            }

            // With no questions registered the percent is 0.
            float percent = totalAskedQuestions == 0 ? 0 : (goodAnswerCount * 100) / (float)totalAskedQuestions;

            Clasa2ScoreHolder.LastScore = 100;
            // Bands: up to 16% gives 0, below 50% gives 50, below 83% gives 75, else 100; e.g. 5
            // of 6 is 83.3% and gives 100.
            if (percent <=  16)
                Clasa2ScoreHolder.LastScore = 0;
            else if (percent > 16 && percent < 50)
                Clasa2ScoreHolder.LastScore = 50;
            else if (percent >= 50 && percent < 83)
                Clasa2ScoreHolder.LastScore = 75;
            else if (percent >= 50 && percent >= 83)
                Clasa2ScoreHolder.LastScore = 100;

            Debug.Log("GAME DONE WITH SCORE: " + Clasa2ScoreHolder.LastScore + " out of 100, should load outro screen");

            // Rounds down to a multiple of 25; the band values already are, so this keeps them
            // unchanged.
            Clasa2ScoreHolder.LastScore = Mathf.FloorToInt(Clasa2ScoreHolder.LastScore / 25f) * 25;

            Debug.Log("Last score:" + Clasa2ScoreHolder.LastScore);

            Navigator.getInstance().LoadLevel("Outro");
        }
        #endregion

        #region questionHandling
        /// <summary>
        /// Registers a new question in the list of all opened questions
        /// <param name="keepBadAnswers">Controls if the counter for bad answers that equal to the one just given should reuse the buffer.</param>
        /// </summary>
        public void RegisterQuestion(bool keepBadAnswers = false)
        {
            // Resetting the list means a repeated wrong answer counts as new for the next question
            // unless keepBadAnswers is true.
            if (!keepBadAnswers || badAnswers == null)
            {
                badAnswers = new List<AnswerType>();
            }
            totalAskedQuestions++;

            alreadyAnswered = false;
        }

        /// <summary>
        /// Checks if the provided answer was not already given as a bad answer.
        /// </summary>
        public bool IsUniqueBadAnswer(AnswerType answer)
        {
            if(badAnswers == null)
            {
                Debug.LogError("Must call RegisterQuestion first!");
                return false;
            }

            return !badAnswers.Contains(answer);
        }

        /// <summary>
        /// Registers an answer as good or bad.
        /// 
        /// Returns true if answer is registered.
        /// Returns false if answer was already registered and was denied.
        /// </summary>
        /// <param name="good">Specifies if the answer is good or bad</param>
        /// <param name="answer">Specifies the answer that was given, necessary to count multiple attempts of the same bad answer as a single fault.</param>
        public bool RegisterAnswer(bool good, AnswerType answer)
        {
            if(badAnswers == null)
            {
                Debug.LogError("Must call RegisterQuestion first!");
                return false;
            }

            // Wrong answers are recorded even after the question was scored, so IsUniqueBadAnswer
            // still sees them.
            if (!good && !badAnswers.Contains(answer))
            {
                badAnswers.Add(answer);
            }

            // Only the first answer per question counts toward the score; later ones are refused.
            if (!alreadyAnswered)
            {
                if (good)
                {
                    goodAnswerCount++;
                }

                alreadyAnswered = true;
                return true;
            }
            else
            {
                Debug.LogWarning("Did not register answer, since one was already registered for this question!");
            }

            return false;
        }
        #endregion
    }
}
