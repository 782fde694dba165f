/*
 * Declares the process-wide static state and every native entry point the managed side of the
 * program calls. The entry points include Windows and C runtime functions for pointer encoding,
 * streams, files, math, C++ exceptions, the console and the registry, plus the native calculation,
 * scene and rendering routines. None of these methods has a managed body, so every call crosses
 * into native code, and most calls pass raw pointers whose lifetime the caller owns. The
 * calculation routines share one shape: a Run method takes an application pointer and returns one
 * of the same type, and Export methods take that type to read results out. For some kinds, a
 * Dispose method also takes it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{

    /// <summary>
    /// FixedAddressValueType keeps each static marked with it at one address for the field's whole
    /// lifetime. A pointer taken to the field therefore stays valid, which is what lets native code
    /// hold onto it. Every static field in this class carries the attribute.
    /// </summary>
    [FixedAddressValueType]
    internal static global::System.Int32 ErrorCode;

    /// <summary>
    /// ProgressCurrent, ProgressStart, ProgressTotal and ProgressEnd share the same Progress type,
    /// and each keeps its own fixed address. A pointer to one of them never reaches the others.
    /// </summary>
    [FixedAddressValueType]
    internal static global::e.Progress ProgressCurrent;

    [FixedAddressValueType]
    internal static global::e.Progress ProgressStart;

    /// <summary>
    /// An Int32 with a fixed address, so native code reading it through a pointer sees a plain
    /// four-byte integer.
    /// </summary>
    [FixedAddressValueType]
    internal static global::System.Int32 ThreadCount;

    /// <summary>
    /// A managed bool occupies one byte, so native code reading this field through its address must
    /// treat it as a one-byte value.
    /// </summary>
    [FixedAddressValueType]
    internal static global::System.Boolean IsInitialized;

    [FixedAddressValueType]
    internal static global::e.Progress ProgressTotal;

    [FixedAddressValueType]
    internal static global::e.Progress ProgressEnd;

    /// <summary>
    /// Reverses EncodePointer within the same process: DecodePointer(EncodePointer(p)) gives back
    /// p, while a pointer that was never encoded decodes to an unrelated value. The
    /// ReliabilityContract declares that the call neither corrupts state nor fails, so it may run
    /// inside a constrained execution region.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Mixes a per-process secret into the pointer, so the stored value is unusable as an address
    /// until DecodePointer reverses it. Within one process, equal inputs always give equal outputs,
    /// so encoded values can still be compared with each other.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    /// <summary>
    /// The U1 return marshaling reads the native result as a one-byte bool. The default marshaling
    /// reads a four-byte Win32 BOOL, so stray upper bytes could turn a false result into true.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe bool IsGood(std.ios_base* p0);

    /// <summary>
    /// The ios_base pointer is passed through untouched, so it must point to a live native object
    /// for the whole call; nothing on the managed side checks it.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 GetState(std.ios_base* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int64 GetPosition(std.ios_base* p0);

    /// <summary>
    /// Positions are 64-bit on both sides, so offsets beyond 2 GiB pass without truncation.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int64 SetPosition(std.ios_base* p0, global::System.Int64 p1);

    /// <summary>
    /// Returns a signed byte, so any character code above 127 comes back negative; for example, the
    /// byte 0xE9 reads as -23. Mask with 0xFF before using the result as an unsigned code.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.SByte PeekChar(std.gb* p0);

    /// <summary>
    /// Its result has the same pointer type that PutChar and WriteBlock take as their first
    /// argument.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.fv* GetBuffer(std.gb* p0);

    /// <summary>
    /// The U1 marshaling on p2 passes the bool as a single byte rather than the four-byte default,
    /// matching a native one-byte bool.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetBufferMode(std.gb* p0, global::System.Int32 p1, [MarshalAs(UnmanagedType.U1)] global::System.Boolean p2);

    /// <summary>
    /// Takes and returns the same pointer type that ReleaseLock, CreateStream and AdvanceStream
    /// use.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.fz* AcquireLock(std.fz* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseLock(std.fz* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.fz* CreateStream(std.gb* p0);

    /// <summary>
    /// Casting a char to sbyte keeps only the low eight bits. For example, 'é' (U+00E9) goes in as
    /// -23, and any character above U+00FF loses its high byte, so text should be narrowed with
    /// WideCharToMultiByte first.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 PutChar(std.fv* p0, global::System.SByte p1);

    /// <summary>
    /// p1 must point to at least p2 readable bytes; the declaration carries no length check of its
    /// own.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int64 WriteBlock(std.fv* p0, global::System.SByte* p1, global::System.Int64 p2);

    /// <summary>
    /// Returns a pointer of the same SCApplication type as its first argument, and ExportSCResults
    /// and DisposeSCApplication accept that type. PreserveSig passes the native return value back
    /// unchanged instead of mapping it to an exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SCApplication* RunSCCalculation(SCApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4, global::System.Int32 p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DisposeSCApplication(SCApplication* p0);

    /// <summary>
    /// Export writes through p1 and p2, so both must point to live native objects of those types
    /// for the duration of the call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportSCResults(SCApplication* p0, std.bq* p1, std.DmPtrAllocator* p2);

    /// <summary>
    /// Hands an invalid argument to the C runtime's invalid-parameter handler and does not return,
    /// so no code after a call to it is reached.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe VSCApplication* RunVSCCalculation(VSCApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4, global::System.Int32 p5);

    /// <summary>
    /// Each of p2 to p5 must point to writable float storage large enough for whatever the native
    /// side writes. No length travels with these pointers.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportVSCResults(VSCApplication* p0, std.WindowAllocatorBp* p1, global::System.Single* p2, global::System.Single* p3, global::System.Single* p4, global::System.Single* p5);

    /// <summary>
    /// Takes radians, not degrees: sinf(1.5707964f) is about 1, while sinf(90f) is not.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Single sinf(global::System.Single p0);

    /// <summary>
    /// If exactly one argument is NaN, the other argument is returned; for example, fmaxf(NaN, 2f)
    /// gives 2f.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Single fmaxf(global::System.Single p0, global::System.Single p1);

    /// <summary>
    /// Converts UTF-16 text to a narrow code page. Passing -1 as p3 converts through the
    /// terminating null, and passing 0 as p5 returns the byte count needed instead of converting.
    /// For "abc" with p3 = -1 and p5 = 0, the result is 4. A return of 0 means failure, and
    /// SetLastError lets Marshal.GetLastWin32Error read the cause.
    /// </summary>
    [DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 WideCharToMultiByte(global::System.UInt32 p0, global::System.UInt32 p1, global::System.Char* p2, global::System.Int32 p3, global::System.SByte* p4, global::System.Int32 p5, global::System.SByte* p6, global::System.Int32* p7);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Int32 __CxxQueryExceptionSize();

    /// <summary>
    /// Raises a native C++ exception whose object is at p0 and whose type is described by the throw
    /// information at p1. It does not return normally.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateMemory(global::System.UInt64 p0);

    /// <summary>
    /// Takes two CudaBVH pointers and returns a third pointer of the same type.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe CudaBVH* MergeBvhNodes(CudaBVH* p0, CudaBVH* p1);

    /// <summary>
    /// Takes radians, like sinf: cosf(0f) is 1.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Single cosf(global::System.Single p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 __CxxDetectRethrow(void* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, global::System.Int32 p1);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 __CxxExceptionFilter(void* p0, void* p1, global::System.Int32 p2, void* p3);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrDestroy(void* p0);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, global::System.UInt64 p1);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeString(global::System.SByte* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeBuffer(global::System.SByte* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ResetState();

    /// <summary>
    /// The U1 return marshaling again reads the result as one byte, so upper bytes in the native
    /// return register cannot turn false into true.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern global::System.Boolean HasPendingError();

    /// <summary>
    /// Takes the same SceneLoader pointer type that LoadSceneGeometry and LoadSceneFromFile take.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DisposeSceneLoader(SceneLoader* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

    /// <summary>
    /// Reads a registry value: p1 is the subkey, p2 the value name and p3 the flags. The type comes
    /// back through p4 and the data through p5, with its size in bytes at p6. Errors are returned
    /// directly as the function result, 0 meaning success, rather than through the last-error
    /// value. When the buffer is too small, *p6 is updated to the size needed.
    /// </summary>
    [DllImport("advapi32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 RegGetValueW(HKEY__* p0, global::System.Char* p1, global::System.Char* p2, global::System.UInt32 p3, global::System.UInt32* p4, void* p5, global::System.UInt32* p6);

    /// <summary>
    /// The @ prefix lets the C# keyword serve as the method name. Memory returned here is released
    /// through one of the two delete declarations.
    /// </summary>
    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new(global::System.UInt64 p0);

    /// <summary>
    /// Takes the same kind of exception-object pointer that __CxxUnregisterExceptionObject and
    /// __CxxDetectRethrow take.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 __CxxRegisterExceptionObject(void* p0, void* p1);

    /// <summary>
    /// Copies p2 bytes from p1 to p0 correctly even when the two ranges overlap, and returns p0.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, global::System.UInt64 p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseDataBlock(std.DmPtr* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Initialize();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeDataBlock(std.DmPtr* p0);

    /// <summary>
    /// Pairs a pointer with its size, so p1 must be the size the block was allocated with.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeSizedMemory(void* p0, global::System.UInt64 p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void FreeMemory(void* p0);

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void __std_exception_destroy(__std_exception_data* p0);

    /// <summary>
    /// Unlike the other Run routines, this one takes no CalcType, only four Int32 values after the
    /// application pointer.
    /// </summary>
    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe AmenityApplication* RunAmenityCalculation(AmenityApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::System.Int32 p3, global::System.Int32 p4);

    /// <summary>
    /// Shares the AmenityApplication pointer type with ExportAmenityPrimitives, and both write into
    /// an std.bi target.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportAmenityResults(AmenityApplication* p0, std.NodeSource* p1, std.bi* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportAmenityPrimitives(AmenityApplication* p0, std.bq* p1, std.bi* p2);

    /// <summary>
    /// Returns processor time in CRT clock ticks, or -1 when it is unavailable. To get seconds,
    /// divide the difference between two calls by CLOCKS_PER_SEC.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Int32 clock();

    /// <summary>
    /// Same parameter shape as RunSCCalculation and RunVSCCalculation: the application pointer, two
    /// Int32 values, a CalcType, then two Int32 values.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe DirectSunApplication* RunDirectSunCalculation(DirectSunApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4, global::System.Int32 p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DisposeDirectSun(DirectSunApplication* p0);

    /// <summary>
    /// Needs the DirectSunApplication pointer plus three writable native targets, all live for the
    /// duration of the call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportDirectSunResults(DirectSunApplication* p0, std.bq* p1, std.DmPtrAllocator* p2, std.bi* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe DirectSunRoomApplication* RunDirectSunRoomCalculation(DirectSunRoomApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4, global::System.Int32 p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DisposeDirectSunRoom(DirectSunRoomApplication* p0);

    /// <summary>
    /// Takes two LightNodePtr targets, p3 and p5, in separate positions, so the two must not be
    /// swapped at the call site.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportDirectSunRoomResults(DirectSunRoomApplication* p0, std.bq* p1, std.DmPtrAllocator* p2, std.LightNodePtr* p3, std.bi* p4, std.LightNodePtr* p5);

    /// <summary>
    /// Returns the same pointer type it receives.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.fz* AdvanceStream(std.fz* p0, global::System.Int32 p1);

    /// <summary>
    /// Each int3 is passed by value, as are the three float pointers paired with them. The int3
    /// struct layout must therefore match the native one field for field, or every later argument
    /// is misread.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ApplySdaModel(SDAApplication* p0, ModelDetails* p1, global::System.Int32 p2, global::System.Int32 p3, global::System.Int32 p4, global::System.Single* p5, int3 p6, global::System.Single* p7, int3 p8, global::System.Single* p9, int3 p10, global::System.Single p11);

    /// <summary>
    /// Reads up to p2 elements of p1 bytes each into p0 and returns the number of complete elements
    /// read. A result below p2 means end of file or an error. For example, asking for 10 elements
    /// of 4 bytes from a 30-byte file returns 7.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.UInt64 fread(void* p0, global::System.UInt64 p1, global::System.UInt64 p2, _iobuf* p3);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ASEApplication* RunAseCalculation(ASEApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4);

    /// <summary>
    /// Returns the number of complete elements written; a result below p2 means the write failed
    /// partway.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.UInt64 fwrite(void* p0, global::System.UInt64 p1, global::System.UInt64 p2, _iobuf* p3);

    /// <summary>
    /// Deletes the file named by the null-terminated narrow string p0. It returns 0 on success and
    /// nonzero otherwise, and SetLastError captures the reason.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 @remove(global::System.SByte* p0);

    /// <summary>
    /// Returns 0 when the stream closes cleanly. The _iobuf pointer must not be used again after
    /// this call, whatever the result.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 fclose(_iobuf* p0);

    /// <summary>
    /// Both arguments are null-terminated narrow strings, such as output from WideCharToMultiByte,
    /// and p1 is a mode such as "rb". A null result means the file could not be opened and must be
    /// checked before the pointer reaches fread, fwrite or LoadSceneFromFile.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe _iobuf* fopen(global::System.SByte* p0, global::System.SByte* p1);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe DFApplication* RunDaylightCalculation(DFApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4);

    /// <summary>
    /// SkyType is passed by value as its underlying integer, so the enum values must match the
    /// native ones.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportDaylightModel(DFApplication* p0, ModelDetails* p1, global::System.Int32 p2, global::System.Int32 p3, global::System.Int32 p4, SkyType p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportDaylightResults(DFApplication* p0, std.NodeSource* p1, global::System.Int32 p2);

    /// <summary>
    /// Reads input into the DFApplication from the std.bq source before results can be exported
    /// through the other DF routines.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReadDaylightInput(DFApplication* p0, std.bq* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LoadSceneGeometry(SceneLoader* p0, std.bm* p1, std.bn* p2, std.bn* p3, std.bo* p4);

    /// <summary>
    /// Takes a C runtime FILE handle such as fopen returns, and the stream must stay open for the
    /// whole call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LoadSceneFromFile(SceneLoader* p0, _iobuf* p1, std.DmPtr* p2);

    /// <summary>
    /// Gives the process a new console and returns nonzero on success. It returns 0 if the process
    /// already has a console, with the cause readable through Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Int32 AllocConsole();

    /// <summary>
    /// A negative base with a non-integer exponent gives NaN; for example, powf(-8f, 1f/3f) is NaN,
    /// not -2.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Single powf(global::System.Single p0, global::System.Single p1);

    /// <summary>
    /// Returns a pointer of the same RenderApplication type it receives; every other render routine
    /// below takes that type as its first argument.
    /// </summary>
    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe RenderApplication* CreateRenderView(RenderApplication* p0, global::System.Int32 p1, global::System.Int32 p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderViewport(RenderApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::System.Int32 p3, global::System.Int32 p4, global::System.Single p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ResizeRenderView(RenderApplication* p0, global::System.Int32 p1, global::System.Int32 p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void RenderFrame(RenderApplication* p0);

    /// <summary>
    /// One-byte bool return, marshaled with U1 for the same reason as IsGood.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern unsafe global::System.Boolean IsRenderReady(RenderApplication* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LoadRenderModel(RenderApplication* p0, ModelDetails* p1);

    /// <summary>
    /// The two Vec3f values are passed by pointer, so each must stay valid and unmoved for the
    /// call; pin managed storage before passing it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderCamera(RenderApplication* p0, global::System.Int32 p1, Vec3f* p2, Vec3f* p3, global::System.Single p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderQuality(RenderApplication* p0, global::System.Int32 p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderDetail(RenderApplication* p0, global::System.Int32 p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderSky(RenderApplication* p0, SkyType p1, global::System.Single p2, std.DmPtr* p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void GetRenderSky(RenderApplication* p0, SkyType* p1, std.DmPtr* p2, Vec3f* p3, global::System.Single* p4, global::System.Single* p5);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderMaterial(RenderApplication* p0, global::System.Int32 p1, MaterialParameter* p2);

    /// <summary>
    /// The bool is marshaled as one byte, as in SetRenderOption, SetRenderOverlay and
    /// SetRenderEnabled.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderFlag(RenderApplication* p0, std.bo* p1, [MarshalAs(UnmanagedType.U1)] global::System.Boolean p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderOption(RenderApplication* p0, global::System.Int32 p1, [MarshalAs(UnmanagedType.U1)] global::System.Boolean p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderOverlay(RenderApplication* p0, global::System.Int32 p1, [MarshalAs(UnmanagedType.U1)] global::System.Boolean p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetShadingMode(RenderApplication* p0, ShadingMode p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderScale(RenderApplication* p0, global::System.Single p1);

    /// <summary>
    /// float3 travels by value, so its layout must match the native struct exactly.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderLight(RenderApplication* p0, float3 p1, global::System.Single p2, global::System.Single p3, global::System.Single p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ClearRenderLayer(RenderApplication* p0, global::System.Int32 p1);

    /// <summary>
    /// The enum crosses as its underlying integer, so managed and native values must agree.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderImageType(RenderApplication* p0, SELLARIOCuda.ImageType p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderGamma(RenderApplication* p0, global::System.Single p1);

    /// <summary>
    /// Takes a double, while SetRenderGamma takes a float. The declared width must match the native
    /// parameter, or the value is read from the wrong bytes.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderExposure(RenderApplication* p0, global::System.Double p1);

    /// <summary>
    /// Double, like SetRenderExposure.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderContrast(RenderApplication* p0, global::System.Double p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderLevel(RenderApplication* p0, global::System.Int32 p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 GetRenderCount(RenderApplication* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderEnabled(RenderApplication* p0, [MarshalAs(UnmanagedType.U1)] global::System.Boolean p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderThreshold(RenderApplication* p0, global::System.Single p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ApplyRenderSettings(RenderApplication* p0, std.LightVectorAllocator* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetRenderRange(RenderApplication* p0, global::System.Single p1, global::System.Single p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 GetRenderStatus(RenderApplication* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Single GetRenderProgress(RenderApplication* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Single GetRenderElapsed(RenderApplication* p0);

    /// <summary>
    /// Returns a Vec3f pointer; the declaration does not say whether it is p1 itself or other
    /// storage, so the result should be read before the next render call.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Vec3f* TransformRenderPoint(RenderApplication* p0, Vec3f* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Vec3f* TransformRenderVector(RenderApplication* p0, Vec3f* p1);

    /// <summary>
    /// Takes two RenderApplication pointers, and the order of p0 and p1 matters: they must not be
    /// swapped at the call site.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CopyRenderState(RenderApplication* p0, RenderApplication* p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ResetRenderView(RenderApplication* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe RenderFacadeApplication* RunRenderFacade(RenderFacadeApplication* p0, global::System.Int32 p1, global::System.Int32 p2);

    /// <summary>
    /// log10f(100f) is 2. Zero gives negative infinity and a negative argument gives NaN.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Single log10f(global::System.Single p0);

    /// <summary>
    /// Takes y first, then x, and returns an angle in radians between -π and π. For example,
    /// atan2f(1f, -1f) is about 2.356, which atanf(y / x) alone cannot tell apart from -0.785.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern global::System.Single atan2f(global::System.Single p0, global::System.Single p1);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ROLApplication* RunRolCalculation(ROLApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4);

    /// <summary>
    /// Takes three Int32 values after the NodeSource target, compared with the single Int32 that
    /// ExportDaylightResults takes.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ExportRolResults(ROLApplication* p0, std.NodeSource* p1, global::System.Int32 p2, global::System.Int32 p3, global::System.Int32 p4);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe DIBREEAMApplication* RunDibreeamCalculation(DIBREEAMApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SDAApplication* RunSdaCalculation(SDAApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4);

    /// <summary>
    /// Takes the SGAApplication pointer and two float values.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SetSgaOffset(SGAApplication* p0, global::System.Single p1, global::System.Single p2);

    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe SGAApplication* RunSgaCalculation(SGAApplication* p0, global::System.Int32 p1, global::System.Int32 p2, global::SELLARIOCuda.CalcType p3, global::System.Int32 p4);

    /// <summary>
    /// The single float pointer is paired with one int3 by value, followed by three floats and an
    /// Int32; all must line up with the native parameter order.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ApplySgaModel(SGAApplication* p0, ModelDetails* p1, global::System.Int32 p2, global::System.Int32 p3, global::System.Int32 p4, global::System.Single* p5, int3 p6, global::System.Single p7, global::System.Single p8, global::System.Single p9, global::System.Int32 p10);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// Runs the C runtime's registered exit handlers and flushes its streams without ending the
    /// process, so code can keep running after it.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    /// <summary>
    /// Suspends the calling thread for p0 milliseconds. Sleep(0) only gives up the rest of the
    /// current time slice.
    /// </summary>
    [DllImport("kernel32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(global::System.UInt32 p0);

    /// <summary>
    /// Ends the process at once, without running exit handlers or flushing C runtime streams.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    /// <summary>
    /// Sets up the stack-protection cookie, so it must run before any native function that checks
    /// that cookie returns.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe global::System.Int32 __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// Calls the current C++ terminate handler, which by default ends the process through abort.
    /// </summary>
    [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    /// <summary>
    /// A pointer to a slot holding a parameterless function pointer. Because the field has a fixed
    /// address, native code can update this pointer through its address.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// An untyped native pointer kept at a fixed address, beside the CrtStateFlags integer.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* CrtStateHandle;

    [FixedAddressValueType]
    internal static global::System.Int32 CrtStateFlags;

    /// <summary>
    /// A 64-bit unsigned size, the same width as the sizes fread, fwrite and memmove take.
    /// </summary>
    [FixedAddressValueType]
    internal static global::System.UInt64 __exit_list_size_app_domain;

    /// <summary>
    /// Has the same function-pointer-slot type as __onexitend_app_domain, and is also fixed in
    /// place so native code can update it through its address.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
}
