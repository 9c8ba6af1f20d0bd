/*
 * Checks PiPaPoGame's card rules directly, without the phone host. Each test deals a small game
 * with NewGame, then replaces hands and piles through SetHand and SetPile so that each move it
 * tries has a known outcome. MoveHand takes a hand card by its index at the time of the call, so
 * each successful move shifts the later cards down by one. PhoneTests reuses these helpers to
 * build the games it saves.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using PiPaPo.GameLogic;
using Xunit;

namespace PiPaPo.Tests {
    public class GameRulesTests {
        /// <summary>
        /// A game set up and dealt as the start page does it, with computer players that do not wait.
        /// </summary>
        internal static PiPaPoGame NewGame(int players, int goalPileSize) {
            var game = new PiPaPoGame { Suits = new[] { CardSuit.Red, CardSuit.Green }, NumPlayers = players, GoalPileSize = goalPileSize };
            game.CreatePlayers();
            game.InitAndShuffle();
            game.Deal();
            return game;
        }

        /// <summary>
        /// Clearing first makes the hand exactly the given cards in order, so MoveHand index 0 is
        /// the first argument.
        /// </summary>
        internal static void SetHand(Player player, params Card[] cards) {
            player.Hand.Clear();
            foreach (Card card in cards) {
                player.Hand.Add(card);
            }
        }

        /// <summary>
        /// Cards are pushed in argument order, so the last one ends on top: SetPile(goal,
        /// Green(12), Red(1)) leaves Red 1 to be played next.
        /// </summary>
        internal static void SetPile(CardStack pile, params Card[] cards) {
            pile.Clear();
            foreach (Card card in cards) {
                pile.Push(card);
            }
        }

        private static Card Red(int value) {
            return new Card(value, CardSuit.Red);
        }

        private static Card Green(int value) {
            return new Card(value, CardSuit.Green);
        }

        [Fact]
        public void Deal_GivesEveryPlayerTheGoalPileAndFiveHandCards() {
            var game = NewGame(4, 30);

            Assert.Equal(4, game.Players.Count);
            Assert.All(game.Players, player => Assert.Equal(30, player.GoalPile.Count));
            Assert.All(game.Players, player => Assert.Equal(5, player.Hand.Count));
        }

        [Fact]
        public void PlayingPile_TakesOneThenTheNextValueOfItsSuit_AndJokersStandIn() {
            var game = NewGame(2, 5);
            Player player = game.Players[0];
            CardStack pile = game.PlayingPiles[0];
            Card joker = Card.CreateJoker();
            // Red 2 fails on the empty pile and Red 1 starts it. Index 1 is then Green 2, which
            // fails on the red pile. Red 2, now at index 0, follows. The joker at index 1 is taken
            // as Red 3, and Red 4 at index 1 makes four cards.
            SetHand(player, Red(2), Red(1), Green(2), joker, Red(4));

            Assert.False(game.MoveHand(player, 0, pile));
            Assert.True(game.MoveHand(player, 1, pile));
            Assert.False(game.MoveHand(player, 1, pile));
            Assert.True(game.MoveHand(player, 0, pile));
            Assert.True(game.MoveHand(player, 1, pile));
            Assert.Equal(CardSuit.Red, joker.Suit);
            Assert.Equal(3, joker.Value);
            Assert.True(game.MoveHand(player, 1, pile));
            Assert.Equal(4, pile.Count);

            CardStack empty = game.PlayingPiles[1];
            Card first = Card.CreateJoker();
            // A joker that starts a pile becomes a 1 of Unknown suit, so Green 2 may follow it,
            // and Red 3 is then refused for its suit.
            SetHand(player, first, Green(2), Red(3));
            Assert.True(game.MoveHand(player, 0, empty));
            Assert.Equal(CardSuit.Unknown, first.Suit);
            Assert.Equal(1, first.Value);
            Assert.True(game.MoveHand(player, 0, empty));
            Assert.False(game.MoveHand(player, 0, empty));
        }

        [Fact]
        public void PileReachingTwelve_IsCleared_FromHandGoalOrDiscard() {
            var game = NewGame(2, 5);
            Player player = game.Players[0];
            CardStack pile = game.PlayingPiles[0];
            // The same eleven card objects are pushed again for each case. A twelfth card empties
            // the pile, whether it is a red 12 from the hand or the goal pile or a joker from a
            // discard pile.
            Card[] toEleven = Enumerable.Range(1, 11).Select(Red).ToArray();

            SetPile(pile, toEleven);
            SetHand(player, Red(12), Red(5));
            Assert.True(game.MoveHand(player, 0, pile));
            Assert.Equal(0, pile.Count);

            SetPile(pile, toEleven);
            player.GoalPile.Push(Red(12));
            NotifyCollectionChangedEventArgs goalChange = null;
            // Keeps the last change so the test can check that the goal pile reported a Remove.
            player.GoalPile.CollectionChanged += (sender, e) => goalChange = e;
            Assert.True(game.Move(player.GoalPile, pile));
            Assert.Equal(0, pile.Count);
            Assert.Equal(NotifyCollectionChangedAction.Remove, goalChange.Action);

            SetPile(pile, toEleven);
            SetPile(player.Discard[2], Card.CreateJoker());
            Assert.True(game.Move(player.Discard[2], pile));
            Assert.Equal(0, pile.Count);
        }

        [Fact]
        public void HandCard_GoesOnOwnDiscardOnly_AndPlayedCardsNeverMove() {
            var game = NewGame(2, 5);
            Player player = game.Players[0];
            SetHand(player, Red(7), Red(1));

            // A hand card may go onto a playing pile where it fits or onto one of the player's own
            // discard piles. Another player's discard pile and the player's own goal pile are
            // refused.
            Assert.False(game.MoveHand(player, 0, game.Players[1].Discard[0]));
            Assert.False(game.MoveHand(player, 0, player.GoalPile));
            Assert.True(game.MoveHand(player, 0, player.Discard[3]));
            Assert.Equal(1, player.Discard[3].Count);

            // Once a card lies on a playing pile, it can't be moved to another playing pile or to
            // a discard pile.
            Assert.True(game.MoveHand(player, 0, game.PlayingPiles[0]));
            Assert.False(game.Move(game.PlayingPiles[0], game.PlayingPiles[1]));
            Assert.False(game.Move(game.PlayingPiles[0], player.Discard[0]));
            Assert.Equal(1, game.PlayingPiles[0].Count);
        }

        [Fact]
        public void EmptiedHand_IsRefilledAfterAPlay_NotAfterADiscard() {
            var game = NewGame(2, 5);
            Player player = game.Players[0];

            SetHand(player, Red(1));
            game.MoveHand(player, 0, game.PlayingPiles[0]);
            Assert.Equal(5, player.Hand.Count);

            SetHand(player, Red(9));
            game.MoveHand(player, 0, player.Discard[0]);
            // After a discard the hand stays empty; the refill happens only after a play.
            Assert.Empty(player.Hand);
        }

        [Fact]
        public void EmptiedGoalPile_FinishesAndScores_AndResetDealsNextRoundKeepingScores() {
            var game = NewGame(3, 4);
            Player winner = game.Players[0];
            SetPile(winner.GoalPile, Red(1));
            // With one card popped, the two other players hold 4 and 3 goal cards, so the score 5
            // + 4 + 3 reads as 5 plus the cards left in the others' goal piles. PhoneTests sees
            // the same with two players: 5 + 30 = 35.
            game.Players[2].GoalPile.Pop();

            Assert.True(game.Move(winner.GoalPile, game.PlayingPiles[0]));

            Assert.True(game.IsFinished);
            Assert.Equal(new[] { 5 + 4 + 3 }, winner.Scores);
            Assert.Equal(new[] { 0 }, game.Players[1].Scores);
            Assert.Equal(new[] { 0 }, game.Players[2].Scores);

            var players = game.Players.ToList();
            // Reset keeps the same Player objects and their scores and deals a new round with the
            // same goal pile size.
            game.Reset();

            Assert.False(game.IsFinished);
            Assert.Equal(players, game.Players);
            Assert.Equal(new[] { 12 }, winner.Scores);
            Assert.All(game.Players, player => Assert.Equal(4, player.GoalPile.Count));
            Assert.All(game.Players, player => Assert.Equal(5, player.Hand.Count));
            Assert.All(game.PlayingPiles, pile => Assert.Equal(0, pile.Count));
        }

        [Fact]
        public void ComputerTurn_PlaysWhatFits_ThenDiscardsOneUnlessItWon() {
            var game = NewGame(2, 5);
            game.ComputerPlayerDelay = TimeSpan.Zero;
            var computer = game.Players[1] as ComputerPlayer;
            SetPile(computer.GoalPile, Green(12), Red(1));
            // The goal pile's top is Red 1. Play puts it and the hand's Red 2 on the first playing
            // pile and discards one card, which leaves a goal of 1 and a hand of 5 - 1 - 1 = 3.
            SetHand(computer, Green(7), Red(2), Green(8), Green(9), Green(10));

            computer.Play();

            Assert.Equal(2, game.PlayingPiles[0].Count);
            Assert.Equal(1, computer.GoalPile.Count);
            Assert.Equal(3, computer.Hand.Count);
            Assert.Equal(1, computer.Discard.Sum(pile => pile.Count));

            SetPile(computer.GoalPile, Red(3));
            // Red 3 goes onto Red 2 and empties the goal pile, so the round ends and no discard
            // follows.
            computer.Play();

            Assert.True(game.IsFinished);
            Assert.Equal(3, computer.Hand.Count);
            Assert.Equal(1, computer.Discard.Sum(pile => pile.Count));
        }
    }
}
