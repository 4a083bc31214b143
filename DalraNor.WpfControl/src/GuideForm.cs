/*
 * Shows guide sets read from an XML file and lets the user submit, add or delete them. The nested
 * ViewModel loads each child of the root element as one named set, a list of Data rows, keeping
 * SelectList names and DataList rows at matching indexes, and guideIndex selects one set in both.
 * Changes to the view model or to any row are forwarded through OnDataChanged to the OnChange
 * event. Adding copies the selected set under a new name and deleting removes the set at
 * guideIndex; both edit the loaded XmlDocument, save it to the file and then reload through
 * readXml.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using System.IO;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Forms;

namespace DalraNor.WpfControl
{
    /// <summary>
    /// GuideForm.xaml の相互作用ロジック
    /// </summary>
    public partial class GuideForm : Window
    {
        /// <summary>
        /// Holds the parsed guide file and the lists the window uses as its DataContext; each
        /// setter raises PropertyChanged only when the value really changes, comparing lists and
        /// the document by reference.
        /// </summary>
        public class ViewModel : BaseViewModel
        {
            public ViewModel()
            {
                // Path of the guide file under the application's base directory; readXml loads
                // from here, and GuideForm saves to the same path through its own field.
                xmlPath = AppDomain.CurrentDomain.BaseDirectory + @"DalraNorLib\setting\xml\guideData.xml";
            }
            string xmlPath;
            XmlDocument xmlDoc;
            public XmlDocument XmlDoc
            {
                get { return this.xmlDoc; }
                set
                {
                    // XmlDocument is compared by reference, so each new document built by readXml
                    // raises a change.
                    if (object.Equals(this.xmlDoc, value)) return;

                    this.xmlDoc = value;

                    this.RaisePropertyChanged("XmlDoc");
                }
            }
            int GuideIndex;
            /// <summary>
            /// Index of the selected set, shared by DataList and SelectList; adding sets it to the
            /// last set and deleting resets it to 0.
            /// </summary>
            public int guideIndex
            {
                get { return this.GuideIndex; }
                set
                {
                    if (this.GuideIndex == value) return;

                    this.GuideIndex = value;

                    this.RaisePropertyChanged("guideIndex");
                }
            }

            /// <summary>
            /// One entry per child of the root element, each a List&lt;Data&gt; stored as object,
            /// so callers cast it back.
            /// </summary>
            List<object> dataList;
            public List<object> DataList
            {
                get { return this.dataList; }
                set
                {
                    if (object.Equals(this.DataList, value)) return;

                    this.dataList = value;

                    this.RaisePropertyChanged("DataList");
                }
            }

            /// <summary>
            /// Name attribute of each set in file order; entry i names DataList[i].
            /// </summary>
            List<string> selectList;
            public List<string> SelectList
            {
                get { return this.selectList; }
                set
                {
                    if (object.Equals(this.SelectList, value)) return;

                    this.selectList = value;

                    this.RaisePropertyChanged("SelectList");
                }
            }

            bool CenterLine;
            public bool centerLine
            {
                get { return this.CenterLine; }
                set
                {
                    if (this.CenterLine == value) return;

                    this.CenterLine = value;
                    this.RaisePropertyChanged("centerLine");
                }
            }

            /// <summary>
            /// Rebuilds the document and both lists from the file and returns the new DataList. The
            /// handler passed in is attached to each Data row after it is built, so later row edits
            /// report through it while the constructor's own property sets do not.
            /// </summary>
            public List<object> readXml(System.ComponentModel.PropertyChangedEventHandler change)
            {
                string readPath = AppDomain.CurrentDomain.BaseDirectory + @"DalraNorLib\setting\xml\guideData.xml";
                string writePath = AppDomain.CurrentDomain.BaseDirectory + @"DalraNorLib\setting\xml\guideDataBackup.xml";
                if (File.Exists(readPath))//ファイルが存在するかどうか　(英語) Whether or not the file exists
                {
                    // Overwrites the backup with the file as it is now; after an add or delete the
                    // file was saved first, so the backup already holds that change.
                    File.Copy(readPath, writePath, true);
                }
                this.XmlDoc = new XmlDocument();
                var xmlSettings = new XmlReaderSettings();
                // Keeps comment nodes out of the tree; the foreach loops below cast every child to
                // XmlElement, and a comment node would throw InvalidCastException.
                xmlSettings.IgnoreComments = true;  // コメントを無視して良いか？
                var reader = XmlReader.Create(this.xmlPath, xmlSettings);
                XmlDoc.Load(reader);

                XmlElement node = XmlDoc.DocumentElement;

                List<object> list = new List<object>();
                List<string> nameList = new List<string>();
                foreach (XmlElement element in node.ChildNodes)
                {
                    // An element without a Name attribute adds an empty string, since GetAttribute
                    // returns empty for a missing attribute.
                    nameList.Add(element.GetAttribute("Name"));
                    if (element.ChildNodes.Count > 0)
                    {
                        List<Data> templateList = new List<Data>();
                        foreach (XmlElement childE in element.ChildNodes)
                        {
                            string counts = childE.GetAttribute("Counts");
                            string label = childE.GetAttribute("Label");
                            string min = childE.GetAttribute("Minimum");
                            string max = childE.GetAttribute("Maximum");
                            string name = childE.GetAttribute("Name");

                            // Missing attributes also arrive as empty strings, so Data values
                            // built here are never null.
                            Data data = new Data(label, counts, min, max,name);
                            data.PropertyChanged += change;
                            templateList.Add(data);
                        }
                        list.Add(templateList);
                    }
                    else
                    {
                        // An empty entry keeps DataList at the same index as SelectList.
                        list.Add(new List<Data>());
                    }
                }
                // The document is fully loaded by now, so the reader is no longer needed.
                reader.Close();
                // Both lists are new objects on every call, so both setters raise their notices,
                // DataList first.
                this.DataList = list;
                this.SelectList = nameList;

                return list;
            }
        }
        /// <summary>
        /// One row of a guide set, holding the five attribute values of a Template element as
        /// strings; setters compare ordinally and raise PropertyChanged only on a real change.
        /// </summary>
        public class Data : BaseViewModel
        {
            public Data(string label, string counts,string Minimum,string Maximum,string Name)
            {
                this.Label = label;
                this.Counts = counts;
                this.Minimum = Minimum;
                this.Maximum = Maximum;
                this.Name = Name;
            }
            string label;
            public string Label
            {
                get { return this.label; }
                set
                {
                    if (string.Equals(this.label, value, StringComparison.Ordinal)) return;

                    this.label = value;

                    this.RaisePropertyChanged("Label");
                }
            }
            string counts;
            public string Counts
            {
                get { return this.counts; }
                set
                {
                    if (string.Equals(this.counts, value, StringComparison.Ordinal)) return;

                    this.counts = value;

                    this.RaisePropertyChanged("Counts");
                }
            }
            string minimum;
            public string Minimum
            {
                get { return this.minimum; }
                set
                {
                    if (string.Equals(this.minimum, value, StringComparison.Ordinal)) return;

                    this.minimum = value;

                    this.RaisePropertyChanged("Minimum");
                }
            }
            string maximum;
            public string Maximum
            {
                get { return this.maximum; }
                set
                {
                    if (string.Equals(this.maximum, value, StringComparison.Ordinal)) return;

                    this.maximum = value;

                    this.RaisePropertyChanged("Maximum");
                }
            }

            string name;
            public string Name
            {
                get { return this.name; }
                set
                {
                    if (string.Equals(this.name, value, StringComparison.Ordinal)) return;

                    this.name = value;

                    this.RaisePropertyChanged("Name");
                }
            }
            
        }
        /// <summary>
        /// Created in the constructor and reloaded in place after each add or delete.
        /// </summary>
        public ViewModel viewModel { get; set; }
        string xmlPath;
        /// <summary>
        /// Raised for every property change of the view model or of any row; OnDataChanged invokes
        /// it directly, so a subscriber must be attached before the first change arrives.
        /// </summary>
        public event Action OnChange;
        /// <summary>
        /// Name box of the add dialog, kept as a field so pBoxClick_Click and addDataInXml can read
        /// its text.
        /// </summary>
        public System.Windows.Forms.TextBox guideName;
        /// <summary>
        /// The add dialog, kept so pBoxClick_Click can close it after a successful add.
        /// </summary>
        public Form addForm;
        /// <summary>
        /// Receives the rows of the selected set when the commit button is pressed.
        /// </summary>
        public event Action<List<Data>> OnSubmit;
        public GuideForm()
        {
            xmlPath = AppDomain.CurrentDomain.BaseDirectory + @"DalraNorLib\setting\xml\guideData.xml";
            viewModel = new ViewModel();

            viewModel.readXml(new System.ComponentModel.PropertyChangedEventHandler(OnDataChanged));

            InitializeComponent();
            this.DataContext = viewModel;
            // Hooked only after the first readXml, so the initial load's notices do not reach
            // OnChange; the reloads after add or delete do.
            viewModel.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnDataChanged);
        }
        /// <summary>
        /// Shared handler for view model and row changes.
        /// </summary>
        void OnDataChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnChange();
            
        }
        public void onCancel()
        {
        }
        /// <summary>
        /// Handles the window's buttons: the one named commit submits the selected set, any other
        /// calls onCancel, which does nothing.
        /// </summary>
        private void onButtons(object sender, RoutedEventArgs e)
        {
            if ((e.OriginalSource as System.Windows.Controls.Button).Name == "commit")
            {
                // DataList entries are typed object, so the selected entry is cast back to
                // List<Data>.
                OnSubmit((List<Data>)viewModel.DataList[viewModel.guideIndex]);
            }
            else onCancel();
        }
        /// <summary>
        /// Builds and shows a modal WinForms dialog with a name box and an image button; the call
        /// blocks until pBoxClick_Click closes it or the user dismisses it.
        /// </summary>
        private void AddGuideForm(object sender, System.Windows.RoutedEventArgs e) //ManualTextBoxInputForm  ガイド追加フォーム
        {
            addForm = new System.Windows.Forms.Form();
            // テキストボックスを表示するフォームを指定
            addForm.Text = "新規ガイドセット追加";
            addForm.Size = new System.Drawing.Size(306, 140);
            addForm.MaximizeBox = false;
            addForm.MinimizeBox = false;
            addForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            addForm.BackColor = System.Drawing.Color.White;
            addForm.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            // アイコンを取得
            System.IO.Stream iStream = System.Windows.Application.GetResourceStream(new System.Uri("/DalraNor.WpfControl;component/appResource/icon.ico", System.UriKind.RelativeOrAbsolute)).Stream;
            // フォームのアイコンに設定
            addForm.Icon = new System.Drawing.Icon(iStream);

            // パネルを生成
            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
            // パネルのサイズの設定
            panel.Size = new System.Drawing.Size(306, 140);

            // guideName(TextBox)を生成
            guideName = new System.Windows.Forms.TextBox();
            // guideName(TextBox)のサイズを設定
            guideName.Size = new System.Drawing.Size(260, 24);
            // guideName(TextBox)の場所を指定
            guideName.Location = new System.Drawing.Point(12, 16);
            // guideName(TextBox)に入力できる最大文字数を設定
            guideName.MaxLength = 10;

            // Read into memory, so the file is not held open while the dialog shows the image.
            System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(File.ReadAllBytes(AppDomain.CurrentDomain.BaseDirectory + @"appResource\statics\svg\addButton.png")));
            // The image serves as the add button; at x = 64 * 3 + 18 = 210 with width 64 it ends
            // at 274, just right of the name box spanning 12 to 272.
            System.Windows.Forms.PictureBox pbox = new System.Windows.Forms.PictureBox();
            pbox.Image = img;
            pbox.Size = new System.Drawing.Size(64, 32);
            pbox.Location = new System.Drawing.Point(64 * 3 + 18, 50);
            pbox.TabIndex = 15; // フォーカス用
            pbox.Click += new EventHandler(pBoxClick_Click);


            // guideName(TextBox)のコントロールをパネルに追加
            panel.Controls.Add(this.guideName);
            panel.Controls.Add(pbox);

            // Lays out the panel once both controls have been added.
            panel.ResumeLayout(false);
            panel.PerformLayout();

            // フォームにpanelを追加
            addForm.Controls.Add(panel);

            // フォームを表示
            addForm.ShowDialog();
        }
        private void pBoxClick_Click(object sender, EventArgs e)
        {
            try
            {
                // An empty name is refused and the dialog stays open.
                if (guideName.Text == "" || guideName.Text == null) System.Windows.MessageBox.Show("名前を入力してください！");
                else
                {
                    // Saves before reloading, so the new set is present in the reloaded lists.
                    addDataInXml();
                    System.Windows.MessageBox.Show("追加しました。\n使用するには再起動してください。");
                    viewModel.readXml(new System.ComponentModel.PropertyChangedEventHandler(OnDataChanged));
                    // The new set is appended last, so with 6 sets before the add Count is 7 and
                    // guideIndex becomes 6.
                    this.viewModel.guideIndex = viewModel.DataList.Count - 1;
                    addForm.Close();
                    
                }
            }
            catch (Exception err)
            {
                // Any failure while saving or reloading is shown and the dialog stays open.
                System.Windows.MessageBox.Show(err.Message);
            }
        }
        /// <summary>
        /// Appends a new set named from guideName that copies every row of the selected set, using
        /// the current row values rather than the file's, then saves the whole document.
        /// </summary>
        private void addDataInXml()
        {
            XmlElement addElement = viewModel.XmlDoc.CreateElement("TemplateData");
            XmlAttribute setGuideNameAttribute = viewModel.XmlDoc.CreateAttribute("Name");
            setGuideNameAttribute.InnerText = guideName.Text;
            addElement.SetAttributeNode(setGuideNameAttribute);

            List<Data> nowDataList = (List<Data>)viewModel.DataList[viewModel.guideIndex];

            for (int i = 0; i < nowDataList.Count; i++)
            {
                addElement.AppendChild(setChildXmlElement(viewModel.XmlDoc, nowDataList[i].Counts, nowDataList[i].Minimum, nowDataList[i].Maximum, nowDataList[i].Label, nowDataList[i].Name));
            }
            // Added as the root's last child, which is why the new set lands at the end of
            // DataList after reload.
            viewModel.XmlDoc.DocumentElement.AppendChild(addElement);//最上位下に独自の「addElement」を追加する
            viewModel.XmlDoc.Save(xmlPath);//XMLファイルを保存する場所を指定する
        }
        /// <summary>
        /// Builds one Template element whose attribute names match those readXml reads, so a saved
        /// row loads back unchanged; the parameter order differs from the Data constructor's.
        /// </summary>
        XmlElement setChildXmlElement(XmlDocument xmlDoc, string counts, string min, string max, string label, string name)
        {
            XmlElement setChildElement = xmlDoc.CreateElement("Template");
            XmlAttribute setCountsAttribute = xmlDoc.CreateAttribute("Counts");
            setCountsAttribute.InnerText = counts;//これがガイドの中身
            setChildElement.SetAttributeNode(setCountsAttribute);
            XmlAttribute setMinAttribute = xmlDoc.CreateAttribute("Minimum");
            setMinAttribute.InnerText = min;//これがガイドの中身
            setChildElement.SetAttributeNode(setMinAttribute);
            XmlAttribute setMaxAttribute = xmlDoc.CreateAttribute("Maximum");
            setMaxAttribute.InnerText = max;//これがガイドの中身
            setChildElement.SetAttributeNode(setMaxAttribute);
            XmlAttribute setLabelAttribute = xmlDoc.CreateAttribute("Label");
            setLabelAttribute.InnerText = label;//これがガイドの中身
            setChildElement.SetAttributeNode(setLabelAttribute);
            XmlAttribute setNameAttribute = xmlDoc.CreateAttribute("Name");
            setNameAttribute.InnerText = name;//名前ガイドの中身
            setChildElement.SetAttributeNode(setNameAttribute);
            return setChildElement;
        }
        /// <summary>
        /// Deletes the selected set from the document by position, then saves and reloads.
        /// </summary>
        private void subtractBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            XmlElement parentElement = viewModel.XmlDoc.DocumentElement;
            int index = 0;
            string setName;

            setName = viewModel.SelectList[viewModel.guideIndex];

            // The first five sets are refused as defaults: with guideIndex 3 nothing is removed,
            // with 6 the seventh child of the root is removed.
            if (viewModel.guideIndex < 5)
            {
                System.Windows.MessageBox.Show("デフォルトガイドセットは削除出来ません。");
                return;
            }
            foreach (XmlElement guideSet in parentElement.ChildNodes) //この中で削除したいガイド名が同じ要素を誰にするか
            {
                // The set at the selected index is removed: SelectList holds one name per set in
                // file order, and two sets may share a name.
                if (index == viewModel.guideIndex)
                {
                    // The removal is followed by return, so the loop never advances over the
                    // changed child list.
                    parentElement.RemoveChild(guideSet);
                    System.Windows.MessageBox.Show("ガイドセットを削除しました。再起動してください。");
                    viewModel.XmlDoc.Save(xmlPath);
                    viewModel.readXml(new System.ComponentModel.PropertyChangedEventHandler(OnDataChanged));
                    // Resets to the first set, which the guard above keeps from ever being
                    // deleted.
                    this.viewModel.guideIndex = 0;  // 追加した時は、追加したindexを表示させるの対し、0になるよね。
                    return;
                }
                index++;
            }
        }
    }
}
