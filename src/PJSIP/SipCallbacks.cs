/*
 * Callbacks that the native engine calls on its own threads. SipStackCallback passes one engine
 * notification (a JSON object, see HomeScreen.DoWork); SipSdlCallback passes a video window event.
 */
using System.Runtime.InteropServices;

namespace EvsaNia
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SipStackCallback([MarshalAs(UnmanagedType.LPStr)] string notify);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SipSdlCallback(int type, int data1, int data2);
}
