/*
 * Carries the data of the HandCardMoved event: the player, the hand index the card was taken from,
 * and the destination stack.
 */
using System;

namespace PiPaPo.GameLogic
{
    public class HandCardMovedEventArgs : EventArgs
    {
        public HandCardMovedEventArgs(Player player, int handIndex, CardStack destination)
        {
            Player = player;
            HandIndex = handIndex;
            Destination = destination;
        }
        public Player Player { get; private set; }
        public int HandIndex { get; private set; }
        public CardStack Destination { get; private set; }
    }
}
