/*
 * Builds the command lines for a start clock and hands each one to SendLine or SendPacket from
 * StartClockCommunication, returning the packet objects whose State callers can watch. When the
 * application's program list is empty, the constructor fills it with nine Program entries. List
 * commands split their values into fixed-size groups. Each group becomes one numbered line, and
 * short groups are padded so every line has the same number of fields. SendEncapsulated polls the
 * State of those packets on a background task and reports progress through a ProcessingIconControl
 * on the UI thread. The two Get…Msg methods turn a countdown state into display text for the timer
 * loop.
 */
using evdaro.Assorted;
using evdaro.Competition;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace QuariRex.Communication
{
    /// <summary>
    /// Contains all commands for the original Daldemex clock.
    /// </summary>
    class AssassinMachine : StartClockCommunication
    {
        /// <summary>
        /// Number of bib values per line in GetNameMessages.
        /// </summary>
        const int valuesPerPacket = 16;
        const int valuesPerNamePacket = 2000;
        /// <summary>
        /// Number of start times per line in GetStarttimes.
        /// </summary>
        const int valuesPerBibPacket = 8;

        public AssassinMachine() : base()
        {
            // The cast with 'as' gives null when the running WPF application is not an App, and
            // the property access would then throw. Programs are seeded only when none exist yet,
            // so settings that already hold entries are left alone.
            if ((System.Windows.Application.Current as App).Settings.Programs.Count == 0)
            {
                // Adds Program(0) through Program(8), nine entries in all.
                for (int i = 0; i < 9; i++)
                {
                    Program p = new Program(i);
                    (System.Windows.Application.Current as App).Settings.Programs.Add(p);
                }
            }
        }

        public AcknowledgablePacketBase GetFrameNumberPacket(int FrameNumber)
        {

            string strLine;

            // Valid frame numbers run from 0 to 9 inclusive. Anything else throws before a line is
            // built, and each valid number adds exactly one digit.
            if (FrameNumber < 0 || FrameNumber > 9)
            {
                throw new ArgumentOutOfRangeException();
            }

            strLine = Strings.dic(34242) + FrameNumber.ToString();

            return SendLine(strLine, Strings.dic(34247));
        }

        internal AcknowledgablePacketBase GetSoftwareStartMode(bool v)
        {
            // The flag chooses both the suffix sent and the prefix of the second argument. The
            // same dictionary key is appended to both texts.
            return SendLine(Strings.dic(34244) + (v ? Strings.dic(34252) : Strings.dic(34250)), (v ? Strings.dic(34267) : Strings.dic(34261)) + Strings.dic(34244));
        }

        internal AcknowledgablePacketBase GetTimeOfDay(Time t)
        {
            // The time is converted to a DateTime and formatted with a format text from the
            // dictionary.
            return SendLine(Strings.dic(34265) + t.ToDateTime().ToString(Strings.dic(34270)), Strings.dic(34215));
        }

        internal AcknowledgablePacketBase GetSendReceive()
        {
            // Unlike the other commands, this one builds a MachineReceivePacket directly with a
            // zero Timeout and goes through SendPacket.
            return SendPacket(new MachineReceivePacket() { LineToSend = Strings.dic(34212), Timeout = TimeSpan.Zero });
        }

        internal AcknowledgablePacketBase GetRequestDeactivatedChannels()
        {
            return SendLine(Strings.dic(34217), Strings.dic(34222));
        }

        internal AcknowledgablePacketBase GetEnableChannels()
        {
            // Passes null as the second argument. The query commands in this class pass a text
            // there instead.
            return SendLine(Strings.dic(34227), null);
        }

        internal AcknowledgablePacketBase GetDisableChannels()
        {
            return SendLine(Strings.dic(34224), null);
        }

        internal AcknowledgablePacketBase GetDisableStartMessages()
        {
            return SendLine(Strings.dic(34229), null);
        }

        internal AcknowledgablePacketBase GetChampion(int v)
        {
            return SendLine(Strings.dic(34234) + v.ToString(), Strings.dic(34239));
        }

        internal AcknowledgablePacketBase GetRequestStarttimes(int v)
        {
            return SendLine(Strings.dic(34236) + v.ToString(), Strings.dic(34177));
        }

        /// <summary>
        /// Sends bibs in groups of valuesPerPacket. For example, 20 bibs give two lines: the first
        /// holds 16 values, and the second holds 4 values plus 12 fillers. An empty list produces
        /// no lines and returns an empty result.
        /// </summary>
        internal List<AcknowledgablePacketBase> GetNameMessages(List<int> bibs)
        {
            List<AcknowledgablePacketBase> result = new List<AcknowledgablePacketBase>();
            List<List<int>> packets = new List<List<int>>();
            // A null tmp means the next bib must open a new group. This way a list of exactly 16
            // bibs yields one group and no empty trailing one.
            List<int> tmp = null;
            foreach (int i in bibs)
            {
                if (tmp == null)
                {
                    tmp = new List<int>();
                    packets.Add(tmp);
                }

                tmp.Add(i);
                if (tmp.Count == valuesPerPacket)
                {
                    tmp = null;
                }
            }

            int counter = 0;
            foreach (List<int> t in packets)
            {
                // Lines are numbered from 0 in the order of the groups. The number is formatted
                // with its own dictionary format.
                string strToken = Strings.dic(34182) + (counter++).ToString(Strings.dic(34187));
                foreach (int j in t)
                {
                    strToken += j.ToString(Strings.dic(34184));
                }
                // For each missing slot, the format text used for the values is appended as
                // filler, so every line carries valuesPerPacket fields.
                for (int i = t.Count; i < valuesPerPacket; i++) // pad with zeroes
                {
                    strToken += Strings.dic(34184);
                }

                // One packet is created per group, and result keeps the same order as the lines.
                AcknowledgablePacketBase packet = SendLine(strToken, Strings.dic(34188));
                result.Add(packet);
            }

            return result;
        }

        /// <summary>
        /// Single-packet form that wraps the packet in a one-element list.
        /// </summary>
        internal void SendEncapsulated(AcknowledgablePacketBase packet, ProcessingIconControl b, params Control[] controls)
        {
            this.SendEncapsulated(new List<AcknowledgablePacketBase> { packet }, b, controls);
        }
        internal void SendEncapsulated(List<AcknowledgablePacketBase> packets, ProcessingIconControl b, params Control[] controls)
        {
            // The icon and the controls are touched directly here, so this overload has to be
            // called on the UI thread. The background task later reaches them only through the
            // Dispatcher.
            b.ShowProcessing();
            SetControlsEnabled(controls, false);

            Task tskSend = new Task(
                new Action(() =>
                {
                    while (true)
                    {
                        // A packet counts as finished whether it was acknowledged or not
                        // acknowledged, so a refusal still shows as done. An empty list satisfies
                        // All at once and shows done on the first pass.
                        if (packets.All(A => A.State == PacketStates.ResponseReceived_Acknowledged || A.State == PacketStates.ResponseReceived_NotAcknowledged))
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                b.ShowDone();
                                SetControlsEnabled(controls, true);
                            }));

                            break;
                        }

                        // A timeout is reported only once no packet is still waiting. Packets in
                        // any other state keep the loop polling every 100 ms.
                        if (packets.Any(A => A.State == PacketStates.Sent_WaitingForResponse))
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                b.ShowProcessing();
                            }));
                        }
                        else if (packets.Any(A => A.State == PacketStates.TimeoutEncounered))
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                b.ShowFailed();
                                SetControlsEnabled(controls, true);
                            }));

                            break;
                        }

                        Thread.Sleep(100);
                    }

                    // After done or failed, the result stays visible for two seconds before the
                    // icon is hidden. The controls have already been re-enabled at this point.
                    Thread.Sleep(2000);

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        b.Hide();
                    }));
                }
                ));
            // The task is started but not returned, so the caller cannot wait for it. All UI
            // updates go through Dispatcher.Invoke, which blocks this task until the UI thread has
            // run them.
            tskSend.Start();
        }

        private static void SetControlsEnabled(Control[] controls, bool value)
        {
            // Tolerates a null array, which params allows when the caller passes null explicitly.
            if (controls != null)
            {
                for (int i = 0; i < controls.Length; i++)
                {
                    controls[i].IsEnabled = value;
                }
            }
        }

        private void FromMainThread(Action method)
        {
            // Invoke runs the action synchronously on the dispatcher's thread and returns after it
            // finishes.
            Application.Current.Dispatcher.Invoke(method);
        }

        /// <summary>
        /// Creates the packets for the start times.
        /// </summary>
        public List<AcknowledgablePacketBase> GetStarttimes(List<Starttime> starttimes)
        {
            // Same grouping as GetNameMessages but with valuesPerBibPacket, which is 8. Nine start
            // times give two lines: one full line, and one with a single value and 7 fillers.
            List<AcknowledgablePacketBase> result = new List<AcknowledgablePacketBase>();
            List<List<Starttime>> packets = new List<List<Starttime>>();
            List<Starttime> tmp = null;

            foreach (Starttime n in starttimes)
            {
                if (tmp == null)
                {
                    tmp = new List<Starttime>();
                    packets.Add(tmp);
                }

                tmp.Add(n);
                if (tmp.Count == valuesPerBibPacket)
                {
                    tmp = null;
                }
            }

            int counter = 0;
            foreach (List<Starttime> t in packets)
            {
                string strToken = Strings.dic(34193) + (counter++).ToString(Strings.dic(34198));
                foreach (Starttime i in t)
                {
                    // The int cast drops fractions, so 12.7 seconds is sent as 12.
                    strToken += ((int)i.Time.TotalSeconds).ToString(Strings.dic(34203));
                }
                for (int i = t.Count; i < valuesPerBibPacket; i++) // pad with zeroes
                {
                    strToken += Strings.dic(34203);
                }

                AcknowledgablePacketBase packet = SendLine(strToken, Strings.dic(34205));
                result.Add(packet);
            }

            return result;
        }

        /// <summary>
        /// Sends the input time of day.
        /// </summary>
        public AcknowledgablePacketBase GetTimeTimeOfDay(Time time)
        {
            // Hours, minutes and seconds are each formatted with the same format text and written
            // one after another.
            return SendLine(Strings.dic(33890) + time.Hours.ToString(Strings.dic(33895)) + time.Minutes.ToString(Strings.dic(33895)) + time.Seconds.ToString(Strings.dic(33895)), Strings.dic(33892));
        }

        /// <summary>
        /// Manual start.
        /// </summary>
        public void GetFreeStartBegin()
        {
            // The packet returned by SendLine is discarded, so callers cannot track this command.
            SendLine(Strings.dic(33897), null);
        }

        internal AcknowledgablePacketBase GetSoundAssassin(int signalID)
        {
            return SendLine(Strings.dic(33902) + signalID.ToString(), Strings.dic(33907));
        }

        internal AcknowledgablePacketBase GetSoundNone()
        {
            return SendLine(Strings.dic(33904), null);
        }

        internal AcknowledgablePacketBase GetExtraSoundAssassin()
        {
            return SendLine(Strings.dic(33909), null);
        }

        internal AcknowledgablePacketBase GetVolume(decimal v)
        {
            // Formatting with the US culture makes the text independent of the machine's regional
            // settings. Two substrings are then removed from the result before it is sent.
            string stringToSend = v.ToString(Strings.dic(33914), evdaro.Assorted.Environment.ciUs).Replace(Strings.dic(33917), "").Replace(Strings.dic(33859), "");

            return SendLine(Strings.dic(33857) + stringToSend, Strings.dic(33862));
        }

        // Commands of the general panel (GeneralUserControl), in the form of the table's "$8..." commands.

        internal AcknowledgablePacketBase GetBrightnessPacket(int brightness)
        {
            // The "$8M" commands set a value, and their second argument is "$7M" with the same
            // two-digit number. The "$8D" commands read a value and pass a different text.
            return SendLine("$8M40" + brightness.ToString(), "$7M40");
        }

        internal AcknowledgablePacketBase SetMasterMode(bool master)
        {
            return SendLine("$8M41" + (master ? "1" : "0"), "$7M41");
        }

        internal AcknowledgablePacketBase GetMasterModePacket()
        {
            return SendLine("$8D41", ">G§");
        }

        internal AcknowledgablePacketBase GetSetClockPacket(Time t)
        {
            // HHmmss is the 24-hour format, so 14:05:09 becomes "140509".
            return SendLine("$8M42" + t.ToDateTime().ToString("HHmmss"), "$7M42");
        }

        internal AcknowledgablePacketBase GetReadProgramStatusPacket()
        {
            return SendLine("$8D43", "#A;Start;Getrunken");
        }

        internal AcknowledgablePacketBase GetSetCountdownPacket(int countdown)
        {
            return SendLine("$8M44" + countdown.ToString(), "$7M44");
        }

        internal AcknowledgablePacketBase GetSetProgramPacket(int program)
        {
            // The program number always has at least two digits, so 3 becomes "03".
            return SendLine("$8M45" + program.ToString("00"), "$7M45");
        }

        internal AcknowledgablePacketBase ShowLive()
        {
            // The second argument is the single control character 0x0F.
            return SendLine("$8D46", ((char)0x0F).ToString());
        }

        internal AcknowledgablePacketBase GetSetDeviceAddressPacket(int address)
        {
            return SendLine("$8M47" + address.ToString(), "$7M47");
        }

        internal AcknowledgablePacketBase GetSetRelaisPacket(decimal seconds)
        {
            // The seconds are scaled to hundredths and truncated to an int with at least three
            // digits. For example, 1.5 becomes "150" and 0.25 becomes "025", while values of 10
            // seconds or more give four digits.
            return SendLine("$8M48" + ((int)(seconds * 100)).ToString("000"), "$7M48");
        }

        internal AcknowledgablePacketBase GetReadRelaisPacket()
        {
            // A string plus a char, so the second argument is the three-character text ">y¢".
            return SendLine("$8D48", ">y" + '\u00a2');
        }

        // Memory of start times (MemoryTimesControl): the clock answers with Protocol's lines.

        internal AcknowledgablePacketBase ReadMemory()
        {
            // The second argument comes from Protocol.MemoryTimePrefix rather than a literal.
            return SendLine("$8D49", Protocol.MemoryTimePrefix);
        }

        internal AcknowledgablePacketBase ClearMemory()
        {
            return SendLine("$8M49", "$7M49");
        }

        // Messages of the exchange port (ClockCommunication) passed on to the clock.

        internal AcknowledgablePacketBase SetStartClockVersion(int version)
        {
            return SendLine("$8M50" + version.ToString(), "$7M50");
        }

        internal AcknowledgablePacketBase SetStarted(List<int> bibs)
        {
            // Each bib is written with four digits, with no separator. For example, bibs 7 and 123
            // give "$8M5100070123", and an empty list sends just "$8M51".
            return SendLine("$8M51" + string.Concat(bibs.Select(b => b.ToString("0000"))), "$7M51");
        }

        internal AcknowledgablePacketBase RefreshRelaisHooter(int nrOfRelais, int hooterDuration)
        {
            // The relay count is written unpadded, followed by the duration as three digits. For
            // example, 2 and 50 give "$8M522050".
            return SendLine("$8M52" + nrOfRelais.ToString() + hooterDuration.ToString("000"), "$7M52");
        }

        internal AcknowledgablePacketBase SaveAck()
        {
            // SaveAck and SaveNak differ only in their suffix, and both pass null as the second
            // argument.
            return SendLine("$8M53OK", null);
        }

        internal AcknowledgablePacketBase SaveNak()
        {
            return SendLine("$8M53NOK", null);
        }

        internal AcknowledgablePacketBase SetStartClockMode(int mode)
        {
            return SendLine("$8M54" + mode.ToString(), "$7M54");
        }

        /// <summary>
        /// Builds the text that the timer loop in SoftwareCountdown sends to the clock. The current
        /// time, the countdown part, both enums as integers, the bib and a relay flag are filled
        /// into a dictionary format string.
        /// </summary>
        internal string GetFormattedSoftwareTimerAndStartMsg(Time CurrentTime, Time CountDown, StartReglementTimerModes StartReglementMode, SoftwareTimerOutputs HornMode, int uiBib, bool Relais)
        {
            #region Parse Countdown

            string str1 = CurrentTime.ToString(evdaro.Competition.Precision.p1_1, true, RoundingMode.Trim);

            // A prefix is added only for hours below 10.
            if (CurrentTime.Hours < 10)
            {
                str1 = Strings.dic(33867) + str1;
            }

            string str2 = "";
            // A null countdown, meaning no countdown is running, gets a fixed text. Otherwise the
            // layout depends on the size of the remaining time, checked from largest to smallest.
            if (CountDown != null)
            {
                if (CountDown.Minutes >= 10)
                {
                    // From 10 minutes up, only minutes are shown. The middle piece depends on
                    // whether the seconds are even, so it alternates every second. With 12 minutes
                    // 7 seconds the seconds are odd, so the first key is used twice.
                    str2 = Strings.dic(33865) + (CountDown.Seconds % 2 == 0 ? Strings.dic(33871) : Strings.dic(33865)) +
                    CountDown.Minutes.ToString(Strings.dic(33869));
                }
                else
                {
                    if (CountDown.Minutes >= 1)
                    {
                        // From 1 to 9 minutes, minutes and seconds are shown with a separator
                        // between them.
                        str2 = CountDown.Minutes.ToString(Strings.dic(33867)) + Strings.dic(33874) + CountDown.Seconds.ToString(Strings.dic(33869));
                    }
                    else
                    {
                        // Under one minute, values of 10 seconds or more and values below 10
                        // seconds each get their own prefix and seconds format.
                        if (CountDown.Seconds >= 10)
                        {
                            str2 = Strings.dic(33872) + CountDown.Seconds.ToString(Strings.dic(33869));
                        }
                        else
                        {
                            str2 = Strings.dic(33877) + CountDown.Seconds.ToString(Strings.dic(33867));
                        }
                    }
                }
            }
            else
            {
                str2 = Strings.dic(33881);
            }
            #endregion

            // A bib of 0 or less becomes three spaces. PadLeft does not shorten text, so a bib
            // whose formatted text is longer than three characters keeps its full width.
            string bib = (uiBib > 0 ? uiBib.ToString(Strings.dic(33884)) : "").PadLeft(3);

            return string.Format(Strings.dic(33830),
                                 str1,
                                 str2,
                                 (int)StartReglementMode,
                                 (int)HornMode,
                                 bib,
                                 (Relais ? Strings.dic(33824) : Strings.dic(33867)));
        }

        /// <summary>
        /// Same structure as GetFormattedSoftwareTimerAndStartMsg but with different dictionary
        /// keys. SoftwareCountdown uses this text for the live view in GeneralUserControl rather
        /// than for sending.
        /// </summary>
        internal string GetFormattedRelaisMsg(Time CurrentTime, Time CountDown, StartReglementTimerModes StartReglementMode, SoftwareTimerOutputs HornMode, int uiBib, bool Relais)
        {
            #region Parse Countdown

            string str1 = CurrentTime.ToString(evdaro.Competition.Precision.p1_1, true, RoundingMode.Trim);

            // A prefix is added only for hours below 10, as in the method above.
            if (CurrentTime.Hours < 10)
            {
                str1 = Strings.dic(33849) + str1;
            }

            string str2 = "";
            if (CountDown != null)
            {
                if (CountDown.Minutes >= 10)
                {
                    // The middle piece alternates with the parity of the seconds, as in the method
                    // above.
                    str2 = Strings.dic(33855) + (CountDown.Seconds % 2 == 0 ? Strings.dic(33853) : Strings.dic(33855)) +
                    CountDown.Minutes.ToString(Strings.dic(33795));
                }
                else
                {
                    if (CountDown.Minutes >= 1)
                    {
                        str2 = CountDown.Minutes.ToString(Strings.dic(33849)) + Strings.dic(33792) + CountDown.Seconds.ToString(Strings.dic(33795));
                    }
                    else
                    {
                        if (CountDown.Seconds >= 10)
                        {
                            str2 = Strings.dic(33798) + CountDown.Seconds.ToString(Strings.dic(33795));
                        }
                        else
                        {
                            str2 = Strings.dic(33803) + CountDown.Seconds.ToString(Strings.dic(33849));
                        }
                    }
                }
            }
            else
            {
                str2 = Strings.dic(33807);
            }
            #endregion

            // A bib of 0 or less gives three spaces. Longer bib texts are not cut.
            string bib = (uiBib > 0 ? uiBib.ToString(Strings.dic(33810)) : "").PadLeft(3);

            return string.Format(Strings.dic(33813),
                                 str1,
                                 str2,
                                 (int)StartReglementMode,
                                 (int)HornMode,
                                 bib,
                                 (Relais ? Strings.dic(33815) : Strings.dic(33849)));
        }
    }
}
