using SelbeRio.GameUtil;
using System.Collections.Generic;
using UnityEngine;

namespace MathUtil
{
    /// <summary>
    /// A simple math calculation.
    /// </summary>
    public class SimpleCalc
    {
        /// <summary>
        /// Type of expexted results.
        /// </summary>
        public enum ParseResult {
            SUCCES,
            INVALID_CHAR,
            TO_MANY_OPERATIONS,
            NO_OPERATION,
            NO_EQUAL,
            EMPTY_TERM,
            INVALID_TERM,
            WRONG_RESULT,
            CALC_CREATE_FAILD,
        };

        #region data
        public MathOperation operation;
        private int firstTerm;
        private int secondTerm;
        #endregion

        #region accessors
        public int FirstTerm
        {
            get
            {
                return firstTerm;
            }
        }

        public int SecondTerm
        {
            get
            {
                return secondTerm;
            }
        }
        #endregion

        #region static Functions
        /// <summary>
        /// Static creation function to checks if call is valid and creates simple matthCalc
        /// </summary>
        public static bool Create(int firstTerm, int secondTerm, MathOperation operation, out SimpleCalc calc)
        {
            // In divisions cant divide by 0 and first term must be divisible by second.
            if (operation == MathOperation.DIVISION && (secondTerm == 0 || firstTerm % secondTerm != 0))
            {
                calc = null;
                return false;
            }
            calc = new SimpleCalc(firstTerm, secondTerm, operation);
            return true;
        }
        #endregion

        #region constructor
        /// <summary>
        /// Hidden constructor, to prevent invalid operations.
        /// </summary>
        private SimpleCalc(int firstTerm, int secondTerm, MathOperation operation)
        {
            this.operation = operation;
            this.firstTerm = firstTerm;
            this.secondTerm = secondTerm;
        }
        #endregion

        #region object Functions
        /// <summary>
        /// Returns a human readable form of the calculation.
        /// </summary>
        public override string ToString()
        {
            string operationSign = "";
            switch (operation)
            {
                case MathOperation.ADDITION:
                    operationSign = "+";
                    break;
                case MathOperation.SUBTRACTION:
                    operationSign = "-";
                    break;
                case MathOperation.MULTIPLICATION:
                    operationSign = "*";
                    break;
                case MathOperation.DIVISION:
                    operationSign = "/";
                    break;
            }

            // Output has the form first+sign+second=result, e.g. 12-5=7; Equals and the
            // generator's duplicate list compare these strings.
            return firstTerm + operationSign + secondTerm + "=" + getResult();
        }

        /// <summary>
        /// Returns a human readable form the of calcualtion not nessarily in the original form (6-7 may turn into 7-6)
        /// </summary>
        /// <param name="reverse">If true reverses the order of the calculation.</param>
        public string ToString(bool reverse)
        {
            if(!reverse)
                return ToString();

            string operationSign = "";
            switch (operation)
            {
                case MathOperation.ADDITION:
                    operationSign = "+";
                    break;
                case MathOperation.SUBTRACTION:
                    operationSign = "-";
                    break;
                case MathOperation.MULTIPLICATION:
                    operationSign = "*";
                    break;
                case MathOperation.DIVISION:
                    operationSign = "/";
                    break;
            }

            // Swaps the printed terms but keeps the result of the original order, so 7-6 reversed
            // prints 6-7=1; the generator only uses this for addition and multiplication.
            return secondTerm + operationSign + firstTerm + "=" + getResult();
        }
    
        /// <summary>
        /// Returns the result of the operation.
        /// </summary>
        public int getResult()
        {
            int result = 0;
            System.Func<int, int, int> resultFunction = null;

            switch (operation)
            {
                case MathOperation.ADDITION:
                    resultFunction = (a, b) => a + b;
                    break;
                case MathOperation.SUBTRACTION:
                    resultFunction = (a, b) => a - b;
                    break;
                case MathOperation.MULTIPLICATION:
                    resultFunction = (a, b) => a * b;
                    break;
                case MathOperation.DIVISION:
                    // Integer division; Create only admits exact divisions, so nothing is
                    // truncated for calcs built through it.
                    resultFunction = (a, b) => a / b;
                    break;
            }

            // Every enum value handled above sets the function; a value outside those four would
            // leave it null here.
            result = resultFunction(firstTerm, secondTerm);

            return result;
        }
        #endregion

