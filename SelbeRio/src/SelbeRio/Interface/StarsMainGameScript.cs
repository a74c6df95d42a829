/*
 * Base game script that counts questions and answers and turns them into a 0 to 100 star score
 * when the game ends. RegisterQuestion must come before RegisterAnswer, because it creates the
 * bad-answer list and opens a new question. Only the first answer to a question can count as good;
 * later answers are stored only if they are bad and not yet recorded. die() then stores the
 * rounded percentage in StarsScoreHelper and loads the Outro level.
 */
using System.Collections.Generic;
using UnityEngine;
using SelbeRio.Interface.Navigation;

namespace SelbeRio.Interface
{


    public class StarsMainGameScript<AnswerType> : CustomGameScript
    {
        /// <summary>
        /// When true, bad answers are kept across questions, so the same wrong answer is recorded
        /// once per game instead of once per question.
        /// </summary>
        public bool keepBadAnswers = false;

        List<AnswerType> badAnswers;
        int totalAskedQuestions = 0;
        int goodAnswerCount = 0;

        bool answered = false;

        /// <summary>
        /// Returns true if the answer was registered (not a doubled unique answer).
        /// </summary>
        /// <returns></returns>
        public bool RegisterAnswer(AnswerType answer, bool isGood)
        {
            if (badAnswers == null)
            {
                Debug.LogError("Call RegisterQuestion first!");
                return false;
            }

            // Only the first answer after RegisterQuestion can increase goodAnswerCount; a later
            // good answer is rejected.
            if (!answered)
            {
                answered = true;
                if (isGood)
                {
                    goodAnswerCount++;
                    return true;
                }
            }

            if (!isGood && IsUniqueBadAnswer(answer))
            {
                badAnswers.Add(answer);
                return true;
            }
            else
            {

                Debug.LogWarning("Did not register good answer, since one was already registered for this question!");
            }

            return false;
        }

        /// <summary>
        /// Call when you want to start a new question, to keep track of the number of questions and reset the bad answers, if so desired.
        /// </summary>
        public void RegisterQuestion()
        {

            // Clears the bad answers on every question unless keepBadAnswers is set, but always
            // creates the list the first time.
            if (!keepBadAnswers || badAnswers == null)
            {
                badAnswers = new List<AnswerType>();
            }

            totalAskedQuestions++;
            answered = false;
        }

        public bool IsUniqueBadAnswer(AnswerType answer)
        {
            if (badAnswers == null)
            {
                Debug.LogWarning("Call RegisterBadAnswer or ResetBadAnswers first!");
                return false;
            }

            return !badAnswers.Contains(answer);
        }


        /// <summary>
        /// The state value is ignored; scoring always goes through die().
        /// </summary>
        public override void die(int state)
        {
            Debug.LogWarning("Use die() without int param isntead!");
            die();
        }

        public void die()
        {
            gameIsDead = true;

            if (goodAnswerCount > totalAskedQuestions)
            {
                Debug.LogError("Something went wrong! Correct answer count cannot be bigger than the number of questions asked!");
                return;
            }

            //get the percentage of good answers
            StarsScoreHelper.LastScore = this.totalAskedQuestions == 0 ? 0 : Mathf.RoundToInt(goodAnswerCount * 100f / this.totalAskedQuestions);

            Debug.Log("GAME DONE WITH SCORE: " + StarsScoreHelper.GetScore() + " out of 100, should load outro screen");

            Navigator.getInstance().LoadLevel("Outro");
        }
    }
}
