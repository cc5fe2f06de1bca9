/*
 * Runs a countdown in software and feeds its state to the start clock. When the settings enable
 * it, a background thread loops about every 10 ms. On each pass it works out the next output state
 * under lock(this) from the shared countdown fields, formats it through app.startClock, and sends
 * it only when the text has changed. It also shows a second text in the general panel's live view.
 * Other threads change the shared state under the same lock: startCountDownForFrame sets a target
 * time, clearAction and abortAction remove it, and StartStartSequence toggles the outputs
 * directly. In formatted mode, horn, relay and reglement states are derived from the remaining
 * time. In any other mode, output is produced only when dtmLastStartTime changes.
 */
using QuariRex.Communication;
using evdaro.Communication;
using evdaro.Competition;
using evdaro.Settings;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace QuariRex
{
    class SoftwareCountdown
    {
        App app;
        Communication.SoftwareCountdownSettings swtSet;

        Thread thtTimer;
        int currentBib;


        /// <summary>
        /// Interval that pushes the target forward when a countdown restarts automatically.
        /// </summary>
        int countDownSeconds = 0;
        /// <summary>
        /// Target start time. Null means no countdown is running.
        /// </summary>
        Time countDownStartTime = null;
        /// <summary>
        /// Written by StartStartSequence on every toggle. The non-formatted branch of the loop
        /// produces output only when this differs from the value it last saw.
        /// </summary>
        DateTime dtmLastStartTime = DateTime.MinValue;

        /// <summary>
        /// Moment the horn was switched on, or null while it is off. The pre-start horn and the
        /// start horn share it.
        /// </summary>
        Time hornStartTimePreStart;

        Time relaisActiveStartTime;

        /// <summary>
        /// Copied into currentBib on each automatic restart.
        /// </summary>
        int numberOfSecondsBefore;

        /// <summary>
        /// Output state from the previous pass. The loop compares against it and then replaces it.
        /// </summary>
        SoftwareTimerOutputPacket sTimerOut = new SoftwareTimerOutputPacket();

        public SoftwareCountdown()
        {
            app = System.Windows.Application.Current as App;
            swtSet = app.Settings.SoftwareCountdown;

            // Without this setting the thread is never created and thtTimer stays null.
            if (swtSet.Enabled)
            {
                app.startClock.PortConnectionStateChanged += ComPort_PortConnectionStateChanged;

                thtTimer = new Thread(ThreadCountingFunc);
                thtTimer.IsBackground = true;
                thtTimer.Priority = ThreadPriority.AboveNormal;
                thtTimer.Start();
            }
        }

        private void ComPort_PortConnectionStateChanged(object sender, PortConnectionStateChangedEventArgs e)
        {
            // On any change of connection state, calls GetSoftwareStartMode(false) and discards
            // the returned packet.
            app.startClock.GetSoftwareStartMode(false);
        }

        internal void startCountDownForFrame(int countDown, int bib)
        {
            currentBib = bib;
            countDownSeconds = countDown;

            // For example, a countdown of 30 sets the target 30 seconds after the current clock
            // time.
            Time startTime = evdaro.Competition.Clock.CurrentTime.AddSeconds(countDown);

            // Locks because the timer thread reads these fields on every pass.
            lock (this)
            {
                countDownStartTime = new Time(startTime.GetValue(Precision.p1_1), Precision.p1_10000);

                sTimerOut.Horn = SoftwareTimerOutputs.Off;
                sTimerOut.StartReglementMode = StartReglementTimerModes.On;
            }
        }

        /// <summary>
        /// Returns immediately, because the cycles run on a pool thread. There are ten cycles, each
        /// on for countDown milliseconds and off for a third of that. For example, 900 gives 900 ms
        /// on and 300 ms off, or 12 s in total.
        /// </summary>
        internal async void StartStartSequence(int countDown)
        {
            Task.Run(() =>
            {
                for (int i = 0; i < 10; i++)
                {
                    lock (this)
                    {
                        sTimerOut.Horn = SoftwareTimerOutputs.Start;
                        sTimerOut.Relais = true;
                        sTimerOut.StartReglementMode = StartReglementTimerModes.On;
                        // Updating this timestamp lets the non-formatted branch of the loop notice
                        // the change and emit it.
                        dtmLastStartTime = DateTime.Now;
                    }
                    Thread.Sleep(countDown);

                    lock (this)
                    {
                        sTimerOut.Horn = SoftwareTimerOutputs.Off;
                        sTimerOut.Relais = false;
                        sTimerOut.StartReglementMode = StartReglementTimerModes.Off;
                        dtmLastStartTime = DateTime.Now;
                    }

                    Thread.Sleep(countDown / 3);
                }
            });
        }

        internal void thtTimerAbort()
        {
            // The ThreadAbortException raised in the loop is caught there, which sends a final
            // text and ends the thread.
            thtTimer?.Abort();
        }

        /// <summary>
        /// Both clearAction and abortAction stop the countdown and reset the bib. They differ only
        /// in the reglement mode they leave: On here, Off in abortAction.
        /// </summary>
        internal void clearAction()
        {
            lock (this)
            {
                countDownStartTime = null;
                currentBib = 0;

                sTimerOut.StartReglementMode = StartReglementTimerModes.On;
            }
        }

        internal void abortAction()
        {
            lock (this)
            {
                countDownStartTime = null;
                currentBib = 0;

                sTimerOut.StartReglementMode = StartReglementTimerModes.Off;
            }
        }

        private void ThreadCountingFunc()
        {
            // Holds the last text sent, so an unchanged state is not sent again.
            string sLastOutput = "";
            DateTime lastTmrStart = DateTime.MinValue;

            while (true)
            {
                try
                {
                    string formattedOutput;
                    Time currentTime = evdaro.Competition.Clock.CurrentTime;

                    SoftwareTimerOutputPacket newSTmrOut;
                    lock (this)
                    {
                        // Copying the previous state carries over any field this pass does not
                        // change.
                        newSTmrOut = new SoftwareTimerOutputPacket(sTimerOut);

                        if (swtSet.Mode == Communication.SoftwareModes.Formatted)
                        {
                            newSTmrOut.Bib = currentBib;
                            if (countDownStartTime != null)
                            {
                                // A positive remainder gets one second added, so the displayed
                                // seconds count down to 1 rather than 0. For example, 4.3 s left
                                // becomes 5.3 s, giving a count of 5. A negative remainder is
                                // clamped to zero.
                                newSTmrOut.CountDown = countDownStartTime.Subtract(currentTime);
                                if (newSTmrOut.CountDown.Value > 0)
                                {
                                    newSTmrOut.CountDown = newSTmrOut.CountDown.AddSeconds(1);
                                }
                                else if (newSTmrOut.CountDown.Value < 0)
                                {
                                    newSTmrOut.CountDown = Time.Zero;
                                }
                            }
                            else
                            {
                                newSTmrOut.CountDown = null;
                            }

                            int newCount = (int)(newSTmrOut.CountDown?.TotalSeconds ?? 0);
                            // Fires only when the whole-second count differs from the previous
                            // pass and is still positive, so each second triggers its actions
                            // once.
                            if (newCount != (int)(sTimerOut?.CountDown?.TotalSeconds ?? 0) && newCount > 0)
                            {
                                // Within the cadence window (3 seconds by default), each second
                                // sounds the pre-start horn and marks the reglement as starting.
                                if (newCount <= swtSet.StartCadenceBeforeStartSeconds)
                                {
                                    hornStartTimePreStart = currentTime;
                                    newSTmrOut.Horn = SoftwareTimerOutputs.PreStart;

                                    newSTmrOut.StartReglementMode = StartReglementTimerModes.ReglementStarts;
                                }

                                // A pre-start horn also sounds at the 10-second mark.
                                if (newCount == 10)
                                {
                                    hornStartTimePreStart = currentTime;
                                    newSTmrOut.Horn = SoftwareTimerOutputs.PreStart;
                                }

                                // The relay switches on when the count equals
                                // ImpulseOutBeforeStartSeconds, which is 5 by default.
                                if (newCount == swtSet.ImpulseOutBeforeStartSeconds)
                                {
                                    relaisActiveStartTime = currentTime;
                                    newSTmrOut.Relais = true;
                                }
                            }

                            // Detects the step from a positive remainder to zero. That step turns
                            // on the relay and the start horn and ends the reglement.
                            if (sTimerOut.CountDown != null && newSTmrOut.CountDown != null && sTimerOut.CountDown.Value > 0 && newSTmrOut.CountDown.Value <= 0)
                            {
                                relaisActiveStartTime = currentTime;
                                newSTmrOut.Relais = true;

                                hornStartTimePreStart = currentTime;
                                newSTmrOut.Horn = SoftwareTimerOutputs.Start;

                                newSTmrOut.StartReglementMode = StartReglementTimerModes.ReglementEnds;
                            }

                            // Once more than DelayAfterStart has passed after the target, the next
                            // countdown is scheduled if automatic restart is on. Without automatic
                            // restart, the target stays set and this block repeats on every pass.
                            if (countDownStartTime != null && currentTime.Subtract(countDownStartTime) > swtSet.DelayAfterStart)
                            {
                                if (swtSet.StartNewCountdownAutomatically)
                                {
                                    currentBib = numberOfSecondsBefore;
                                    countDownStartTime = countDownStartTime.AddSeconds(countDownSeconds);
                                }
                                newSTmrOut.StartReglementMode = StartReglementTimerModes.On;
                            }

                            if (hornStartTimePreStart != null)
                            {
                                // The horn stays on for HornDurationPreStart while the count is
                                // positive and for HornDurationStart after the start. With the
                                // defaults that is 0.5 s and 1 s.
                                if (currentTime.Subtract(hornStartTimePreStart) > (newCount > 0 ? swtSet.HornDurationPreStart : swtSet.HornDurationStart))
                                {
                                    newSTmrOut.Horn = SoftwareTimerOutputs.Off;
                                    hornStartTimePreStart = null;
                                }
                            }

                            if (relaisActiveStartTime != null && currentTime.Subtract(relaisActiveStartTime) > swtSet.RelaisDuration)
                            {
                                newSTmrOut.Relais = false;
                                relaisActiveStartTime = null;
                            }
                        }
                        else
                        {
                            // Monitor.Wait releases the lock while it waits, so other threads can
                            // change state. The continue skips both sending and the 10 ms sleep.
                            if (lastTmrStart == dtmLastStartTime)
                            {
                                Monitor.Wait(this, 10); // pauses without holding the lock
                                continue;
                            }
                            lastTmrStart = dtmLastStartTime;
                        }

                        // The new state is published inside the lock so the next pass compares
                        // against it.
                        this.sTimerOut = newSTmrOut;
                    }

                    // Formatting happens outside the lock and uses the local copy, so a concurrent
                    // change cannot mix two states.
                    formattedOutput = app.startClock.GetFormattedSoftwareTimerAndStartMsg(currentTime, newSTmrOut.CountDown, newSTmrOut.StartReglementMode, newSTmrOut.Horn, newSTmrOut.Bib, newSTmrOut.Relais);

                    if (formattedOutput != sLastOutput)
                    {
                        app.startClock.SendEncapsulated(formattedOutput);

                        sLastOutput = formattedOutput;

                        // The relay text is built from the same state and shown in the live view.
                        // Dispatcher.Invoke blocks the loop until the UI thread has handled it.
                        formattedOutput = app.startClock.GetFormattedRelaisMsg(currentTime, newSTmrOut.CountDown, newSTmrOut.StartReglementMode, newSTmrOut.Horn, newSTmrOut.Bib, newSTmrOut.Relais);

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            GeneralUserControl.Instance?.RawShowLive(formattedOutput);
                        });
                    }

                    Thread.Sleep(10);
                }
                catch (ThreadAbortException)
                {
                    // Sends a final text before the thread exits.
                    app.startClock.SendEncapsulated(Strings.dic(34287));
                    break;
                }
                catch (Exception)
                {
                    // Any other exception pauses the loop for 100 ms and then continues it.
                    Thread.Sleep(100);
                }
            }
        }

        internal void setAmountStartsForEndlessMode(int value)
        {
            numberOfSecondsBefore = value;
        }
    }
}
