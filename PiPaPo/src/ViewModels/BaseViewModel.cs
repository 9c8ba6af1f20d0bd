/*
 * Base class for view models that implements property change notification. Each PropertyChanged
 * raise is posted onto the UI dispatcher, so a subclass can set properties from a worker thread,
 * such as the computer players' turn in GamePageViewModel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;


namespace PiPaPo.ViewModels {
    public abstract class BaseViewModel : INotifyPropertyChanged {

        #region Notification
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual void OnPropertyChanged(string propertyName) {

            if (PropertyChanged != null) {
                // BeginInvoke queues the raise to run later, so listeners receive it after the
                // setter has already returned.
                Deployment.Current.Dispatcher.BeginInvoke(() => PropertyChanged(this, new PropertyChangedEventArgs(propertyName)));
            }
        }

        [Conditional("DEBUG")]
        private void CheckPropertyExists(string propertyName) {
            var type = GetType();

            if (type.GetProperty(propertyName) == null) {
                throw new ArgumentException("Property " + propertyName + " does not exist in " + type.FullName + ".");
            }
        }
        #endregion

        
    }
}
