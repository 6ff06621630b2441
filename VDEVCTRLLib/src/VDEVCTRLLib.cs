/*
 * These are the COM event plumbing and interface declarations for the device class. The event
 * provider receives the object that owns the connection points. Init looks up one connection point
 * and creates an empty list of sink helpers. On cleanup, each helper's cookie is unadvised and the
 * connection point is released. If Init has not run, the cleanup does nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;

namespace VDEVCTRLLib
{
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class _ILW2VDevEvents_SinkHelper : _ILW2VDevEvents
	{
		/// <summary>
		/// This is the cookie for this sink's connection. Finalize passes it to Unadvise.
		/// </summary>
		public int m_dwCookie;
		internal _ILW2VDevEvents_SinkHelper()
		{
			m_dwCookie = 0;
		}
	}

	internal sealed partial class _ILW2VDevEvents_EventProvider : _ILW2VDevEvents_Event, IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// Until this runs, m_ConnectionPoint stays null, and Finalize then skips all cleanup.
		/// </summary>
		private void Init()
		{
			IConnectionPoint iconnectionPoint = null;
			Guid eventsGuid = new Guid(new byte[]
			{
				18,
				238,
				141,
				176,
				81,
				50,
				234,
				65,
				144,
				248,
				124,
				149,
				9,
				33,
				129,
				235
			});
			this.m_ConnectionPointContainer.FindConnectionPoint(ref eventsGuid, out iconnectionPoint);
			this.m_ConnectionPoint = iconnectionPoint;
			this.m_aEventSinkHelpers = new ArrayList();
		}

		/// <summary>
		/// Only stores the container, and no connection point is looked up here. The cast throws
		/// InvalidCastException if the object does not implement IConnectionPointContainer.
		/// </summary>
		public _ILW2VDevEvents_EventProvider(object container)
		{
			this.m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}

		public void Dispose()
		{
			this.Finalize();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Unadvises each listed helper by its cookie, then releases the connection point's runtime
		/// callable wrapper.
		/// </summary>
		public void Finalize()
		{
			if (this.m_ConnectionPoint == null)
			{
				return;
			}
			foreach (_ILW2VDevEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers)
			{
				this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
			}
			Marshal.ReleaseComObject(this.m_ConnectionPoint);
		}
	}

	/// <summary>
	/// A dispatch-only event interface that declares no members.
	/// </summary>
	[Guid("B08DEE12-3251-41EA-90F8-7C95092181EB"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface _ILW2VDevEvents
	{
	}

	[ComEventInterface(typeof(_ILW2VDevEvents), typeof(_ILW2VDevEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _ILW2VDevEvents_Event
	{
	}

	/// <summary>
	/// Because of CoClass, writing new LW2VDev() creates an LW2VDevClass.
	/// </summary>
	[Guid("D3A95FBD-BE44-4F39-8BE7-7C23F31B32D2"), CoClass(typeof(LW2VDevClass))]
	[ComImport]
	public interface LW2VDev : ILW2VDev, _ILW2VDevEvents_Event
	{
	}

	[Guid("D3A95FBD-BE44-4F39-8BE7-7C23F31B32D2"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[ComImport]
	public interface ILW2VDev
	{
		[DispId(1)]
		int IsConnected
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
			get;
		}
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		void AddChannel([MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] string units, double min, double max, int type, ref int chan);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		void SetValue(int chan, double value);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		void AddChannelEx([MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] string units, double min, double max, int type, [MarshalAs(UnmanagedType.BStr)] string devname, int devinput, int devtype, int devfunc, ref int chan);
	}
}
