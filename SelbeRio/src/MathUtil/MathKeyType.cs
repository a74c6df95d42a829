/// <summary>
/// The special keys come first in MathKeyboard's specialKeys order.
/// </summary>
public enum MathKeyType
{
    DELETE,
    ADD,
    SUB,
    MULTIPLY,
    DIVIDE,
    EQUAL,
    NUMBER,
}
