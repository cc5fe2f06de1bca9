/*
 * Tracks race clocks per bib in memory: a running start moment in _started, a copy of that start
 * in _finished, and optional pause text with an expiry moment. Every Start overload writes the
 * same moment to both start dictionaries, shifted back by any given amount. Finish drops only the
 * running start, so StartContinue can restore it from _finished. Runtime and RuntimeWithoutTenths
 * format the time elapsed since the start, measured from DateTime.Now. They show the pause text
 * instead until its expiry passes. RuntimeSeconds ignores pauses.
 */
using System;
using System.Collections.Generic;

namespace evdaro.Competition
{
    /// <summary>
    /// Manage a list of started competitors by Bib and DateTime
    /// </summary>
    public class RunningTime
    {
        // by bib
        private Dictionary<int, DateTime> _started = new Dictionary<int, DateTime>(1);
        private Dictionary<int, DateTime> _finished = new Dictionary<int, DateTime>(1);
        private Dictionary<int, DateTime> _pausetime = new Dictionary<int, DateTime>(1);
        private Dictionary<int, string> _pause = new Dictionary<int, string>(1);
        public RunningTime()
        {

        }

        public bool IsStarted(int bib)
        {
            return _started.ContainsKey(bib);
        }
        /// <summary>
        /// Restarting a bib resets its clock to the current moment. _finished is set as well, so a
        /// later StartContinue resumes from this start.
        /// </summary>
        public void Start(int bib)
        {
            if (_started.ContainsKey(bib))
                _started[bib] = DateTime.Now;
            else
                _started.Add(bib, DateTime.Now);

            if (_finished.ContainsKey(bib))
                _finished[bib] = DateTime.Now;
            else
                _finished.Add(bib, DateTime.Now);
        }

        /// <summary>
        /// Moving both stored moments earlier adds the given seconds to the displayed running time.
        /// For example, a bib started at 10:00:00 with 30 penalty seconds reads as started at
        /// 09:59:30. Bibs that have not started are ignored. A bib in _started always has a
        /// _finished entry, because every path that adds to _started also fills _finished.
        /// </summary>
        public void ApplyPenaltySeconds(int bib, int seconds)
        {
            if (!_started.ContainsKey(bib))
                return;

            _started[bib] = _started[bib].Subtract(new TimeSpan(0, 0, seconds));
            _finished[bib] = _finished[bib].Subtract(new TimeSpan(0, 0, seconds));
        }

        /// <summary>
        /// The competitor is treated as already running for startedBeforeSeconds. For example, 90
        /// gives a start 1 minute 30 seconds before now.
        /// </summary>
        public void Start(int bib, int startedBeforeSeconds)
        {
            DateTime dt = DateTime.Now;
            DateTime newdt = dt.Subtract(new TimeSpan(0, 0, startedBeforeSeconds));
            if (_started.ContainsKey(bib))
                _started[bib] = newdt;
            else
                _started.Add(bib, newdt);
            _finished[bib] = newdt;
        }
        public void Start(int bib, DateTime startedAt)
        {
            if (_started.ContainsKey(bib))
                _started[bib] = startedAt;
            else
                _started.Add(bib, startedAt);
            _finished[bib] = startedAt;
        }

        /// <summary>
        /// Start with a time
        /// </summary>
        /// <param name="bib">competitor's bib</param>
        /// <param name="startedAt">a Time object (tenth)</param>
        public void Start(int bib, Time startedAt)
        {
            DateTime dt = DateTime.Now;
            // startedAt is treated as an elapsed amount subtracted from now, with Fractions
            // divided by 10 passed as the milliseconds argument of TimeSpan.
            DateTime newdt = dt.Subtract(new TimeSpan(0, startedAt.Hours, startedAt.Minutes, startedAt.Seconds, startedAt.Fractions/10));
            if (_started.ContainsKey(bib))
                _started[bib] = newdt;
            else
                _started.Add(bib, newdt);
            _finished[bib] = newdt;
        }
        /// <summary>
        /// Pause the running time
        /// </summary>
        public void Pause(int bib, int delaySeconds, string value)
        {
            // The clock keeps running underneath. Only the displayed value is replaced by this
            // text, until delaySeconds from now; after that the runtime methods clear the pause.
            _pause[bib] = value;
            _pausetime[bib] = DateTime.Now.AddSeconds(delaySeconds);
        }

        public void RemovePause(int bib)
        {
            if (!_pause.ContainsKey(bib))
                return;
            _pause.Remove(bib);
            _pausetime.Remove(bib);
        }
        /// <summary>
        /// Removes only the running start and any pause. The _finished entry stays, so
        /// StartContinue can restore the same start moment later.
        /// </summary>
        public void Finish(int bib)
        {
            if (!_started.ContainsKey(bib))
                return;
            _started.Remove(bib);
            _pause.Remove(bib);
            _pausetime.Remove(bib);
        }

        public void StartContinue(int bib)
        {
            // Bibs never started through a Start overload have no _finished entry and are ignored.
            if (!_finished.ContainsKey(bib))
                return;
            if (_started.ContainsKey(bib))
                _started[bib] = _finished[bib];
            else
                _started.Add(bib, _finished[bib]);
        }

        /// <summary>
        /// Get a competitor time running in string format
        /// </summary>
        /// <param name="bib">bib number</param>
        /// <returns>string formated</returns>
        public string Runtime(int bib)
        {
            if (!_started.ContainsKey(bib))
                return "";
            else
                if (_pausetime.ContainsKey(bib) && _pausetime[bib] < DateTime.Now)
                {
                    // An expired pause is cleared here and the display falls through to the live
                    // time. A pause still within its delay returns its text instead.
                    _pausetime.Remove(bib);
                    _pause.Remove(bib);
                }
                else if (_pause.ContainsKey(bib))
                    return _pause[bib]; // pause

            DateTime now = DateTime.Now;
            // Ticks are 100 ns each, so dividing by 1000 gives units of 100 microseconds (10,000
            // per second). The Int32 cast limits the span to about 2.1 billion units, roughly 59.6
            // hours.
            return Time.ToString((Int32)((now.Ticks - _started[bib].Ticks) / 1000), Precision.p1_10, false, RoundingMode.Trim);
        }
        public string RuntimeWithoutTenths(int bib)
        {
            if (!_started.ContainsKey(bib))
                return "";
            else
                if (_pausetime.ContainsKey(bib) && _pausetime[bib] < DateTime.Now)
            {
                _pausetime.Remove(bib);
                _pause.Remove(bib);
            }
            else if (_pause.ContainsKey(bib))
                return _pause[bib]; // pause

            DateTime now = DateTime.Now;
            // Differs from Runtime only in the Precision passed to Time.ToString.
            return Time.ToString((Int32)((now.Ticks - _started[bib].Ticks) / 1000), Precision.p1_1, false, RoundingMode.Trim);
        }

        public double RuntimeSeconds(int bib)
        {
            if (!_started.ContainsKey(bib))
                return 0;
            DateTime now = DateTime.Now;
            // Divides by the 10,000,000 ticks in a second; for example, 25,000,000 elapsed ticks
            // give 2.5. The float literal makes the division run in float precision before the
            // result widens to double.
            return (now.Ticks - _started[bib].Ticks) / 10000000.0f;
        }
    }
}
