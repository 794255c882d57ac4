// Part of a replacement for the SnmpSharpNet library, holding only what this project calls.
namespace SnmpSharpNet
{
    /// <summary>
    /// The values are the version numbers written in a message (v1 = 0, v2c = 1), so they compare
    /// with SnmpPacket.GetProtocolVersion.
    /// </summary>
    public enum SnmpVersion
    {
        Ver1 = 0,
        Ver2 = 1
    }
}
