/*
 * Card suits. Jokers carry Unknown until a playing pile assigns one.
 */
namespace PiPaPo.GameLogic
{
    public enum CardSuit
    {
        Unknown,
        Red,
        Green,
        Yellow,
        Blue
    }
}
