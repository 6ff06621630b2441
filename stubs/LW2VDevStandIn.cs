// Stand-in for the LW2VDev ActiveX control of a Windows data logger, a COM host that Mono cannot
// create. It keeps the channels added, numbered in order of creation, and the last value sent to
// each, and reports itself connected. Compiled into the tests only (linked from tests/Tests.csproj).
using System.Collections.Generic;
using VDEVCTRLLib;

namespace Stubs
{
	public class LW2VDevStandIn : ILW2VDev
	{
		public class Channel
		{
			public string name, units, devname;
			public double min, max, value;
			public int type, devinput, devtype, devfunc;
		}

		public List<Channel> channels = new List<Channel>();

		public int IsConnected
		{
			get
			{
				return 1;
			}
		}

		public void AddChannel(string name, string units, double min, double max, int type, ref int chan)
		{
			AddChannelEx(name, units, min, max, type, null, 0, 0, 0, ref chan);
		}

		public void SetValue(int chan, double value)
		{
			channels[chan].value = value;
		}

		public void AddChannelEx(string name, string units, double min, double max, int type, string devname, int devinput, int devtype, int devfunc, ref int chan)
		{
			chan = channels.Count;
			channels.Add(new Channel { name = name, units = units, min = min, max = max, type = type, devname = devname, devinput = devinput, devtype = devtype, devfunc = devfunc });
		}
	}
}
