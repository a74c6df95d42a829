using UnityEngine;
using SelbeRio.Visual;

namespace MathUtil
{
    /// <summary>
    /// Shows a number typed digit by digit into ObjectSequence slots and exposes it as an int.
    /// </summary>
    public class MathNumberTyper : MonoBehaviour
    {
        /*
         Keyboard serves as the interface for the GUI key pressing, 
         it should have the numerical keys as well as a row with the special keys DELETE, DIVIDE, ADD ...
         */
        public MathKeyboard keyboard;

        /*This specifies if you want to use blinking animation for the Carret*/
        public bool useBlinkers;

        /*Digits array specifies the sequences of objects that will be used to draw the numbers,
         in the order the digits are typed
         */
        public ObjectSequence[] digits;

        /*Index of the sequence child that is shown for an empty digit.
         */
        public int NoValueIndex = 10;

        /* Set this to false if you want to disable typing in this typer
         */
        public bool canType = true;

        /// <summary>
        /// Serialized copy of Value for the Inspector; it is refreshed when a digit is typed.
        /// </summary>
        [SerializeField]
        [ReadOnly] protected int value;
        /// <summary>
        /// Reads slots right to left and skips trailing empty ones. E.g. [2,3,empty] gives 23,
        /// [2,empty,4] gives 204 since inner empties count as 0, and all empty gives 0.
        /// </summary>
        public int Value
        {
            get
            {

                //Combining the digits into ONE value.
                int result = 0;
                int placeHolder = 0;
                bool iChanged = false;

                //We need to parse the digits array from Right to Left
                for (int i = digits.Length - 1; i >= 0; i--)
                {
                    //First we scip any number specified with NoValueIndex
                    //This allows us to specify a number with LESS digits. like 32 and 234.
                    if (!iChanged)
                    {
                        if (digits[i].CurrentChildIndex == NoValueIndex)
                        {
                            continue;
                        }
                        iChanged = true;
                    }
                    // The child index is the digit itself, so child n of every sequence must show
                    // digit n.
                    int digitValue = digits[i].CurrentChildIndex == NoValueIndex ? 0 : digits[i].CurrentChildIndex;

                    if (placeHolder > 0)
                    {
                        result += digitValue * (int)Mathf.Pow(10, placeHolder);
                    }
                    else
                    {
                        result += digitValue;
                    }

                    placeHolder++;
                }
                return result;
            }

        }

        /// <summary>
        /// Empties every slot and moves typing back to the first slot.
        /// </summary>
        public void Clear()
        {

            //Set all the sequences to "NO VALUE SYMBOL (TYPICALY EMPTY)"
            foreach (var child in digits)
            {
                child.setCurrentChildIndex(NoValueIndex);
            }

            currentTypingIndex = 0;
        }




        int currentTypingIndex;

        /*
        The Start  - where we assign the events to the buttons from the MathKeyboard.
        */
        void Start()
        {


            if (keyboard != null)
            {

                // Only a warning: those keys still fire events, and the handler below acts only on
                // NUMBER and DELETE.
                if(keyboard.DivideKey != null || keyboard.AddKey != null || keyboard.SubKey != null || keyboard.MultiplyKey != null)
                {
                    Debug.LogWarning("MathNumberTyper only supports numbers and delete, but the assigned keyboard has other keys, those will be ignored!");
                }



                keyboard.MathKeyPressed += delegate (MathKeyType keyType, int keyValue, GameObject key)
                {


                    /*I've set up the following for number, but you can override it for every signal.
                       Lets say you want a picker for a special number, or time for example. You can replace , MathKeyType.NUMBER: with something.
                       */

                    //Each number has a value, and resolves to index in the numberKeys array. You saw that in the MathKeyboard class;

                    if (!canType)
                        return;

                    if (keyType == MathKeyType.NUMBER)
                    {
                        //Stops in case we enter more digits than our digits array contains.
                        if (currentTypingIndex < digits.Length)
                        {

                            //Set the proper sequence.
                            digits[currentTypingIndex].setCurrentChildIndex(keyValue);
                            value = Value;

                            currentTypingIndex++;

                            showCarret();

                        }

                    }

                    /*You can also override the special keys and make the one that make sense, like DELETE
                     *Delete iterates backwards and sets the value to NoValueIndex
                     */
                    else if (keyType == MathKeyType.DELETE)
                    {
                        // Steps back onto the most recently typed slot. At the first slot the
                        // index stays 0, and slot 0 is cleared.
                        if (currentTypingIndex > 0)
                        {
                            currentTypingIndex--;
                        }

                        digits[currentTypingIndex].setCurrentChildIndex(NoValueIndex);

                        showCarret();
                    }
                };

            }

            showCarret();

        }

        private void showCarret()
        {
            if (useBlinkers)
            {
            }
        }
    }
}
