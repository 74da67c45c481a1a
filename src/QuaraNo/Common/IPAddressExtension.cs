using System.Net;

namespace QuaraNo.Common
{
    /// <summary>
    /// Conversion between an IPv4 address and the int stored for it (network byte order, so
    /// 1.2.3.4 is 0x01020304).
    /// </summary>
    public static class IPAddressExtension
    {
        public static IPAddress GetIPv4FromInt(int value)
        {
            var v = unchecked((uint)value);
            return new IPAddress(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
        }

        public static int? GetIntFromIPv4(this IPAddress address)
        {
            if (address == null) return null;
            if (address.IsIPv4MappedToIPv6) address = address.MapToIPv4();
            if (address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) return null;

            var b = address.GetAddressBytes();
            return unchecked((int)((uint)b[0] << 24 | (uint)b[1] << 16 | (uint)b[2] << 8 | b[3]));
        }
    }
}
