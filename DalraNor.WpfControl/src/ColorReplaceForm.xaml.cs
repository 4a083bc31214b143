/*
 * A window for choosing a color replacement, bound to a nested ViewModel that holds two hex color
 * strings. Confirming reads the slide range from the slideRange control and passes it with the
 * view model to OnSubmit subscribers.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using DalraNor.Model;

namespace DalraNor.WpfControl
{
    public partial class ColorReplaceForm : Window
    {
        public ViewModel viewModel;

        public ColorReplaceForm()
        {
            // The view model is created before InitializeComponent and assigned as DataContext
            // afterwards, so bindings in the markup resolve against this instance.
            viewModel = new ViewModel();
            InitializeComponent();
            DataContext = viewModel;
        }

        void Btn_confirm_click(object sender, RoutedEventArgs args)
        {
            SlideRangeData slideRangeData = slideRange.getData();
            // The event is invoked directly, so a handler must be subscribed before the user can
            // confirm.
            OnSubmit(viewModel, slideRangeData);
        }

        public event Action<ViewModel, SlideRangeData> OnSubmit;

        public class ViewModel : BaseViewModel
        {

            private string _primaryColor;
            public string primaryColor
            {
                get { return _primaryColor; }
                set
                {
                    // The ordinal comparison is case-sensitive, so changing "#ffffff" to "#FFFFFF"
                    // still raises a change notification.
                    if (string.Equals(_primaryColor, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    _primaryColor = value;
                    OnPropertyChanged(Notification.PropertyChangedArgs.primaryColor);
                }
            }


            private string _newColor;
            public string newColor
            {
                get { return _newColor; }
                set
                {
                    if (string.Equals(_newColor, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    _newColor = value;
                    OnPropertyChanged(Notification.PropertyChangedArgs.newColor);
                }
            }


            public ViewModel()
            {
                // The backing fields are set directly, so the white defaults raise no
                // notifications.
                _primaryColor = "#ffffff";
                _newColor = "#ffffff";

            }
        }

    }
}
