/*
 * Lets the user configure and start a new game. A click reads the chosen suits, the player count
 * and the goal pile size from the page's controls, and builds a PiPaPoGame from them. It stores
 * the game on App, deals it, saves it and then opens the game page. In trial mode the constructor
 * also adds an ad banner to the layout grid.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PiPaPo.GameLogic;
using PiPaPo.ViewModels;
using Microsoft.Advertising.Mobile.UI;


namespace PiPaPo {
    public partial class GameStartPage : PhoneApplicationPage {
        private GameStartPageViewModel viewModel;

        public GameStartPage() {
			viewModel = new GameStartPageViewModel();
			DataContext = viewModel;
			
            InitializeComponent();

            if ((Application.Current as App).IsTrial) {
                var adControl = new AdControl(App.AD_APPLICATION_ID, App.AD_UNIT_ID, true) {
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Height = 80,
                    Width = 480
                };

                // The banner goes into row 2 of LayoutRoot, centred at the top, 480 by 80.
                Grid.SetRow(adControl, 2);
                this.LayoutRoot.Children.Add(adControl);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            PiPaPoGame game = new PiPaPoGame();

            List<CardSuit> suits = new List<CardSuit>();
            // IsChecked is a nullable bool, so comparing it with true treats an indeterminate box
            // as unchecked.
            if (UseRedColor.IsChecked == true) {
                suits.Add(CardSuit.Red);
            }
            if (UseGreenColor.IsChecked == true) {
                suits.Add(CardSuit.Green);
            }
            // If no colour is chosen, no game is created and the current App.Game stays in place.
            if (suits.Count == 0) {
                MessageBox.Show("Please choose at least one color.");
                return;
            }
            
            game.Suits = suits.ToArray();
            // The list starts at two players: index 0 gives 2 players, and index 2 gives 4.
            game.NumPlayers = NumberOfPlayers.SelectedIndex + 2;
            game.GoalPileSize = (GoalPileSize.SelectedItem as GameStartPageViewModel.PileSizeItemViewModel).Value;
            game.ComputerPlayerDelay = TimeSpan.FromMilliseconds(500);

            (Application.Current as App).Game = game;
            // Players are created before the cards are shuffled and dealt to them.
            game.CreatePlayers();
            game.InitAndShuffle();
            game.Deal();
            // The new game is saved at once, so it is on storage before the first move.
            PersistentState.SaveToIsolatedStorage(game);
            NavigationService.Navigate(new Uri("/GamePage.xaml?RemoveBackStack=true", UriKind.Relative));
        }
    }
}
