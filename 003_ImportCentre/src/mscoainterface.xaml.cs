using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using BusinessLayer;
using System.ComponentModel;
using System.IO;
using System.Threading;
using Microsoft.Win32;

namespace ImportCentre
{
    /// <summary>
    /// Interaction logic for mSCOAInterface.xaml
    /// </summary>
    public partial class mSCOAInterface : System.Windows.Window
    {
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// This initializer runs before the constructor body. The code reads indices 0 to 3, so the
        /// array must hold at least four entries: 0 is the engagement name, 1 and 2 are passed to
        /// the import, and 3 is the working folder.
        /// </summary>
        string[] cwFileInfo = Class1.GetCWinfo(GlobalVariables.sPath);
        public mSCOAInterface(string[] args)
        {
            InitializeComponent();
            progressBar.Visibility = Visibility.Hidden;
            tbEngagementName.Text = cwFileInfo[0];
            // The list is always empty at construction, so Import starts disabled until files are
            // added.
            if (listBox.Items.Count <= 0)
            {
                button1.IsEnabled = false;
                button1.Cursor = Cursors.No;
            }
        }
        /// <summary>
        /// Gets triggered when dragging over the ListBox
        /// </summary>
        /// <param name="e"></param>
        private void ListBox_DragEnter(object sender, DragEventArgs e)
        {
            // checking the DataFormat over if it contains a file.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // If its copy/link/move/scroll over the ListBox
                e.Effects = DragDropEffects.All;
            }
            else
            {
                // disable the drop event for other dragable objects.
                e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Drag&Drop event triggered when dropping a FileDrop into the ListBox
        /// </summary>
        /// <param name="e"></param>
        private void ListBox_Drop(object sender, DragEventArgs e)
        {
            // create array of strings with FileDrop paths
            string[] sDroppedFilePaths = (string[])e.Data.GetData(DataFormats.FileDrop, true);
            List<string> AddedFiles = new List<string>();
            // Enumerate all files added
            int FilesExisting = 0;
            for (int filesdropped = 0; filesdropped < sDroppedFilePaths.Count(); filesdropped++)
            {
                string droppedFile = "";
                // Only .txt paths pass, in any letter case, so ".TXT" is accepted too.
                if (Path.GetExtension(sDroppedFilePaths[filesdropped]).Equals(".txt", StringComparison.InvariantCultureIgnoreCase))
                {
                    // add this string to the ListBox
                    droppedFile = sDroppedFilePaths[filesdropped].ToString();
                }
                // Files that are not .txt are dropped without any message.
                if (droppedFile == "")
                {
                    continue;
                }

                if (listBox.Items.Count != 0)
                {
                    //Check If Files already added
                    bool fileExists = false;
                    for (int listitem = 0; listitem < listBox.Items.Count; listitem++)
                    {
                        // Paths are compared exactly, so the same file with different letter case
                        // counts as new.
                        if (droppedFile == listBox.Items[listitem].ToString())
                        {
                            // Any number of duplicates produces a single warning after the loop.
                            // The duplicates are not added.
                            FilesExisting = FilesExisting + 1;
                            fileExists = true;
                        }
                    }
                    if (!fileExists)
                    {
                        AddedFiles.Add(droppedFile);
                    }
                }
                else
                {
                    AddedFiles.Add(droppedFile);
                }
            }
            if (FilesExisting > 0)
            {
                MessageBox.Show("Files Already Added For Import","SyvoFen mSCOA Import Tool",MessageBoxButton.OK,MessageBoxImage.Exclamation);
            }
            // Dropping files after a completed import brings the Import button back in place of
            // Finish.
            button_Finish.Visibility = Visibility.Hidden;
            button1.Visibility = Visibility.Visible;
            for (int Files = 0; Files < AddedFiles.Count(); Files++)
            {
                listBox.Items.Add(AddedFiles[Files]);
            }
            //Enable Import Button when files are listed
            if (listBox.Items.Count > 0)
            {
                button1.IsEnabled = true;
                button1.Cursor = Cursors.Hand;
            }
        }

        /// <summary>
        /// Gets triggered when pressing a key in the ListBox
        /// </summary>
        private void ListBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // The selection is copied first, because removing from Items changes SelectedItems
                // while it is being enumerated.
                foreach (string itemToRemove in listBox.SelectedItems.OfType<string>().ToList())
                {
                    listBox.Items.Remove(itemToRemove);
                }
            }
            // This check runs for any key, not only Delete, and disables Import whenever the list
            // is empty.
            if (listBox.Items.Count == 0)
            {
                //Disable Import Button
                button1.IsEnabled = false;
                button1.Cursor = Cursors.No;
            }
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            listBox.IsEnabled = false;
            progressBar.Visibility = Visibility.Visible;
            Thread.Sleep(5000);
            if (tbStatus.Text.Length > 0)
            {
                tbStatus.Text = "";
            }
            // Each of the four status branches below pairs this with EndInit.
            progressBar.BeginInit();
            progressBar.Visibility = Visibility.Visible;
            progressBar.IsIndeterminate = false;
            button1.IsEnabled = false;
            button1.Cursor = Cursors.Wait;
            button.IsEnabled = false;
            button.Cursor = Cursors.Cross;
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.WorkerSupportsCancellation = true;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;
            backgroundWorker.WorkerReportsProgress = true;
            // A new worker is created on every click, so IsBusy is false here. The worker gets
            // the listed paths, because the list box belongs to this thread.
            if (backgroundWorker.IsBusy != true)
                backgroundWorker.RunWorkerAsync(listBox.Items.Cast<object>().Select(o => o.ToString()).ToList());
        }
        /// <summary>
        /// Gets triggered when you click the ChooseFile button
        /// Opens File Dialog for user to choose file to Import
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (button_Finish.Visibility == Visibility.Visible)
            {
                //Hide Finish Button
                button_Finish.Visibility = Visibility.Hidden;
                //Show Import Button
                button1.Visibility = Visibility.Visible;
            }
            OpenFileDialog open = new OpenFileDialog();
            // Allow option to select multiple files to import(true/false)
            open.Multiselect = true;
            //Filter to .txt
            open.Filter = "Text files(*.txt) | *.txt";