        #region specialChecks
        /// <summary>
        /// Chechs if calculation has a trecere, outputs spots where trecere was found.
        /// </summary>
        public bool HasTrecere(out bool[] foundSpots)
        {
            // Reports true with no spots so callers treat these operations as carrying; the
            // generator skips this check for them anyway.
            if (operation == MathOperation.DIVISION || operation == MathOperation.MULTIPLICATION)
            {
                Debug.LogWarning("trecere check not supported for division and multiplication.");
                foundSpots = new bool[0];
                return true;
            }

            // Both lists are read from the most significant digit first, so index 0 is the highest
            // place after padding.
            List<int> firstTermElements = GetIntArray(firstTerm);
            List<int> secondTermElements = GetIntArray(secondTerm);

            switch (operation)
            {
                case MathOperation.ADDITION:
                    return AdditionTrecereCheck(firstTermElements, secondTermElements, out foundSpots);
                case MathOperation.SUBTRACTION:
                    return SubtractionTrecereCheck(firstTermElements, secondTermElements, out foundSpots);
            }

            foundSpots = new bool[0];
            return false;
        }
        #endregion

        #region helpers
        ///// Operation helpers /////
        /// <summary>
        /// Specialized trecere check for the provided addition operation.
        /// </summary>
        protected bool AdditionTrecereCheck(List<int> firstTermElements, List<int> secondTermElements, out bool[] foundSpots)
        {
            // Pads the shorter term with leading zeros so digits line up by place, e.g. 95 and 7
            // become [9,5] and [0,7].
            int longestList = firstTermElements.Count > secondTermElements.Count ? firstTermElements.Count : secondTermElements.Count;

            PadList(firstTermElements, longestList);
            PadList(secondTermElements, longestList);

            foundSpots = new bool[longestList];
            bool foundTrecere = false;

            // Track wether or not orevious digit cauesed trecere.
            bool previoustrecere = false;

            // Iterate through all digits.
            for(int i = longestList - 1; i >= 0;i--)
            {
                int firstDigit = firstTermElements[i];
                // If previus digit caused a trecere, add one to current digit.
                if(previoustrecere)
                {
                    firstDigit += 1;
                    previoustrecere = false;
                }
                // Sum digits of term one and two.
                bool currrentTrecere = firstDigit + secondTermElements[i] > 9;

                //Trecere was found.
                foundSpots[i] = currrentTrecere;

                if (currrentTrecere)
                {
                    foundTrecere = true;
                    previoustrecere = true;
                }
            }

            return foundTrecere;
        }

        /// <summary>
        /// Specilized trering check for the provided substraction operation.
        /// </summary>
        protected bool SubtractionTrecereCheck(List<int> firstTermElements, List<int> secondTermElements, out bool[] foundSpots)
        {
            int longestList = firstTermElements.Count > secondTermElements.Count ? firstTermElements.Count : secondTermElements.Count;

            PadList(firstTermElements, longestList);
            PadList(secondTermElements, longestList);

            foundSpots = new bool[longestList];
            bool foundTrecere = false;

            // Track wether or not orevious digit cauesed trecere.
            bool previoustrecere = false;

            // Iterate through all digits.
            for (int i = longestList - 1; i >= 0; i--)
            {
                int firstDigit = firstTermElements[i];

                // If previus digit caused a trecere, substract fron current digit.
                if (previoustrecere)
                {
                    previoustrecere = false;
                    firstDigit -= 1;
                }

                // Term digits are never negative; negative terms give empty digit lists and report
                // no carrying or borrowing.
                bool currrentTrecere = firstDigit - secondTermElements[i] < 0;

                //Trecere was found.
                foundSpots[i] = currrentTrecere;

                // If trecere track for next digit check.
                if (currrentTrecere)
                {
                    foundTrecere = true;
                    previoustrecere = true;
                }
            }

            return foundTrecere;
        }

