/*
 * Drives the game page. It wraps the shared App.Game in player, hand and pile view models, and it
 * forwards the user's drag-and-drop moves to the game. After the user discards, it runs the
 * computer players on a background thread. Player index 0 takes the user's drops, and indices 1
 * and up are cast to ComputerPlayer. The other screen seats map to those players according to the
 * player count. Card bitmaps are loaded once into a static cache keyed by card text, and the pile
 * and hand view models read that cache. The game is saved after each full computer round and when
 * it finishes, and GameFinished then notifies listeners.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Microsoft.Phone.Shell;
using PiPaPo.GameLogic;


namespace PiPaPo.ViewModels {
    public class GamePageViewModel : BaseViewModel {
        private PiPaPoGame game;
        private PlayerViewModel[] playerViewModels;
        /// <summary>
        /// The cache is static, so the bitmaps are built once per process and shared by every
        /// instance and by the static GetImage.
        /// </summary>
        private static Dictionary<string, BitmapImage> images = new Dictionary<string, BitmapImage>();
        
        /// <summary>
        /// OnGameFinished can raise this from the computer-play thread, so handlers must marshal
        /// any UI work themselves.
        /// </summary>
        public event EventHandler GameFinished;

        public GamePageViewModel() {
            LoadImages();
            // App.Game must already be set when the page is built, either by GameStartPage or from
            // the saved state.
            this.game = (Application.Current as App).Game;
            this.playerViewModels = new PlayerViewModel[game.Players.Count];
            for (int i = 0; i < game.Players.Count; ++i) {
                playerViewModels[i] = new PlayerViewModel(this, game.Players[i]);
            }

            // The game needs at least four playing piles, because indices 0 to 3 are read
            // directly.
            this.Playing1 = new CardStackViewModel(game.PlayingPiles[0]);
            this.Playing2 = new CardStackViewModel(game.PlayingPiles[1]);
            this.Playing3 = new CardStackViewModel(game.PlayingPiles[2]);
            this.Playing4 = new CardStackViewModel(game.PlayingPiles[3]);

            // There are five fixed hand slots for player 0, whatever the hand size; slots past the
            // end of the hand show no card.
            this.Hand1 = new HandViewModel(game.Players[0], 0);
            this.Hand2 = new HandViewModel(game.Players[0], 1);
            this.Hand3 = new HandViewModel(game.Players[0], 2);
            this.Hand4 = new HandViewModel(game.Players[0], 3);
            this.Hand5 = new HandViewModel(game.Players[0], 4);
            // The slot view models do not observe the hand themselves, so this one subscription
            // refreshes all five of them.
            game.Players[0].Hand.CollectionChanged += new NotifyCollectionChangedEventHandler(Hand_CollectionChanged);

            // The user always has the turn when the page opens, including when a saved game is
            // reopened.
            Player1.IsPlaying = true;
            // A game that has already finished is reset before play resumes.
            if (game.IsFinished) {
                game.Reset();
            }
        }

        public void LoadImages() {
            // Only the first instance fills the cache; later instances find it non-empty and skip
            // the loading.
            if (images.Count == 0) {
                string[] suits = new[] { "Red", "Green" };
                foreach (string suit in suits) {
                    // The keys are the suit name plus the value, such as "Red1" up to "Green" plus
                    // MAX_VALUE. Each key maps to the matching PNG under \Images.
                    for (int num = 1; num <= PiPaPoGame.MAX_VALUE; ++num) {
                        images[suit + num] = new BitmapImage(new Uri(@"\Images\" + suit + num + ".png", UriKind.Relative));
                    }
                }
                images["Joker"] = new BitmapImage(new Uri(@"\Images\Joker.png", UriKind.Relative));
                // Numbered joker images use indices 0 to MAX_VALUE-1, beside the plain "Joker"
                // key.
                for (int j = 0; j < PiPaPoGame.MAX_VALUE; ++j) {
                    images["Joker" + j] = new BitmapImage(new Uri(@"\Images\Joker" + j + ".png", UriKind.Relative));
                }
            }
        }

        #region ViewModels
        public PlayerViewModel Player1 {
            get {
                return playerViewModels[0];
            }
        }

        /// <summary>
        /// Seats map to players as follows. With 2 players the opponent sits opposite, in seat 3.
        /// With 3 players, seat 2 gets index 1 and seat 4 gets index 2, and seat 3 is empty. With 4
        /// players, seats 2 to 4 get indices 1 to 3.
        /// </summary>
        public IPlayerViewModel Player2 {
            get {
                if (game.Players.Count == 4 || game.Players.Count == 3) return playerViewModels[1];
                else return EmptyPlayerViewModel.Empty;
            }
        }

        public IPlayerViewModel Player3 {
            get {
                if (game.Players.Count == 2) return playerViewModels[1];
                else if (game.Players.Count == 4) return playerViewModels[2];
                else return EmptyPlayerViewModel.Empty;
            }
        }

        public IPlayerViewModel Player4 {
            get {
                if (game.Players.Count == 4) return playerViewModels[3];
                else if (game.Players.Count == 3) return playerViewModels[2];
                else return EmptyPlayerViewModel.Empty;
            }
        }

        private HandViewModel m_hand1;
        public HandViewModel Hand1 {
            get {
                return m_hand1;
            }
            set {
                if (m_hand1 != value) {
                    m_hand1 = value;
                    OnPropertyChanged("Hand1");
                }
            }
        }

        private HandViewModel m_hand2;
        public HandViewModel Hand2 {
            get {
                return m_hand2;
            }
            set {
                if (m_hand2 != value) {
                    m_hand2 = value;
                    OnPropertyChanged("Hand2");
                }
            }
        }

        private HandViewModel m_hand3;
        public HandViewModel Hand3 {
            get {
                return m_hand3;
            }
            set {
                if (m_hand3 != value) {
                    m_hand3 = value;
                    OnPropertyChanged("Hand3");
                }
            }
        }


        private HandViewModel m_hand4;
        public HandViewModel Hand4 {
            get {
                return m_hand4;
            }
            set {
                if (m_hand4 != value) {
                    m_hand4 = value;
                    OnPropertyChanged("Hand4");
                }
            }
        }

        private HandViewModel m_hand5;
        public HandViewModel Hand5 {
            get {
                return m_hand5;
            }
            set {
                if (m_hand5 != value) {
                    m_hand5 = value;
                    OnPropertyChanged("Hand5");
                }
            }
        }

        private CardStackViewModel m_playing1;
        public CardStackViewModel Playing1 {
            get {
                return m_playing1;
            }
            set {
                if (m_playing1 != value) {
                    m_playing1 = value;
                    OnPropertyChanged("Playing1");
                }
            }
        }

        private CardStackViewModel m_playing2;
        public CardStackViewModel Playing2 {
            get {
                return m_playing2;
            }
            set {
                if (m_playing2 != value) {
                    m_playing2 = value;
                    OnPropertyChanged("Playing2");
                }
            }
        }

        private CardStackViewModel m_playing3;
        public CardStackViewModel Playing3 {
            get {
                return m_playing3;
            }
            set {
                if (m_playing3 != value) {
                    m_playing3 = value;
                    OnPropertyChanged("Playing3");
                }
            }
        }

        private CardStackViewModel m_playing4;
        public CardStackViewModel Playing4 {
            get {
                return m_playing4;
            }
            set {
                if (m_playing4 != value) {
                    m_playing4 = value;
                    OnPropertyChanged("Playing4");
                }
            }
        }

        /// <summary>
        /// These visibility rules must match the seat mapping in Player2 to Player4, so empty seats
        /// are collapsed.
        /// </summary>
        public Visibility Player2Visibility {
            get {
                if (playerViewModels.Length != 4 && playerViewModels.Length != 3) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }

        public Visibility Player3Visibility {
            get {
                if (playerViewModels.Length != 4 && playerViewModels.Length != 2) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }


        public Visibility Player4Visibility {
            get {
                if (playerViewModels.Length != 4 && playerViewModels.Length != 3) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }

        #endregion
        
        /// <summary>
        /// A drop does anything only during the user's turn and only onto a card stack; drops onto
        /// a hand slot are ignored.
        /// </summary>
        public void Drop(ICardCollectionViewModel source, ICardCollectionViewModel destination) {
            if (!Player1.IsPlaying) return;

            var destVM = destination as CardStackViewModel;
            if (destVM == null) return;

            if (source is CardStackViewModel) {
                var sourceVM = source as CardStackViewModel;
                // Pile-to-pile moves do not end the turn.
                game.Move(sourceVM.CardStack, destVM.CardStack);
            } else if (source is HandViewModel) {
                var sourceVM = source as HandViewModel;
                bool moved = game.MoveHand(game.Players[0], sourceVM.HandIndex, destVM.CardStack);
                // A successful move of a hand card onto a discard pile ends the user's turn.
                // Setting Player1 idle blocks further drops until ComputerPlay hands the turn
                // back.
                if (moved && destVM.CardStack.StackType == CardStackType.DiscardPile) {
                    Player1.IsPlaying = false;
                    // As a background thread, it does not keep the process alive, and the UI
                    // thread stays free while the computers play.
                    Thread t = new Thread(ComputerPlay) { IsBackground = true };
                    t.Start();
                }
            }
            
            // This check runs after the user's move, so a finishing move saves the game and raises
            // GameFinished at once.
            if (game.IsFinished) OnGameFinished();
        }

        private void Hand_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Hand1.Update();
            Hand2.Update();
            Hand3.Update();
            Hand4.Update();
            Hand5.Update();
        }

        /// <summary>
        /// The image is found by the card's ToString text, which has to match the keys built in
        /// LoadImages. A null card or an unknown text yields null.
        /// </summary>
        public static ImageSource GetImage(Card c) {
            if (c != null && images.ContainsKey(c.ToString())) {
                return images[c.ToString()];
            }
            return null;
        }

        /// <summary>
        /// Only the top card of the stack is shown, and an empty stack gives no image.
        /// </summary>
        public ImageSource GetImage(CardStack cardStack) {
            if (cardStack.Count > 0) {
                return GetImage(cardStack.Peek());
            }
            return null;
        }

        /// <summary>
        /// Runs on the worker thread. Each computer player, in index order, is marked as playing
        /// around its Play call, and the round stops early if the game ends. Otherwise player 0 is
        /// dealt hand cards, gets the turn back, and the game is saved. For example, with 3
        /// players, indices 1 and 2 play and then index 0 is dealt.
        /// </summary>
        void ComputerPlay() {
            for (int i = 1; i < game.Players.Count; ++i) {
                playerViewModels[i].IsPlaying = true;
                // Every player after index 0 is expected to be a ComputerPlayer; otherwise cp is
                // null.
                ComputerPlayer cp = game.Players[i] as ComputerPlayer;
                cp.Play();
                playerViewModels[i].IsPlaying = false;

                if (game.IsFinished) {
                    OnGameFinished();
                    return;
                }
            }
            game.DealHandCards(game.Players[0]);
            Player1.IsPlaying = true;
            PersistentState.SaveToIsolatedStorage(game);
        }

        /// <summary>
        /// The game is saved before listeners are notified, so the stored state is final when
        /// handlers run.
        /// </summary>
        void OnGameFinished() {   
            PersistentState.SaveToIsolatedStorage(game);
            if (GameFinished != null) {
                GameFinished(this, EventArgs.Empty);
            }
        }
    }
}
