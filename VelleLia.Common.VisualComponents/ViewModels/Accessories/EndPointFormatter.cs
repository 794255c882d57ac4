/*
 * Builds display text for a device address, joining address and port with a colon unless the port
 * equals the default device port.
 */
using System.Net;
using VelleLia.Common.Communication;

namespace VelleLia.Common.VisualComponents.ViewModels.Accessories
{
  public static class EndPointFormatter
  {
    private static readonly string ENDPOINT_FORMAT_STRING = "{0}:{1}";

    /// <summary>
    /// Port 161 is left out: ("host", 161) gives "host", ("host", 1161) gives "host:1161".
    /// </summary>
    public static string FormatEndPoint(string ip, int port)
    {
      return (port != CommunicationConstants.DEFAULT_DEVICE_PORT) ? string.Format(ENDPOINT_FORMAT_STRING, ip, port) : ip;
    }

    /// <summary>
    /// Applies the same rule to an endpoint, reading the host text from Address and the port from
    /// Port; endPoint must be non-null.
    /// </summary>
    public static string FormatEndPoint(IPEndPoint endPoint)
    {
      return (endPoint.Port != CommunicationConstants.DEFAULT_DEVICE_PORT) ? string.Format(ENDPOINT_FORMAT_STRING, endPoint.Address.ToString(), endPoint.Port) : endPoint.Address.ToString();
    }
  }
}
