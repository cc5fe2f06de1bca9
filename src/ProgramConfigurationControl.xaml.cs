/*
 * Reads the countdown intervals and timed light/horn steps of each numbered program from a start
 * clock, shows progress while the replies arrive, and writes one selected program back.
 * LoadProgramsButton_Click clears the settings and queues read requests, then LineReceived parses
 * each "$8S11" or "$8S12" reply into the matching Program in app.Settings. Progress is counted
 * from the start clock's packet queue. When it drains, saving is enabled, and UploadProgram
 * encodes the chosen program in the same field layout that was parsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;

using evdaro.Communication;
using QuariRex.Communication;

namespace QuariRex
{
    /// <summary>
    /// Interaction logic for ProgramConfigurationControl.xaml
    /// </summary>
    public partial class ProgramConfigurationControl : UserControl
    {
        //Variables
        private App app;

        //Contructors
        public ProgramConfigurationControl()
        {
            InitializeComponent();
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // Outside an App instance the handler returns early, so no line subscription or combo
            // box binding is made.
            app = Application.Current as App;
            if (app == null)
            {
                return;
            }

            app.startClock.LineReceived += LineReceived;
            ProgramComboBox.ItemsSource = app.Settings.Programs;
        }

        private void LineReceived(object sender, LineReceivedEventArgs e)
        {
            string receivedLine = e.Line;

            // Received program countdown interval
            if (receivedLine.StartsWith("$8S11"))
            {
                // After the cut, indexes 0-1 hold the "11" or "12" code, index 2 the program
                // number and index 3 the countdown or step field.
                receivedLine = receivedLine.Substring(3); // the fields below count from after "$8S"
                Countdown countdown = app.Settings.Programs.FirstOrDefault(x => x.Number == int.Parse(receivedLine.Substring(2, 1))).Countdowns
                                        .FirstOrDefault(x => x.Number == int.Parse(receivedLine.Substring(3, 1)));

                // Infinite time
                if (receivedLine.Substring(4, 4) == "9999")
                {
                    countdown.Interval = new evdaro.Competition.Time();
                }
                else
                {
                    // Minutes and seconds
                    int minutes = int.Parse(receivedLine.Substring(4, 1));
                    // Minutes are one digit at index 4 and seconds two digits at 6-7, so the field
                    // "1030" gives minutes 1 and seconds 30, giving "00:01:30".
                    int seconds = int.Parse(receivedLine.Substring(6, 2));

                    countdown.Interval = new evdaro.Competition.Time("00:" + minutes.ToString("00") + ":" + seconds.ToString("00"), true);
                }
            }
            // Received program detail
            else if (receivedLine.StartsWith("$8S12"))
            {
                // Same cut as above: index 2 is the program number, and the step fields start at
                // index 3.
                receivedLine = receivedLine.Substring(3);
                Program program = app.Settings.Programs.FirstOrDefault(x => x.Number == int.Parse(receivedLine.Substring(2, 1)));

                //Check if no OK or NOK 
                if(!receivedLine.EndsWith("OK") && !receivedLine.EndsWith("NOK"))
                {
                    Details detail = new Details();
                    // The two-digit field is stored as 10 minus its value, so "07" becomes 3
                    // seconds and "15" becomes -5; UploadProgram applies the inverse.
                    detail.Seconds = (-1 * (int.Parse(receivedLine.Substring(3, 2)) - 10));
                    detail.Light = (Lights)int.Parse(receivedLine.Substring(5, 1));
                    detail.Horn = (Horns)int.Parse(receivedLine.Substring(6, 1));

                    //Check if Light  and Hort are not any sign (value out of Enums), 
                    //If so set them to off
                    if(((int)detail.Light < 0) || (int)detail.Light > 3)
                    {
                        // Lights accepted here run 0 to 3 and horns 0 to 2; any other digit falls
                        // back to Off.
                        detail.Light = Lights.Off;
                    }

                    if (((int)detail.Horn < 0) || (int)detail.Horn > 2)
                    {
                        detail.Horn = Horns.Off;
                    }


                    // Steps are appended in arrival order, and UploadProgram later sends them back
                    // by list position.
                    program.Details.Add(detail);
                }
            }
            
            // Set ProgressBar
            ProgressBar.Value = ProgressBar.Maximum - app.startClock.PacketQueue.Count;

            // Enable buttons when ready
            if (ProgressBar.Maximum == ProgressBar.Value)
            {
                SaveToStartClockButton.IsEnabled = true;

                // Reset user interface
                LoadProgramsButton.Visibility = Visibility.Visible;
                ProgressBar.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each program with Number above 0 gets 31 step requests (indexes 00-30), each paired with
        /// its "$7G12" string, and one "$8D11" request per countdown.
        /// </summary>
        internal void LoadProgramsButton_Click(object sender, RoutedEventArgs e)
        {
            // Hide button
            LoadProgramsButton.Visibility = Visibility.Hidden;

            // Show progressbar
            ProgressBar.Visibility = Visibility.Visible;

            // Disable buttons
            SaveToStartClockButton.IsEnabled = false;

            // Clear data set
            Clear();

            // Loop all loadable programs
            foreach (Program program in app.Settings.Programs.Where(a => a.Number > 0))
            {
                // Loop all programs
                for (int i = 0; i < 31; i++)
                {
                    app.startClock.SendLine("$8D12" + program.Number.ToString() + i.ToString("00"), "$7G12" + program.Number.ToString() + i.ToString("00"));
                }

                // Loop all countdowns
                foreach (Countdown countdown in program.Countdowns)
                {
                    app.startClock.SendLine("$8D11" + program.Number.ToString() + countdown.Number.ToString(), "$7G11" + program.Number.ToString() + countdown.Number.ToString());
                }
            }

            // Set progressbar
            ProgressBar.Minimum = 0;
            // Maximum is set only after every request has been queued, so it equals the total
            // number of requests.
            ProgressBar.Maximum = app.startClock.PacketQueue.Count;
        }

        /// <summary>
        /// Clears every program, including those with Number 0 or below, which are never reloaded.
        /// </summary>
        private void Clear()
        {
            foreach (Program program in app.Settings.Programs)
            {
                program.Clear();
            }
        }
        private void SaveToStartClockButton_Click(object sender, RoutedEventArgs e)
        {
            Program program = ProgramComboBox.SelectedItem as Program;
            UploadProgram(program);
        }
        private void UploadProgram(Program p)
        {
            if (p != null)
            {
                List<AcknowledgablePacketBase> requests = new List<AcknowledgablePacketBase>();

                // Check for first 31 programs, if these are set by control command
                for (int i = 0; i < 31; i++)
                {
                    Details detail = null;
                    if (i < p.Details.Count)
                    {
                        detail = p.Details[i];
                    }

                    if (detail != null)
                    {
                        // 10 - Seconds reverses the parse and is padded to three digits, so 3
                        // seconds is sent as "007".
                        requests.Add(app.startClock.SendLine("$8M12" + p.Number.ToString() + (10 - detail.Seconds).ToString("000") + ((int)detail.Light).ToString() + ((int)detail.Horn).ToString(), "$7M12"));
                    }
                }

                // Upload countdowns
                foreach (Countdown countdown in p.Countdowns)
                {
                    // An interval of 1:30 is sent as "1" + "030" = "1030", the layout LineReceived
                    // reads; when Value is not positive, no interval digits are added.
                    requests.Add(app.startClock.SendLine("$8M11" + p.Number.ToString() + countdown.Number.ToString() + (countdown.Interval.Value > 0 ? countdown.Interval.Minutes.ToString() + countdown.Interval.Seconds.ToString("000") : ""), "$7M11"));
                }

                // Run request
                app.startClock.SendEncapsulated(requests, SaveStatusControl, SaveToStartClockButton);
            }
        }
    }
}
