/*
 * Holds one player's cards (a hand, four discard piles and a goal pile), a running list of game
 * scores, and a link back to its PiPaPoGame. The piles are created owned by this player, and
 * CanMoveHand checks that ownership before allowing a discard. WriteXml and ReadXml handle one
 * Player element with a comma-joined Scores attribute. Its GoalPile, DiscardPiles and Hand
 * children wrap CardStack or Card elements.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace PiPaPo.GameLogic
{
    [XmlInclude(typeof(ComputerPlayer))] // Always include the ComputerPlayer - won't hurt.
    public class Player : IXmlSerializable
    {
        public Player(PiPaPoGame game)
        {
            this.Name = "Player";
            this.game = game;
            this.Hand = new ObservableCollection<Card>();
            Discard = new CardStack[4];
            for (int i = 0; i < Discard.Length; i++)
            {
                Discard[i] = new CardStack(this, CardStackType.DiscardPile);
            }
            GoalPile = new CardStack(this, CardStackType.GoalPile);
            Scores = new List<int>();

        }

        [XmlAttribute]
        public string Name { get; set; }
        public ObservableCollection<Card> Hand { get; private set; }
        public CardStack[] Discard { get; private set; }
        public CardStack GoalPile { get; private set; }

        private PiPaPoGame game;
        [XmlIgnore]
        public PiPaPoGame Game { get { return game; } }

        public List<int> Scores { get; private set; }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Expects the reader on a Player element and leaves it positioned after that element's
            // end tag.
            Name = reader.GetAttribute("Name");
            // Scores are appended to the existing list, e.g. "0,26" adds 0 and 26. An empty
            // attribute adds nothing.
            string scores = reader.GetAttribute("Scores");
            if (scores.Length > 0)
            {
                string[] scoresStr = scores.Split(',');
                foreach (string str in scoresStr)
                {
                    Scores.Add(Int32.Parse(str));
                }
            }
            // An empty Player element has no piles or hand to read, so it is stepped over whole.
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.Read();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                switch (reader.LocalName)
                {
                    case "GoalPile":
                        // Steps into the wrapper, lets CardStack.ReadXml read the inner stack,
                        // then closes the wrapper.
                        reader.Read();
                        GoalPile = new CardStack(this, CardStackType.GoalPile);
                        GoalPile.ReadXml(reader);
                        reader.ReadEndElement();
                        break;
                    case "DiscardPiles":
                        reader.Read();
                        // Reads at most four piles in order, replacing the constructor's ones. If
                        // the XML has fewer, the rest stay as created.
                        for (int i = 0; reader.NodeType != XmlNodeType.EndElement && i < Discard.Length; i++)
                        {

                            Discard[i] = new CardStack(this, CardStackType.DiscardPile);
                            Discard[i].ReadXml(reader);
                        }
                        reader.ReadEndElement();
                        break;
                    case "Hand":
                        // An empty Hand element holds no cards. In both cases the Read below moves
                        // past the Hand element or its end tag.
                        if (!reader.IsEmptyElement)
                        {

                            reader.ReadStartElement();
                            while (reader.NodeType != XmlNodeType.EndElement)
                            {
                                Card card = new Card(0, CardSuit.Unknown);
                                card.ReadXml(reader);
                                Hand.Add(card);

                            }
                        }
                        reader.Read();
                        break;
                }
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Player");
            writer.WriteAttributeString("Name", this.Name);
            // The runtime class name, Player or ComputerPlayer, lets PiPaPoGame.ReadXml rebuild
            // the right type.
            writer.WriteAttributeString("PlayerType", this.GetType().Name);
            // Scores are comma-joined, e.g. 0 and 26 give "0,26". No scores give an empty string,
            // which ReadXml treats as none.
            string scores = "";
            foreach(int score in Scores)
            {
                if(scores != "")
                {
                    scores += ",";
                }
                scores += score.ToString();
            }
            writer.WriteAttributeString("Scores", scores);
            writer.WriteStartElement("GoalPile");
            GoalPile.WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("DiscardPiles");
            foreach (CardStack stack in Discard)
            {
                stack.WriteXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("Hand");
            foreach (Card card in Hand)
            {
                card.WriteXml(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();

        }


    }
    
}
