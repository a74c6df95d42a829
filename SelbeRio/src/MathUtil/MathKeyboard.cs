using UnityEngine;
using SelbeRio.Events;

namespace MathUtil
{
    /// <summary>
    /// On-screen keyboard that raises MathKeyPressed with a key type and, for digits, the key's
    /// index in numberKeys.
    /// </summary>
    public class MathKeyboard : MonoBehaviour
    {

        /*
        Populate the numberKeys array and the special key fields to make the Keyboard functional

        The numberKeys array should match up the keys to numbers. 
        Like: index 3 should be the number 3 key, index 7 the number 7 key. 
        */

        public GameObject[] numberKeys;
        public GameObject AddKey;
        public GameObject SubKey;
        public GameObject MultiplyKey;
        public GameObject DivideKey;
        public GameObject DeleteKey;

        /// <summary>
        /// Filled in Start in MathKeyType order; a key's index here is cast to its MathKeyType.
        /// </summary>
        private GameObject[] specialKeys;
        public GameObject EqualKey; //in case you need a buton for the result of the equation;

        public delegate void MathKeyDelegate(MathKeyType keyType, int keyValue, GameObject key);
        public event MathKeyDelegate MathKeyPressed;

        void Start()
        {


            /*Be cautious, in the specialKeys array the order of the keys is specified,
             * meaning index 0 contains the DeleteKey which is of value 0 in the MathKeyType enum
             * AddKey has index 1 in the specialKeys and index 1 in the MathKeysType enum
             * same for all the others, AS LONG AS THE INDEXES DONT CHANGE IN THE ENUM.
             */
            specialKeys = new GameObject[]
            {
                DeleteKey, AddKey, SubKey, MultiplyKey, DivideKey, EqualKey
            };







            //Assigning method calls to the mouse events from the MouseEventSystem you attached earlier
            foreach (GameObject key in specialKeys)
            {
                // Unassigned special keys are skipped, but their null slot stays in the array, so
                // the other indexes still line up with the enum.
                if (key != null)
                {
                    key.GetOrAddComponent<MouseEventSystem>().MouseEvent += delegate (GameObject target, MouseEventType type) {
                        if (type == MouseEventType.CLICK)
                        {
                            SpecialKeyClick(target);
                        }

                    };
                }
            }

            // Every entry must be assigned; unlike the special keys there is no null check.
            foreach (GameObject key in numberKeys)
            {

                //Attaching MouseEventSystem
                key.GetOrAddComponent<MouseEventSystem>().MouseEvent += delegate (GameObject target, MouseEventType type) {
                    if (type == MouseEventType.CLICK)
                    {
                        doNumberClick(target);
                    }
                };

            }
        }

        private void doNumberClick(GameObject target)
        {
            // The digit sent is the key's position in numberKeys, so entry 3 must be the "3" key.
            int value = System.Array.IndexOf(numberKeys, target);

            if (MathKeyPressed != null)
            {
                //Invoke fires the event with the needed parameters
                MathKeyPressed.Invoke(MathKeyType.NUMBER, value, target);
            }
        }


        private void SpecialKeyClick(GameObject target)
        {
            // E.g. MultiplyKey at index 3 is sent as (MathKeyType)3.
            MathKeyType type = (MathKeyType)System.Array.IndexOf(specialKeys, target);

            // Special keys always send -1 as the value.
            if(MathKeyPressed != null)
            {
                //Invoke fires the event with the needed parameters
                MathKeyPressed.Invoke(type, -1, target);
            }
        }
    }
}
