/*
 * Thin unsafe helpers for native containers and allocators, working on raw pointers. Element
 * access adds a fixed stride to a buffer's leading pointer (VertexPoint 40 bytes, Window 112,
 * Triangle and Vec3f 12). Typed Allocate and Deallocate pairs pass a count and an element size to
 * ffh and ffi. Each max-size getter returns ulong.MaxValue divided by that element size, rounded
 * down, so count times size cannot overflow. Most other members reinterpret one view of an address
 * as another, copy a leading 8-byte pointer, or run a self-checked assignment. The static
 * ApplicationShown is the only state, written by SetApplicationShown.
 */
using std;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SELLARIOCuda;

internal partial class Module1
{
    internal static unsafe void DestroyExceptionPtr(exception_ptr* a)
    {
        __ExceptionPtrDestroy(a);
    }

    /// <summary>
    /// Copies _Rhs into a through __ExceptionPtrCopy, then returns a, so assignments can chain as
    /// in a = b = c.
    /// </summary>
    [SpecialName]
    internal static unsafe exception_ptr* AssignExceptionPtr(exception_ptr* a, exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(a, _Rhs);
        return a;
    }

    /// <summary>
    /// Returns _Where unchanged and ignores _Size. No memory is obtained here, so the caller must
    /// supply at least _Size bytes of storage and build the object in it.
    /// </summary>
    internal static unsafe void* PlacementNew(ulong _Size, void* _Where)
    {
        return _Where;
    }

    internal static unsafe void @delete(void* block, void* place)
    {
    }

    /// <summary>
    /// Returns the destination _First1 either way, so callers can chain the result.
    /// </summary>
    internal static unsafe sbyte* MoveBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        sbyte* result;

        // _Count is unsigned, so this test matches only zero. MoveBytes(p, q, 0) returns p without
        // calling memmove.
        if (_Count <= 0L)
        {
            result = _First1;
        }
        else
        {
            // memmove handles overlapping ranges and returns its destination, which is _First1
            // again. Copying 5 bytes from q to p returns p.
            result = (sbyte*)memmove(_First1, _First2, _Count);
        }

