/*
 * Holds one game's state: a shared draw pile, four playing piles and the players. It enforces the
 * rules for moving cards between them. A new game needs Suits set, then CreatePlayers,
 * InitAndShuffle and Deal, in that order; Reset reuses the players and draw pile for a further
 * round. Move and MoveHand check each move through CanMove or CanMoveHand, clear a playing pile
 * that reaches the top value, and raise CardMoved or HandCardMoved. ReadXml and WriteXml save and
 * restore the whole state as nested CardStack, Player and Card elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows;

namespace PiPaPo.GameLogic
{
    public class PiPaPoGame : IXmlSerializable
    {
        public const int HAND_SIZE = 5;
        /// <summary>
        /// The top card value; a playing pile that reaches it is cleared.
        /// </summary>
        public const int MAX_VALUE = 12;
        public const int PLAYING_PILE_COUNT = 4;

        /// <summary>
        /// CreatePlayers indexes this array by seat, so NumPlayers must not exceed its four
        /// entries.
        /// </summary>
        private static readonly string[] defaultPlayerNames = new string[] { "Player1", "Player2", "Player3", "Player4" };

        /// <summary>
        /// Null until InitAndShuffle or ReadXml creates it. Deal, DealHandCards, Reset and WriteXml
        /// all need it.
        /// </summary>
        private CardStack drawPile;
        private CardStack[] playingPiles;

        #region ModelChanged Event

        /// <summary>
        /// Raised by MoveHand after the card lands and before an emptied hand is refilled.
        /// </summary>
        public event EventHandler<HandCardMovedEventArgs> HandCardMoved;

        protected virtual void OnHandCardMoved(HandCardMovedEventArgs e)
        {
            if (HandCardMoved != null)
            {
                HandCardMoved(this, e);
            }
        }

        /// <summary>
        /// Raised by Move after any pile clear and scoring, with the source pile's owner as Player.
        /// </summary>
        public event EventHandler<CardMovedEventArgs> CardMoved;

        private void OnCardMoved(CardMovedEventArgs e)
        {
            if (CardMoved != null)
            {
                CardMoved(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Defaults to four players with 30 goal cards each. Suits, Players and the draw pile stay
        /// null until they are set or created.
        /// </summary>
        public PiPaPoGame()
        {
            NumPlayers = 4;
            GoalPileSize = 30;
            playingPiles = new CardStack[PLAYING_PILE_COUNT];
            for (int i = 0; i < playingPiles.Length; i++)
            {
                playingPiles[i] = new CardStack(null, CardStackType.PlayingPile);
            }
            IsFinished = false;
        }

        /// <summary>
        /// Must be set before InitAndShuffle, which sizes the deck from this array's length.
        /// </summary>
        public CardSuit[] Suits { get; set; }

        [XmlAttribute]
        public int NumPlayers { get; set; }

        [XmlAttribute]
        public int GoalPileSize { get; set; }

        public List<Player> Players { get; private set; }

        public CardStack[] PlayingPiles
        {
            get
            {
                return playingPiles;
            }
        }

        public TimeSpan ComputerPlayerDelay { get; set; }

        [XmlAttribute]
        public bool IsFinished
        {
            get;
            internal set;
        }

        /// <summary>
        /// Creates the players.
        /// </summary>
        public void CreatePlayers()
        {
            // Seat 0 is the only human Player, and seats 1 to NumPlayers-1 are ComputerPlayers.
            // The new list replaces any earlier one.
            Players = new List<Player>(NumPlayers);
            Players.Add(new Player(this));
            Players[0].Name = defaultPlayerNames[0];
            for (int i = 1; i < NumPlayers; i++)
            {
                Players.Add(new ComputerPlayer(this));
                Players[i].Name = defaultPlayerNames[i];
            }
        }

        /// <summary>
        /// Builds MAX_VALUE / Suits.Length rounds (integer division), each with cards 1 to 12 plus
        /// one joker per suit. With four suits that gives 3 rounds of 4 x 13, or 156 cards.
        /// </summary>
        public void InitAndShuffle()
        {
            List<Card> items = new List<Card>();
            int count = MAX_VALUE / Suits.Length;
            for (int i = 0; i < count; i++)
            {
                foreach (CardSuit suit in this.Suits)
                {
                    for (int j = 1; j <= MAX_VALUE; j++)
                    {
                        Card card = new Card(j, suit);
                        items.Add(card);
                    }
                    items.Add(Card.CreateJoker());
                }
            }

            this.Shuffle(items);

            // The first call creates the draw pile. Later calls, from RefillMainCardStack or
            // Reset, push the new deck on top of whatever the pile still holds.
            if (this.drawPile == null)
            {
                this.drawPile = new CardStack(null, CardStackType.DrawPile, items);
            }
            else
            {
                foreach (Card card in items)
                {
                    this.drawPile.Push(card);
                }
            }
        }

        /// <summary>
        /// Deals round-robin, goal piles first and then hands, and clears nothing, so Reset empties
        /// every pile before calling it. With the defaults, 120 goal cards and 20 hand cards come
        /// off a 156-card deck, leaving 16.
        /// </summary>
        public void Deal()
        {
            for (int i = 0; i < GoalPileSize; i++)
            {
                foreach (Player player in Players)
                {
                    player.GoalPile.Push(drawPile.Pop());
                }
            }
            for (int i = 0; i < PiPaPoGame.HAND_SIZE; i++)
            {
                foreach (Player player in Players)
                {
                    player.Hand.Add(drawPile.Pop());
                }
            }
        }

        /// <summary>
        /// Swaps each card, from the last down, with a random one at or below it, and creates a
        /// new Random on every call.
        /// </summary>
        protected void Shuffle(List<Card> list)
        {
            Random random = new Random();
            for (int i = list.Count - 1; i > 0; i--)
            {
                int index = random.Next(0, i + 1);
                Card card = list[i];
                list[i] = list[index];
                list[index] = card;
            }
        }

        /// <summary>
        /// Only a move from a non-playing pile onto a playing pile can pass. Moves between playing
        /// piles, or onto discard or goal piles, always fail here, as does any move from an empty
        /// source.
        /// </summary>
        public bool CanMove(CardStack from, CardStack to)
        {
            if (from.Count == 0)
            {
                return false;
            }
            if (to.StackType == CardStackType.PlayingPile &&
                from.StackType != CardStackType.PlayingPile)
            {
                var card = from.Peek();
                return CanAddOnPlayingPile(card, to);
            }
            return false;
        }

        public bool Move(CardStack from, CardStack to)
        {
            if (CanMove(from, to))
            {
                var card = from.Pop();
                to.Push(card);
                // The value is tested after Push, so a joker placed on an 11 becomes 12 and clears
                // the pile too.
                if (to.StackType == CardStackType.PlayingPile && card.Value == MAX_VALUE)
                {
                    to.Clear();
                }
                // Emptying a goal pile ends the game and records the scores before CardMoved is
                // raised.
                if (from.StackType == CardStackType.GoalPile && from.Count == 0)
                {
                    IsFinished = true;
                    CalculateScores();
                }
                OnCardMoved(card, from, to);
                return true;
            }
            return false;
        }

        private void OnCardMoved(Card card, CardStack from, CardStack to)
        {
            OnCardMoved(new CardMovedEventArgs(from.Owner, from, to));
        }

        /// <summary>
        /// A hand card may go onto any playing pile it fits, or onto one of the player's own
        /// discard piles. An index past the end of the hand, a goal pile or the draw pile gives
        /// false.
        /// </summary>
        public bool CanMoveHand(Player player, int index, CardStack to)
        {
            if (index < player.Hand.Count)
            {
                Card card = player.Hand[index];
                if (card == null)
                {
                    return false;
                }
                if (to.StackType == CardStackType.PlayingPile)
                {
                    return CanAddOnPlayingPile(card, to);
                }
                else if (to.StackType == CardStackType.DiscardPile && to.Owner == player)
                {
                    return true;
                }
            }
            return false;
        }

        public bool MoveHand(Player player, int index, CardStack to)
        {
            if (CanMoveHand(player, index, to))
            {
                var card = player.Hand[index];
                // The card leaves the hand before Push, so the index in HandCardMoved refers to
                // its old position.
                player.Hand.RemoveAt(index);
                to.Push(card);

                if (to.StackType == CardStackType.PlayingPile)
                {
                    // Here the pile's card count decides: a run from 1 to 12 holds 12 cards once
                    // the 12 lands, and the pile is then cleared.
                    if (to.Count == MAX_VALUE)
                    {
                        to.Clear();
                    }
                }
                OnHandCardMoved(player, index, card, to);
                // A hand emptied by a discard is not topped up here. ComputerPlayer.PlayHandCard
                // refills an empty hand when it starts.
                if (player.Hand.Count == 0 && to.StackType != CardStackType.DiscardPile)
                {
                    DealHandCards(player);
                }
                return true;
            }
            return false;
        }

        private void OnHandCardMoved(Player player, int handIndex, Card card, CardStack to)
        {
            OnHandCardMoved(new HandCardMovedEventArgs(player, handIndex, to));
        }

        /// <summary>
        /// Jokers fit anywhere and a 1 fits only on an empty pile. Any other card fits only on a
        /// top card one lower that has the same suit or is an unsuited joker. Example: a Blue4 top
        /// takes Blue5 but not Red5, while a joker that became 1 on an empty pile takes any 2.
        /// </summary>
        protected bool CanAddOnPlayingPile(Card card, CardStack playingPile)
        {
            if (card.IsJoker)
            {
                return true;
            }
            if (playingPile.Count == 0 && card.Value == 1)
            {
                return true;
            }
            if (playingPile.Count > 0)
            {
                Card top = playingPile.Peek();
                if (top.Value == card.Value - 1)
                {
                    if (top.Suit == card.Suit || (top.Suit == CardSuit.Unknown && top.IsJoker))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Tops the hand up to HAND_SIZE, e.g. three draws for a hand of two. It builds a fresh
        /// shuffled deck whenever the draw pile runs dry mid-loop.
        /// </summary>
        public void DealHandCards(Player player)
        {
            while (player.Hand.Count < PiPaPoGame.HAND_SIZE)
            {
                if (this.drawPile.Count == 0)
                {
                    RefillMainCardStack();
                }
                player.Hand.Add(this.drawPile.Pop());
            }
        }

        private void RefillMainCardStack()
        {
            this.InitAndShuffle();
        }

        /// <summary>
        /// The winner scores 5 plus every card left in the other goal piles, and each other player
        /// gets 0. Example: others holding 4, 7 and 10 cards give the winner 26. If several goal
        /// piles are empty, only the last of those players gets an entry. If none is empty, every
        /// player gets 0.
        /// </summary>
        public void CalculateScores()
        {
            int total = 5;
            Player winner = null;
            foreach (Player player in Players)
            {
                if(player.GoalPile.Count == 0)
                {
                    winner = player;
                }
                else
                {
                    total += player.GoalPile.Count;
                    player.Scores.Add(0);
                }
            }
            if(winner != null)
            {
                winner.Scores.Add(total);
            }
        }

        /// <summary>
        /// Starts another round with the same players. All piles and hands are emptied, the draw
        /// pile is refilled and cards are dealt, while Scores keep their history. The draw pile
        /// must already exist.
        /// </summary>
        public void Reset()
        {
            IsFinished = false;
            drawPile.Clear();
            foreach(CardStack stack in PlayingPiles)
            {
                stack.Clear();
            }
            foreach(Player player in Players)
            {
                player.GoalPile.Clear();
                player.Hand.Clear();
                foreach(CardStack stack in player.Discard)
                {
                    stack.Clear();
                }
            }
            RefillMainCardStack();
            Deal();
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads attributes from the current element, then every later node up to the end of input.
        /// It dispatches on the DrawPile, PlayingPiles and Players wrapper elements that WriteXml
        /// writes.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            GoalPileSize = Int32.Parse(reader.GetAttribute("GoalPileSize"));
            IsFinished = Boolean.Parse(reader.GetAttribute("IsFinished"));
            NumPlayers = Int32.Parse(reader.GetAttribute("NumPlayers"));
            ComputerPlayerDelay = TimeSpan.FromMilliseconds(Double.Parse(reader.GetAttribute("ComputerPlayerDelay")));
            // Suit names are matched case-sensitively here, unlike in Card.ReadXml.
            string[] suits = reader.GetAttribute("Suits").Split(',');
            Suits = new CardSuit[suits.Length];
            for (int i = 0; i < Suits.Length; i++)
            {
                Suits[i] = (CardSuit)Enum.Parse(typeof(CardSuit), suits[i], false);
            }

            Players = new List<Player>();
            while (reader.Read())
            {
                switch (reader.LocalName)
                {
                    case "DrawPile":
                        // Steps from the wrapper onto its inner CardStack element, which
                        // CardStack.ReadXml then consumes.
                        reader.Read();
                        drawPile = new CardStack(null, CardStackType.DrawPile);
                        drawPile.ReadXml(reader);
                        break;
                    case "PlayingPiles":
                        reader.Read();
                        // Fills at most four piles. Piles missing from the XML keep the ones the
                        // constructor created.
                        for (int i = 0; reader.NodeType != XmlNodeType.EndElement && i < PlayingPiles.Length; i++)
                        {

                            PlayingPiles[i] = new CardStack(null, CardStackType.PlayingPile);
                            PlayingPiles[i].ReadXml(reader);
                        }
                        break;
                    case "Players":
                        reader.Read();
                        while (reader.NodeType != XmlNodeType.EndElement)
                        {
                            Player player;
                            // WriteXml stores the runtime class name in PlayerType, so
                            // ComputerPlayer seats are rebuilt as ComputerPlayer.
                            string playerType = reader.GetAttribute("PlayerType");
                            if (playerType == "ComputerPlayer")
                            {
                                player = new ComputerPlayer(this);
                            }
                            else
                            {
                                player = new Player(this);
                            }

                            player.ReadXml(reader);
                            Players.Add(player);

                        }
                        reader.ReadEndElement();
                        break;
                }
            }
        }

        /// <summary>
        /// Writes only attributes and children into the element the caller has already opened. Each
        /// CardStack and Player inside the wrappers writes its own element.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("GoalPileSize", GoalPileSize.ToString());
            writer.WriteAttributeString("IsFinished", IsFinished.ToString());
            writer.WriteAttributeString("NumPlayers", NumPlayers.ToString());
            writer.WriteAttributeString("ComputerPlayerDelay", ComputerPlayerDelay.TotalMilliseconds.ToString());
            string suits = "";
            foreach (CardSuit suit in Suits)
            {
                if (suits != String.Empty)
                {
                    suits += ",";
                }
                suits += suit.ToString();
            }
            writer.WriteAttributeString("Suits", suits);
            writer.WriteStartElement("DrawPile");
            drawPile.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("PlayingPiles");
            foreach (var stack in PlayingPiles)
            {
                stack.WriteXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Players");
            foreach (var player in Players)
            {
                player.WriteXml(writer);
            }
            writer.WriteEndElement();
        }
    }
}
