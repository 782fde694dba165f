/*
 * Declares the library name, two static flags and the native entry points that the scene-container
 * part of Module1 calls. In that part, allocation goes through ffh with an element count and an
 * element size, and release goes through ffi with the pointer, the same count and the same size,
 * so each allocate and free pair must use matching values. Some assignment helpers there compare
 * target and source addresses before calling fqj or fnl. Teardown helpers such as
 * DeleteModelDetails call a native cleanup before optionally freeing the block. Only
 * ConstructModelDetails carries a DllImport naming the library and the cdecl convention.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using std;

/// <summary>
/// Members of Module1 that the CLI classes use and the decompiled parts lack. Under Mono the
/// native half of the mixed assembly cannot run, so the native entry points the classes reach
/// are imported from NativeLibrary (stand-in: stubs/MBSGPUNative).
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Base name handed to DllImport. The runtime's loader adds the platform's usual prefix and
    /// file extension when it searches, so this holds the bare name only.
    /// </summary>
    internal const string NativeLibrary = "MBSGPUNative";

    /// <summary>
    /// Cleared by the facade calculations before they run.
    /// </summary>
    [FixedAddressValueType]
    internal static global::System.Boolean FacadeCalculationFlag;

    /// <summary>
    /// Cdecl means the caller pops the arguments, matching a plain C export. p0 is caller-provided
    /// storage, and the result is whatever pointer the native side returns. DeleteModelDetails
    /// later tears such an object down with fjh and, when bit 0 of its flags is set, passes 512 as
    /// the block size to delete.
    /// </summary>
    [DllImport(NativeLibrary, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ModelDetails* ConstructModelDetails(ModelDetails* p0);

    /// <summary>
    /// Written by SetApplicationShown.
    /// </summary>
    [FixedAddressValueType]
    internal static global::System.Boolean ApplicationShown;

    // Native functions (std:: container internals) that the decompiled Module1 methods call; the
    // files lack their declarations. Like the other native entry points they live in the native
    // library, and no CLI class reaches them.

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* AllocateBytes(ulong p0, ulong p1, bool p2);
    /// <summary>
    /// PreserveSig keeps each result exactly as declared, so an int or pointer comes back unchanged
    /// rather than being mapped from an HRESULT. SuppressUnmanagedCodeSecurity drops the per-call
    /// security stack walk.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ClearFloatBuffer(std.FloatBuffer* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ConstructLightDefinition(LightDefinition* p0, LightDefinition* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CopyConstructLight(LightDefinition* p0, LightDefinition* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void CopyConstructLightNodePtr(std.LightNodePtr* p0, std.LightNodePtr* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DeallocateBytes(void* p0, ulong p1, ulong p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void DestroyFloat3RangeCore(float3* p0, ulong p1, std.Float3Allocator* p2, std.AllocTag p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe bool Float3KeysEqual(float3* p0, float3* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe ulong HashFloat3Key(std.HashKeyPolicy* p0, float3* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void InsertFloatKeyCore(std.FloatBuffer* p0, std.TreeNodePtr* p1, float3* p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void InsertHashIteratorCore(std.LightStorage* p0, std.HashIterator* p1, float3* p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void InsertNodeRangeCore(std.NodeStorage* p0, std.NodeIteratorRef* p1, std.LightIteratorStorage p2, ulong p3, std.NodeIteratorStorage* p4);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void TidyLightStorage(std.LightStorageBase* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void TidyNodeLink(std.NodeLink* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void TidyNodeStorage(std.NodeStorage* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void TidyVec4fStorage(std.Vec4fStorage* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe LightDefinition* UninitializedCopyLight(std.LightIterator p0, std.LightIterator p1, LightDefinition* p2, std.LightIteratorBase* p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe LightDefinition* UninitializedCopyLightRange(LightDefinition* p0, LightDefinition* p1, LightDefinition* p2, std.LightIteratorBase* p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Vec4f* UninitializedCopyVec4f(std.Vec4fIterator p0, std.Vec4fIterator p1, Vec4f* p2, std.IteratorBase* p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe Vec4f* UninitializedCopyVec4fRange(Vec4f* p0, Vec4f* p1, Vec4f* p2, std.IteratorBase* p3);
    /// <summary>
    /// Every typed Allocate helper in the scene-container part calls this with the element count as
    /// p0, the element size as p1 (12, 16, 32, 40, 64 or 112 there) and true as p2. Counts should
    /// stay at or below the matching max-size limit, for example 164703072086692425 for 112-byte
    /// Windows, so that count times size fits in a ulong.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* ffh(ulong p0, ulong p1, bool p2);
    /// <summary>
    /// Release counterpart of ffh: p0 is the block, p1 the count and p2 the element size used when
    /// the block was allocated. For example, DeallocateWindows(ptr, 3) becomes ffi(ptr, 3, 112).
    /// Single list nodes are released with count 1 and size 24, and character buffers with size 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ffi(void* p0, ulong p1, ulong p2);
    /// <summary>
    /// ReleaseArgRefBase calls this after reinterpreting its ArgRef pointer, so an ArgRef is passed
    /// where an FhRef is expected.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fis(FhRef* p0);
    /// <summary>
    /// CopyAssignDmPtr and AssignDmPtrFullRangeAlt call this with 0 and ulong.MaxValue as p2 and
    /// p3, without a self-check, and return its pointer result unchanged.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe DmPtr* fiz(DmPtr* p0, DmPtr* p1, ulong p2, ulong p3);
    /// <summary>
    /// Runs on every DeleteModelDetails call, before the optional 512-byte free, so the block is
    /// still allocated while it runs.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fjh(ModelDetails* p0);
    /// <summary>
    /// The whole body of ClearDmPtrAllocator.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void flo(DmPtrAllocator* p0);
    /// <summary>
    /// The whole body of ReleaseMaterialAllocatorFi.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fml(MaterialAllocatorFi* p0);
    /// <summary>
    /// AssignDmPtrReplacing calls this on the target with true and 0, then calls fnn with target
    /// and source. Reversing the two calls would apply this to the target after fnn has already run
    /// on it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fng(DmPtr* p0, bool p1, ulong p2);
    /// <summary>
    /// Takes the same 0 and ulong.MaxValue pair as fiz. AssignDmPtrChecked skips it when target and
    /// source share an address and discards its result. AssignDmPtrFullRange calls it
    /// unconditionally and returns its result.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe DmPtr* fnl(DmPtr* p0, DmPtr* p1, ulong p2, ulong p3);
    /// <summary>
    /// Within AssignDmPtrReplacing, this always follows fng on the same target.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fnn(DmPtr* p0, DmPtr* p1);
    /// <summary>
    /// The whole body of ReleaseVertexPointBuffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fod(VertexPointVector* p0);
    /// <summary>
    /// The whole body of ReleasePointerAllocatorHzBuffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fqc(PointerAllocatorHz* p0);
    /// <summary>
    /// AssignArgRef and AssignFhRef call this only when p0 and p1 differ, so neither path hands it
    /// one object as both arguments.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fqj(FhRef* p0, FhRef* p1);
    /// <summary>
    /// The whole body of ReleaseWindowBuffer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fsd(WindowAllocatorBp* p0);
    /// <summary>
    /// The whole body of ReleasePointerList.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ftk(PointerList* p0);
    /// <summary>
    /// EmplacePointerPtrAt forwards all five arguments unchanged and then returns p1. p1 receives
    /// the resulting iterator, and p2 is passed by value rather than through a pointer.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void fvz(PointerAllocatorHz* p0, PointerIterator* p1, PointerIteratorCj p2, ulong p3, PointerPtr* p4);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ghr(VertexAttributes* p0, VertexAttributes* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void gmh(MaterialParameter* p0, MaterialParameter* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int hbq(DmPtr* p0, DmPtr* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe VertexAttributes* hot(VertexAttributes* p0, VertexAttributes* p1, VertexAttributes* p2, std.hr* p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe MaterialParameter* hoz(MaterialParameter* p0, MaterialParameter* p1, MaterialParameter* p2, MaterialAllocator* p3);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void hpi(std.kx* p0, ulong p1, std.kx* p2, std.kv* p3, AllocTag p4);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.kz* hpn(std.jl* p0, int p1, int p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void hpo(FhRef* p0, NodeIteratorCn* p1, int* p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void hqk(Allocator32* p0, DmPtr* p1, DmPtr* p2);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe std.kx* hsz(std.kx* p0, std.kx* p1, std.kx* p2, std.kv* p3, std._General_ptr_iterator_tag p4, std._Any_tag p5);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void hwl(std.mk* p0, std.ml* p1, std.piecewise_construct_t* p2, std.wi* p3, std.dw* p4);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void hxx(VectorAllocator* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void hyf(LightVectorAllocator* p0);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void kls(VertexAttributes* p0, VertexAttributes* p1);
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig), SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void klt(MaterialParameter* p0, MaterialParameter* p1);
}
