// Stand-in for the game's ApiDLL native device plug-in (global namespace): screen brightness is a stored
// value (default 0.5); getIPType resolves a host with System.Net.Dns (an IP literal stays itself) and
// gives the address to dial and its family (IPv4 preferred). An unresolvable host comes back unchanged as IPv4,
// so the socket's own connect reports the failure.
using System.Net;
using System.Net.Sockets;

public class ApiDLL
{
	static float brightness = 0.5f;

	public static float GetBrightness()
	{
		return brightness;
	}

	public static void SetBrightness(float brightness)
	{
		ApiDLL.brightness = brightness;
	}

	public static void getIPType(string host, string port, out string newServerIp, out AddressFamily newServerIpType)
	{
		IPAddress literal;
		if (IPAddress.TryParse(host, out literal)) {
			newServerIp = host;
			newServerIpType = literal.AddressFamily;
			return;
		}
		newServerIp = host;
		newServerIpType = AddressFamily.InterNetwork;
		IPAddress[] addresses;
		try {
			addresses = Dns.GetHostAddresses(host);
		}
		catch (SocketException) {
			return;
		}
		if (addresses.Length == 0) return;
		IPAddress chosen = addresses[0];
		foreach (IPAddress a in addresses) {
			if (a.AddressFamily == AddressFamily.InterNetwork) {
				chosen = a;
				break;
			}
		}
		newServerIp = chosen.ToString();
		newServerIpType = chosen.AddressFamily;
	}
}
