/*
 * Carries the data of the CardMoved event raised by PiPaPoGame.Move: the source pile's owner, and
 * the two stacks the top card went between.
 */
using System;

namespace PiPaPo.GameLogic
{
    public class CardMovedEventArgs : EventArgs
    {
        public CardMovedEventArgs(Player player, CardStack source, CardStack destination)
        {
            this.Player = player;
            Source = source;
            Destination = destination;
        }

        public Player Player { get; private set; }
        public CardStack Source { get; private set; }
        public CardStack Destination { get; private set; }
    }
}