        ///// Util /////
        /// <summary>
        /// Adds 0 elments to shorter list until it is the same size as the long one.
        /// </summary>
        private void PadList(List<int> listToPad, int lengthToPadTo)
        {
            while (listToPad.Count < lengthToPadTo)
                listToPad.Insert(0, 0);
        }

        /// <summary>
        /// Converts number int very digit in the int array.
        /// </summary>
        private List<int> GetIntArray(int num)
        {
            List<int> listOfInts = new List<int>();
            while (num > 0)
            {
                listOfInts.Add(num % 10);
                num = num / 10;
            }
            // Digits are gathered units first, then reversed so the highest place comes first.
            listOfInts.Reverse();
            return listOfInts;
        }
        #endregion

        #region comparisons
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // Throws InvalidCastException if obj is not a SimpleCalc.
            SimpleCalc c = (SimpleCalc)obj;
            // Two calcs are equal when their printed forms match, which includes operation, both
            // terms and result.
            return this.ToString() == c.ToString();
        }

        public override int GetHashCode()
        {
            var hashCode = -428123192;
            hashCode = hashCode * -1521134295 + operation.GetHashCode();
            hashCode = hashCode * -1521134295 + firstTerm.GetHashCode();
            hashCode = hashCode * -1521134295 + secondTerm.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(SimpleCalc a, SimpleCalc b)
        {
            bool aFail = false;
            bool bFail = false;
            // Test if no operation, equals 5+1=7 works or not.
            try
            {
                // A null operand throws here, so a null side is caught and marked as failed
                // instead of crashing.
                a.ToString();
            }
            catch
            {
                aFail = true;
            }
            try
            {
                b.ToString();
            }
            catch
            {
                bFail = true;
            }

            // If any failed, XOR result, not equal if NOT both are false
            if (aFail | bFail)
            {
                // True only when both sides are null; one null side is never equal to a non-null
                // one.
                return aFail & bFail;
            }

            /// if they both succeded just compare results. ///
            return a.Equals(b);
        }

        public static bool operator !=(SimpleCalc a, SimpleCalc b)
        {
            return !(a == b);
        }
        #endregion

        #region parsers
        public static ParseResult FromString(string val, out SimpleCalc value)
        {
            // Valid chars.
            List<char> validNumbers = new List<char> {
                '0',
                '1',
                '2',
                '3',
                '4',
                '5',
                '6',
                '7',
                '8',
                '9',
            };

            // Valid operations.
            List<char> validOperations = new List<char>
            {
                '+',
                '-',
                '*',
                '/',
            };

            List<char> validChars = new List<char>();
            validChars.AddRange(validNumbers);
            validChars.AddRange(validOperations);
            validChars.Add('=');

            value = null;

            // fix common silly mistakes.
            val = val.Replace(':', '/');
            val = val.Replace('x', '*');

            // Find operations index.
            int operationIndex = -1;

            // Cehck chars.
            bool hasEqual = false;
            foreach (char c in val)
            {
                // Can only have valid chars
                if (!validChars.Contains(c))
                    return ParseResult.INVALID_CHAR;

                // Can only have one op.
                if (validOperations.Contains(c))
                {
                    // Stores the index in validOperations, which is later cast to MathOperation,
                    // so the list order must match the enum order.
                    if (operationIndex == -1)
                        operationIndex = validOperations.IndexOf(c);
                    else
                        return ParseResult.TO_MANY_OPERATIONS;
                }

                // Check for the presence of '='
                if (c == '=')
                    hasEqual = true;
            }

            // Cant continue with no operation
            if (operationIndex == -1)
                return ParseResult.NO_OPERATION;

            // Cant continue with no equal operation.
            if (!hasEqual)
                return ParseResult.NO_EQUAL;

            // Split fro previus parse.
            string calc = val.Split('=')[0];
            string result = val.Split('=')[1];

            // Split right and left terms
            string[] terms = calc.Split(validOperations[operationIndex]);

            // Cant have empty terms, ('5+' is invalid, as is '5=2+3', whose left part has no operation).
            if (terms.Length < 2 || terms[0].Trim() == "" || terms[1].Trim() == "" || result.Trim() == "")
                return ParseResult.EMPTY_TERM;

            // For now this should be handled by invalid cahr exception.
            int firstValue;
            int secondValue;
            int expectedResult;
            // Overflowing numbers fail TryParse and give INVALID_TERM.
            if (!int.TryParse(terms[0], out firstValue) || !int.TryParse(terms[1], out secondValue) || !int.TryParse(result, out expectedResult))
            {
                return ParseResult.INVALID_TERM;
            }

            // If Calc fails to create, there we some one in the terms that did not follow calculator rules, ex division with round number.
            if (!SimpleCalc.Create(firstValue, secondValue, (MathOperation)operationIndex, out value))
            {
                return ParseResult.CALC_CREATE_FAILD;
            }

            // Check for correct result, for now this is not validaded in Create.
            if (value.getResult() != expectedResult)
            {
                value = null;
                return ParseResult.WRONG_RESULT;
            }
            return ParseResult.SUCCES;
        }
        #endregion

    }

