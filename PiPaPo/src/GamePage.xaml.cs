using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using PiPaPo.GameLogic;
using PiPaPo.ViewModels;


namespace PiPaPo {
    public partial class GamePage : PhoneApplicationPage {
        private GamePageViewModel viewModel;

        public GamePage() {
            InitializeComponent();
        }

        /// <summary>
        /// Shows App.Game; without one the start page opens instead, though not on the way back
        /// from it, so Back can leave the app. RemoveBackStack=true drops the pages behind this one.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            string removeBackStack;
            if (NavigationContext.QueryString.TryGetValue("RemoveBackStack", out removeBackStack) && removeBackStack == "true") {
                while (NavigationService.CanGoBack) {
                    NavigationService.RemoveBackEntry();
                }
            }

            if ((Application.Current as App).Game == null) {
                if (e.NavigationMode != NavigationMode.Back) {
                    NavigationService.Navigate(new Uri("/GameStartPage.xaml", UriKind.Relative));
                }
            } else if (viewModel == null) {
                viewModel = new GamePageViewModel();
                viewModel.GameFinished += ViewModel_GameFinished;
                DataContext = viewModel;
            }
        }

        /// <summary>
        /// Also raised on the computer players' thread, so the page answers through the dispatcher:
        /// it shows the total scores, then a new game page starts the next round.
        /// </summary>
        private void ViewModel_GameFinished(object sender, EventArgs e) {
            Deployment.Current.Dispatcher.BeginInvoke(() => {
                string scores = "";
                foreach (Player player in (Application.Current as App).Game.Players) {
                    scores += player.Name + ": " + player.Scores.Sum() + "\n";
                }
                MessageBox.Show(scores);
                NavigationService.Navigate(new Uri("/GamePage.xaml?RemoveBackStack=true", UriKind.Relative));
            });
        }

        /// <summary>
        /// The end of a drag of one of the human player's cards drops it on the pile under the
        /// release point.
        /// </summary>
        private void Card_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e) {
            Point release = e.ManipulationContainer.TransformToVisual(null).Transform(new Point(
                e.ManipulationOrigin.X + e.TotalManipulation.Translation.X,
                e.ManipulationOrigin.Y + e.TotalManipulation.Translation.Y));
            foreach (UIElement element in VisualTreeHelper.FindElementsInHostCoordinates(release, this)) {
                var destination = (element as FrameworkElement).DataContext as ICardCollectionViewModel;
                if (element != sender && destination != null) {
                    viewModel.Drop((sender as FrameworkElement).DataContext as ICardCollectionViewModel, destination);
                    return;
                }
            }
        }
    }
}
