/*
 * A managed wrapper for a creatable COM class. Every member is an extern InternalCall, so the
 * runtime forwards each call to the underlying COM object by its dispatch ID. Events are exposed
 * through the _ILW2VDevEvents_Event interface.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace VDEVCTRLLib
{
	[ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("280516EF-2D82-4680-89DF-801AEA50749B"), ComSourceInterfaces("VDEVCTRLLib._ILW2VDevEvents\0\0"), ClassInterface(ClassInterfaceType.None)]
	public class LW2VDevClass : ILW2VDev, LW2VDev, _ILW2VDevEvents_Event
	{
		[DispId(1)]
		public virtual extern int IsConnected
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
			get;
		}
		/// <summary>
		/// The chan argument is marshaled by reference, so the COM method can write a value back
		/// into the caller's variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
		public virtual extern void AddChannel([MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] string units, double min, double max, int type, ref int chan);
		[MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
		public virtual extern void SetValue(int chan, double value);
		/// <summary>
		/// Takes the same arguments as AddChannel, plus devname, devinput, devtype and devfunc,
		/// which come before chan.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
		public virtual extern void AddChannelEx([MarshalAs(UnmanagedType.BStr)] string name, [MarshalAs(UnmanagedType.BStr)] string units, double min, double max, int type, [MarshalAs(UnmanagedType.BStr)] string devname, int devinput, int devtype, int devfunc, ref int chan);
	}
}