    /// <summary>
    /// A class used to generate simple math calculations.
    /// </summary>
    public class SimpleCalcGenerator : MonoBehaviour
    {
        #region variables
        /// <summary>
        /// The maximum number of times to try to generate a covculation that dosnt voilate generator rules.
        /// </summary>
        private const int MAX_GEN_ITTERATIONS = 1000;

        [Header("Operations")]
        public bool useAddition = true;
        public bool useSubstraction;
        public bool useMultiplication;
        public bool useDivision;

        [Header("Options")]
        public bool canHaveTrecere = true;
        public bool mustHaveTrecere;
        public bool multiplicationCanInvertTerms = true;
        public bool specialTrecereCheck;
        public bool[] specialTrecereCheckParams;

        public NumberRange firstTermRange;
        public NumberRange secondTermRange;
        public NumberRange resultRange;

        private Randomizer firstTermRandom;
        private Randomizer secondTermRandom;
        private Randomizer opRandom;

        private bool configured = false;
        private List<string> generated = new List<string>();
        private List<MathOperation> operations;
        #endregion

        #region configuration
        /// <summary>
        /// Make sure config is valid.
        /// </summary>
        public void Configure()
        {
            configured = false;
            // Get operations to use.
            operations = new List<MathOperation>();
            // Flag order must match MathOperation order because the index is cast to the enum.
            bool[] flags = { useAddition, useSubstraction, useMultiplication, useDivision };

            for(int i = 0; i < flags.Length;i++)
            {
                if (flags[i])
                    operations.Add((MathOperation)i);
            }

            // Cant continue if no operation is selected.
            if (operations.Count > 0)
            {
                // Created only when at least one operation is selected; every error return below
                // leaves configured false.
                opRandom = Randomizer.CreateRandomizer<SelbeRio.GameUtil.RandomizerRules.SemiRandom>(operations, false);
            }
            else
            {
                Debug.LogError("Invalid configuration, no operations where selected!");
                return;
            }

            // Cant require trecere and not support it.
            if(mustHaveTrecere && !canHaveTrecere)
            {
                Debug.LogError("Invalid configuration, mustHaveTrecere means canHaveTrecere must be true.");
                return;
            }

            // Cant require special trecere and not suport trecere.
            if(specialTrecereCheck && !canHaveTrecere)
            {
                Debug.LogError("Invalid configuration, canHaveTrecere must be true if specialTrecereCheckParams is true.");
                return;
            }

            // Cant have special trecere params and not setup trecere.
            if (specialTrecereCheckParams != null && specialTrecereCheckParams.Length != 0 && !specialTrecereCheck)
            {
                Debug.LogError("Invalid configuration, specialTrecereCheck must be true if specialTrecereCheckParams is defined.");
                return;
            }

            // Check constraints for special trecere check.
            if (specialTrecereCheck)
            {
                // Shold always be true, special implies normal.
                if (!mustHaveTrecere)
                {
                    Debug.LogError("Invalid configuration, witch specialTrecereCheck mustHaveTrecere must be true.");
                    return;
                }
                // Must provide paramenrs to speciall trecere check.
                if (specialTrecereCheckParams == null)
                {
                    Debug.LogError("Invalid configuration, canHaveTrecere must be true if specialTrecereCheckParams is true.");
                    return;
                }
                // Special trecere params must have one entry per digit of the maximum result.
                if (specialTrecereCheckParams.Length != resultRange.max.ToString().Length)
                {
                    Debug.LogError("Invalid configuration, specialTrecereCheckParams length must match the maximum number of digits of a possible result. (" + specialTrecereCheckParams.Length + "!=" + resultRange.max.ToString().Length + ")");
                    return;
                }

                // At least one element in speciall trecere params should e true, if false all params are false, this is possible, but dosnt make sense, its quivalend to mustHaveTrecere==false && specialTrecereCheck==false.
                bool elementTrue = false;
                foreach (bool p in specialTrecereCheckParams)
                {
                    if (p)
                        elementTrue = true;
                }

                if(!elementTrue)
                {
                    Debug.LogError("Invalid configuration: At least one element in specialTrecereCheckParams must be true!");
                    return;
                }
            }

            // Warn if trecere check is enabled for some operations that dont support it.
            if ((operations.Contains(MathOperation.DIVISION) || operations.Contains(MathOperation.MULTIPLICATION)) && (canHaveTrecere || mustHaveTrecere))
                Debug.LogWarning("Trecere check will not be performed for division and/or multiplication.");

            // Term randomizers are rebuilt lazily on the next GenerateCalc so range edits before
            // Configure take effect.
            firstTermRandom = null;
            secondTermRandom = null;


            configured = true;
        }
        #endregion

