/*
 * Shows the help page, which only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using PiPaPo.ViewModels;
using PiPaPo.GameLogic;

namespace PiPaPo
{
    public partial class HelpPage : PhoneApplicationPage
    {
        public HelpPage() {
            InitializeComponent();
        }
    }
}
