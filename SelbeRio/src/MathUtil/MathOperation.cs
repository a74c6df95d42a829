/// <summary>
/// The order matches SimpleCalc's operation signs (+ - * /) and SimpleCalcGenerator's flags.
/// </summary>
public enum MathOperation
{
    ADDITION,
    SUBTRACTION,
    MULTIPLICATION,
    DIVISION,
}
