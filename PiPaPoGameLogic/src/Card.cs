/*
 * Models a single card as a value and suit, or as a joker whose suit stays Unknown until a playing
 * pile gives it one. It reads and writes itself as one Card element with three attributes. Value
 * and Suit have internal setters, so CardStack.Push can change a joker in place.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;

namespace PiPaPo.GameLogic
{
    public class Card : IXmlSerializable
    {
        public Card(int value, CardSuit suit)
        {
            Value = value;
            Suit = suit;
            IsJoker = false;
        }

        /// <summary>
        /// Builds a joker with Value 0. CardStack.Push later gives it a value and, on a non-empty
        /// playing pile, the top card's suit.
        /// </summary>
        protected Card()
        {
            IsJoker = true;
            Suit = CardSuit.Unknown;
        }

        /// <summary>
        /// Gets the value of the current card.
        /// </summary>
        [XmlAttribute("Value")]
        public int Value
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the suit of the current card.
        /// </summary>
        [XmlAttribute("Suit")]
        public CardSuit Suit
        {
            get;
            internal set;
        }

        [XmlAttribute("IsJoker")]
        public bool IsJoker
        {
            get;
            private set;
        }

        public static Card CreateJoker()
        {
            return new Card();
        }

        /// <summary>
        /// A joker that has only taken a value prints as e.g. Joker1. Once it has taken a suit, it
        /// prints like a normal card, e.g. Red6.
        /// </summary>
        public override string ToString()
        {
            if(this.IsJoker && this.Suit == CardSuit.Unknown)
            {
                if (this.Value > 0)
                {
                    return "Joker" + this.Value;
                }
                return "Joker";
            }
            return this.Suit.ToString() + this.Value.ToString();
        }

        /// <summary>
        /// Any two jokers are equal whatever their values. A joker that took a suit and value also
        /// equals the normal card with the same pair.
        /// </summary>
        public bool Equals(Card card)
        {
            return (this.Value == card.Value && this.Suit == card.Suit) || (this.IsJoker && card.IsJoker);
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
 	        return null;
        }

        /// <summary>
        /// Expects the reader on a Card element with no content, as WriteXml produces. The final
        /// Read moves on to the next node.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            Suit = (CardSuit)Enum.Parse(typeof(CardSuit), reader.GetAttribute("Suit"), true);
            Value = Int32.Parse(reader.GetAttribute("Value"));
            IsJoker = Boolean.Parse(reader.GetAttribute("IsJoker"));
            reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Card");
            writer.WriteAttributeString("Suit", Suit.ToString());
            writer.WriteAttributeString("Value", Value.ToString());
            writer.WriteAttributeString("IsJoker", IsJoker.ToString());
            writer.WriteEndElement();
        }
        #endregion
    }
}
