using System.Windows.Media;
using PiPaPo.GameLogic;


namespace PiPaPo.ViewModels {
    /// <summary>
    /// A place a card can be dragged from or dropped on: a pile or a slot of the hand.
    /// </summary>
    public interface ICardCollectionViewModel {
        ImageSource Image { get; }
        Card Card { get; }
        void Update();
    }
}
