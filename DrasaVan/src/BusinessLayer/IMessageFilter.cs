/*
 * Declares the COM IMessageFilter interface under its standard interface ID so a managed object
 * can handle incoming, rejected and pending COM calls.
 */
using System;
using System.Runtime.InteropServices;

namespace DrasaVan.BusinessLayer
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000016-0000-0000-C000-000000000046")]
    public interface IMessageFilter
    {
        /// <summary>
        /// PreserveSig returns the raw int result instead of turning failure codes into exceptions.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
