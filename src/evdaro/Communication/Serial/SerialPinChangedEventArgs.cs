/*
 * Carries the pin and its new level for the PinChanged event that SerialPort raises after it drops
 * repeated DSR, CTS and carrier-detect reports.
 */
using System;

namespace evdaro.Communication.Serial
{
    public class SerialPinChangedEventArgs : EventArgs
    {
        private SerialPins pin;
        private bool isSet;

        public SerialPins Pin
        {
            get { return pin; }
            set { pin = value; }
        }
        public bool IsSet
        {
            get { return isSet; }
            set { isSet = value; }
        }
        public SerialPinChangedEventArgs(SerialPins pin, bool isSet)
        {
            this.Pin = pin;
            this.IsSet = isSet;
        }
    }
}
