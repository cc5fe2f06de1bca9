/// <summary>
/// Describes an output packet of the clock when the software counter is used.
/// </summary>
class SoftwareTimerOutputPacket
{
    evdaro.Competition.Time countDown;
    SoftwareTimerOutputs horn;
    StartReglementTimerModes startReglementMode;
    int bib;
    bool relais;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SoftwareTimerOutputPacket()
    {
    }



    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="old">Source.</param>
    public SoftwareTimerOutputPacket(SoftwareTimerOutputPacket old)
    {
        // A null source gives a default packet: no countdown, bib 0, relay off and default enum
        // values.
        if (old != null)
        {
            // Time is a reference type, so both packets share the same countdown instance. The
            // other fields are value copies.
            this.countDown = old.countDown;
            this.horn = old.horn;
            this.startReglementMode = old.startReglementMode;
            this.bib = old.bib;
            this.relais = old.relais;
        }
    }

    /// <summary>
    /// Current count down.
    /// </summary>
    public evdaro.Competition.Time CountDown 
    { 
        get
        {
            return countDown;
        }
        set
        {
            countDown = value;
        }
    }

    /// <summary>
    /// Horn Modus.
    /// </summary>
    public SoftwareTimerOutputs Horn
    { 
        get
        {
            return horn;
        }
        set
        {
            horn = value;
        }
    }

    /// <summary>
    /// Final countdown or manual start mode.
    /// </summary>
    public StartReglementTimerModes StartReglementMode
    {
        get
        {
            return startReglementMode;
        }
        set
        {
            startReglementMode = value;
        }
    }

    /// <summary>
    /// Current bib.
    /// </summary>
    public int Bib
    {
        get
        {
            return bib;
        }
        set
        {
            bib = value;
        }
    }

    /// <summary>
    /// Indicates if the relay is active.
    /// </summary>
    public bool Relais
    {
        get
        {
            return relais;
        }
        set
        {

            relais = value;
        }
    }
}
