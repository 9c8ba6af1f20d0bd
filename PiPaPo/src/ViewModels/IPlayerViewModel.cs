using System.Windows;


namespace PiPaPo.ViewModels {
    /// <summary>
    /// A seat on the game page: a player's view model, or the empty placeholder of an unused seat.
    /// </summary>
    public interface IPlayerViewModel {
        bool IsPlaying { get; }
        Visibility IsPlayingVisibility { get; }
        Visibility Visibility { get; }
    }
}
