/*
 * Runs either as a stopwatch or as a countdown, both measured on the corrected Clock.CurrentTime.
 * The state is two timestamps. _start is null when stopped, and _pause is set while paused.
 * Elapsed time is now minus _start, or _pause minus _start while paused, or the frozen _stopTime
 * after Stop. A countdown subtracts the elapsed time from its length and clamps the result at
 * zero. The display variant rounds the result up by one unit of Resolution.
 */
using System;

namespace evdaro.Competition
{
    public class GameClock
    {
        public bool IsCountdown { get; private set; } = false;

        /// <summary>
        /// The three states come only from whether _start and _pause are null. Start methods set
        /// _start and clear _pause, Pause sets _pause only while running, and Stop clears both.
        /// </summary>
        public bool IsStopped { get { return _start == null; } }
        public bool IsRunning { get { return _start != null && _pause == null; } }
        public bool IsPaused { get { return _pause != null; } }

        public enum Resolutions
        {
            Hours,
            Minutes,
            Seconds,
        }

        public Resolutions Resolution { get; set; } = Resolutions.Seconds;

        /// <summary>
        /// _countdown is the countdown length. _stopTime is the reading frozen by Stop, which is
        /// also the default length for the next StartCountdown.
        /// </summary>
        Time _countdown, _stopTime;
        Time _start, _pause;

        public Time CurrentClock
        {
            get
            {
                if (IsCountdown)
                    return GetCalculatedClock();

                return GetClock();
            }
        }

        public Time CurrentClockForDisplay
        {
            get
            {
                if (IsCountdown)
                    return GetCalculatedClockForDisplay();

                return GetClock();
            }
        }

        private Time GetClock()
        {
            if (IsRunning)
                return Clock.CurrentTime - _start;

            if (IsPaused)
                return _pause - _start;

            return _stopTime;
        }

        private Time GetCalculatedClock(Time tCurrent = null)
        {
            if (tCurrent == null)
                tCurrent = Clock.CurrentTime;

            // When stopped, the stored _stopTime is returned as is. Stop already stored the
            // remaining time there, so it is not subtracted from the length again.
            if (IsRunning == false && IsPaused == false)
                return _stopTime;

            Time c;
            if (IsRunning)
                c = tCurrent - _start;
            else if (IsPaused)
                c = _pause - _start;
            else
                c = _stopTime;

            // Example: with a 10:00 countdown and 3:20 elapsed, the result is 6:40. After 12:00 it
            // would be −2:00, which is clamped to 0.
            c = _countdown - c;

            if (c.Value < 0)
                c.Value = 0;

            return c;
        }

        private Time GetCalculatedClockForDisplay(Time tCurrent = null)
        {
            if (tCurrent == null)
                tCurrent = Clock.CurrentTime;

            var c = GetCalculatedClock(tCurrent);
            // While time remains, one unit is added. For example, 7.4 s left at Seconds resolution
            // becomes 8.4 s, so a display that drops the fraction shows 8 rather than 7. Zero is
            // not raised, so the display reaches 0 only when the countdown really ends.
            if (_start != null && _start < tCurrent && c.Value > 0)
            {
                Time h = new Time(0);
                switch (Resolution)
                {
                    case Resolutions.Hours:
                        h = Time.FromSeconds(60 * 60);
                        break;
                    case Resolutions.Minutes:
                        h = Time.FromSeconds(60);
                        break;
                    case Resolutions.Seconds:
                        h = Time.FromSeconds(1);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                c = c + h;
            }

            return c;
        }

        public virtual void StartStopwatch(Time baseTime = null)
        {
            IsCountdown = false;
            Time time = Clock.CurrentTime;
            
            // Moving the start back by baseTime makes the stopwatch begin at that value. A
            // baseTime of 5:00 reads 5:00 right away.
            if (baseTime != null)
                time -= baseTime;
            
            _start = time;
            _pause = null;
        }

        public virtual void StartCountdown(Time countdown = null)
        {
            IsCountdown = true;
            if(countdown != null)
                _countdown = countdown;
            else
                _countdown = _stopTime;

            _start = Clock.CurrentTime;
            _pause = null;
        }

        public virtual void Stop(Time stopTime = null)
        {
            if (stopTime == null)
                stopTime = CurrentClock ?? new Time(0);
            _start = null;
            _stopTime = stopTime;
            _pause = null;
        }

        public virtual void Pause(Time pauseTime = null)
        {
            if (IsRunning == false)
                return;

            _pause = Clock.CurrentTime;
        }

        public virtual void Resume(Time resumeTime = null)
        {
            // The start moves forward by the paused span, so the elapsed time carries on from
            // where it paused. Example: started at 100 s and paused at 130 s (30 s elapsed);
            // resuming at 200 s sets the start to 170 s, which still reads 30 s.
            if (IsPaused)
                _start = Clock.CurrentTime - (_pause - _start);

            _pause = null;
        }

        public string StatusString
        {
            get
            {
                if (IsStopped)
                    return "STOPPED";
                if (IsPaused)
                    return "PAUSED";
                if (IsRunning)
                    return "RUNNING";

                if (IsCountdown)
                    return "COUNTDOWN";

                return "STOPWATCH";
            }
        }
    }
}
