/*
 * A WPF window that holds a list of editable rows, each with a label, count, minimum and maximum,
 * and reports edits and submit clicks to listeners. The constructor fills the list with two rows
 * whose count is "0". Every row's property-change notification is routed to DataChange, which
 * raises OnChange with the whole list. Cmd_Click raises OnSubmit for the button named "submit" and
 * calls onCancel for any other click routed to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// RingCopyForm.xaml 的交互逻辑
    /// </summary>
    public partial class RingCopyForm : Window
    {
        public List<Data> DataList { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public RingCopyForm()
        {
            // The list is filled before InitializeComponent runs, so both rows already exist while
            // the window's XAML content is built.
            init();
            InitializeComponent();
        }

        public void init()
        {
            DataList = new List<Data>();

            AddData(new Data("连接柔性", "0", "0", "***", DataChange));
            AddData(new Data("连接端面", "0", "0", "***", DataChange));
        }

        /// <summary>
        /// Resets only the Counts of the first two rows and relies on init having added at least
        /// two. Each reset that actually changes a value reaches listeners through DataChange and
        /// OnChange.
        /// </summary>
        public void initDataList()
        {
            DataList[0].Counts = "0";
            DataList[1].Counts = "0";
        }


        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="data"></param>
        public void AddData(Data data)
        {
            DataList.Add(data);
        }
        public event Action<List<Data>> OnChange;

        public event Action<List<Data>> OnSubmit;

        private void Cmd_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the Name of the clicked button to decide the action. "submit" hands the current
            // list itself to OnSubmit, and any other name counts as cancel.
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
        /// 当其中的数据改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataChange(object sender, PropertyChangedEventArgs e)
        {
            // Ignores which row or property changed and always sends the full list.
            OnChange?.Invoke(DataList);
        }

        /// <summary>
        /// A single row of the form; change notifications come from the inherited
        /// OnPropertiesChanged.
        /// </summary>
        public class Data : BaseViewModel
        {
            public Data(string label, string counts, string Minimum, string Maximum, PropertyChangedEventHandler change)
            {
                Label = label;
                Counts = counts;
                this.Minimum = Minimum;
                this.Maximum = Maximum;
                // The handler is attached after the four assignments, so values set here notify no
                // one, and only later edits reach it.
                PropertyChanged += change;
            }

            private string _label;
            public string Label
            {
                get { return _label; }
                set
                {
                    // string.Equals treats two nulls as equal and compares ordinally, so assigning
                    // the same text raises no notification.
                    if (string.Equals(_label, value)) return;
                    _label = value;
                    OnPropertiesChanged(nameof(Label));
                }
            }

            private string _counts;

            public string Counts
            {
                get { return _counts; }
                set
                {
                    if (string.Equals(_counts, value)) return;
                    _counts = value;
                    OnPropertiesChanged(nameof(Counts));
                }
            }

            private string _Minimum;

            public string Minimum
            {
                get { return _Minimum; }
                set
                {
                    if (string.Equals(_Minimum, value)) return;
                    _Minimum = value;
                    OnPropertiesChanged(nameof(Minimum));
                }
            }


            private string _Maximum;

            public string Maximum
            {
                get { return _Maximum; }
                set
                {
                    if (string.Equals(_Maximum, value)) return;
                    _Maximum = value;
                    OnPropertiesChanged(nameof(Maximum));
                }
            }

        }

    }
}