        #region calculationGeneration
        /// <summary>
        /// Generates simple calculation acording to generator rules. Retrun null if fail.
        /// </summary>
        public SimpleCalc GenerateCalc(bool remember = true)
        {
            if (!configured)
            {
                Debug.LogError("Must call Configure before generating any calculations!");
                return null;
            }

            if (firstTermRandom == null)
            {
                firstTermRandom = Randomizer.CreateRandomizer<SelbeRio.GameUtil.RandomizerRules.SemiRandom>(firstTermRange.min, firstTermRange.max, false);
            }

            if (secondTermRandom == null)
            {
                secondTermRandom = Randomizer.CreateRandomizer<SelbeRio.GameUtil.RandomizerRules.SemiRandom>(secondTermRange.min, secondTermRange.max, false);
            }

            // Result of the generation
            SimpleCalc calc = null;
            //Store the number of time stested to prevent blocking.
            int iter = 0;

            // Loop and try to generate calculaition, while not meeting rules.
            bool meetsConstraints = false;


            MathOperation operation = MathOperation.ADDITION;
            while (!meetsConstraints)
            {
                // Untill its false.
                meetsConstraints = true;
                // Try to generate unique valid calculation.
                int firstTerm = firstTermRange.min == firstTermRange.max ? firstTermRange.min : firstTermRandom.getRandom(false);
                int secondTerm = secondTermRange.min == secondTermRange.max ? secondTermRange.min : secondTermRandom.getRandom(false);
                operation = operations[opRandom.getRandom(true)];

                // Try to create calculaition.
                if (SimpleCalc.Create(firstTerm, secondTerm, operation, out calc))
                {
                    // Constraints checkers.
                    if (!resultRange.verify(calc.getResult(), NumberRange.ComparisonMethod.EQ))
                    {
                        // If calc result is not in result constraint , it voilates.
                        meetsConstraints = false;
                    }
                    else
                    {
                        // Dont chekc trecere for multipluication and division.
                        if (operation != MathOperation.MULTIPLICATION && operation != MathOperation.DIVISION)
                        {
                            // Check trecere exemptions.
                            bool[] spots = null;
                            // HasTrecere fills spots here or on the next check, so spots is only
                            // set if one of these ran.
                            if (!canHaveTrecere && calc.HasTrecere(out spots))
                            {
                                meetsConstraints = false;
                            }

                            if (mustHaveTrecere && !calc.HasTrecere(out spots))
                            {
                                meetsConstraints = false;
                            }

                            // Check special tercere case
                            if (specialTrecereCheck)
                            {
                                // We cant handle more trecere spots than we were initially setup with.
                                if (spots.Length > specialTrecereCheckParams.Length)
                                {
                                    Debug.LogError("Somethign went wrong, did trecere check for " + spots.Length + " but only " + specialTrecereCheckParams.Length + " are defined in specialTrecereCheckParams");
                                    return null;
                                }

                                // If trecere spots are less trecere spots provided, we need to make them equal lentgth, assuming that affter the number at the end, all other are 0.
                                else if (spots.Length < specialTrecereCheckParams.Length)
                                {
                                    var temp = new List<bool>();
                                    temp.AddRange(spots);

                                    while (temp.Count < specialTrecereCheckParams.Length)
                                    {
                                        temp.Insert(0, false);
                                    }

                                    spots = temp.ToArray();
                                }

                                // Now check.
                                for (int i = 0; i < spots.Length; i++)
                                {
                                    // Found trecere, but code config dosnt permit such a thing.
                                    if (spots[i] != specialTrecereCheckParams[i])
                                    {
                                        meetsConstraints = false;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // If unable to create, its the same as constraints voilation.
                    meetsConstraints = false;
                }

                // generated for this calculator, ignore if generated already.
                if (calc != null && generated.Contains(calc.ToString()) && remember)
                {
                    meetsConstraints = false;
                }

                // If any constraints where voilated we incremnet the number of itterations. If we reach max, return null.
                if (!meetsConstraints)
                {
                    iter++;
                    // After this many rejected candidates the call gives up and returns null, so
                    // tight ranges may fail.
                    if (iter >= MAX_GEN_ITTERATIONS)
                    {
                        Debug.LogError("MAX_GEN_ITTERATIONS reached, invalid config?");
                        return null;
                    }
                }
            }

            // Invert terms randomly in multiplication, works as a wild card
            if (operation == MathOperation.MULTIPLICATION && multiplicationCanInvertTerms)
            {
                // Invert terms.
                if (Random.Range(0f, 1f) <= 0.5f)
                {
                    // The swapped calc keeps the same product, so it is always valid and stays
                    // inside resultRange.
                    SimpleCalc.Create(calc.SecondTerm, calc.FirstTerm, operation, out calc);
                }
            }

            // Register calculation to the generate calculations list so that we dont generate it again unless requested.
            if (remember)
            {
                generated.Add(calc.ToString());

                // Do reverse remember for opsers where a+b is the same as b+a and dosnt make sense to generate again.
                if (calc.operation == MathOperation.ADDITION || calc.operation == MathOperation.MULTIPLICATION)
                {
                    // Also stores the swapped form so b+a or b*a is not generated after a+b.
                    generated.Add(calc.ToString(true));
                }
            }

            return calc;
        }
        #endregion

        #region helpers
        public static List<int> GenerateCloseNumbers(int original, NumberRange range, int count = 2)
        {
            return GenerateCloseNumbers(original, range.min, range.max, count);
        }

        public static List<int> GenerateCloseNumbers(int original, int min, int max, int count = 2)
        {
            // The message says greater than 2, but 2 is accepted.
            if (count < 2)
                throw new System.Exception("Invalid value for count, must be greater than 2");

            if (min > max)
                throw new System.Exception("min cannot be smaller than max");

            // Ensures enough distinct neighbours exist; the loop still runs forever if fewer than
            // count values within distance count of original lie in the range.
            if (max - min < count)
                throw new System.Exception("count cannot be smaller than the difference between min and max");

            if (original < min || original > max)
                throw new System.Exception("Original number isnt in the given range, this can/will caouse an infinte loop!");

            List<int> output = new List<int>();

            // Offsets run from 1 to count, so results differ from original by at most count and
            // never equal it.
            Randomizer random = new Randomizer(1, count, false);

            while (output.Count < count)
            {
                int rand = original;

                int change = random.getRandom(true);

                if(Random.Range(0f, 1f) < 0.5f)
                {
                    change *= -1;
                }

                rand += change;

                // valid number
                if (rand >= min && rand <= max && !output.Contains(rand))
                {
                    output.Add(rand);
                }
            }

            return output;
        }
        #endregion
    }
}
