/*
 * Holds the application's settings, kept in XML through the XMLSettings base. The constructor
 * supplies defaults: a serial start clock port at 2400 baud with a one-second default timeout, an
 * empty program list, and fresh window position and software countdown settings.
 */
using System;
using System.Security;
using evdaro.Assorted;
using evdaro.Communication;
using evdaro.Competition;
using evdaro.Settings;
using System.Collections.Generic;
using QuariRex.Communication;

namespace QuariRex
{
  [Serializable]
  public class Settings:XMLSettings
  {
    /// <summary>
    /// Defaults to a TCP server on port 9101, set by the field initializer before the constructor
    /// runs.
    /// </summary>
    private CommunicationSettings exchangePort=CommunicationSettings.CreateTcpServer(9101,false);

    public string Language { get; set; }
    public StateMachineCommunicationSettings StartClockPort { get; set; }
    public CommunicationSettings ExchangePort { get { return exchangePort; } set { exchangePort=value; } }
    public WindowPositionSettings WindowPosition { get; set; }
    public List<Program> Programs { get; set; }
    public SoftwareCountdownSettings SoftwareCountdown { get; set; }

    public Settings()
    {
      this.StartClockPort=new StateMachineCommunicationSettings() { Layer=CommunicationSettings.enumLayer.Serial };
      this.StartClockPort.SerialSettings.Baudrate=2400;
      this.StartClockPort.DefaultTimeout=Time.FromSeconds(1);
      this.WindowPosition=new WindowPositionSettings();
      Programs=new List<Program>();
      this.SoftwareCountdown=new SoftwareCountdownSettings();
    }
  }
}
