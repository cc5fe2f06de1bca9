/*
 * Turns text lines that arrive through the base Communication class into calls on the
 * application's start clock. The constructor gives the base a wrapper around the current
 * application's dispatcher and the exchange port from its settings, then subscribes to
 * LineReceived. Each line is split on '#', its first field picks the command, and the remaining
 * fields are parsed and passed on. Lines with too few fields or unparsable fields are dropped
 * without any reply.
 */
using evdaro.Communication;
using evdaro.Wpf;
using System;
using System.Linq;

class ClockCommunication : Communication
{
    QuariRex.App app;

    /// <summary>
    /// Application.Current must be a QuariRex.App, because otherwise the 'as' cast gives null and
    /// reading Settings throws.
    /// </summary>
    public ClockCommunication() : base(new SynchronizeInvokeWrapper(System.Windows.Application.Current.Dispatcher), (System.Windows.Application.Current as QuariRex.App).Settings.ExchangePort)
    {
        app = System.Windows.Application.Current as QuariRex.App;
        LineReceived += ClockCommunication_LineReceived;
    }

    void ClockCommunication_LineReceived(object sender, LineReceivedEventArgs e)
    {
        // For 'R#4#500' this gives R, 4 and 500, and empty fields are kept.
        string[] c = e.Line.Split(new string[] { "#" }, StringSplitOptions.None);
        switch (c[0])
        {
            case "V":
                {
                    if (c.Length < 2) return;
                    int v;
                    if (!int.TryParse(c[1], out v)) return;
                    app.startClock.SetStartClockVersion(v);
                    break;
                }
            case "R":
                {
                    if (c.Length < 3) return;
                    int nrOfRelais;
                    if (!int.TryParse(c[1], out nrOfRelais)) return;
                    int hooterDuration;
                    if (!int.TryParse(c[2], out hooterDuration)) return;
                    app.startClock.RefreshRelaisHooter(nrOfRelais, hooterDuration);
                    break;
                }
            case "OK":
                {
                    app.startClock.SaveAck();
                    break;
                }
            case "NOK":
                {
                    app.startClock.SaveNak();
                    break;
                }
            case "A":
                {
                    if (c.Length < 2) return;
                    int p;
                    if (!int.TryParse(c[1], out p)) return;
                    app.startClock.SetStartClockMode(p);
                    break;
                }
            case "S":
                {
                    if (c.Length < 2) return;
                    try
                    {
                        // '1||3' yields [1, 3] because empty entries are removed, while any
                        // non-integer part throws and SetStarted is skipped.
                        var ss = c[1].Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n)).ToList();
                        app.startClock.SetStarted(ss);
                    }
                    catch (Exception)
                    {

                    }
                    break;
                }
            default:
                {
                    // Unknown tags pass on only the second field, so 'X#a#b' sends 'a'.
                    if (c.Length < 2) return;
                    app.startClock.SendEncapsulated(c[1]);
                    break;
                }
        }
    }
}
