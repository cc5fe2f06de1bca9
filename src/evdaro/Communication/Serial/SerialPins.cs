/*
 * Identifies four serial handshake lines by name, numbered zero to three.
 */
namespace evdaro.Communication.Serial
{
    public enum SerialPins { DatasetReady, ClearToSend, CarrierDetected, DataTerminalReady }
}
