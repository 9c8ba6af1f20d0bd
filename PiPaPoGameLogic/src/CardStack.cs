/*
 * Wraps a Stack of cards for one pile, tagged with its kind and owning player. It raises
 * CollectionChanged after each Push, Pop and Clear so observers can follow it. Push also fixes a
 * joker's suit and value when it lands on a playing pile, and the game's move checks rely on this.
 * The XML form lists cards bottom first, so ReadXml restores the same order and top card.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;
using System.Collections.Specialized;

namespace PiPaPo.GameLogic
{
    public class CardStack : INotifyCollectionChanged, IXmlSerializable
    {
        private Stack<Card> m_internalStack;

        [XmlAttribute]
        public CardStackType StackType { get; private set; }

        /// <summary>
        /// The last card enumerated from cards becomes the top, because the Stack constructor
        /// pushes them in order.
        /// </summary>
        public CardStack(Player owner, CardStackType type, IEnumerable<Card> cards)
        {
            this.m_internalStack = new Stack<Card>(cards);
            this.StackType = type;
            this.Owner = owner;
        }

        public CardStack(Player owner, CardStackType type)
            : this(owner, type, new Card[] { })
        {

        }

        [XmlIgnore]
        public Player Owner { get; private set; }
        #region Component

        public virtual void Push(Card item)
        {
            // A joker on a playing pile takes the next value in sequence. On an empty pile it
            // becomes 1 and stays unsuited; on a Red5 it becomes Red6. After that,
            // PiPaPoGame.CanAddOnPlayingPile judges the next card against it like a normal card.
            if (item.IsJoker && StackType == CardStackType.PlayingPile)
            {
                if (m_internalStack.Count == 0)
                {
                    item.Value = 1;
                }
                else
                {
                    Card last = m_internalStack.Peek();
                    item.Suit = last.Suit;
                    item.Value = last.Value + 1;
                }
            }
            this.m_internalStack.Push(item);
            // Index -1 tells NotifyCollectionChanged listeners that the position is unknown.
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, -1);
            OnCollectionChanged(e);
        }
        
        /// <summary>
        /// Throws InvalidOperationException on an empty stack, and so does Peek.
        /// </summary>
        public virtual Card Pop()
        {
            var c =  m_internalStack.Pop();
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, c, -1);
            OnCollectionChanged(e);
            return c;
        }

        public virtual Card Peek()
        {
            return m_internalStack.Peek();
        }

        public int Count { get { return m_internalStack.Count; } }

        public virtual void Clear()
        {
            this.m_internalStack.Clear();
            var e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(e);
        }
        #endregion

        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Replaces the backing stack without raising CollectionChanged. An empty CardStack
            // element is stepped over and leaves the current cards in place.
            StackType = (CardStackType)Enum.Parse(typeof(CardStackType), reader.GetAttribute("StackType"), true);
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            var list = new List<Card>();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                var card = new Card(0, CardSuit.Unknown);
                card.ReadXml(reader);
                list.Add(card);
            }
            reader.ReadEndElement();
            // The cards were read bottom first, so pushing the list in order puts the last card
            // read on top.
            m_internalStack = new Stack<Card>(list);
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("CardStack");
            writer.WriteAttributeString("StackType", StackType.ToString());
            // ToArray lists the top card first, and walking it backwards writes the bottom card
            // first. Example: bottom A and top C give the array C,B,A and the output A,B,C.
            Card[] cards = m_internalStack.ToArray();
            for (int i = cards.Length - 1; i >= 0; i--)
            {
                cards[i].WriteXml(writer);
            }
            writer.WriteEndElement();
        }
    }
}
