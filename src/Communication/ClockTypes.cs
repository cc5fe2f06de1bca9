// Enums of the start-clock link (AssassinMachine, SoftwareCountdown, the packet queue).

namespace QuariRex.Communication
{
    /// <summary>State of an acknowledgable packet in StartClockCommunication's queue.</summary>
    public enum PacketStates { Queued, Sent_WaitingForResponse, ResponseReceived_Acknowledged, ResponseReceived_NotAcknowledged, TimeoutEncounered }

    /// <summary>Software countdown: formatted display lines, or the start sequence.</summary>
    public enum SoftwareModes { Formatted, StartSequence }
}

namespace QuariRex
{
    /// <summary>Light of a program step (status LED: off, red, yellow, green).</summary>
    public enum Lights { Off, Red, Yellow, Green }

    /// <summary>Horn of a program step.</summary>
    public enum Horns { Off, High, Low }
}

/// <summary>Horn output of the software countdown.</summary>
enum SoftwareTimerOutputs { Off, PreStart, Start }

/// <summary>Start reglement display mode of the software countdown.</summary>
enum StartReglementTimerModes { On, Off, ReglementStarts, ReglementEnds }