        return result;
    }

    internal static unsafe void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Compares the pointed-to values, not the addresses. The U1 attribute marshals the bool as a
    /// single byte for native callers.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreIntsEqual(int* _Left, int* _Right)
    {
        return *_Left == *_Right;
    }

    internal static int GetInvalidIndex()
    {
        // -1 lies outside every zero-based index, so callers must compare it as a signed int.
        return -1;
    }

    internal static unsafe void ResetContainerBase(_Container_base0* a)
    {
    }

    internal static unsafe void MoveContainerBase(_Container_base0* a, _Container_base0* source)
    {
    }

    internal static unsafe void ResetIteratorBase(_Iterator_base0* a, void* parent)
    {
    }

    internal static unsafe _Container_base0* GetIteratorContainer(_Iterator_base0* a)
    {
        return null;
    }

    /// <summary>
    /// Ignores source and zeroes the first 8 bytes of a, so after this assignment a's leading
    /// pointer is null whatever source held.
    /// </summary>
    [SpecialName]
    internal static unsafe _Container_base12* AssignEmptyContainer(_Container_base12* a, _Container_base12* source)
    {
        *(long*)a = 0L;
        return a;
    }

    /// <summary>
    /// Copies the parent's leading 8-byte pointer into the iterator. A null _Parent leaves the
    /// iterator exactly as it was.
    /// </summary>
    internal static unsafe void BindIteratorToContainer(_Iterator_base12* a, _Container_base12* _Parent)
    {
        if (_Parent != null)
        {
            *(long*)a = *(long*)_Parent;
        }
    }

    /// <summary>
    /// Nothing is read from source. a is returned only so the assignment can chain.
    /// </summary>
    [SpecialName]
    internal static unsafe EmptyAllocator* AssignEmptyAllocator(EmptyAllocator* a, EmptyAllocator* source)
    {
        return a;
    }

    /// <summary>
    /// Views the matrix address as its first float without copying. The floats are read in Mat3f's
    /// storage order, and the pointer is valid only while *a is.
    /// </summary>
    internal static unsafe float* Mat3fAsFloatPtr(Mat3f* a)
    {
        return (float*)a;
    }

    internal static unsafe float* Mat3fToFloatPointer(Mat3f* a)
    {
        return (float*)a;
    }

    /// <summary>
    /// Same reinterpretation as Mat3fAsFloatPtr, over the larger Mat4f.
    /// </summary>
    internal static unsafe float* Mat4fAsFloatPtr(Mat4f* a)
    {
        return (float*)a;
    }

    internal static unsafe float* Mat4fToFloatPointer(Mat4f* a)
    {
        return (float*)a;
    }

    [SpecialName]
    internal static unsafe EmptyDeleter* AssignEmptyDeleter(EmptyDeleter* a, EmptyDeleter* source)
    {
        return a;
    }

    /// <summary>
    /// Passes the same address, viewed as an FhRef, to fis. ArgRef is treated as sharing FhRef's
    /// layout from offset 0, as AssignArgRef also assumes.
    /// </summary>
    internal static unsafe void ReleaseArgRefBase(ArgRef* a)
    {
        fis((FhRef*)a);
    }

    /// <summary>
    /// Reads each value once. A tie returns the left one: *a = 5, *b = 5 gives 5, and *a = 2, *b =
    /// 7 gives 7.
    /// </summary>
    internal static unsafe int max1i(int* a, int* b)
    {
        int left = *a;
        int right = *b;
        int result;
        if (left >= right)
        {
            result = left;
        }
        else
        {
            result = right;
        }

        return result;
    }

    /// <summary>
    /// Same shape as max1i with the comparison reversed. *a = 2, *b = 7 gives 2, and a tie returns
    /// the left value.
    /// </summary>
    internal static unsafe int min1i(int* a, int* b)
    {
        int left = *a;
        int right = *b;
        int result;
        if (left <= right)
        {
            result = left;
        }
        else
        {
            result = right;
        }

        return result;
    }

    internal static unsafe int GetBvhNodeChildCount(BVHNode* a)
    {
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsLeafValid(LeafNode* a)
    {
        return true;
    }

    internal static unsafe int GetLeafCount(LeafNode* a)
    {
        return 0;
    }

    internal static unsafe BVHNode* GetLeafBvhNode(LeafNode* a, int index)
    {
        return null;
    }

    /// <summary>
    /// Writes the static field ApplicationShown, so the setting is shared across instances, and a is not read.
    /// </summary>
    internal static unsafe void SetApplicationShown(Application* a, [MarshalAs(UnmanagedType.U1)] bool show)
    {
        ApplicationShown = show;
    }

    /// <summary>
    /// A __half2 holds two 16-bit halves, 4 bytes in all. Copying one int moves both halves in a
    /// single store, and a is returned for chaining.
    /// </summary>
    [SpecialName]
    internal static unsafe __half2* CopyHalf2Value(__half2* a, __half2* src)
    {
        *(int*)a = *(int*)src;
        return a;
    }

    /// <summary>
    /// Same 4-byte copy as CopyHalf2Value, here for the two 16-bit bfloat16 lanes of
    /// __nv_bfloat162.
    /// </summary>
    [SpecialName]
    internal static unsafe __nv_bfloat162* CopyBfloat162Value(__nv_bfloat162* a, __nv_bfloat162* src)
    {
        *(int*)a = *(int*)src;
        return a;
    }

    /// <summary>
    /// Always disposes the loader, but frees its storage only when bit 0 of flags is set, passing 408
    /// as the block size. The pointer is returned either way, so once bit 0 was set the caller must
    /// not dereference it.
    /// </summary>
    internal static unsafe void* DeleteSceneLoader(SceneLoader* a, uint flags)
    {
        DisposeSceneLoader(a);
        if ((flags & 1u) != 0)
        {
            @delete(a, 408uL);
        }

        return a;
    }

    /// <summary>
    /// Reads the stored pointer, then zeroes the field, so ownership moves to the caller. A later
    /// GetOwnedPointer on the same buffer yields null.
    /// </summary>
    internal static unsafe sbyte* TakeOwnedPointer(msclr.interop.details.CharBuffer* a)
    {
        sbyte* ptr = *(sbyte**)a;
        *(long*)a = 0L;
        return ptr;
    }

    /// <summary>
    /// Reads the stored pointer without clearing it, so the buffer still owns the memory.
    /// </summary>
    internal static unsafe sbyte* GetOwnedPointer(msclr.interop.details.CharBuffer* a)
    {
        return *(sbyte**)a;
    }

    /// <summary>
    /// Passes the stored pointer to FreeMemory but leaves the field as it is. Do not call this
    /// twice on the same buffer, and do not call it after the pointer has been handed out by
    /// TakeOwnedPointer.
    /// </summary>
    internal static unsafe void FreeOwnedPointer(msclr.interop.details.CharBuffer* a)
    {
        FreeMemory(*(void**)a);
    }

    /// <summary>
    /// Overwrites the stored pointer with new memory of _size bytes. Any earlier pointer must first
    /// be freed with FreeOwnedPointer or taken with TakeOwnedPointer, or it is no longer reachable
    /// through a.
    /// </summary>
    internal static unsafe msclr.interop.details.CharBuffer* AllocateOwnedPointer(msclr.interop.details.CharBuffer* a, ulong _size)
    {
        *(void**)a = AllocateMemory(_size);
        return a;
    }

    /// <summary>
    /// Adds _Pos times 40 to the leading pointer, so _Pos 3 gives base + 120. No bounds are
    /// checked, so _Pos must be below the element count.
    /// </summary>
    internal static unsafe VertexPoint* GetVertexPointAt(VertexPointVector* a, ulong _Pos)
    {
        return (VertexPoint*)(*(byte**)a + _Pos * 40uL);
    }

    /// <summary>
    /// 112-byte stride from the leading pointer: _Pos 2 gives base + 224. No bounds are checked.
    /// </summary>
    internal static unsafe Window* GetWindowAt(WindowAllocatorBp* a, ulong _Pos)
    {
        return (Window*)(*(byte**)a + _Pos * 112uL);
    }

    /// <summary>
    /// Frees the memory the leading pointer refers to. The field is not cleared, so the buffer must
    /// not be freed again.
    /// </summary>
    internal static unsafe void FreeHandleBuffer(HandleBuffer* a)
    {
        FreeMemory(*(void**)a);
    }

    /// <summary>
    /// idx is widened to long before the multiply by 12, so the offset does not overflow int. idx 5
    /// gives base + 60, and a negative idx yields an address before the buffer.
    /// </summary>
    internal static unsafe Scene.Triangle* GetTriangleAt(TriangleBuffer* a, int idx)
    {
        return (Scene.Triangle*)(*(byte**)a + idx * 12L);
    }

    /// <summary>
    /// Same 12-byte stride as GetTriangleAt: idx 4 gives base + 48.
    /// </summary>
    internal static unsafe Vec3f* GetVec3fAt(Vec3fBuffer* a, int idx)
    {
        return (Vec3f*)(*(byte**)a + idx * 12L);
    }

    /// <summary>
    /// Frees the leading pointer, like FreeHandleBuffer, without clearing it.
    /// </summary>
    internal static unsafe void FreeMemoryBlock(MemoryBlock* a)
    {
        FreeMemory(*(void**)a);
    }

    internal static unsafe void ClearDmPtrAllocator(DmPtrAllocator* a)
    {
        flo(a);
    }

    /// <summary>
    /// Self-assignment skips fqj entirely. Otherwise both operands are passed as FhRef, the same
    /// call AssignFhRef makes.
    /// </summary>
    internal static unsafe ArgRef* AssignArgRef(ArgRef* a, ArgRef* _Right)
    {
        if (a != _Right)
        {
            fqj((FhRef*)a, (FhRef*)_Right);
        }

        return a;
    }

    internal static unsafe void ReleaseMaterialAllocatorFi(MaterialAllocatorFi* a)
    {
        fml(a);
    }

    /// <summary>
    /// No self-check here, unlike AssignDmPtrChecked. The full range 0 to ulong.MaxValue is passed on
    /// to fiz.
    /// </summary>
    internal static unsafe DmPtr* CopyAssignDmPtr(DmPtr* a, DmPtr* _Right)
    {
        return fiz(a, _Right, 0uL, ulong.MaxValue);
    }

    /// <summary>
    /// Same self-check as AssignDmPtrReplacing. The range 0 to ulong.MaxValue asks fnl for the whole
    /// source.
    /// </summary>
    internal static unsafe DmPtr* AssignDmPtrChecked(DmPtr* a, DmPtr* _Right)
    {
        if (a != _Right)
        {
            fnl(a, _Right, 0uL, ulong.MaxValue);
        }

        return a;
    }

    /// <summary>
    /// Self-assignment skips both calls. Otherwise fng runs on a with true and 0 first, and only
    /// then does fnn receive _Right. a is therefore never the target of fng while also being the
    /// source.
    /// </summary>
    internal static unsafe DmPtr* AssignDmPtrReplacing(DmPtr* a, DmPtr* _Right)
    {
        if (a != _Right)
        {
            fng(a, true, 0uL);
            fnn(a, _Right);
        }

        return a;
    }

    /// <summary>
    /// Returns the same address, unchanged.
    /// </summary>
    internal static unsafe ByteAllocatorFx* GetByteAllocatorFxReference(ByteAllocatorFx* a)
    {
        return a;
    }

    internal static unsafe void* DeleteModelDetails(ModelDetails* a, uint flags)
    {
        fjh(a);
        if ((flags & 1u) != 0)
        {
            @delete(a, 512uL);
        }

        return a;
    }

    internal static unsafe void ResetStringPair(StringPair* a)
    {
    }

    internal static unsafe void ResetStringStorage(StringStorage* a)
    {
    }

    internal static unsafe void ResetListNodeBxty(ListNodeBxty* a)
    {
    }

    /// <summary>
    /// Reinterprets the pair's address with no offset, so the result aliases *a and writes through
    /// it change the pair. The Alt variants below perform the identical cast.
    /// </summary>
    internal static unsafe VertexPoint** GetVertexPointPointer(VertexPointPair* a)
    {
        return (VertexPoint**)a;
    }

    internal static unsafe VertexPoint** GetVertexPointPointerAlt(VertexPointPair* a)
    {
        return (VertexPoint**)a;
    }

    internal static unsafe VertexAllocator* ConvertVertexPointPairToVertexAllocator(VertexPointPair* a)
    {
        return (VertexAllocator*)a;
    }

    /// <summary>
    /// Same zero-offset aliasing cast as GetVertexPointPointer, for the window pair.
    /// </summary>
    internal static unsafe Window** GetWindowPointer(WindowPair* a)
    {
        return (Window**)a;
    }

    internal static unsafe Window** GetWindowPointerAlt(WindowPair* a)
    {
        return (Window**)a;
    }

    internal static unsafe WindowListAllocator* ConvertWindowPairToWindowListAllocator(WindowPair* a)
    {
        return (WindowListAllocator*)a;
    }

    /// <summary>
    /// Zero-offset view of the SunDot pair's leading pointer field.
    /// </summary>
    internal static unsafe SunDot** GetSunDotPointer(SunDotPair* a)
    {
        return (SunDot**)a;
    }

    internal static unsafe SunDotAllocator* ConvertSunDotPairToSunDotAllocator(SunDotPair* a)
    {
        return (SunDotAllocator*)a;
    }

    internal static unsafe void AssignSunDotRange(SunDotVector* a, SunDot* first, SunDot* last)
    {
    }

    internal static unsafe void InitVertexPointRange(VertexPointVector* a, VertexPoint* first, VertexPoint* last)
    {
    }

    /// <summary>
    /// Hands the whole vector to fod. Nothing here touches the elements directly.
    /// </summary>
    internal static unsafe void ReleaseVertexPointBuffer(VertexPointVector* a)
    {
        fod(a);
    }

    internal static unsafe void AssignWindowRange(WindowAllocatorBp* a, Window* first, Window* last)
    {
    }

    /// <summary>
    /// Returns b untouched. Neither a nor the nil tag is read.
    /// </summary>
    internal static unsafe TreeComparer* CopyTreeComparerWithNil(TreeComparer* a, TreeComparer* b, NilTag nil)
    {
        return b;
    }

    /// <summary>
    /// Views the base's first field as a Triangle pointer slot. Reading it gives the stored
    /// Triangle address.
    /// </summary>
    internal static unsafe Triangle** GetTrianglePointer(TreeAllocatorBase* a)
    {
        return (Triangle**)a;
    }

    internal static unsafe TreeComparer* ConvertTreeAllocatorBaseToTreeComparer(TreeAllocatorBase* a)
    {
        return (TreeComparer*)a;
    }

    internal static unsafe TreeComparer* ConvertTreeAllocatorBaseToTreeComparerAlt(TreeAllocatorBase* a)
    {
        return (TreeComparer*)a;
    }

    /// <summary>
    /// Copies only a's leading 8-byte pointer into b, then returns b. No other part of a is read.
    /// </summary>
    internal static unsafe TriangleRef* CopyTriangleAllocatorToTriangleRef(TriangleAllocator* a, TriangleRef* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    /// <summary>
    /// Returns b as given. a and nil are not read.
    /// </summary>
    internal static unsafe Float3Allocator* ForwardFloat3AllocatorReference(Float3Allocator* a, Float3Allocator* b, NilTag nil)
    {
        return b;
    }

    /// <summary>
    /// Views the storage's first field as a float3 pointer slot, aliasing *a.
    /// </summary>
    internal static unsafe float3** GetFloat3Pointer(TreeStorage* a)
    {
        return (float3**)a;
    }

    internal static unsafe Float3Allocator* ConvertTreeStorageToFloat3Allocator(TreeStorage* a)
    {
        return (Float3Allocator*)a;
    }

    internal static unsafe Float3Allocator* ConvertTreeStorageToFloat3AllocatorAlt(TreeStorage* a)
    {
        return (Float3Allocator*)a;
    }

    /// <summary>
    /// Copies a's leading 8-byte pointer into b, as CopyTriangleAllocatorToTriangleRef does.
    /// </summary>
    internal static unsafe Float3Ref* CopyLightNodePtrToFloat3Ref(LightNodePtr* a, Float3Ref* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    internal static unsafe DmAllocator* ForwardDmAllocatorReference(DmAllocator* a, DmAllocator* b, NilTag nil)
    {
        return b;
    }

    /// <summary>
    /// Zero-offset view of the pair's leading DmPtr pointer.
    /// </summary>
    internal static unsafe DmPtr** GetDmPtrPointer(DmPair* a)
    {
        return (DmPtr**)a;
    }

    internal static unsafe DmPtr** GetDmPtrPointerAlt(DmPair* a)
    {
        return (DmPtr**)a;
    }

    internal static unsafe DmAllocator* ConvertDmPairToDmAllocator(DmPair* a)
    {
        return (DmAllocator*)a;
    }

    internal static unsafe DmAllocator* ConvertDmPairToDmAllocatorAlt(DmPair* a)
    {
        return (DmAllocator*)a;
    }

    internal static unsafe void AssignDmPtrRangeInDmPtrAllocator(DmPtrAllocator* a, DmPtr* first, DmPtr* last)
    {
    }

    /// <summary>
    /// Copies a's leading 8-byte pointer into the iterator, which then refers to the same element
    /// address.
    /// </summary>
    internal static unsafe DmIterator* CopyDmPtrAllocatorToDmIterator(DmPtrAllocator* a, DmIterator* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    internal static unsafe void ReleasePointerAllocatorHzBuffer(PointerAllocatorHz* a)
    {
        fqc(a);
    }

    /// <summary>
    /// Skips fqj when both pointers are the same address, so an object is never assigned from
    /// itself.
    /// </summary>
    internal static unsafe FhRef* AssignFhRef(FhRef* a, FhRef* _Right)
    {
        if (a != _Right)
        {
            fqj(a, _Right);
        }

        return a;
    }

    /// <summary>
    /// Writes 0f into the first float of a and returns a. Neither argument is read.
    /// </summary>
    internal static unsafe KeyComparer* ResetKeyComparerFloat(KeyComparer* a, FloatArg _Hasharg, FloatValue _Keyeqarg)
    {
        *(float*)a = 0f;
        return a;
    }

    internal static unsafe IcRef* GetIcRefSelf(IcRef* a)
    {
        return a;
    }

    /// <summary>
    /// Passes a count and a 64-byte element size to ffi, the same size AllocateMaterialParams
    /// passes to ffh. a itself is not used.
    /// </summary>
    internal static unsafe void DeallocateMaterialParams(MaterialAllocator* a, MaterialParameter* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 64uL);
    }

    /// <summary>
    /// Views the list base's first field as a MaterialParameter pointer slot.
    /// </summary>
    internal static unsafe MaterialParameter** GetMaterialParamPointer(ListBase* a)
    {
        return (MaterialParameter**)a;
    }

    internal static unsafe MaterialParameter** GetMaterialParamPointerAlt(ListBase* a)
    {
        return (MaterialParameter**)a;
    }

    internal static unsafe MaterialAllocator* ConvertListBaseToMaterialAllocator(ListBase* a)
    {
        return (MaterialAllocator*)a;
    }

    internal static unsafe MaterialAllocator* ConvertListBaseToMaterialAllocatorAlt(ListBase* a)
    {
        return (MaterialAllocator*)a;
    }

    internal static unsafe void ResetListBase(ListBase* a)
    {
    }

    internal static unsafe void ResetListBaseWithAlloc(ListBase* a, MaterialAllocator* _Al)
    {
    }

    internal static unsafe void ClearMaterialParamRange(MaterialAllocatorFi* a, MaterialParameter* _First, MaterialParameter* _Last)
    {
    }

    internal static unsafe void ResetBxty(ListNodeBxty._Bxty* a)
    {
    }

    /// <summary>
    /// Compares the stored 8-byte pointers, so two DiffBb values are equal only when they hold the
    /// same address, not equal text.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreDiffBbEqual(DiffBb* a, DiffBb* _Right)
    {
        return (*(long*)a == *(long*)_Right);
    }

    /// <summary>
    /// Stores _Parg as the leading pointer. _Pstring is not recorded anywhere.
    /// </summary>
    internal static unsafe DiffBb* InitDiffBbFromString(DiffBb* a, sbyte* _Parg, _Container_base0* _Pstring)
    {
        *(sbyte**)a = _Parg;
        return a;
    }

    /// <summary>
    /// Reads back the pointer that InitDiffCbFromString stores.
    /// </summary>
    internal static unsafe sbyte* GetDiffCbString(DiffCb* a)
    {
        return *(sbyte**)a;
    }

    internal static unsafe ByteAllocatorII* ForwardByteAllocatorIIReference(ByteAllocatorII* a, ByteAllocatorII* b, NilTag nil)
    {
        return b;
    }

    internal static unsafe ListNodeBxty* ConvertStringPairToListNodeBxty(StringPair* a)
    {
        return (ListNodeBxty*)a;
    }

    internal static unsafe ByteAllocatorII* ConvertStringPairToByteAllocatorII(StringPair* a)
    {
        return (ByteAllocatorII*)a;
    }

    internal static unsafe ByteAllocatorII* ConvertStringPairToByteAllocatorIIAlt(StringPair* a)
    {
        return (ByteAllocatorII*)a;
    }

    internal static unsafe void ResetStringPairAlloc(StringPair* a, ByteAllocatorII* _Al)
    {
    }

    internal static unsafe void ReleaseStringPairAlloc(StringPair* a, ByteAllocatorII* _Al)
    {
    }

    /// <summary>
    /// Same fnl call and full range as AssignDmPtrChecked, but with no self-check. fnl's result is
    /// returned instead of a.
    /// </summary>
    internal static unsafe DmPtr* AssignDmPtrFullRange(DmPtr* a, DmPtr* _Right)
    {
        return fnl(a, _Right, 0uL, ulong.MaxValue);
    }

    /// <summary>
    /// Identical to CopyAssignDmPtr.
    /// </summary>
    internal static unsafe DmPtr* AssignDmPtrFullRangeAlt(DmPtr* a, DmPtr* _Right)
    {
        return fiz(a, _Right, 0uL, ulong.MaxValue);
    }

    /// <summary>
    /// Only the leading pointer of the buffer is passed to ffi.
    /// </summary>
    internal static unsafe void FreeNodeBuffer(NodeBuffer* a)
    {
        // Frees exactly one 24-byte node, the same size DeallocateNodePtr uses.
        ffi(*(void**)a, 1uL, 24uL);
    }

    internal static unsafe VertexAllocator* ConvertVertexPointAllocProxyToVertexAllocator(VertexPointAllocProxy* a)
    {
        return (VertexAllocator*)a;
    }

    /// <summary>
    /// Zero-offset cast, so the value view aliases the pair.
    /// </summary>
    internal static unsafe VertexPointValue* ConvertVertexPointPairToVertexPointValue(VertexPointPair* a)
    {
        return (VertexPointValue*)a;
    }

    internal static unsafe VertexPointValue* ConvertVertexPointPairToVertexPointValueAlt(VertexPointPair* a)
    {
        return (VertexPointValue*)a;
    }

    internal static unsafe WindowListAllocator* ConvertWindowAllocProxyToWindowListAllocator(WindowAllocProxy* a)
    {
        return (WindowListAllocator*)a;
    }

    internal static unsafe WindowValue* ConvertWindowPairToWindowValue(WindowPair* a)
    {
        return (WindowValue*)a;
    }

    internal static unsafe WindowValue* ConvertWindowPairToWindowValueAlt(WindowPair* a)
    {
        return (WindowValue*)a;
    }

    internal static unsafe SunDotAllocator* ConvertSunDotAllocProxyToSunDotAllocator(SunDotAllocProxy* a)
    {
        return (SunDotAllocator*)a;
    }

    internal static unsafe SunDot** GetSunDotPointerAlt(SunDotPair* a)
    {
        return (SunDot**)a;
    }

    internal static unsafe SunDotValue* ConvertSunDotPairToSunDotValue(SunDotPair* a)
    {
        return (SunDotValue*)a;
    }

    /// <summary>
    /// 1152921504606846975 is ulong.MaxValue / 16, rounded down. Any count up to it times the
    /// 16-byte SunDot size stays within a ulong.
    /// </summary>
    internal static unsafe ulong GetSunDotVectorMaxSize(SunDotVector* a)
    {
        return 1152921504606846975uL;
    }

    /// <summary>
    /// 461168601842738790 is ulong.MaxValue / 40, rounded down. 40 times it is
    /// 18446744073709551600, which is 15 below ulong.MaxValue.
    /// </summary>
    internal static unsafe ulong GetVertexPointMaxSize(VertexPointVector* a)
    {
        return 461168601842738790uL;
    }

    /// <summary>
    /// 164703072086692425 is ulong.MaxValue / 112, rounded down. 112 times it is
    /// 18446744073709551600.
    /// </summary>
    internal static unsafe ulong GetWindowMaxSize(WindowAllocatorBp* a)
    {
        return 164703072086692425uL;
    }

    internal static unsafe void ReleaseWindowBuffer(WindowAllocatorBp* a)
    {
        fsd(a);
    }

    internal static unsafe TreeComparer* ConvertTriangleAllocProxyToTreeComparer(TriangleAllocProxy* a)
    {
        return (TreeComparer*)a;
    }

    internal static unsafe TreeComparer* ConvertTriangleAllocProxyToTreeComparerAlt(TriangleAllocProxy* a)
    {
        return (TreeComparer*)a;
    }

    /// <summary>
    /// Stores _Parg as the reference's only pointer. _Pvector is not recorded.
    /// </summary>
    internal static unsafe TriangleRef* InitTriangleRefFromTriangle(TriangleRef* a, Triangle* _Parg, _Container_base0* _Pvector)
    {
        *(Triangle**)a = _Parg;
        return a;
    }

    internal static unsafe Allocator12* AssignAllocator12(Allocator12* a, Allocator12* _Al)
    {
        return a;
    }

    /// <summary>
    /// Passes the 12-byte Triangle size to ffi, matching AllocateTriangles. _Count should be the
    /// count that was allocated.
    /// </summary>
    internal static unsafe void DeallocateTriangles(TreeComparer* a, Triangle* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 12uL);
    }

    /// <summary>
    /// ffh receives the count and the 12-byte element size separately. Callers should keep _Count
    /// within GetTreeComparerMaxSize so the product cannot overflow.
    /// </summary>
    internal static unsafe Triangle* AllocateTriangles(TreeComparer* a, ulong _Count)
    {
        return (Triangle*)ffh(_Count, 12uL, true);
    }

    internal static unsafe Triangle** GetTrianglePointerAlt(TreeAllocatorBase* a)
    {
        return (Triangle**)a;
    }

    internal static unsafe TriangleValue* ConvertTreeAllocatorBaseToTriangleValue(TreeAllocatorBase* a)
    {
        return (TriangleValue*)a;
    }

    internal static unsafe TriangleValue* ConvertTreeAllocatorBaseToTriangleValueAlt(TreeAllocatorBase* a)
    {
        return (TriangleValue*)a;
    }

    internal static unsafe void ResetTreeAllocatorBase(TreeAllocatorBase* a)
    {
    }

    internal static unsafe void AssignTriangleRange(TriangleAllocator* a, Triangle* _First, Triangle* _Last)
    {
    }

    /// <summary>
    /// 1537228672809129301 times 12 is 18446744073709551612, 3 below ulong.MaxValue, so it is the
    /// largest Triangle count whose byte size fits.
    /// </summary>
    internal static unsafe ulong GetTriangleAllocatorMaxSize(TriangleAllocator* a)
    {
        return 1537228672809129301uL;
    }

    internal static unsafe Float3Allocator* ConvertFloat3AllocProxyToFloat3Allocator(Float3AllocProxy* a)
    {
        return (Float3Allocator*)a;
    }

    internal static unsafe Float3Allocator* ConvertFloat3AllocProxyToFloat3AllocatorAlt(Float3AllocProxy* a)
    {
        return (Float3Allocator*)a;
    }

    /// <summary>
    /// Stores _Parg as the reference's pointer. _Pvector is not recorded.
    /// </summary>
    internal static unsafe Float3Ref* InitFloat3RefFromFloat3(Float3Ref* a, float3* _Parg, _Container_base0* _Pvector)
    {
        *(float3**)a = _Parg;
        return a;
    }

    internal static unsafe NodeAllocator12* AssignNodeAllocator12(NodeAllocator12* a, NodeAllocator12* _Al)
    {
        return a;
    }

    /// <summary>
    /// 12 bytes per float3, the same size AllocateFloat3s passes to ffh.
    /// </summary>
    internal static unsafe void DeallocateFloat3s(Float3Allocator* a, float3* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 12uL);
    }

    internal static unsafe float3* AllocateFloat3s(Float3Allocator* a, ulong _Count)
    {
        return (float3*)ffh(_Count, 12uL, true);
    }

    internal static unsafe float3** GetFloat3PointerAlt(TreeStorage* a)
    {
        return (float3**)a;
    }

    internal static unsafe Float3Value* ConvertTreeStorageToFloat3Value(TreeStorage* a)
    {
        return (Float3Value*)a;
    }

    internal static unsafe Float3Value* ConvertTreeStorageToFloat3ValueAlt(TreeStorage* a)
    {
        return (Float3Value*)a;
    }

    internal static unsafe void ResetTreeStorage(TreeStorage* a)
    {
    }

    internal static unsafe void AssignFloat3Range(LightNodePtr* a, float3* _First, float3* _Last)
    {
    }

    /// <summary>
    /// Same 12-byte element limit as GetTriangleAllocatorMaxSize, here for float3.
    /// </summary>
    internal static unsafe ulong GetLightNodePtrMaxSize(LightNodePtr* a)
    {
        return 1537228672809129301uL;
    }

    internal static unsafe Scene.Triangle* GetTriangleAtAlt(TriangleBuffer* a, int idx)
    {
        return (Scene.Triangle*)(*(byte**)a + idx * 12L);
    }

    internal static unsafe Vec3f* GetVec3fAtAlt(Vec3fBuffer* a, int idx)
    {
        return (Vec3f*)(*(byte**)a + idx * 12L);
    }

    internal static unsafe DmAllocator* ConvertDmAllocProxyToDmAllocator(DmAllocProxy* a)
    {
        return (DmAllocator*)a;
    }

    internal static unsafe DmAllocator* ConvertDmAllocProxyToDmAllocatorAlt(DmAllocProxy* a)
    {
        return (DmAllocator*)a;
    }

    /// <summary>
    /// Stores _Parg as the iterator's position. _Pvector is not recorded.
    /// </summary>
    internal static unsafe DmIterator* InitDmIteratorFromDmPtr(DmIterator* a, DmPtr* _Parg, _Container_base0* _Pvector)
    {
        *(DmPtr**)a = _Parg;
        return a;
    }

    internal static unsafe Allocator32* AssignAllocator32(Allocator32* a, Allocator32* _Al)
    {
        return a;
    }

    /// <summary>
    /// 32 bytes per element, the same size AllocateDms passes to ffh.
    /// </summary>
    internal static unsafe void DeallocateDms(DmAllocator* a, DmPtr* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 32uL);
    }

    internal static unsafe DmPtr* AllocateDms(DmAllocator* a, ulong _Count)
    {
        // Keep _Count within GetDmAllocatorMaxSize; the element size is 32 bytes.
        return (DmPtr*)ffh(_Count, 32uL, true);
    }

    internal static unsafe DmValue* ConvertDmPairToDmValue(DmPair* a)
    {
        return (DmValue*)a;
    }

    internal static unsafe DmValue* ConvertDmPairToDmValueAlt(DmPair* a)
    {
        return (DmValue*)a;
    }

    internal static unsafe void ResetDmPair(DmPair* a)
    {
    }

    /// <summary>
    /// 576460752303423487 is 2^59 - 1, which equals ulong.MaxValue / 32 rounded down.
    /// </summary>
    internal static unsafe ulong GetDmPtrAllocatorMaxSize(DmPtrAllocator* a)
    {
        return 576460752303423487uL;
    }

    internal static unsafe void FreeNodeListBaseBuffer(NodeListBase* a)
    {
        // Same single 24-byte node free as FreeNodeBuffer.
        ffi(*(void**)a, 1uL, 24uL);
    }

    internal static unsafe void ReleasePointerList(PointerList* a)
    {
        ftk(a);
    }

    /// <summary>
    /// Reads the leading bytes of the FhRef as a float, with no copy.
    /// </summary>
    internal static unsafe float* GetFhRefFloatPointer(FhRef* a)
    {
        return (float*)a;
    }

    internal static unsafe MaterialAllocator* ConvertMaterialAllocProxyToMaterialAllocator(MaterialAllocProxy* a)
    {
        return (MaterialAllocator*)a;
    }

    internal static unsafe MaterialAllocator* ConvertMaterialAllocProxyToMaterialAllocatorAlt(MaterialAllocProxy* a)
    {
        return (MaterialAllocator*)a;
    }

    internal static unsafe MaterialParameter* AllocateMaterialParams(MaterialAllocator* a, ulong _Count)
    {
        // Keep _Count within GetMaterialAllocatorMaxSize; the element size is 64 bytes.
        return (MaterialParameter*)ffh(_Count, 64uL, true);
    }

    internal static unsafe MaterialValue* ConvertListBaseToMaterialValue(ListBase* a)
    {
        return (MaterialValue*)a;
    }

    internal static unsafe MaterialValue* ConvertListBaseToMaterialValueAlt(ListBase* a)
    {
        return (MaterialValue*)a;
    }

    internal static unsafe void ResetListBaseAllocator(ListBase* a, MaterialAllocator* _Al)
    {
    }

    /// <summary>
    /// 288230376151711743 is 2^58 - 1, which equals ulong.MaxValue / 64 rounded down, the limit for
    /// 64-byte MaterialParameter elements.
    /// </summary>
    internal static unsafe ulong GetMaterialAllocatorFiMaxSize(MaterialAllocatorFi* a)
    {
        return 288230376151711743uL;
    }

    /// <summary>
    /// Same 64-byte size as DeallocateMaterialParams. Only the allocator type differs.
    /// </summary>
    internal static unsafe void DeallocateMaterialParamsWithByteAllocator(ByteAllocator* a, MaterialParameter* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 64uL);
    }

    internal static unsafe ListNodeBxty* ConvertStringStorageToListNodeBxty(StringStorage* a)
    {
        return (ListNodeBxty*)a;
    }

    internal static unsafe ByteAllocatorII* ConvertStringStorageToByteAllocatorII(StringStorage* a)
    {
        return (ByteAllocatorII*)a;
    }

    internal static unsafe ByteAllocatorII* ConvertStringStorageToByteAllocatorIIAlt(StringStorage* a)
    {
        return (ByteAllocatorII*)a;
    }

    internal static unsafe void AssignDiffBb(DiffBb* a, DiffBb* source)
    {
    }

    internal static unsafe sbyte* GetDiffBbString(DiffBb* a)
    {
        return *(sbyte**)a;
    }

    /// <summary>
    /// Stores _Parg as the leading pointer, read back by GetDiffCbString. _Pstring is not recorded.
    /// </summary>
    internal static unsafe DiffCb* InitDiffCbFromString(DiffCb* a, sbyte* _Parg, _Container_base0* _Pstring)
    {
        *(sbyte**)a = _Parg;
        return a;
    }

    internal static unsafe ByteAllocatorFx* AssignByteAllocatorFx(ByteAllocatorFx* a, ByteAllocatorFx* _Al)
    {
        return a;
    }

    /// <summary>
    /// The element size is 1, so _Count is the number of bytes being released.
    /// </summary>
    internal static unsafe void DeallocateChars(ByteAllocatorII* a, sbyte* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 1uL);
    }

    /// <summary>
    /// Returns _Val unchanged. a is not read.
    /// </summary>
    internal static unsafe sbyte* ForwardCharPointer(ByteAllocatorII* a, sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe ListNodeBxty._Bxty* ConvertStringPairToBxty(StringPair* a)
    {
        return (ListNodeBxty._Bxty*)a;
    }

    internal static unsafe ListNodeBxty* ConvertStringPairToListNodeBxtyAlt(StringPair* a)
    {
        return (ListNodeBxty*)a;
    }

    [SpecialName]
    internal static unsafe ByteAllocatorFx* AssignByteAllocatorFxFromSource(ByteAllocatorFx* a, ByteAllocatorFx* source)
    {
        return a;
    }

    internal static unsafe sbyte* ForwardCharPointerSingle(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe VertexPointValue* ConvertVertexPointAllocProxyToVertexPointValue(VertexPointAllocProxy* a)
    {
        return (VertexPointValue*)a;
    }

    internal static unsafe VertexPointValue* ConvertVertexPointAllocProxyToVertexPointValueAlt(VertexPointAllocProxy* a)
    {
        return (VertexPointValue*)a;
    }

    /// <summary>
    /// Same 40-byte limit as GetVertexPointMaxSize. a and nil are not read.
    /// </summary>
    internal static unsafe ulong GetVertexAllocatorMaxSize(VertexAllocator* a, NilTag nil)
    {
        return 461168601842738790uL;
    }

    /// <summary>
    /// 40 bytes per VertexPoint, the same stride GetVertexPointAt uses.
    /// </summary>
    internal static unsafe void DeallocateVertexPoints(VertexAllocator* a, VertexPoint* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 40uL);
    }

    internal static unsafe VertexPoint* AllocateVertexPoints(VertexAllocator* a, ulong _Count)
    {
        // Keep _Count within GetVertexAllocatorMaxSize; 40 times that limit still fits in a ulong.
        return (VertexPoint*)ffh(_Count, 40uL, true);
    }

    internal static unsafe VertexAllocator* ConvertVertexPointPairToVertexAllocatorAlt(VertexPointPair* a)
    {
        return (VertexAllocator*)a;
    }

    internal static unsafe void ResetVertexPointPair(VertexPointPair* a)
    {
    }

    internal static unsafe WindowValue* ConvertWindowAllocProxyToWindowValue(WindowAllocProxy* a)
    {
        return (WindowValue*)a;
    }

    internal static unsafe WindowValue* ConvertWindowAllocProxyToWindowValueAlt(WindowAllocProxy* a)
    {
        return (WindowValue*)a;
    }

    /// <summary>
    /// Same 112-byte limit as GetWindowMaxSize.
    /// </summary>
    internal static unsafe ulong GetWindowListAllocatorMaxSize(WindowListAllocator* a, NilTag nil)
    {
        return 164703072086692425uL;
    }

    /// <summary>
    /// 112 bytes per Window, matching AllocateWindows and the stride in GetWindowAt.
    /// </summary>
    internal static unsafe void DeallocateWindows(WindowListAllocator* a, Window* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 112uL);
    }

    internal static unsafe Window* AllocateWindows(WindowListAllocator* a, ulong _Count)
    {
        // Keep _Count within GetWindowListAllocatorMaxSize; the element size is 112 bytes.
        return (Window*)ffh(_Count, 112uL, true);
    }

    internal static unsafe WindowListAllocator* ConvertWindowPairToWindowListAllocatorAlt(WindowPair* a)
    {
        return (WindowListAllocator*)a;
    }

    internal static unsafe void ResetWindowPair(WindowPair* a)
    {
    }

    internal static unsafe SunDotValue* ConvertSunDotAllocProxyToSunDotValue(SunDotAllocProxy* a)
    {
        return (SunDotValue*)a;
    }

    /// <summary>
    /// Must stay equal to GetSunDotVectorMaxSize for the 16-byte SunDot.
    /// </summary>
    internal static unsafe ulong GetSunDotAllocatorMaxSize(SunDotAllocator* a, NilTag nil)
    {
        return 1152921504606846975uL;
    }

    /// <summary>
    /// 16 bytes per SunDot, the same size AllocateSunDots passes to ffh.
    /// </summary>
    internal static unsafe void DeallocateSunDots(SunDotAllocator* a, SunDot* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 16uL);
    }

    internal static unsafe SunDot* AllocateSunDots(SunDotAllocator* a, ulong _Count)
    {
        // Keep _Count within GetSunDotAllocatorMaxSize; the element size is 16 bytes.
        return (SunDot*)ffh(_Count, 16uL, true);
    }

    internal static unsafe SunDotValue* ConvertSunDotPairToSunDotValueAlt(SunDotPair* a)
    {
        return (SunDotValue*)a;
    }

    internal static unsafe SunDotAllocator* ConvertSunDotPairToSunDotAllocatorAlt(SunDotPair* a)
    {
        return (SunDotAllocator*)a;
    }

    internal static unsafe void ResetSunDotPair(SunDotPair* a)
    {
    }

    internal static unsafe void AssignSunDotRangeInSunDotVector(SunDotVector* a, SunDot* _First, SunDot* _Last)
    {
    }

    internal static unsafe void AssignVertexPointRange(VertexPointVector* a, VertexPoint* _First, VertexPoint* _Last)
    {
    }

    internal static unsafe TriangleValue* ConvertTriangleAllocProxyToTriangleValue(TriangleAllocProxy* a)
    {
        return (TriangleValue*)a;
    }

    internal static unsafe TriangleValue* ConvertTriangleAllocProxyToTriangleValueAlt(TriangleAllocProxy* a)
    {
        return (TriangleValue*)a;
    }

    /// <summary>
    /// Same 12-byte limit as GetTriangleAllocatorMaxSize.
    /// </summary>
    internal static unsafe ulong GetTreeComparerMaxSize(TreeComparer* a, NilTag nil)
    {
        return 1537228672809129301uL;
    }

    /// <summary>
    /// Same ffh call as AllocateTriangles, with 12-byte elements and the flag set to true. a is not
    /// read.
    /// </summary>
    internal static unsafe Triangle* AllocateTrianglesWithAllocator12(Allocator12* a, ulong _Count)
    {
        return (Triangle*)ffh(_Count, 12uL, true);
    }

    /// <summary>
    /// Releases with the same 12-byte size that AllocateTrianglesWithAllocator12 uses.
    /// </summary>
    internal static unsafe void DeallocateTrianglesWithAllocator12(Allocator12* a, Triangle* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 12uL);
    }

    [SpecialName]
    internal static unsafe Allocator12* AssignAllocator12FromSource(Allocator12* a, Allocator12* source)
    {
        return a;
    }

    internal static unsafe Float3Value* ConvertFloat3AllocProxyToFloat3Value(Float3AllocProxy* a)
    {
        return (Float3Value*)a;
    }

    internal static unsafe Float3Value* ConvertFloat3AllocProxyToFloat3ValueAlt(Float3AllocProxy* a)
    {
        return (Float3Value*)a;
    }

    /// <summary>
    /// Same 12-byte limit as GetLightNodePtrMaxSize.
    /// </summary>
    internal static unsafe ulong GetFloat3AllocatorMaxSize(Float3Allocator* a, NilTag nil)
    {
        return 1537228672809129301uL;
    }

    /// <summary>
    /// Same 12-byte call as AllocateFloat3s. Keep _Count within GetNodeAllocator12MaxSize.
    /// </summary>
    internal static unsafe float3* AllocateFloat3sWithNodeAllocator12(NodeAllocator12* a, ulong _Count)
    {
        return (float3*)ffh(_Count, 12uL, true);
    }

    internal static unsafe void DeallocateFloat3sWithNodeAllocator12(NodeAllocator12* a, float3* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 12uL);
    }

    [SpecialName]
    internal static unsafe NodeAllocator12* AssignNodeAllocator12FromSource(NodeAllocator12* a, NodeAllocator12* source)
    {
        return a;
    }

    internal static unsafe DmValue* ConvertDmAllocProxyToDmValue(DmAllocProxy* a)
    {
        return (DmValue*)a;
    }

    internal static unsafe DmValue* ConvertDmAllocProxyToDmValueAlt(DmAllocProxy* a)
    {
        return (DmValue*)a;
    }

    /// <summary>
    /// Same 32-byte limit as GetDmPtrAllocatorMaxSize.
    /// </summary>
    internal static unsafe ulong GetDmAllocatorMaxSize(DmAllocator* a, NilTag nil)
    {
        return 576460752303423487uL;
    }

    /// <summary>
    /// Same 32-byte call as AllocateDms. Keep _Count within GetAllocator32MaxSize.
    /// </summary>
    internal static unsafe DmPtr* AllocateDmsWithAllocator32(Allocator32* a, ulong _Count)
    {
        return (DmPtr*)ffh(_Count, 32uL, true);
    }

    internal static unsafe void DeallocateDmsWithAllocator32(Allocator32* a, DmPtr* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 32uL);
    }

    [SpecialName]
    internal static unsafe Allocator32* AssignAllocator32FromSource(Allocator32* a, Allocator32* source)
    {
        return a;
    }

    /// <summary>
    /// 8 bytes per element, one pointer each.
    /// </summary>
    internal static unsafe void DeallocatePointerPtrs(PointerAllocator* a, PointerPtr* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 8uL);
    }

    internal static unsafe PointerPtr** GetPointerPtrPointer(NodeAllocator* a)
    {
        return (PointerPtr**)a;
    }

    internal static unsafe PointerAllocator* ConvertNodeAllocatorToPointerAllocator(NodeAllocator* a)
    {
        return (PointerAllocator*)a;
    }

    internal static unsafe void ResetNodeAllocator(NodeAllocator* a)
    {
    }

    internal static unsafe void AssignPointerPtrRange(PointerAllocatorHz* a, PointerPtr* _First, PointerPtr* _Last)
    {
    }

    /// <summary>
    /// Views the list base's first field as the node pointer slot, aliasing *a.
    /// </summary>
    internal static unsafe NodePtr** GetNodePtrPointer(NodeListBase* a)
    {
        return (NodePtr**)a;
    }

    /// <summary>
    /// Releases exactly one 24-byte node. The node _Pnode, not a, is handed to ffi.
    /// </summary>
    internal static unsafe void DeallocateNodePtr(NodeListBase* a, NodePtr* _Pnode)
    {
        ffi(_Pnode, 1uL, 24uL);
    }

    internal static unsafe float* GetKeyComparerFloatPointer(KeyComparer* a)
    {
        return (float*)a;
    }

    internal static unsafe MaterialValue* ConvertMaterialAllocProxyToMaterialValue(MaterialAllocProxy* a)
    {
        return (MaterialValue*)a;
    }

    internal static unsafe MaterialValue* ConvertMaterialAllocProxyToMaterialValueAlt(MaterialAllocProxy* a)
    {
        return (MaterialValue*)a;
    }

    internal static unsafe ulong GetMaterialAllocatorMaxSize(MaterialAllocator* a, NilTag nil)
    {
        // Same 64-byte limit as GetMaterialAllocatorFiMaxSize.
        return 288230376151711743uL;
    }

    internal static unsafe MaterialParameter* AllocateMaterialParamsWithByteAllocator(ByteAllocator* a, ulong _Count)
    {
        return (MaterialParameter*)ffh(_Count, 64uL, true);
    }

    internal static unsafe ListNodeBxty* ConvertStringStorageToListNodeBxtyAlt(StringStorage* a)
    {
        return (ListNodeBxty*)a;
    }

    /// <summary>
    /// Returns ulong.MaxValue - 1 rather than a quotient by an element size, unlike the other
    /// limits here.
    /// </summary>
    internal static unsafe ulong GetDmPtrMaxSize(DmPtr* a)
    {
        return 18446744073709551614uL;
    }

    [SpecialName]
    internal static unsafe PlainAllocator* AssignPlainAllocator(PlainAllocator* a, PlainAllocator* source)
    {
        return a;
    }

    /// <summary>
    /// 1-byte elements, so _Count is a byte count, as in DeallocateChars.
    /// </summary>
    internal static unsafe void DeallocateCharsWithByteAllocatorFx(ByteAllocatorFx* a, sbyte* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 1uL);
    }

    internal static unsafe VertexAllocator* ConvertVertexPointAllocProxyToVertexAllocatorAlt(VertexPointAllocProxy* a)
    {
        return (VertexAllocator*)a;
    }

    /// <summary>
    /// Returns the 40-byte limit, which matches the 40-byte size
    /// AllocateVertexPointsWithAllocatorTwentyFour passes to ffh.
    /// </summary>
    internal static unsafe ulong GetAllocatorTwentyFourMaxSize(AllocatorTwentyFour* _Al)
    {
        return 461168601842738790uL;
    }

    internal static unsafe WindowListAllocator* ConvertWindowAllocProxyToWindowListAllocatorAlt(WindowAllocProxy* a)
    {
        return (WindowListAllocator*)a;
    }

    /// <summary>
    /// Same 112-byte limit as GetWindowMaxSize.
    /// </summary>
    internal static unsafe ulong GetWindowAllocatorMaxSize(WindowAllocator* _Al)
    {
        return 164703072086692425uL;
    }

    internal static unsafe SunDotValue* ConvertSunDotAllocProxyToSunDotValueAlt(SunDotAllocProxy* a)
    {
        return (SunDotValue*)a;
    }

    internal static unsafe SunDotAllocator* ConvertSunDotAllocProxyToSunDotAllocatorAlt(SunDotAllocProxy* a)
    {
        return (SunDotAllocator*)a;
    }

    /// <summary>
    /// Same 16-byte limit as GetSunDotVectorMaxSize.
    /// </summary>
    internal static unsafe ulong GetAllocatorEightMaxSize(AllocatorEight* _Al)
    {
        return 1152921504606846975uL;
    }

    internal static unsafe SunDot* AllocateSunDotsWithAllocatorEight(AllocatorEight* a, ulong _Count)
    {
        return (SunDot*)ffh(_Count, 16uL, true);
    }

    internal static unsafe void DeallocateSunDotsWithAllocatorEight(AllocatorEight* a, SunDot* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 16uL);
    }

    /// <summary>
    /// Uses the 40-byte VertexPoint size, the same as AllocateVertexPoints.
    /// </summary>
    internal static unsafe VertexPoint* AllocateVertexPointsWithAllocatorTwentyFour(AllocatorTwentyFour* a, ulong _Count)
    {
        return (VertexPoint*)ffh(_Count, 40uL, true);
    }

    internal static unsafe void DeallocateVertexPointsWithAllocatorTwentyFour(AllocatorTwentyFour* a, VertexPoint* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 40uL);
    }

    /// <summary>
    /// Same 112-byte call as AllocateWindows.
    /// </summary>
    internal static unsafe Window* AllocateWindowsWithWindowAllocator(WindowAllocator* a, ulong _Count)
    {
        return (Window*)ffh(_Count, 112uL, true);
    }

    internal static unsafe void DeallocateWindowsWithWindowAllocator(WindowAllocator* a, Window* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 112uL);
    }

    /// <summary>
    /// Same 12-byte limit as GetTriangleAllocatorMaxSize.
    /// </summary>
    internal static unsafe ulong GetAllocator12MaxSize(Allocator12* _Al)
    {
        return 1537228672809129301uL;
    }

    /// <summary>
    /// Same 12-byte limit as GetTriangleAllocatorMaxSize.
    /// </summary>
    internal static unsafe ulong GetNodeAllocator12MaxSize(NodeAllocator12* _Al)
    {
        return 1537228672809129301uL;
    }

    /// <summary>
    /// Same 32-byte limit as GetDmPtrAllocatorMaxSize.
    /// </summary>
    internal static unsafe ulong GetAllocator32MaxSize(Allocator32* _Al)
    {
        return 576460752303423487uL;
    }

    internal static unsafe PointerAllocator* ConvertLinkedNodeRefToPointerAllocator(LinkedNodeRef* a)
    {
        return (PointerAllocator*)a;
    }

    internal static unsafe PointerPtr** GetPointerPtrPointerAlt(NodeAllocator* a)
    {
        return (PointerPtr**)a;
    }

    /// <summary>
    /// Zero-offset cast, so the LinkedNode view aliases the allocator's storage.
    /// </summary>
    internal static unsafe LinkedNode* ConvertNodeAllocatorToLinkedNode(NodeAllocator* a)
    {
        return (LinkedNode*)a;
    }

    /// <summary>
    /// fvz receives b as its output. Returning b lets the caller use the resulting iterator through
    /// the same pointer.
    /// </summary>
    internal static unsafe PointerIterator* EmplacePointerPtrAt(PointerAllocatorHz* a, PointerIterator* b, PointerIteratorCj _Where, ulong _Count, PointerPtr* _Val)
    {
        fvz(a, b, _Where, _Count, _Val);
        return b;
    }

    /// <summary>
    /// 2305843009213693951 is 2^61 - 1, which equals ulong.MaxValue / 8 rounded down, the limit for
    /// 8-byte pointer elements.
    /// </summary>
    internal static unsafe ulong GetPointerAllocatorHzMaxSize(PointerAllocatorHz* a)
    {
        return 2305843009213693951uL;
    }

    /// <summary>
    /// Copies a's leading 8-byte pointer into the iterator b, then returns b.
    /// </summary>
    internal static unsafe PointerIterator* AssignPointerIterator(PointerAllocatorHz* a, PointerIterator* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    /// <summary>
    /// Same 8-byte element size as DeallocatePointerPtrs.
    /// </summary>
    internal static unsafe void DeallocatePointerPtrsWithAllocatorKb(AllocatorKb* a, PointerPtr* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 8uL);
    }

    /// <summary>
    /// Releases _Count nodes of 24 bytes each, the node size that DeallocateNodePtr frees one at a
    /// time.
    /// </summary>
    internal static unsafe void DeallocateNodePtrs(ListAllocator* a, NodePtr* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 24uL);
    }

    internal static unsafe NodeListHead* ConvertNodeListBaseToNodeListHead(NodeListBase* a)
    {
        return (NodeListHead*)a;
    }

    internal static unsafe ListAllocator* ConvertNodeListBaseToListAllocator(NodeListBase* a)
    {
        return (ListAllocator*)a;
    }

    /// <summary>
    /// Views the node's own address as a pointer slot, so dereferencing the result reads the node's
    /// first 8 bytes.
    /// </summary>
    internal static unsafe NodePtr** NodePtrHandle(NodePtr* _Pnode)
    {
        return (NodePtr**)_Pnode;
    }

    /// <summary>
    /// Same single 24-byte node release as DeallocateNodePtr. The buffer a is not read.
    /// </summary>
    internal static unsafe void DeallocateNodePtrInNodeBuffer(NodeBuffer* a, NodePtr* _Pnode)
    {
        ffi(_Pnode, 1uL, 24uL);
    }

    /// <summary>
    /// Copies the list's leading 8-byte pointer into b.
    /// </summary>
    internal static unsafe PointerPtr* AssignPointerPtrFromPointerList(PointerList* a, PointerPtr* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }

    /// <summary>
    /// Copies the list's leading 8-byte pointer into the node iterator, then returns b.
    /// </summary>
    internal static unsafe NodeIterator* AssignNodeIteratorFromPointerList(PointerList* a, NodeIterator* b)
    {
        *(long*)b = *(long*)a;
        return b;
    }
}
