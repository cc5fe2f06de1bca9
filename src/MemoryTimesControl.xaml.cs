/*
 * Downloads the times stored in the start clock into a grid and can export them to an Excel
 * workbook. Clicking the read button clears the list, asks the clock for its memory and starts a
 * background task. Each memory line received is parsed into a MemoryTime and refreshes lastTime.
 * The task ends the download once no line has arrived for more than two seconds, then restores the
 * buttons on the UI thread. Lines are only received once Control_Initialized has attached the
 * handler, which it skips when the current application is not an App.
 */
using System;
using System.Windows;
using evdaro.Assorted;
using evdaro.Communication;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using C1.WPF.Excel;
using evdaro.Competition;
using Microsoft.Win32;

namespace QuariRex
{
  /// <summary>
  /// Interaktionslogik für MemoryTimesControl.xaml
  /// </summary>
  public partial class MemoryTimesControl : UserControl
  {
    /// <summary>
    /// Set in Control_Initialized from the running application; it gives access to the start clock.
    /// </summary>
    App app=null;
    ObservableCollection<MemoryTime> times=new ObservableCollection<MemoryTime>();
    /// <summary>
    /// Time of the last download activity, which CheckTimerDaemon compares against; MinValue makes
    /// that check end the download on its next pass.
    /// </summary>
    DateTime lastTime = DateTime.MinValue;
    public MemoryTimesControl()
    {
      InitializeComponent();
    }

    void Control_Initialized(object sender,EventArgs e)
    {
      this.app=Application.Current as App;
      if(this.app==null)
        return;

      app.startClock.LineReceived+=startClock_LineReceived;

      this.MemoryTimesDataGrid.ItemsSource=this.times;
    }

    /// <summary>
    /// Runs for every line the start clock sends. An error line shows a message and resets lastTime
    /// so the watcher stops on its next pass. A line with the memory-time prefix adds a parsed
    /// entry and keeps the download alive. Other lines are ignored.
    /// </summary>
    void startClock_LineReceived(object sender,LineReceivedEventArgs e)
    {
      if(e.Line==Protocol.MemoryErrorLine)
      {
        MessageBox.Show(Texts.MemoryReadError, Texts.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
        lastTime=DateTime.MinValue;
      }
      else if(e.Line.StartsWith(Protocol.MemoryTimePrefix))
      {
        MemoryTime time=new MemoryTime(e.Line);
        times.Add(time);
        lastTime=DateTime.Now;
      }
    }

    void ReadMemoryButton_Click(object sender,RoutedEventArgs e)
    {
      this.ProgressBar.Visibility=Visibility.Visible;
      this.ReadMemoryButton.Visibility=Visibility.Hidden;
      this.times.Clear();
      // Set before the request, so the watcher started below does not compare against an old value
      // and stop at once.
      this.lastTime=DateTime.Now;
      app.startClock.ReadMemory();

      // Polls on a worker thread until the clock falls silent; the read button stays hidden until
      // then.
      new Task(CheckTimerDaemon).Start();
    }

    void SaveMemoryTimesButton_Click(object sender,RoutedEventArgs e)
    {
      SaveFileDialog dialog=new SaveFileDialog();
      dialog.Filter= Texts.ExcelFileFilter;
      var result=dialog.ShowDialog();
      if(result==true)
      {
        C1XLBook xlbook=new C1XLBook();
        XLSheet sheet=xlbook.Sheets[0];

        int row=0;
        // Each stored time fills one row: bib, start time text, difference text at 1/10000
        // precision, an empty column, then start time and difference as day-time cells.
        foreach(MemoryTime memory in times)
        {
          int column=0;
          sheet[row,column++].Value=memory.Bib;
          sheet[row,column++].Value=memory.Starttime.ToString();
          sheet[row,column++].Value=memory.Difference.ToDifferenceString(Precision.p1_10000);
          // Leaves index 3 empty, so the day-time values land at indices 4 and 5.
          column++;
          ExcelHelper.WriteDaytime(xlbook,sheet[row,column++],memory.Starttime);
          ExcelHelper.WriteDaytime(xlbook,sheet[row,column],memory.Difference);
          row++;
        }
        xlbook.Save(dialog.FileName);
      }
    }

    void Button_Click(object sender,RoutedEventArgs e)
    {
      app.startClock.ClearMemory();
    }

    /// <summary>
    /// Wakes every 500 ms. If the last line came at 10:00:00.0, the check at 10:00:02.5 sees 2.5
    /// seconds, which is over two. It then runs StopDownloading on the UI thread and ends.
    /// </summary>
    void CheckTimerDaemon()
    {
      while(true)
      {
        DateTime current=DateTime.Now;
        if(current.Subtract(lastTime).TotalSeconds>2)
        {
          this.Dispatcher.Invoke(StopDownloading);
          return;
        }
        System.Threading.Thread.Sleep(500);
      }
    }

    /// <summary>
    /// Saving is enabled only here, after a download has finished.
    /// </summary>
    void StopDownloading()
    {
      this.SaveMemoryTimesButton.IsEnabled=true;
      this.ReadMemoryButton.Visibility=Visibility.Visible;
      this.ProgressBar.Visibility=Visibility.Hidden;
    }
  }

  public class MemoryTime
  {
    string bib=null;
    Time starttime=null;
    Time difference=null;

    /// <summary>
    /// Parses by fixed positions: the bib is characters 2 to 5 trimmed, the start time is the 13
    /// characters from index 10, and the difference runs from index 26 to the end. A line shorter
    /// than 26 characters throws.
    /// </summary>
    public MemoryTime(string line)
    {
      this.Bib=line.Substring(2,4).Trim();
      this.Starttime=new Time(line.Substring(10,13),true);
      this.Difference=new Time(line.Substring(26),false);
    }

    public string Bib { get { return this.bib; } set { this.bib=value; } }
    public Time Starttime { get { return this.starttime; } set { this.starttime=value; } }
    public Time Difference { get { return this.difference; } set { this.difference=value; } }
  }
}