            bool? filename = open.ShowDialog();
            // Process open file dialog box results  
            if (filename == true)
            {
                // Read all files in the list                
                foreach (String file in open.FileNames)
                {
                    // Files chosen here are added without the duplicate check that drops get.
                    listBox.Items.Add(file);
                }

            }
            if (listBox.Items.Count > 0)
            {
                //Enable Import Button
                button1.IsEnabled = true;
                button1.Cursor = Cursors.Hand;
            }
        }

        private void Button_Finish_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DoWork event for the BackgroundWorker,
        /// use BackgroundWorker in your methods as show here.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;


            // Every listed path is copied into the working folder before the import reads it.
            List<string> aFiles = (List<string>)e.Argument;
            for (int Files = 0; Files < aFiles.Count; Files++)
            {
                Class1.CopyFilesToDir(aFiles[Files]);
            }
            //Remove Insufficient File Check File From Working Directory
            try
            {
                // File.Delete does not throw when the file is already absent. Only IOException is
                // caught and logged, so other exceptions leave DoWork.
                System.IO.File.Delete((cwFileInfo[3] + "\\dont.txt"));
            }
            catch (System.IO.IOException ioErr)
            {
                SyvoFenImportClass.WriteToLogFile(ioErr.ToString());
            }
            // The bar shows 15 once the copy and cleanup are done and 90 after the import returns.
            // The import may report values in between through the worker it receives.
            worker.ReportProgress(15);
            // ImportDone reacts only to the exact strings "Complete", "No Changes", "No Files" and
            // "false". Any other result matches no branch, so the list and buttons keep their
            // disabled state.
            string Result = Class1.CallToImportDataStrings(cwFileInfo[1], cwFileInfo[2], cwFileInfo[3], worker);
            worker.ReportProgress(90);
            ImportDone(Result, worker);
        }

        void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar.Value = e.ProgressPercentage;
        }

        /// <summary>
        /// An exception that ended DoWork is logged and shown as a failed import.
        /// </summary>
        void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                SyvoFenImportClass.WriteToLogFile(e.Error.ToString());
                ImportDone("false", backgroundWorker);
            }
        }

        private void ImportDone(string status, System.ComponentModel.BackgroundWorker worker)
        {
            // Called from DoWork, where IsBusy is still true, 100 is reported here. Called after
            // DoWork failed, the worker is no longer busy.
            if (backgroundWorker.IsBusy == true)
            {
                worker.ReportProgress(100);
                backgroundWorker.CancelAsync();
            }
            // ImportDone mostly runs on the worker thread, so every control change is marshalled
            // here. Invoke blocks the worker until the UI update finishes.
            Dispatcher.Invoke(() =>
            {
                if (status == "Complete")
                {
                    button1.IsEnabled = false;
                    button1.Visibility = Visibility.Hidden;
                    progressBar.EndInit();
                    progressBar.IsIndeterminate = false;
                    tbStatus.Text = "SyvoFen synchronisation has completed. Databases are now up-to-date!";
                    tbStatus.Foreground = System.Windows.Media.Brushes.Green;
                    button.IsEnabled = true;
                    button.Cursor = Cursors.Hand;
                    listBox.Items.Clear();
                    button_Finish.Visibility = Visibility.Visible;
                    listBox.IsEnabled = true;
                }
                else if (status == "No Changes")
                {
                    button1.IsEnabled = false;
                    progressBar.EndInit();
                    progressBar.IsIndeterminate = false;
                    tbStatus.Text = "Databases Up-To-Date";
                    tbStatus.Foreground = System.Windows.Media.Brushes.Blue;
                    button.IsEnabled = true;
                    button.Cursor = Cursors.Hand;
                    listBox.Items.Clear();
                    listBox.IsEnabled = true;
                }
                else if (status == "No Files")
                {
                    button1.IsEnabled = false;
                    progressBar.EndInit();
                    progressBar.IsIndeterminate = false;
                    tbStatus.Text = "No Files to synchronise";
                    tbStatus.Foreground = System.Windows.Media.Brushes.Orange;
                    button.IsEnabled = true;
                    button.Cursor = Cursors.Hand;
                    listBox.Items.Clear();
                    listBox.IsEnabled = true;
                }
                else if(status == "false")
                {
                    button1.IsEnabled = false;
                    progressBar.EndInit();
                    progressBar.IsIndeterminate = false;
                    tbStatus.Text = "There was an error with the import. Please contact SyvoFen Africa Support";
                    tbStatus.Foreground = System.Windows.Media.Brushes.Orange;
                    button.IsEnabled = true;
                    button.Cursor = Cursors.Hand;
                    listBox.Items.Clear();
                    listBox.IsEnabled = true;
                }
            });
        }
    }
}
