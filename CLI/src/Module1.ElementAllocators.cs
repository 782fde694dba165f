/*
 * Pointer-level helpers for allocator-backed element storage: copy-construction at an address,
 * fixed-stride allocation and release, constant count limits, address advance and distance,
 * pointer-slot reads and writes, and a tonemap factory. Many methods only return an argument
 * unchanged or have empty bodies. Iterator-like and tuple-like values keep one raw address in
 * their first eight bytes, and the helpers read, write, offset and subtract it as a long.
 * Allocating and releasing one block must use the same count and element size: 16 bytes for Vec4f,
 * 80 for LightDefinition, 56 in hpp and hpq. Guarded constructors pass the slot to delete when the
 * copy throws.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using std;

internal partial class Module1
{
    /// <summary>
    /// Returns the pointer it receives without reading or writing through it.
    /// ReturnPointerAllocatorHzArgAlt does the same.
    /// </summary>
    internal static unsafe PointerAllocatorHz* ReturnPointerAllocatorHzArg(PointerAllocatorHz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ml* hlo(std.ml* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Empty body: neither the byte range nor the allocator is read, so any pair of pointers,
    /// including null or equal ones, leaves memory untouched. DestroyIntRange and
    /// DestroyVertexAttributesRange are empty in the same way.
    /// </summary>
    internal static unsafe void DestroyByteRange(byte* _First, byte* _Last, std.jh* _Al)
    {
        return;
    }

    internal static unsafe void DestroyIntRange(int* _First, int* _Last, NodeAllocator2* _Al)
    {
        return;
    }

    /// <summary>
    /// Reinterprets the std.bm allocator as std.hr and hands the range bounds, the destination _Ptr
    /// and that allocator to hot. It returns whatever hot returns. The cast keeps the address and
    /// changes only the type hot sees.
    /// </summary>
    internal static unsafe VertexAttributes* UninitVertexAttributesRange(std.bm* self, VertexAttributes* _First, VertexAttributes* _Last, VertexAttributes* _Ptr)
    {
        return hot(_First, _Last, _Ptr, (std.hr*)self);
    }

    internal static unsafe void DestroyVertexAttributesRange(VertexAttributes* _First, VertexAttributes* _Last, std.hr* _Al)
    {
        return;
    }

    internal static unsafe PointerAllocator* ReturnPointerAllocatorArg(PointerAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe PointerAllocatorHz* ReturnPointerAllocatorHzArgAlt(PointerAllocatorHz* _Arg)
    {
        return _Arg;
    }

    internal static unsafe ListAllocator* ReturnListAllocatorArg(ListAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.ia* hmd(std.ia* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same forwarding shape as UninitVertexAttributesRange. self becomes a MaterialAllocator
    /// pointer for hoz, and hoz's result is returned unchanged.
    /// </summary>
    internal static unsafe MaterialParameter* UninitMaterialParameterRange(MaterialAllocatorFi* self, MaterialParameter* _First, MaterialParameter* _Last, MaterialParameter* _Ptr)
    {
        return hoz(_First, _Last, _Ptr, (MaterialAllocator*)self);
    }

    internal static unsafe void hmf(std.kx* _First, std.kx* _Last, std.kv* _Al)
    {
        return;
    }

    internal static unsafe std.kz** hmg(std.kz** _Val)
    {
        return _Val;
    }

    internal static unsafe void hmh(std.lq* self, std.kz** _Ptr)
    {
        return;
    }

    /// <summary>
    /// True exactly when hbq returns zero for the two pointers, and any nonzero result of either
    /// sign means not equal. The U1 marshalling attribute makes the bool a single byte when it
    /// crosses an interop boundary.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool AreDmPtrsEqual(DmPtr* _Left, DmPtr* _Right)
    {
        return hbq(_Left, _Right) == 0;
    }

    /// <summary>
    /// Both tag locals are default instances with nothing set here. hsz gets the range, the
    /// destination _Ptr and self reinterpreted as std.kv, and its return is passed straight back.
    /// hpc and hrf make the same call with an allocator that is already std.kv.
    /// </summary>
    internal static unsafe std.kx* hmi(std.hm* self, std.kx* _First, std.kx* _Last, std.kx* _Ptr)
    {
        std._Any_tag anyTag = default(std._Any_tag);
        std._General_ptr_iterator_tag iteratorTag = default(std._General_ptr_iterator_tag);

        return hsz(_First, _Last, _Ptr, (std.kv*)self, iteratorTag, anyTag);
    }

    internal static unsafe std.kx* hmk(std.kx* _Val)
    {
        return _Val;
    }

    internal static unsafe std.kx* hml(std.kx* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Neither argument is read, so the limit never depends on the allocator's state or on the int
    /// passed in.
    /// </summary>
    internal static unsafe ulong AssignableJjMaxSize(int unused, AssignableJj* _Al)
    {
        return 2305843009213693951;
    }

    /// <summary>
    /// Passes the count, value pointer and allocator to hpi unchanged and adds a default AllocTag
    /// as the last argument. A _Count of zero reaches hpi as it is, because this wrapper does no
    /// checking of its own.
    /// </summary>
    internal static unsafe void hmp(std.kx* _First, ulong _Count, std.kx* _Pval, std.kv* _Al)
    {
        AllocTag allocTag = default(AllocTag);
        hpi(_First, _Count, _Pval, _Al, allocTag);
        return;
    }

    internal static unsafe std.jh* hms(std.jh* self)
    {
        return self;
    }

    /// <summary>
    /// Same 2^61 - 1 count limit as AssignableJjMaxSize, reached through the NilTag overload. The two must stay
    /// equal.
    /// </summary>
    internal static unsafe ulong AssignableJjMaxSizeAlt(AssignableJj* self, NilTag nil)
    {
        return 2305843009213693951;
    }

    /// <summary>
    /// Returns self. No copy of allocator state is made, so callers get back the same address they
    /// passed.
    /// </summary>
    internal static unsafe NodeAllocator2* NodeAllocator2Copy(NodeAllocator2* self)
    {
        return self;
    }

    internal static unsafe std.ni* gza(std.ni* self)
    {
        return self;
    }

    internal static unsafe std.hr* hmy(std.hr* self)
    {
        return self;
    }

    /// <summary>
    /// Treats the first eight bytes of self as an address and adds _Off bytes without scaling, so
    /// _Off = 3 moves it 3 bytes and _Off = -2 moves it back 2. hve reads the same slot as a byte
    /// pointer, so one step is one byte element.
    /// </summary>
    internal static unsafe std.vg* hmz(std.vg* self, long _Off)
    {
        (*(long*)self) += _Off;
        return self;
    }

    internal static unsafe std.ku* hna(std.ku* self)
    {
        return self;
    }

    /// <summary>
    /// _Al is ignored. The constant is the same one AssignableJjMaxSize returns.
    /// </summary>
    internal static unsafe ulong MiRefMaxSize(MiRef* _Al)
    {
        return 2305843009213693951;
    }

    /// <summary>
    /// Scales _Off by 4, the size of an int, before adding it to the stored address. _Off = 3 adds
    /// 12 and _Off = -2 subtracts 8. IntStorageDistance and IntIteratorDistance undo this scale
    /// when they measure.
    /// </summary>
    internal static unsafe IntStorage* AdvanceIntStorageBy(IntStorage* self, long _Off)
    {
        (*(long*)self) += _Off * 4L;
        return self;
    }

    internal static unsafe NodeIterator2* NodeIterator2Copy(NodeIterator2* self)
    {
        return self;
    }

    internal static unsafe std.nn* gyp(std.nn* self)
    {
        return self;
    }

    internal static unsafe std.lw* hne(std.lw* self)
    {
        return self;
    }

    /// <summary>
    /// Same unscaled byte advance as hmz, for std.vh values. htm measures the distance between two
    /// of them in the same raw units.
    /// </summary>
    internal static unsafe std.vh* hnf(std.vh* self, long _Off)
    {
        (*(long*)self) += _Off;
        return self;
    }

    /// <summary>
    /// Instance form of MiRefMaxSize. It must return the same limit.
    /// </summary>
    internal static unsafe ulong MiRefMaxSizeAlt(MiRef* self)
    {
        return 2305843009213693951;
    }

    /// <summary>
    /// Same 4-byte stride advance as AdvanceIntStorageBy. The stored address is treated as a raw 64-bit value.
    /// </summary>
    internal static unsafe IntIterator* AdvanceIntIteratorBy(IntIterator* self, long _Off)
    {
        (*(long*)self) += _Off * 4L;
        return self;
    }

    internal static unsafe int* ReturnIntArg(int* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies one byte from value into _Ptr only when _Ptr is non-null. When _Ptr is null, value is
    /// never read and nothing is written. The allocator argument is not used, and
    /// ConstructByteAtAlt behaves identically.
    /// </summary>
    internal static unsafe void ConstructByteAt(std.ku* _Al, byte* _Ptr, byte* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
        return;
    }

    internal static unsafe int* ReturnIntArgAlt(int* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the int at value into _Ptr behind a null check on _Ptr. ConstructIntAtAlt,
    /// ConstructIntAtTwo and ConstructIntAtThree have the same body, so a change to one should be
    /// applied to all four.
    /// </summary>
    internal static unsafe void ConstructIntAt(NodeIterator2* _Al, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
        return;
    }

    internal static unsafe int* ReturnIntArgTwo(int* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructIntAtAlt(NodeIterator2* _Al, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
        return;
    }

    internal static unsafe uint* ReturnUIntArg(uint* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies through int pointers, so the 32 bits move unchanged. A uint of 4294967295 arrives
    /// intact even though it reads as -1 when viewed as an int. The write is skipped when _Ptr is
    /// null, and the Alt, Two and Three forms match.
    /// </summary>
    internal static unsafe void ConstructUIntAt(std.nn* _Al, uint* _Ptr, uint* value)
    {
        if (_Ptr != null)
        {
            *((int*)_Ptr) = *((int*)value);
        }
        return;
    }

    internal static unsafe uint* ReturnUIntArgAlt(uint* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructUIntAtAlt(std.nn* _Al, uint* _Ptr, uint* value)
    {
        if (_Ptr != null)
        {
            *((int*)_Ptr) = *((int*)value);
        }
        return;
    }

    internal static unsafe VertexAttributes* ReturnVertexAttributesArg(VertexAttributes* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// constructed is set only after ghr returns, so the finally block calls delete only when ghr
    /// throws. On success, or when _Ptr is null and nothing is built, delete is skipped. The
    /// exception still propagates after delete because finally does not catch it. checkForDelete
    /// always equals _Ptr, since _Ptr is never reassigned.
    /// </summary>
    internal static unsafe void ConstructVertexAttributesAt(std.lw* _Al, VertexAttributes* _Ptr, VertexAttributes* value)
    {
        VertexAttributes* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ghr(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    internal static unsafe VertexAttributes* ReturnVertexAttributesArgAlt(VertexAttributes* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same guarded construct-or-release pattern as ConstructVertexAttributesAt.
    /// </summary>
    internal static unsafe void ConstructVertexAttributesAtAlt(std.lw* _Al, VertexAttributes* _Ptr, VertexAttributes* value)
    {
        VertexAttributes* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ghr(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    internal static unsafe DmPtr* ReturnDmPtrArg(DmPtr* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Forwards the allocator, slot and value to hqk unchanged, with no null check of its own.
    /// </summary>
    internal static unsafe void hoa(Allocator32* _Al, DmPtr* _Ptr, DmPtr* value)
    {
        hqk(_Al, _Ptr, value);
        return;
    }

    internal static unsafe MaterialParameter* ReturnMaterialParameterArg(MaterialParameter* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Same guard as ConstructVertexAttributesAt, with gmh doing the copy into _Ptr. A throw from
    /// gmh sends the slot to delete before the exception continues outward.
    /// </summary>
    internal static unsafe void ConstructMaterialParameterAt(ByteAllocator* _Al, MaterialParameter* _Ptr, MaterialParameter* value)
    {
        MaterialParameter* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                gmh(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    internal static unsafe MaterialAllocator* ReturnMaterialAllocatorArg(MaterialAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.hp* hog(std.hp* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns self without reading other, so no allocator state is taken from the std.hp argument.
    /// hsp and huv follow the same pattern.
    /// </summary>
    internal static unsafe MiRef* hoh(MiRef* self, std.hp* other)
    {
        return self;
    }

    internal static unsafe std.bv* hoi(std.bv* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.bu* hoj(std.bu* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores only the float behind value, in the first four bytes of self. tag and _Val1 are never
    /// read. koq later exposes that same four-byte slot as a float pointer.
    /// </summary>
    internal static unsafe std.lu* hok(std.lu* self, std._One_then_variadic_args_t tag, std.bu* _Val1, float* value)
    {
        (*(float*)self) = *value;
        return self;
    }

    /// <summary>
    /// The tagged destroy overloads for bytes, ints and VertexAttributes all have empty bodies, so
    /// the range, allocator and tag are ignored.
    /// </summary>
    internal static unsafe void DestroyByteRangeTagged(byte* first, byte* last, std.jh* allocator, AllocatorTag tag)
    {
        return;
    }

    internal static unsafe AssignableJj* ReturnAssignableJjArg(AssignableJj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void DestroyIntRangeTagged(int* first, int* last, NodeAllocator2* allocator, AllocatorTag tag)
    {
        return;
    }

    internal static unsafe void DestroyVertexAttributesRangeTagged(VertexAttributes* first, VertexAttributes* last, std.hr* allocator, AllocatorTag tag)
    {
        return;
    }

    internal static unsafe PointerAllocator* ReturnPointerAllocatorArgAlt(PointerAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe ListAllocator* ReturnListAllocatorArgAlt(ListAllocator* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void hpa(std.kx* _First, std.kx* _Last, std.kv* _Al, AllocTag tag)
    {
        return;
    }

    internal static unsafe void hpb(std.mk* _Al, std.kz** _Ptr)
    {
        return;
    }

    internal static unsafe std.kx* hpc(std.kx* _First, std.kx* _Last, std.kx* _Dest, std.kv* _Al)
    {
        std._Any_tag anyTag = default(std._Any_tag);
        std._General_ptr_iterator_tag iteratorTag = default(std._General_ptr_iterator_tag);

        return hsz(_First, _Last, _Dest, _Al, iteratorTag, anyTag);
    }

    internal static unsafe std.kx* hpe(std.kx* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Returns self. Neither first nor last is read, so the tag value does not depend on the range.
    /// hsn, hsq, hss, hvl and hvo behave the same way.
    /// </summary>
    internal static unsafe std._Trivially_copyable_ptr_iterator_tag* hpg(std._Trivially_copyable_ptr_iterator_tag* self, std.kx** first, std.kx** last)
    {
        return self;
    }

    /// <summary>
    /// Passes self to hpn with both remaining arguments set to zero and returns hpn's pointer
    /// unchanged.
    /// </summary>
    internal static unsafe std.kz* hpk(std.jl* self)
    {
        return hpn(self, 0, 0);
    }

    internal static unsafe PointerAllocator* PointerAllocatorCopy(PointerAllocator* self, PointerAllocator* _Right)
    {
        return self;
    }

    /// <summary>
    /// hpo receives the caller's result buffer together with self and the key pointer. The method
    /// then returns that same buffer pointer, not a new one.
    /// </summary>
    internal static unsafe NodeIteratorCn* hpm(FhRef* self, NodeIteratorCn* result, int* _Keyval)
    {
        hpo(self, result, _Keyval);
        return result;
    }

    internal static unsafe MaterialAllocator* IdentityMaterialAllocator(MaterialAllocator* self, MaterialAllocator* _Right)
    {
        return self;
    }

    /// <summary>
    /// Copies the address stored in the first eight bytes of self into result, so both refer to the
    /// same place afterwards. htx, hyd, hyl and hay perform the same copy for their own types.
    /// </summary>
    internal static unsafe NodeIteratorCn* fvg(std.ia* self, NodeIteratorCn* result)
    {
        *((long*)result) = *((long*)self);
        return result;
    }

    [SpecialName]
    internal static unsafe ByteAllocator* IdentityByteAllocator(ByteAllocator* self, ByteAllocator* other)
    {
        return self;
    }

    /// <summary>
    /// Passes ffh a count of _Count elements at 56 bytes each. hvi returns 329406144173384850 for
    /// std.lq, and 329406144173384850 × 56 = 18446744073709551600, which still fits in an unsigned
    /// 64-bit value.
    /// </summary>
    internal static unsafe std.kz* hpp(std.lq* self, ulong _Count)
    {
        return (std.kz*)ffh(_Count, 56UL, true);
    }

    /// <summary>
    /// Same 56-byte request as hpp, for std.mk. hvj and hvk return the matching constant for this
    /// type.
    /// </summary>
    internal static unsafe std.kz* hpq(std.mk* self, ulong _Count)
    {
        return (std.kz*)ffh(_Count, 56UL, true);
    }

    internal static unsafe std.kx* hps(std.kx* _Ptr)
    {
        return _Ptr;
    }

    internal static unsafe void ConstructByteAtAlt(std.ku* self, byte* _Ptr, byte* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
        return;
    }

    /// <summary>
    /// Stores the address of value itself, not the DmPtr it points at, in the first eight bytes of
    /// self. hwu reads that address back from a std.wi, and hsc performs the same store.
    /// </summary>
    internal static unsafe std.wi* hqa(std.wi* self, DmPtr* value)
    {
        (*(long*)self) = ((long)value);
        return self;
    }

    internal static unsafe std.dw* hqb(std.dw* self)
    {
        return self;
    }

    internal static unsafe void ConstructIntAtTwo(NodeIterator2* self, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
        return;
    }

    internal static unsafe void ConstructIntAtThree(NodeIterator2* self, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
        return;
    }

    internal static unsafe void ConstructUIntAtTwo(std.nn* self, uint* _Ptr, uint* value)
    {
        if (_Ptr != null)
        {
            *((int*)_Ptr) = *((int*)value);
        }
        return;
    }

    internal static unsafe void ConstructUIntAtThree(std.nn* self, uint* _Ptr, uint* value)
    {
        if (_Ptr != null)
        {
            *((int*)_Ptr) = *((int*)value);
        }
        return;
    }

    /// <summary>
    /// Same guarded VertexAttributes construction as ConstructVertexAttributesAt, called through the allocator instance.
    /// </summary>
    internal static unsafe void ConstructVertexAttributesAtTwo(std.lw* self, VertexAttributes* _Ptr, VertexAttributes* value)
    {
        VertexAttributes* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ghr(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    /// <summary>
    /// Identical to ConstructVertexAttributesAtTwo. Both must stay in step with ConstructVertexAttributesAt.
    /// </summary>
    internal static unsafe void ConstructVertexAttributesAtThree(std.lw* self, VertexAttributes* _Ptr, VertexAttributes* value)
    {
        VertexAttributes* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                ghr(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    /// <summary>
    /// Integer counterpart of hqa: the int pointer's address goes into self, and hww later returns
    /// it. hsj does the same store.
    /// </summary>
    internal static unsafe std.wj* hql(std.wj* self, int* value)
    {
        (*(long*)self) = ((long)value);
        return self;
    }

    /// <summary>
    /// Instance form of ConstructMaterialParameterAt.
    /// </summary>
    internal static unsafe void ConstructMaterialParameterAtAlt(ByteAllocator* self, MaterialParameter* _Ptr, MaterialParameter* value)
    {
        MaterialParameter* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                gmh(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    internal static unsafe byte* ReturnByteSource(byte* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// Writes the address _Src into the slot _Dest and returns _Dest, so *_Dest == _Src after the
    /// call. hqw, hra and hrg do the same for int, VertexAttributes and std.kx pointers.
    /// </summary>
    internal static unsafe byte** hqr(byte** _Dest, byte* _Src)
    {
        *((long*)_Dest) = ((long)_Src);
        return _Dest;
    }

    internal static unsafe std.kv* hqs(std.kv* self, AssignableJj* _Right)
    {
        return self;
    }

    internal static unsafe int* ReturnIntSource(int* _Src)
    {
        return _Src;
    }

    internal static unsafe int** hqw(int** _Dest, int* _Src)
    {
        *((long*)_Dest) = ((long)_Src);
        return _Dest;
    }

    internal static unsafe VertexAttributes* ReturnVertexAttributesSource(VertexAttributes* _Src)
    {
        return _Src;
    }

    internal static unsafe VertexAttributes** hra(VertexAttributes** _Dest, VertexAttributes* _Src)
    {
        *((long*)_Dest) = ((long)_Src);
        return _Dest;
    }

    internal static unsafe void hrd(std.kv* self, std.kx* _Ptr)
    {
        return;
    }

    internal static unsafe void hre(std.mk* self, std.kz** _Ptr)
    {
        return;
    }

    internal static unsafe std.kx* hrf(std.kx* _First, std.kx* _Last, std.kx* _Dest, std.kv* _Al)
    {
        std._Any_tag anyTag = default(std._Any_tag);
        std._General_ptr_iterator_tag iteratorTag = default(std._General_ptr_iterator_tag);

        return hsz(_First, _Last, _Dest, _Al, iteratorTag, anyTag);
    }

    internal static unsafe std.kx** hrg(std.kx** _Dest, std.kx* _Src)
    {
        *((long*)_Dest) = ((long)_Src);
        return _Dest;
    }

    internal static unsafe AllocatorKb* AssignAllocatorKbFromPointerAllocator(AllocatorKb* self, PointerAllocator* _Right)
    {
        return self;
    }

    /// <summary>
    /// Copies the eight-byte pointer held at value into the slot _Ptr. When _Ptr is null the write
    /// is skipped and value is never dereferenced. htd and hvd repeat this for std.mk.
    /// </summary>
    internal static unsafe void hrm(std.lq* self, std.kz** _Ptr, std.kz** value)
    {
        if (_Ptr != null)
        {
            *((long*)_Ptr) = *((long*)value);
        }
        return;
    }

    internal static unsafe ListAllocator* ListAllocatorCopy(ListAllocator* self, ListAllocator* _Right)
    {
        return self;
    }

    [SpecialName]
    internal static unsafe NodeAllocatorMr* NodeAllocatorMrCopy(NodeAllocatorMr* self, NodeAllocatorMr* other)
    {
        return self;
    }

    internal static unsafe std.wi* hsc(std.wi* self, DmPtr* _This_arg)
    {
        (*(long*)self) = ((long)_This_arg);
        return self;
    }

    internal static unsafe std.piecewise_construct_t* hsd(std.piecewise_construct_t* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.wi* hse(std.wi* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.dw* hsf(std.dw* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.vj* hsi(std.vj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.wj* hsj(std.wj* self, int* _This_arg)
    {
        (*(long*)self) = ((long)_This_arg);
        return self;
    }

    internal static unsafe std.wj* hsk(std.wj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe NodeIteratorCn* ReturnNodeIteratorCnArg(NodeIteratorCn* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std._Really_trivial_ptr_iterator_tag* hsn(std._Really_trivial_ptr_iterator_tag* self, byte** first, byte** last)
    {
        return self;
    }

    internal static unsafe std.lq* hsp(std.lq* self, std.hp* _Right)
    {
        return self;
    }

    internal static unsafe std._Really_trivial_ptr_iterator_tag* hsq(std._Really_trivial_ptr_iterator_tag* self, int** first, int** last)
    {
        return self;
    }

    internal static unsafe std._Really_trivial_ptr_iterator_tag* hss(std._Really_trivial_ptr_iterator_tag* self, uint** first, uint** last)
    {
        return self;
    }

    internal static unsafe void hsy(AssignableJj* _Al, std.kx* _Ptr)
    {
        return;
    }

    internal static unsafe std.kx* hta(std.kx* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.kz** htc(std.kz** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void htd(std.mk* _Al, std.kz** _Ptr, std.kz** value)
    {
        if (_Ptr != null)
        {
            *((long*)_Ptr) = *((long*)value);
        }
        return;
    }

    /// <summary>
    /// Returns the raw difference of the two stored addresses in bytes, with no division. If self
    /// was advanced by 5 with hmz from the address _Right holds, the result is 5.
    /// </summary>
    internal static unsafe long hte(std.vg* self, std.vh* _Right)
    {
        return (*(long*)self) - (*(long*)_Right);
    }

    /// <summary>
    /// Sets the stored address in self to zero and returns self. hii does the same for std.mu,
    /// after which htn returns null for that value.
    /// </summary>
    internal static unsafe std.kx* hjk(std.kx* self)
    {
        *((long*)self) = 0L;
        return self;
    }

    /// <summary>
    /// Subtracts the stored addresses and shifts right by 2 to count ints. Addresses 1012 and 1000
    /// give 12 &gt;&gt; 2 = 3. A negative difference stays negative, so -12 gives -3. A difference
    /// that is not a multiple of 4 rounds toward negative infinity, so -6 gives -2.
    /// </summary>
    internal static unsafe long IntStorageDistance(IntStorage* self, IntIterator* _Right)
    {
        return ((*(long*)self) - (*(long*)_Right)) >> 2;
    }

    internal static unsafe long htm(std.vh* self, std.vh* _Right)
    {
        return (*(long*)self) - (*(long*)_Right);
    }

    /// <summary>
    /// Reads the first eight bytes of self as a std.kz pointer, with no check that the slot was
    /// ever set.
    /// </summary>
    internal static unsafe std.kz* htn(std.mu* self)
    {
        return *((std.kz**)self);
    }

    internal static unsafe std.mu* hii(std.mu* self)
    {
        *((long*)self) = 0L;
        return self;
    }

    /// <summary>
    /// Reads the float stored at the start of self. koa returns a pointer to the same four bytes,
    /// so a write through it changes what hts returns next.
    /// </summary>
    internal static unsafe float hts(std.ew* self)
    {
        return *((float*)self);
    }

    internal static unsafe long IntIteratorDistance(IntIterator* self, IntIterator* _Right)
    {
        // Same element-count difference as IntStorageDistance, for two IntIterator values. The shift assumes
        // 4-byte ints and both pointers inside one buffer.
        return ((*(long*)self) - (*(long*)_Right)) >> 2;
    }

    internal static unsafe void htw(std.vh* self, std.vh* other)
    {
        return;
    }

    internal static unsafe std.kx* htx(std.vj* self, std.kx* result)
    {
        *((long*)result) = *((long*)self);
        return result;
    }

    internal static unsafe float* koa(std.ew* self)
    {
        return (float*)self;
    }

    internal static unsafe void hub(IntIterator* self, IntIterator* other)
    {
        return;
    }

    internal static unsafe float* kok(std.ho* self)
    {
        return (float*)self;
    }

    internal static unsafe float* koq(std.lu* self)
    {
        return (float*)self;
    }

    internal static unsafe VertexAttributes* ReturnVertexAttributesArgTwo(VertexAttributes* _Arg)
    {
        return _Arg;
    }

    internal static unsafe MaterialParameter* ReturnMaterialParameterArgAlt(MaterialParameter* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.kx* huf(std.kx* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.dw* hum(std.dw* self, std._Exact_args_t tag)
    {
        return self;
    }

    /// <summary>
    /// Same address store as hqa, into a std.wk. hus stores an int pointer's address into a std.wl
    /// the same way.
    /// </summary>
    internal static unsafe std.wk* hun(std.wk* self, DmPtr* _Arg)
    {
        *((long*)self) = ((long)_Arg);
        return self;
    }

    internal static unsafe std.ml* huq(std.ml* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.wl* hus(std.wl* self, int* _Arg)
    {
        *((long*)self) = ((long)_Arg);
        return self;
    }

    internal static unsafe std.mk* huv(std.mk* self, std.hp* other)
    {
        return self;
    }

    /// <summary>
    /// Guarded construction like ConstructVertexAttributesAt, but kls does the copy and the
    /// allocator parameter is std.hr rather than std.lw. ConstructVertexAttributesAtFive and
    /// ConstructVertexAttributesAtSix also use kls.
    /// </summary>
    internal static unsafe void ConstructVertexAttributesAtFour(std.hr* self, VertexAttributes* _Ptr, VertexAttributes* value)
    {
        VertexAttributes* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                kls(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    /// <summary>
    /// Uses klt for the copy instead of gmh and takes a MaterialAllocator. On a throw from klt the
    /// slot still goes to delete.
    /// </summary>
    internal static unsafe void ConstructMaterialParameterAtTwo(MaterialAllocator* self, MaterialParameter* _Ptr, MaterialParameter* value)
    {
        MaterialParameter* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                klt(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    internal static unsafe void hva(AssignableJj* allocator, std.kx* _Ptr, AllocatorTag tag)
    {
        return;
    }

    internal static unsafe void hvd(std.mk* self, std.kz** _Ptr, std.kz** value)
    {
        if (_Ptr != null)
        {
            *((long*)_Ptr) = *((long*)value);
        }
        return;
    }

    /// <summary>
    /// Returns the stored address typed as a byte pointer. hvg does the same for IntStorage, typed
    /// as an int pointer.
    /// </summary>
    internal static unsafe byte* hve(std.vg* self)
    {
        return *((byte**)self);
    }

    internal static unsafe int* hvg(IntStorage* self)
    {
        return *((int**)self);
    }

    /// <summary>
    /// Returns the same constant as hvi, hvj and hvk, without reading self.
    /// </summary>
    internal static unsafe ulong hvh(std.hn* self)
    {
        return 329406144173384850UL;
    }

    internal static unsafe ulong hvi(std.lq* self, NilTag nil)
    {
        return 329406144173384850UL;
    }

    /// <summary>
    /// koo and kos reinterpret std.jl and std.mj as std.lq and keep the address unchanged.
    /// </summary>
    internal static unsafe std.lq* koo(std.jl* self)
    {
        return (std.lq*)self;
    }

    internal static unsafe std.lq* kos(std.mj* self)
    {
        return (std.lq*)self;
    }

    internal static unsafe ulong hvj(std.mk* _Al)
    {
        return 329406144173384850UL;
    }

    internal static unsafe ulong hvk(std.mk* self)
    {
        return 329406144173384850UL;
    }

    internal static unsafe std._Really_trivial_ptr_iterator_tag* hvl(std._Really_trivial_ptr_iterator_tag* self, int** first, int** last)
    {
        return self;
    }

    internal static unsafe std._Really_trivial_ptr_iterator_tag* hvo(std._Really_trivial_ptr_iterator_tag* self, byte** first, byte** last)
    {
        return self;
    }

    internal static unsafe std.vj* hvs(std.vj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe VertexAttributes* ReturnVertexAttributesArgThree(VertexAttributes* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructVertexAttributesAtFive(std.lw* _Al, VertexAttributes* _Ptr, VertexAttributes* value)
    {
        VertexAttributes* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                kls(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    internal static unsafe MaterialParameter* ReturnMaterialParameterArgTwo(MaterialParameter* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void ConstructMaterialParameterAtThree(ByteAllocator* _Al, MaterialParameter* _Ptr, MaterialParameter* value)
    {
        MaterialParameter* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                klt(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    internal static unsafe std.kx* hvy(std.kx* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Three-step exchange through a temporary: with *_Left = 1 and *_Right = 2, the results are 2
    /// and 1. If both pointers hold the same address the value stays as it was. Neither pointer is
    /// checked for null.
    /// </summary>
    internal static unsafe void SwapInts(int* _Left, int* _Right)
    {
        int temp;
        temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
        return;
    }

    /// <summary>
    /// Byte swap, same rule as SwapInts.
    /// </summary>
    internal static unsafe void SwapBytes(byte* _Left, byte* _Right)
    {
        byte temp;
        temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
        return;
    }

    /// <summary>
    /// Reinterprets self as std.mk and forwards every argument to hwl, so it matches hwi apart from
    /// the cast.
    /// </summary>
    internal static unsafe void hwc(std.lq* self, std.ml* _Ptr, std.piecewise_construct_t* tag, std.wi* first, std.dw* second)
    {
        hwl((std.mk*)self, _Ptr, tag, first, second);
        return;
    }

    /// <summary>
    /// Same as ConstructVertexAttributesAtFive.
    /// </summary>
    internal static unsafe void ConstructVertexAttributesAtSix(std.lw* self, VertexAttributes* _Ptr, VertexAttributes* value)
    {
        VertexAttributes* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                kls(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    /// <summary>
    /// Same as ConstructMaterialParameterAtThree.
    /// </summary>
    internal static unsafe void ConstructMaterialParameterAtFour(ByteAllocator* self, MaterialParameter* _Ptr, MaterialParameter* value)
    {
        MaterialParameter* checkForDelete = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                klt(_Ptr, value);
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete(checkForDelete, _Ptr);
            }
        }
        return;
    }

    /// <summary>
    /// Same as SwapBytes.
    /// </summary>
    internal static unsafe void SwapBytesAlt(byte* _Left, byte* _Right)
    {
        byte temp;
        temp = *_Left;
        *_Left = *_Right;
        *_Right = temp;
        return;
    }

    internal static unsafe void hwi(std.mk* _Al, std.ml* _Ptr, std.piecewise_construct_t* tag, std.wi* first, std.dw* second)
    {
        hwl(_Al, _Ptr, tag, first, second);
        return;
    }

    internal static unsafe byte* ReturnByteArg(byte* _Arg)
    {
        return _Arg;
    }

    internal static unsafe std.wi* hwt(std.wi* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Reads back the DmPtr address stored at the start of the std.wi, the one written by hqa or
    /// hsc. hww does the same for std.wj.
    /// </summary>
    internal static unsafe DmPtr* hwu(std.wi* _Tuple)
    {
        return *((DmPtr**)_Tuple);
    }

    internal static unsafe std.wj* hwv(std.wj* _Arg)
    {
        return _Arg;
    }

    internal static unsafe int* hww(std.wj* _Tuple)
    {
        return *((int**)_Tuple);
    }

    /// <summary>
    /// Only two enum values produce a new operator object. Photorealistic and any unmatched value
    /// return null, so callers must check the result before using it. Each successful call creates
    /// a fresh instance.
    /// </summary>
    internal static DrasaVan.DataAccessLayer.Framework.TonemapOperators CreateTonemapOperator(BridaNex.Helper.TonemapperOperator type)
    {
        DrasaVan.DataAccessLayer.Framework.TonemapOperators ret;
        if (type == BridaNex.Helper.TonemapperOperator.Ward)
        {
            ret = new DrasaVan.DataAccessLayer.Framework.TonemapWard();
        }
        else if (type == BridaNex.Helper.TonemapperOperator.Reinhard)
        {
            ret = new DrasaVan.DataAccessLayer.Framework.TonemapReinhard();
        }
        else if (type == BridaNex.Helper.TonemapperOperator.Photorealistic)
        {
            ret = null;
        }
        else
        {
            ret = null;
        }
        return ret;
    }

    /// <summary>
    /// Forwards self to hxx. hxi forwards its LightVectorAllocator to hyf in the same way.
    /// </summary>
    internal static unsafe void hxe(VectorAllocator* self)
    {
        hxx(self);
        return;
    }

    internal static unsafe void hxi(LightVectorAllocator* self)
    {
        hyf(self);
        return;
    }

    /// <summary>
    /// Returns result untouched. self and the tag are not read, so result keeps whatever the caller
    /// put there. hxq and hym do the same.
    /// </summary>
    internal static unsafe IteratorBase* hxk(IteratorBase* self, IteratorBase* result, NilTag nil)
    {
        return result;
    }

    /// <summary>
    /// Views the start of the std.xj value as a Vec4f pointer slot without moving the address. hxo
    /// and koy return the same address typed as IteratorBase.
    /// </summary>
    internal static unsafe Vec4f** hxn(std.xj* self)
    {
        return (Vec4f**)self;
    }

    internal static unsafe IteratorBase* hxo(std.xj* self)
    {
        return (IteratorBase*)self;
    }

    internal static unsafe IteratorBase* koy(std.xj* self)
    {
        return (IteratorBase*)self;
    }

    internal static unsafe LightIteratorBase* hxq(LightIteratorBase* self, LightIteratorBase* result, NilTag nil)
    {
        return result;
    }

    internal static unsafe LightDefinition** hxt(std.xm* self)
    {
        return (LightDefinition**)self;
    }

    internal static unsafe LightIteratorBase* hxu(std.xm* self)
    {
        return (LightIteratorBase*)self;
    }

    internal static unsafe LightIteratorBase* kpc(std.xm* self)
    {
        return (LightIteratorBase*)self;
    }

    /// <summary>
    /// Empty body: the Vec4f range and allocator are ignored. hye, hzf and hzl are empty for their
    /// types too.
    /// </summary>
    internal static unsafe void hxw(VectorAllocator* self, Vec4f* first, Vec4f* last)
    {
        return;
    }

    internal static unsafe Vec4fIterator* hyd(VectorAllocator* self, Vec4fIterator* result)
    {
        *((long*)result) = *((long*)self);
        return result;
    }

    internal static unsafe void hye(LightVectorAllocator* self, LightDefinition* first, LightDefinition* last)
    {
        return;
    }

    internal static unsafe LightIterator* hyl(LightVectorAllocator* self, LightIterator* result)
    {
        *((long*)result) = *((long*)self);
        return result;
    }

    internal static unsafe NodeAllocator2* hym(NodeAllocator2* self, NodeAllocator2* result, NilTag nil)
    {
        return result;
    }

    internal static unsafe IntIterator* hay(std.bo* self, IntIterator* result)
    {
        *((long*)result) = *((long*)self);
        return result;
    }

    internal static unsafe IteratorBase* hyo(std.xn* self)
    {
        return (IteratorBase*)self;
    }

    internal static unsafe IteratorBase* kpd(std.xn* self)
    {
        return (IteratorBase*)self;
    }

    /// <summary>
    /// Writes _Parg's address as the iterator's stored value. A null _Parg yields an iterator
    /// holding zero.
    /// </summary>
    internal static unsafe Vec4fIterator* InitVec4fIterator(Vec4fIterator* self, Vec4f* _Parg, std._Container_base0* _Pvector)
    {
        *((long*)self) = ((long)_Parg);
        return self;
    }

    /// <summary>
    /// Returns self. _Al is not read, and ByteAllocatorCopy and ElementAllocatorCopyAlt behave the
    /// same way.
    /// </summary>
    internal static unsafe ByteAllocator2* ByteAllocator2Copy(ByteAllocator2* self, ByteAllocator2* _Al)
    {
        return self;
    }

    /// <summary>
    /// Passes the pointer, count and 16-byte element size to ffi. The count must be the one used
    /// when the block came from AllocateVec4fs, or the size passed will not match the allocation.
    /// </summary>
    internal static unsafe void DeallocateVec4fs(IteratorBase* self, Vec4f* _Ptr, ulong _Count)
    {
        ffi(_Ptr, _Count, 16UL);
        return;
    }

    internal static unsafe Vec4f* AllocateVec4fs(IteratorBase* self, ulong _Count)
    {
        // Allocates _Count Vec4f values at 16 bytes each. The count must not exceed the IteratorBaseMaxSize limit.
        return (Vec4f*)ffh(_Count, 16UL, true);
    }

    internal static unsafe Vec4f** kox(std.xj* self)
    {
        return (Vec4f**)self;
    }

    internal static unsafe std.xq* hyt(std.xj* self)
    {
        return (std.xq*)self;
    }

    internal static unsafe std.xq* kpe(std.xj* self)
    {
        return (std.xq*)self;
    }

    /// <summary>
    /// Empty body, as in hzb for std.xm.
    /// </summary>
    internal static unsafe void hyu(std.xj* self)
    {
        return;
    }

    internal static unsafe LightIteratorBase* hyv(std.xr* self)
    {
        return (LightIteratorBase*)self;
    }

    internal static unsafe LightIteratorBase* kpf(std.xr* self)
    {
        return (LightIteratorBase*)self;
    }

    /// <summary>
    /// Same as InitVec4fIterator. The container argument is unused.
    /// </summary>
    internal static unsafe LightIterator* InitLightIterator(LightIterator* self, LightDefinition* _Parg, std._Container_base0* _Pvector)
    {
        *((long*)self) = ((long)_Parg);
        return self;
    }

    internal static unsafe ElementAllocator* ElementAllocatorCopyAlt(ElementAllocator* self, ElementAllocator* _Al)
    {
        return self;
    }

    internal static unsafe void DeallocateLightDefinitions(LightIteratorBase* self, LightDefinition* _Ptr, ulong _Count)
    {
        // Release must pass the same count and 80-byte stride that AllocateLightDefinitions used to allocate.
        ffi(_Ptr, _Count, 80UL);
        return;
    }

    /// <summary>
    /// The count goes to ffh without a check here. Keeping it within LightVectorAllocatorMaxSize is
    /// up to the caller.
    /// </summary>
    internal static unsafe LightDefinition* AllocateLightDefinitions(LightIteratorBase* self, ulong _Count)
    {
        return (LightDefinition*)ffh(_Count, 80UL, true);
    }

    internal static unsafe LightDefinition** kpb(std.xm* self)
    {
        return (LightDefinition**)self;
    }

    internal static unsafe std.xu* hza(std.xm* self)
    {
        return (std.xu*)self;
    }

    internal static unsafe std.xu* kpg(std.xm* self)
    {
        return (std.xu*)self;
    }

    internal static unsafe void hzb(std.xm* self)
    {
        return;
    }

    internal static unsafe void hzf(VectorAllocator* self, Vec4f* _First, Vec4f* _Last)
    {
        return;
    }

    /// <summary>
    /// self is ignored. With the 16-byte stride, 1152921504606846975 × 16 = 18446744073709551600,
    /// the largest multiple of 16 that fits in an unsigned 64-bit value.
    /// </summary>
    internal static unsafe ulong VectorAllocatorMaxSize(VectorAllocator* self)
    {
        return 1152921504606846975UL;
    }

    internal static unsafe void hzl(LightVectorAllocator* self, LightDefinition* _First, LightDefinition* _Last)
    {
        return;
    }

    /// <summary>
    /// self is ignored. With the 80-byte LightDefinition stride, 230584300921369395 × 80 =
    /// 18446744073709551600, which still fits in an unsigned 64-bit value.
    /// </summary>
    internal static unsafe ulong LightVectorAllocatorMaxSize(LightVectorAllocator* self)
    {
        return 230584300921369395UL;
    }

    internal static unsafe NodeIterator2* NodeIterator2CopyAlt(NodeIterator2* self, NodeIterator2* _Al)
    {
        return self;
    }

    /// <summary>
    /// hzp and kph give the same std.xq view of a std.xn. hyt and kpe do so for std.xj, and hza,
    /// kpg, hzr and kpi give std.xu views.
    /// </summary>
    internal static unsafe std.xq* hzp(std.xn* self)
    {
        return (std.xq*)self;
    }

    internal static unsafe std.xq* kph(std.xn* self)
    {
        return (std.xq*)self;
    }

    /// <summary>
    /// Must equal VectorAllocatorMaxSize. Both bound the Vec4f buffer allocated with a 16-byte stride in AllocateVec4fs and AllocateVec4fsAlt.
    /// </summary>
    internal static unsafe ulong IteratorBaseMaxSize(IteratorBase* self, NilTag nil)
    {
        return 1152921504606846975UL;
    }

    internal static unsafe std.xu* hzr(std.xr* self)
    {
        return (std.xu*)self;
    }

    internal static unsafe std.xu* kpi(std.xr* self)
    {
        return (std.xu*)self;
    }

    /// <summary>
    /// Must equal LightVectorAllocatorMaxSize. Both bound the 80-byte stride used by AllocateLightDefinitions, AllocateLightDefinitionsAlt, DeallocateLightDefinitions and DeallocateLightDefinitionsAlt.
    /// </summary>
    internal static unsafe ulong LightIteratorBaseMaxSize(LightIteratorBase* self, NilTag nil)
    {
        return 230584300921369395UL;
    }

    internal static unsafe Vec4f* AllocateVec4fsAlt(ByteAllocator2* self, ulong _Count)
    {
        // Same 16-byte Vec4f allocation as AllocateVec4fs, through ByteAllocator2. Memory from here must be
        // freed through DeallocateVec4fsAlt or DeallocateVec4fs with the same count.
        return (Vec4f*)ffh(_Count, 16UL, true);
    }

    internal static unsafe void DeallocateVec4fsAlt(ByteAllocator2* self, Vec4f* _Ptr, ulong _Count)
    {
        // Pairs with AllocateVec4fsAlt. Count and size must match the allocation.
        ffi(_Ptr, _Count, 16UL);
        return;
    }

    [SpecialName]
    internal static unsafe ByteAllocator2* ByteAllocatorCopy(ByteAllocator2* self, ByteAllocator2* other)
    {
        return self;
    }

    internal static unsafe LightDefinition* AllocateLightDefinitionsAlt(ElementAllocator* self, ulong _Count)
    {
        // Same 80-byte allocation as AllocateLightDefinitions, through ElementAllocator.
        return (LightDefinition*)ffh(_Count, 80UL, true);
    }

    internal static unsafe void DeallocateLightDefinitionsAlt(ElementAllocator* self, LightDefinition* _Ptr, ulong _Count)
    {
        // Pairs with AllocateLightDefinitionsAlt. Count and size must match the allocation.
        ffi(_Ptr, _Count, 80UL);
        return;
    }

    /// <summary>
    /// Returns self. other is not read, so nothing is copied.
    /// </summary>
    [SpecialName]
    internal static unsafe ElementAllocator* ElementAllocatorCopy(ElementAllocator* self, ElementAllocator* other)
    {
        return self;
    }

    /// <summary>
    /// Two-argument overload of NodeIterator2Copy: other is ignored and self comes back unchanged.
    /// </summary>
    [SpecialName]
    internal static unsafe NodeIterator2* NodeIterator2Copy(NodeIterator2* self, NodeIterator2* other)
    {
        return self;
    }
}
