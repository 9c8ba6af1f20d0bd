/*
 * View models for a player's area, for a single card pile and for one hand slot. PlayerViewModel
 * shows a player's goal pile and four discard piles as CardStackViewModels and tracks whether that
 * player has the turn. EmptyPlayerViewModel is one shared, collapsed object used for seats with no
 * player. CardStackViewModel follows its stack's CollectionChanged event and shows the top card.
 * HandViewModel shows one slot of a hand and refreshes only when GamePageViewModel calls Update.
 * Images come from GamePageViewModel's static cache; a card with no entry there gets a null Image.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using PiPaPo.GameLogic;


namespace PiPaPo.ViewModels {
    /// <summary>
    /// GamePageViewModel returns this for unused seats; its values are fixed at not playing and
    /// collapsed.
    /// </summary>
    public class EmptyPlayerViewModel : IPlayerViewModel {
        private EmptyPlayerViewModel() {
            IsPlaying = false;
            IsPlayingVisibility = Visibility.Collapsed;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// There is a single shared instance, and the private constructor allows no others.
        /// </summary>
        public readonly static EmptyPlayerViewModel Empty = new EmptyPlayerViewModel();


        public bool IsPlaying {
            get;
            private set;
        }


        public Visibility IsPlayingVisibility {
            get;
            private set;
        }

        public Visibility Visibility {
            get;
            private set;
        }
    }

    public class PlayerViewModel : BaseViewModel, IPlayerViewModel {
        private Player player;
        private GamePageViewModel parentViewModel;
        /// <summary>
        /// The player must have at least four discard piles, because indices 0 to 3 are read
        /// directly.
        /// </summary>
        public PlayerViewModel(GamePageViewModel parentViewModel, Player player) {
            this.player = player;
            this.parentViewModel = parentViewModel;
            this.m_isPlaying = false;
            Visibility = Visibility.Visible;

            Goal = new CardStackViewModel(player.GoalPile);
            Discard1 = new CardStackViewModel(player.Discard[0]);
            Discard2 = new CardStackViewModel(player.Discard[1]);
            Discard3 = new CardStackViewModel(player.Discard[2]);
            Discard4 = new CardStackViewModel(player.Discard[3]);
            // Goal pile changes here only re-raise GoalPileCount; the Goal view model updates its
            // own image through its own subscription.
            player.GoalPile.CollectionChanged += new NotifyCollectionChangedEventHandler(GoalPileChanged);
        }

        /// <summary>
        /// Builds a hidden view model without a player: the piles stay null, and GoalPileCount must
        /// not be read.
        /// </summary>
        public PlayerViewModel(GamePageViewModel parentViewModel) {
            this.parentViewModel = parentViewModel;
            this.m_isPlaying = false;
            Visibility = Visibility.Collapsed;
        }

        private CardStackViewModel m_discard1;
        public CardStackViewModel Discard1 {
            get {
                return m_discard1;
            }
            set {
                if (m_discard1 != value) {
                    m_discard1 = value;
                    OnPropertyChanged("Discard1");
                }
            }
        }

        private CardStackViewModel m_discard2;
        public CardStackViewModel Discard2 {
            get {
                return m_discard2;
            }
            set {
                if (m_discard2 != value) {
                    m_discard2 = value;
                    OnPropertyChanged("Discard2");
                }
            }
        }

        private CardStackViewModel m_discard3;
        public CardStackViewModel Discard3 {
            get {
                return m_discard3;
            }
            set {
                if (m_discard3 != value) {
                    m_discard3 = value;
                    OnPropertyChanged("Discard3");
                }
            }
        }


        private CardStackViewModel m_discard4;
        public CardStackViewModel Discard4 {
            get {
                return m_discard4;
            }
            set {
                if (m_discard4 != value) {
                    m_discard4 = value;
                    OnPropertyChanged("Discard4");
                }
            }
        }

        private CardStackViewModel m_goal;
        public CardStackViewModel Goal {
            get {
                return m_goal;
            }
            set {
                if (m_goal != value) {
                    m_goal = value;
                    OnPropertyChanged("Goal");
                }
            }
        }

        public int GoalPileCount {
            get {
                return player.GoalPile.Count;
            }
        }

        private bool m_isPlaying;
        public bool IsPlaying {
            get {
                
                return m_isPlaying;
            }
            set {
                if (m_isPlaying != value) {
                    m_isPlaying = value;
                    OnPropertyChanged("IsPlaying");
                    // IsPlayingVisibility is derived from IsPlaying, so both names are raised
                    // together; without the second raise, the turn indicator would not refresh.
                    OnPropertyChanged("IsPlayingVisibility");
                }
            }
        }

        public Visibility IsPlayingVisibility {
            get {
                if (!IsPlaying) return Visibility.Collapsed;
                else return Visibility.Visible;
            }
        }

        private void GoalPileChanged(object sender, NotifyCollectionChangedEventArgs e) {
            OnPropertyChanged("GoalPileCount");
        }

        public Visibility Visibility {
            get;
            private set;
        }
    }

    public class CardStackViewModel : BaseViewModel, ICardCollectionViewModel {
        public CardStackViewModel(CardStack stack) {
            this.CardStack = stack;
            // Update runs at once, so Card and Image show the current top card before any change
            // arrives.
            stack.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
            Update();
        }

        

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Update();
        }

        

        private ImageSource m_image;
        /// <summary>
        /// Sets and gets the Image property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ImageSource Image {
            get {
                return m_image;
            }
            set {
                if (m_image != value) {
                    m_image = value;
                    OnPropertyChanged("Image");
                }
            }
        }

        public Card Card {
            get;
            private set;
        }

        public CardStack CardStack {
            get;
            private set;
        }


        /// <summary>
        /// Only the top card is shown. An empty stack clears both Card and Image, and only Image
        /// raises PropertyChanged.
        /// </summary>
        public void Update() {
            if (CardStack.Count > 0) {
                Card = CardStack.Peek();
                Image = GamePageViewModel.GetImage(Card);
            } else {
                Card = null;
                Image = null;
            }                
        }
        
    }

    public class HandViewModel : BaseViewModel, ICardCollectionViewModel {

        private ImageSource m_image;
        /// <summary>
        /// Sets and gets the Image property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ImageSource Image {
            get {
                return m_image;
            }
            set {
                if (m_image != value) {
                    m_image = value;
                    OnPropertyChanged("Image");
                }
            }
        }

        /// <summary>
        /// This class does not subscribe to the hand; GamePageViewModel.Hand_CollectionChanged
        /// calls Update on every slot.
        /// </summary>
        public HandViewModel(Player player, int handIndex) {
            this.player = player;
            this.HandIndex = handIndex;
            
            Update();
        }

        public int HandIndex {
            get;
            private set;
        }

        public Card Card {
            get;
            private set;
        }
        
        public void Update() {
            

            // The bounds check runs first. For example, slot 4 with a three-card hand shows
            // nothing, and a null entry inside the hand also clears the slot.
            if (HandIndex < player.Hand.Count && player.Hand[HandIndex] != null) {
                Card = player.Hand[HandIndex];
                Image = GamePageViewModel.GetImage(Card);
            } else {
                Card = null;
                Image = null;
            }
        }

        private Player player;
    }

   
}
