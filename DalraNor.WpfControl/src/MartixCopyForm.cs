/*
 * Keeps four numeric settings, each with a label, a current count and minimum and maximum bounds,
 * all stored as strings, and reports them to outside listeners through events. Every Data entry is
 * built with the form's DataList_PropertyChanged handler, so any later property change on any
 * entry raises OnChange with the whole list. The dialog's button handler raises OnSubmit with the
 * same list when the clicked button is named "submit", and calls onCancel for any other button.
 * initDataList puts the counts back to the values init starts them with.
 */
using Miniblink;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DalraNor.WpfControl
{
    public partial class MartixCopyForm : Window
    {
        public List<Data> DataList { get; set; }
        public MartixCopyForm()
        {
            // The list is created and filled before component initialization, so DataList already
            // holds all four entries when InitializeComponent runs.
            init();
            InitializeComponent();



        }


        public void init()
        {
            // A new list replaces any earlier one, so calling init again drops the old entries and
            // their handler links.
            DataList = new List<Data>();
            // Each entry's count starts at its minimum: 0 within 0 to 4 for the first two, and 1
            // within 1 to 6 for the last two.
            AddData(new Data("VisualOverlayerCount", "0", "0", "4", DataList_PropertyChanged));
            AddData(new Data("AudioOverlayerCount", "0", "0", "4", DataList_PropertyChanged));
            AddData(new Data("AnimationRowCount", "1", "1", "6", DataList_PropertyChanged));
            AddData(new Data("AnimationOverlayerCount", "1", "1", "6", DataList_PropertyChanged));
        }

        /// <summary>
        /// Relies on the order init adds entries in: indexes 0 and 1 go back to "0", and indexes 2
        /// and 3 go back to "1". An entry whose count already matches raises no change, so OnChange
        /// fires once for each count that actually differs.
        /// </summary>
        public void initDataList()
        {
            DataList[0].Counts = "0";
            DataList[1].Counts = "0";
            DataList[2].Counts = "1";
            DataList[3].Counts = "1";
        }


        public void AddData(Data data)
        {
            DataList.Add(data);
        }


        /// <summary>
        /// Listeners receive the live list itself, so they see the current values of every entry,
        /// not only the one that changed.
        /// </summary>
        public event Action<List<Data>> OnChange;

        private void DataList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised only when something subscribed to OnChange. The constructor already assigns
            // Counts and the other fields, but before the handler is attached, so it does not fire
            // then.
            OnChange?.Invoke(DataList);
        }

        public event Action<List<Data>> OnSubmit;
        private void MartixCopyhandleClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the name of the button that started the routed click is checked, so every other
            // button takes the cancel path.
            if ((e.OriginalSource as Button).Name == "submit")
            {
                OnSubmit?.Invoke(DataList);
            }
            else
            {
                onCancel();
            }
        }

        public void onCancel()
        {
        }

        /// <summary>
        /// Each setter returns early when the new string equals the current one, so a notification
        /// is raised only for a real change.
        /// </summary>
        public class Data : BaseViewModel
        {


            public Data(string label,
                string counts,
                string Minimum,
                string Maximum,
                PropertyChangedEventHandler change)
            {
                this.Label = label;
                this.Counts = counts;
                this.Minimum = Minimum;
                this.Maximum = Maximum;
                this.PropertyChanged += change;

            }

            public string Label { get => label; set { if (label == value) { return; } label = value; RaisePropertyChanged(nameof(Label)); } }
            private string label;
            public string Counts { get => counts; set { if (counts == value) { return; } counts = value; RaisePropertyChanged(nameof(Counts)); } }
            private string counts;
            public string Minimum { get => minimum; set { if (minimum == value) { return; } minimum = value; RaisePropertyChanged(nameof(Minimum)); } }
            private string minimum;
            public string Maximum { get => maximum; set { if (maximum == value) { return; } maximum = value; RaisePropertyChanged(nameof(Maximum)); } }
            private string maximum;

        }
    }
}
