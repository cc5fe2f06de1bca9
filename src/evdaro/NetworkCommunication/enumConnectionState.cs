/*
 * States a network connection passes through, with a separate error state.
 */
namespace evdaro.NetworkCommunication
{
    public enum enumConnectionState { Connected, Disconnected, Connecting, Disconnecting, ConnectionError }
}
