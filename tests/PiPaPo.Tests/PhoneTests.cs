/*
 * Drives the whole app through the PhoneHost Phone. Each new Phone launches App from whatever save
 * is in isolated storage. Command sends taps, selections, drags, back presses and deactivation,
 * and Run pumps the dispatcher. Show lists the visible elements as lines of type, name and value,
 * such as "Image Hand1: Red5.png", with names counted from 1, so Hand1 is Hand[0] and
 * Player1Discard2 is Discard[1]. Messages the app shows end up in the captured console output.
 * Parallel runs are off because every test shares the save file, the console and the static
 * LicenseInformation.Bought.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Marketplace;
using PhoneHost;
using PiPaPo.GameLogic;
using System.Windows.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PiPaPo.Tests {
    /// <summary>
    /// The app as its player uses it, through App, its frame, pages and view models as the phone
    /// host joins them. Every test starts from its own save, or from none.
    /// </summary>
    public class PhoneTests : IDisposable {
        private const string SaveFile = "GameState.xml";
        private readonly StringWriter output = new StringWriter();
        private readonly IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();

        /// <summary>
        /// Console.SetOut applies to the whole process, so each test's new writer holds only that
        /// test's messages.
        /// </summary>
        public PhoneTests() {
            Console.SetOut(output);
            DeleteSave();
        }

        public void Dispose() {
            store.Dispose();
        }

        private void DeleteSave() {
            if (store.FileExists(SaveFile)) {
                store.DeleteFile(SaveFile);
            }
        }

        /// <summary>
        /// Compares two games by their XmlSerializer text, which covers every serialized field in
        /// one comparison.
        /// </summary>
        private static string Xml(PiPaPoGame game) {
            var text = new StringWriter();
            new XmlSerializer(typeof(PiPaPoGame)).Serialize(text, game);
            return text.ToString();
        }

        /// <summary>
        /// Waits, running the dispatcher as the host does, until the save can be read whole.
        /// </summary>
        private PiPaPoGame WaitForSave(Phone phone) {
            // Retries up to 500 times, 20 ms apart, which is about ten seconds. Any failure to
            // open or parse the save only leads to another try.
            for (int i = 0; i < 500; i++) {
                phone.Run();
                try {
                    using (var stream = store.OpenFile(SaveFile, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                        return new XmlSerializer(typeof(PiPaPoGame)).Deserialize(stream) as PiPaPoGame;
                    }
                } catch (Exception) {
                    Thread.Sleep(20);
                }
            }
            throw new TimeoutException("No save");
        }

        /// <summary>
        /// Writes a dealt 30-card game as the save so that the next Phone opens straight into it,
        /// and returns that game for comparison.
        /// </summary>
        private static PiPaPoGame SavedGame(int players) {
            var game = GameRulesTests.NewGame(players, 30);
            game.ComputerPlayerDelay = TimeSpan.Zero;
            PersistentState.SaveToIsolatedStorage(game);
            return game;
        }

        [Fact]
        public void Start_OpensTheSavedGame_OrTheStartPageWithoutOne() {
            Assert.IsType<GameStartPage>(new Phone().Page);

            PiPaPoGame game = SavedGame(3);
            var phone = new Phone();

            Assert.IsType<GamePage>(phone.Page);
            Assert.Equal(Xml(game), Xml(phone.App.Game));
            // A hand card's image name is the card's text plus .png, as in Red5.png.
            Assert.Contains("Image Hand1: " + game.Players[0].Hand[0] + ".png\n", phone.Show());
            Assert.Contains("TextBlock Player1GoalCount: 30\n", phone.Show());
        }

        [Fact]
        public void NewGame_DealsTheChoice_SavesIt_AndOpensTheGamePage() {
            var phone = new Phone();
            // Both colours start selected and each tap turns one off, so only Green is left.
            // Selection 0 gives two players, and goal size selection 1 gives 10 cards.
            phone.Command("tap UseRedColor");
            phone.Command("select NumberOfPlayers 0");
            phone.Command("select GoalPileSize 1");
            phone.Command("tap StartButton");

            PiPaPoGame game = phone.App.Game;
            Assert.IsType<GamePage>(phone.Page);
            Assert.Equal(new[] { CardSuit.Green }, game.Suits);
            Assert.Equal(2, game.Players.Count);
            Assert.All(game.Players, player => Assert.Equal(10, player.GoalPile.Count));
            Assert.All(game.Players, player => Assert.Equal(5, player.Hand.Count));
            Assert.Equal(Xml(game), Xml(PersistentState.ReadFromIsolatedStorage()));
            // With two players, the opponent's elements are the Player3 ones, and no Player2
            // element is shown.
            Assert.Contains("Player3GoalCount: 10", phone.Show());
            Assert.DoesNotContain("Player2GoalCount", phone.Show());

            // Back from the game page closes the app instead of returning to the start page.
            phone.Command("back");
            Assert.True(phone.IsClosed);
        }

        [Fact]
        public void NewGame_WithoutAColor_AsksForOne_AndCreatesNothing() {
            var phone = new Phone();
            phone.Command("tap UseRedColor");
            phone.Command("tap UseGreenColor");
            phone.Command("tap StartButton");

            Assert.Contains("Please choose at least one color.", output.ToString());
            Assert.Null(phone.App.Game);
            Assert.IsType<GameStartPage>(phone.Page);
            Assert.False(store.FileExists(SaveFile));
        }

        [Fact]
        public void Deactivation_SavesTheGame_Launch_ReadsItBack_AndACorruptSaveIsDeleted() {
            SavedGame(4);
            var phone = new Phone();
            phone.App.Game.Players[0].Scores.Add(7);
            phone.Command("deactivate");

            Assert.Equal(Xml(phone.App.Game), Xml(new Phone().App.Game));

            using (var stream = store.OpenFile(SaveFile, FileMode.Create)) {
                // These three bytes are not a readable game, so the next launch deletes the save
                // and starts without a game.
                stream.Write(new byte[] { 60, 80, 105 }, 0, 3);
            }
            phone = new Phone();

            Assert.Null(phone.App.Game);
            Assert.IsType<GameStartPage>(phone.Page);
            Assert.Empty(store.GetFileNames("GameState*"));
        }

        [Fact]
        public void Trial_ShowsTheAdInRowTwo_UntilBought() {
            var layoutRoot = new Phone().Page.FindName("LayoutRoot") as Grid;
            AdControl ad = layoutRoot.Children.OfType<AdControl>().Single();
            Assert.Equal(2, Grid.GetRow(ad));

            // Bought is static, so it is reset in finally to keep later tests in trial mode.
            LicenseInformation.Bought = true;
            try {
                layoutRoot = new Phone().Page.FindName("LayoutRoot") as Grid;
                Assert.Empty(layoutRoot.Children.OfType<AdControl>());
            } finally {
                LicenseInformation.Bought = false;
            }
        }

        [Fact]
        public void HelpLink_OpensTheRules() {
            var phone = new Phone();
            phone.Command("tap HelpLink");

            Assert.IsType<HelpPage>(phone.Page);
            Assert.Contains("TextBlock Rules: The first player to empty the goal pile", phone.Show());
            phone.Command("back");
            Assert.IsType<GameStartPage>(phone.Page);
        }

        [Fact]
        public void HandCard_DraggedOntoAPlayingPileWhereItFits_LandsThere() {
            SavedGame(2);
            var phone = new Phone();
            PiPaPoGame game = phone.App.Game;
            // Hand1 (Red 5) can't start the first pile, but Hand2 (Red 1) can, so Red 5 stays in
            // Hand1 without a refill. The opponent's goal top, shown as Player3Goal, can't be
            // moved by the player.
            GameRulesTests.SetHand(game.Players[0], new Card(5, CardSuit.Red), new Card(1, CardSuit.Red));
            game.Players[1].GoalPile.Push(new Card(1, CardSuit.Green));

            phone.Command("drag Hand1 Playing1");
            phone.Command("drag Hand2 Playing1");
            phone.Command("drag Player3Goal Playing3");

            Assert.Contains("Image Playing1: Red1.png\n", phone.Show());
            Assert.Contains("Image Hand1: Red5.png\n", phone.Show());
            Assert.Single(game.Players[0].Hand);
            Assert.Equal(0, game.PlayingPiles[2].Count);
        }

        [Fact]
        public void HandCard_OnTheOwnDiscardPile_EndsTheTurn_ComputersPlay_AndTheRefilledHandIsSaved() {
            SavedGame(3);
            var phone = new Phone();
            PiPaPoGame game = phone.App.Game;
            // Deleting the save lets WaitForSave read only the save written after this turn.
            DeleteSave();

            // Another player's discard pile is refused, so the turn goes on and no one has
            // discarded after 200 ms.
            phone.Command("drag Hand1 Player2Discard1");
            Thread.Sleep(200);
            Assert.All(game.Players, player => Assert.Equal(0, player.Discard.Sum(pile => pile.Count)));

            // Discarding onto the player's own second pile ends the turn. Each computer then plays
            // and discards one card, the hand is back at five, and the save matches the game.
            phone.Command("drag Hand3 Player1Discard2");
            PiPaPoGame saved = WaitForSave(phone);

            Assert.Equal(1, game.Players[0].Discard[1].Count);
            Assert.Equal(5, game.Players[0].Hand.Count);
            Assert.All(game.Players.Skip(1), player => Assert.Equal(1, player.Discard.Sum(pile => pile.Count)));
            Assert.Equal(Xml(game), Xml(saved));
            Assert.Contains("TextBlock Player1Playing: playing\n", phone.Show());
        }

        [Fact]
        public void EmptiedGoalPile_FinishesTheRound_ShowsTheScores_AndTheNextRoundKeepsThem() {
            SavedGame(2);
            var phone = new Phone();
            PiPaPoGame game = phone.App.Game;
            GameRulesTests.SetPile(game.Players[0].GoalPile, new Card(1, CardSuit.Red));

            phone.Command("drag Player1Goal Playing1");

            // The round's scores reach the output, and by the time the drag returns the next round
            // is already dealt, with the 35 (5 + 30) kept.
            Assert.Contains("Player1: 35\nPlayer2: 0\n", output.ToString());
            Assert.False(game.IsFinished);
            Assert.Equal(new[] { 35 }, game.Players[0].Scores);
            Assert.All(game.Players, player => Assert.Equal(30, player.GoalPile.Count));
            Assert.Contains("TextBlock Player1GoalCount: 30\n", phone.Show());

            GameRulesTests.SetPile(game.Players[1].GoalPile, new Card(1, CardSuit.Red));
            var page = phone.Page;
            // This discard gives the turn to the computer, whose goal pile holds only Red 1. The
            // loop runs the dispatcher until the finished round replaces the page.
            phone.Command("drag Hand1 Player1Discard1");
            for (int i = 0; i < 500 && phone.Page == page; i++) {
                Thread.Sleep(20);
                phone.Run();
            }

            // The printed numbers are totals over rounds: Player1 has 35 + 0 and Player2 has 0 +
            // 35.
            Assert.Contains("Player1: 35\nPlayer2: 35\n", output.ToString());
            Assert.Equal(new[] { 0, 35 }, game.Players[1].Scores);
            Assert.False(game.IsFinished);
        }
    }
}
