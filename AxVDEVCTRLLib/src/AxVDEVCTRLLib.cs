/*
 * Hosts a COM ActiveX control in Windows Forms through AxHost and forwards calls to it.
 * AttachInterfaces casts the control object to ILW2VDev and stores it in ocx. IsConnected,
 * AddChannel, SetValue and AddChannelEx each throw InvalidActiveXStateException while ocx is null,
 * and otherwise pass the call straight through. CreateSink connects an event sink to the control's
 * event connection point, and DetachSink disconnects it again.
 */
namespace AxVDEVCTRLLib
{
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

[
 AxHost.ClsidAttribute("{280516EF-2D82-4680-89DF-801AEA50749B}"),
 DesignTimeVisible(true)
]
public class AxLW2VDev : AxHost
{
	/// <summary>
	/// Stays null until AttachInterfaces succeeds, which is why every forwarding member checks it
	/// first.
	/// </summary>
	private VDEVCTRLLib.ILW2VDev ocx = null;
	private AxLW2VDevEventMulticaster eventMulticaster;
	/// <summary>
	/// Set in CreateSink and used by DetachSink to end the event connection.
	/// </summary>
	private ConnectionPointCookie cookie;

	/// <summary>
	/// The string passed to the base constructor is the same CLSID as the one in the class
	/// attribute.
	/// </summary>
	public AxLW2VDev() : base("280516EF-2D82-4680-89DF-801AEA50749B")
	{
	}

	[DispId(1), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public virtual int IsConnected
	{
		get
		{
			if (ocx == null)
			{
				throw new AxHost.InvalidActiveXStateException("IsConnected", AxHost.ActiveXInvokeKind.PropertyGet);
			}
				return ocx.IsConnected;
		}
	}

	/// <summary>
	/// chan is passed by reference, so the control can write a value back into the caller's
	/// variable.
	/// </summary>
	public virtual void AddChannel(string name, string units, double min, double max, int type, ref int chan)
	{
		if (ocx == null)
		{
			throw new AxHost.InvalidActiveXStateException("AddChannel", AxHost.ActiveXInvokeKind.MethodInvoke);
		}
		ocx.AddChannel(name, units, min, max, type, ref chan);
	}

	public virtual void SetValue(int chan, double value)
	{
		if (ocx == null)
		{
			throw new AxHost.InvalidActiveXStateException("SetValue", AxHost.ActiveXInvokeKind.MethodInvoke);
		}
		ocx.SetValue(chan, value);
	}

	public virtual void AddChannelEx(string name, string units, double min, double max, int type, string devname, int devinput, int devtype, int devfunc, ref int chan)
	{
		if (ocx == null)
		{
			throw new AxHost.InvalidActiveXStateException("AddChannelEx", AxHost.ActiveXInvokeKind.MethodInvoke);
		}
		ocx.AddChannelEx(name, units, min, max, type, devname, devinput, devtype, devfunc, ref chan);
	}

	protected override void CreateSink()
	{
			try
			{

				eventMulticaster = new AxLW2VDevEventMulticaster(this);
				// Registers the multicaster as the receiver for the control's _ILW2VDevEvents
				// interface.
				cookie = new ConnectionPointCookie(ocx, eventMulticaster,typeof(VDEVCTRLLib._ILW2VDevEvents));
			}
			catch (Exception)
			{
			}

	}

	protected override void DetachSink()
	{
			try
			{
				cookie.Disconnect();
			}
			catch (Exception)
			{
			}

	}

	protected override void AttachInterfaces()
	{
			try
			{
				// Every forwarding member goes through this typed reference to the object that
				// GetOcx returns.
				ocx = (VDEVCTRLLib.ILW2VDev)GetOcx();
			}
			catch (Exception)
			{
			}
	}

}

[ClassInterface(ClassInterfaceType.None)]
public class AxLW2VDevEventMulticaster : VDEVCTRLLib._ILW2VDevEvents
{
	/// <summary>
	/// The wrapper that created this sink, passed in through the constructor.
	/// </summary>
	private AxLW2VDev parent;
    
	public AxLW2VDevEventMulticaster(AxLW2VDev parent)
	{
		this.parent = parent;
	}
}

}
