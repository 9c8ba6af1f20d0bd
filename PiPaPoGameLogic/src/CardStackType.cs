/*
 * Kinds of pile; the game's move rules branch on these values.
 */
namespace PiPaPo.GameLogic
{
    public enum CardStackType
    {
        GoalPile = 0,
        DiscardPile = 1,
        PlayingPile = 2,
        DrawPile = 3
    }
}
