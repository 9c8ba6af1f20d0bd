using System.Collections.Generic;
using PiPaPo.GameLogic;


namespace PiPaPo.ViewModels {
    /// <summary>
    /// Offers the goal pile sizes of a new game, with the game's own default selected. Each size
    /// deals four players from the 156 cards of a deck: 4 * (30 + 5) cards at most.
    /// </summary>
    public class GameStartPageViewModel {
        public GameStartPageViewModel() {
            PileSizes = new List<PileSizeItemViewModel>();
            for (int size = 5; size <= 30; size += 5) {
                PileSizes.Add(new PileSizeItemViewModel(size));
            }
            int defaultSize = new PiPaPoGame().GoalPileSize;
            SelectedPileSize = PileSizes.Find(item => item.Value == defaultSize);
        }

        public List<PileSizeItemViewModel> PileSizes { get; private set; }

        public PileSizeItemViewModel SelectedPileSize { get; private set; }

        public class PileSizeItemViewModel {
            public PileSizeItemViewModel(int value) {
                Value = value;
            }

            public int Value { get; private set; }

            /// <summary>
            /// The list shows the size itself.
            /// </summary>
            public override string ToString() {
                return Value.ToString();
            }
        }
    }
}
