/*
 * Plays one turn automatically for a computer seat, using PiPaPoGame's public move checks and
 * moves. Play repeats a step that tries the goal pile, then the hand, then the discard piles,
 * taking the first that moves anything. It stops when a step moves nothing or the goal pile is
 * empty. If the goal pile still holds cards, it then discards one hand card. Thread.Sleep blocks
 * the calling thread for ComputerPlayerDelay after moves.
 */
using System;
using System.Linq;
using System.Threading;

namespace PiPaPo.GameLogic
{
    public class ComputerPlayer : Player
    {
        public ComputerPlayer(PiPaPoGame game)
            : base(game)
        {

        }

        public virtual void Play()
        {
            bool moved = false;
            do
            {
                // The || stops at the first helper that moves, so each step retries goal pile
                // cards before hand or discard cards.
                moved = PlayGoalPile() || PlayHandCard() || PlayDiscardCard();
            }
            while (moved && GoalPile.Count > 0);
            if (GoalPile.Count > 0)
            {
                DiscardHandCard();
            }
            Thread.Sleep(Game.ComputerPlayerDelay);
        }

        /// <summary>
        /// Makes another pass over all playing piles while the last move in a pass left cards on
        /// the goal pile, because the new top card may fit a pile that was already checked.
        /// </summary>
        private bool PlayGoalPile()
        {
            bool moved = false;
            bool movedLast = false;

            do
            {
                movedLast = false;
                for (int i = 0; i < Game.PlayingPiles.Length; i++)
                {
                    if (Game.CanMove(GoalPile, Game.PlayingPiles[i]))
                    {
                        Game.Move(GoalPile, Game.PlayingPiles[i]);
                        moved = true;
                        if (GoalPile.Count == 0)
                        {
                            movedLast = false;
                        }
                        else
                        {
                            movedLast = true;
                            Thread.Sleep(Game.ComputerPlayerDelay);
                        }
                    }
                }
            }
            while (movedLast);
            return moved;
        }

        private bool PlayHandCard()
        {
            if (this.Hand.Count == 0)
            {
                Game.DealHandCards(this);
            }
            // Returns after one move, because MoveHand removes the card and shifts the indexes of
            // the rest of the hand.
            for (int i = 0; i < this.Hand.Count; i++)
            {
                foreach (CardStack pile in Game.PlayingPiles)
                {
                    if (Game.CanMoveHand(this, i, pile))
                    {
                        Game.MoveHand(this, i, pile);
                        Thread.Sleep(Game.ComputerPlayerDelay);
                        return true;
                    }
                }
            }
            return false;
        }

        private bool PlayDiscardCard()
        {
            // Tries the discard piles in order and makes at most one move per call.
            foreach (CardStack discard in Discard)
            {
                foreach (CardStack pile in Game.PlayingPiles)
                {
                    if (Game.CanMove(discard, pile))
                    {
                        Game.Move(discard, pile);
                        Thread.Sleep(Game.ComputerPlayerDelay);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// First looks for a discard pile whose top Equals some hand card. Otherwise it puts the
        /// first hand card on the smallest pile, taking the lowest index on ties.
        /// </summary>
        private void DiscardHandCard()
        {
            //Look for a discard pile which end with the same card
            for (int i = 0; i < this.Hand.Count; i++)
            {
                Card card = Hand[i];
                foreach (CardStack discard in Discard)
                {
                    if (discard.Count > 0 && discard.Peek().Equals(card))
                    {
                        Game.MoveHand(this, i, discard);
                        return;
                    }
                }
            }
            CardStack dest = Discard[0];

            //Select the discard pile with the smallest stack
            for (int i = 1; i < Discard.Length; i++)
            {
                if (Discard[i].Count < dest.Count)
                {
                    dest = Discard[i];
                }
            }
            //Move the first card of the player's hand
            Game.MoveHand(this, 0, dest);
        }

    }
}
