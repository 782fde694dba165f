/*
 * Provides raw-pointer helpers for the storage behind lights, Vec4f vectors, triangles, ints, tree
 * nodes and hash buckets. Most members hand a pointer back unchanged or reinterpret one struct
 * pointer as another, so their cost is only the call. The rest work on the first pointer field of
 * a struct: they read it, overwrite it, step it by a fixed stride, or index from it by position
 * times an element size. Allocation and release go through AllocateBytes and DeallocateBytes, and
 * each pair must pass the same count and element size: 24 for LightNodePtr slots, 64 for ArgRef
 * slots, 8 for node pointers and 32 for tree nodes. The construct helpers skip a null target.
 */
using System;
using SELLARIOCuda;

internal unsafe partial class Module1
{
    /// <summary>
    /// _Al is never read, so any pointer, including null, yields the same ceiling.
    /// </summary>
    internal static ulong ByteAllocatorMaxSize(std.ByteAllocator2* _Al)
    {
        // This limit equals ulong.MaxValue / 16, rounded down. It keeps a count times 16 within 64
        // bits.
        return 1152921504606846975ul;
    }

    internal static ulong ElementAllocatorMaxSize(std.ElementAllocator* _Al)
    {
        // This limit equals ulong.MaxValue / 80, rounded down, so a count times 80 bytes cannot
        // overflow a ulong.
        return 230584300921369395ul;
    }

    /// <summary>
    /// This returns the same ceiling as ByteAllocatorMaxSize, and the two must stay equal so that
    /// either one can bound the same allocation.
    /// </summary>
    internal static ulong ByteAllocatorMaxSizeAlt(std.ByteAllocator2* self)
    {
        return 1152921504606846975ul;
    }

    /// <summary>
    /// This matches ElementAllocatorMaxSize exactly, and the argument is not read.
    /// </summary>
    internal static ulong ElementAllocatorMaxSizeAlt(std.ElementAllocator* self)
    {
        return 230584300921369395ul;
    }

    /// <summary>
    /// The body is empty, so a call has no effect.
    /// </summary>
    internal static void DoNothing()
    {
    }

    /// <summary>
    /// The pointer is returned as given, with no dereference, so null comes back as null.
    /// </summary>
    internal static Vec4f* ReturnVec4fPtr(Vec4f* _Val)
    {
        return _Val;
    }

    internal static Vec4f* ReturnVec4fPtrAlt(Vec4f* _Ptr)
    {
        return _Ptr;
    }

    internal static Vec4f* ReturnVec4fArg(Vec4f* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The vector allocator is reinterpreted as the iterator base that UninitializedCopyVec4f
    /// takes, and that routine's result is returned unchanged.
    /// </summary>
    internal static Vec4f* UninitVec4fCopy(std.VectorAllocator* self, std.Vec4fIterator _First, std.Vec4fIterator _Last, Vec4f* _Ptr)
    {
        return UninitializedCopyVec4f(_First, _Last, _Ptr, (std.IteratorBase*)self);
    }

    internal static LightDefinition* ReturnLightPtr(LightDefinition* _Val)
    {
        return _Val;
    }

    internal static LightDefinition* ReturnLightPtrAlt(LightDefinition* _Ptr)
    {
        return _Ptr;
    }

    internal static void ConstructLightAt(std.LightIteratorBase* allocator, LightDefinition* _Ptr, LightDefinition* source)
    {
        // A null target is skipped silently, and nothing is constructed there.
        if (_Ptr != null)
        {
            // source is forwarded without a null check, so it must point at a valid light whenever
            // _Ptr is non-null.
            CopyConstructLight(_Ptr, source);
        }
    }

    /// <summary>
    /// This behaves the same as ConstructLightAt: the allocator is not read, and a null _Ptr skips
    /// the copy.
    /// </summary>
    internal static void ConstructLightAtAlt(std.LightIteratorBase* allocator, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            CopyConstructLight(_Ptr, source);
        }
    }

    /// <summary>
    /// Only the pointer type of the allocator changes before it is forwarded, and the copy
    /// routine's return value is passed straight back.
    /// </summary>
    internal static LightDefinition* UninitLightCopy(std.LightVectorAllocator* self, std.LightIterator _First, std.LightIterator _Last, LightDefinition* _Ptr)
    {
        return UninitializedCopyLight(_First, _Last, _Ptr, (std.LightIteratorBase*)self);
    }

    /// <summary>
    /// Nothing is assigned: _Right is not read, and self is returned so that chained calls still
    /// work.
    /// </summary>
    internal static std.IteratorBase* IteratorEquals(std.IteratorBase* self, std.ByteAllocator2* _Right)
    {
        return self;
    }

    /// <summary>
    /// _Right is ignored and self is returned untouched, the same pattern as IteratorEquals.
    /// </summary>
    internal static std.LightIteratorBase* LightIteratorAssign(std.LightIteratorBase* self, std.ElementAllocator* _Right)
    {
        return self;
    }

    /// <summary>
    /// self is returned as given, and the node iterator in _Right is never read.
    /// </summary>
    internal static std.NodeAllocator2* NodeIteratorAssign(std.NodeAllocator2* self, std.NodeIterator2* _Right)
    {
        return self;
    }

    /// <summary>
    /// This takes raw Vec4f pointers instead of iterators, and the allocator is recast to the
    /// iterator base the range routine expects.
    /// </summary>
    internal static Vec4f* UninitVec4fRange(std.VectorAllocator* self, Vec4f* _First, Vec4f* _Last, Vec4f* _Ptr)
    {
        return UninitializedCopyVec4fRange(_First, _Last, _Ptr, (std.IteratorBase*)self);
    }

    /// <summary>
    /// No element in the range is touched and the allocator is not read, so an empty or null range
    /// is harmless.
    /// </summary>
    internal static void DestroyVec4fRange(Vec4f* _First, Vec4f* _Last, std.IteratorBase* _Al)
    {
    }

    /// <summary>
    /// This is the raw-pointer counterpart of UninitLightCopy, and it returns whatever
    /// UninitializedCopyLightRange returns.
    /// </summary>
    internal static LightDefinition* UninitLightRange(std.LightVectorAllocator* self, LightDefinition* _First, LightDefinition* _Last, LightDefinition* _Ptr)
    {
        return UninitializedCopyLightRange(_First, _Last, _Ptr, (std.LightIteratorBase*)self);
    }

    /// <summary>
    /// The body is empty, so the lights between _First and _Last keep their bytes after this call.
    /// </summary>
    internal static void DestroyLightRange(LightDefinition* _First, LightDefinition* _Last, std.LightIteratorBase* _Al)
    {
    }

    /// <summary>
    /// No new object is made here; the same address comes back.
    /// </summary>
    internal static std.IteratorBase* IteratorCopy(std.IteratorBase* self)
    {
        return self;
    }

    internal static std.LightIteratorBase* LightIteratorCopy(std.LightIteratorBase* self)
    {
        return self;
    }

    /// <summary>
    /// This returns self as given, so the caller and the result share one allocator.
    /// </summary>
    internal static std.ByteAllocator2* ByteAllocatorCopy(std.ByteAllocator2* self)
    {
        return self;
    }

    internal static std.ElementAllocator* ElementAllocatorCopy(std.ElementAllocator* self)
    {
        return self;
    }

    internal static std.IteratorBase* IteratorArg(std.IteratorBase* _Arg)
    {
        return _Arg;
    }

    internal static LightDefinition* LightArg(LightDefinition* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// This follows the same guard-then-copy path as ConstructLightAt, taking an element allocator
    /// in place of an iterator base.
    /// </summary>
    internal static void ConstructLightElement(std.ElementAllocator* _Al, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            CopyConstructLight(_Ptr, source);
        }
    }

    internal static LightDefinition* LightArgAlt(LightDefinition* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// This is the same as ConstructLightElement, and _Al is not read.
    /// </summary>
    internal static void ConstructLightElementAlt(std.ElementAllocator* _Al, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            CopyConstructLight(_Ptr, source);
        }
    }

    /// <summary>
    /// This is an identity pass-through, and null is returned unchanged.
    /// </summary>
    internal static std.LightIteratorBase* LightIteratorArg(std.LightIteratorBase* _Arg)
    {
        return _Arg;
    }

    internal static std.NodeAllocator2* NodeAllocatorArg(std.NodeAllocator2* _Arg)
    {
        return _Arg;
    }

    internal static std.ByteAllocator2* ByteAllocatorArg(std.ByteAllocator2* _Arg)
    {
        return _Arg;
    }

    internal static std.ElementAllocator* ElementAllocatorArg(std.ElementAllocator* _Arg)
    {
        return _Arg;
    }

    internal static std.NodeIterator2* NodeIteratorArg(std.NodeIterator2* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Neither the range, the allocator nor the tag is read, so this call has no effect.
    /// </summary>
    internal static void DestroyVec4fRangeTagged(Vec4f* first, Vec4f* last, std.IteratorBase* allocator, std.AllocatorTag tag)
    {
    }

    /// <summary>
    /// This is the light counterpart of DestroyVec4fRangeTagged and also has an empty body.
    /// </summary>
    internal static void DestroyLightRangeTagged(LightDefinition* first, LightDefinition* last, std.LightIteratorBase* allocator, std.AllocatorTag tag)
    {
    }

    internal static int* ReturnIntPtr(int* _Val)
    {
        return _Val;
    }

    internal static int* ReturnIntPtrAlt(int* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The node allocator in self plays no part, and only the int value is copied.
    /// </summary>
    internal static void AssignInt(std.NodeAllocator2* self, int* _Ptr, int* value)
    {
        // A null destination is ignored, but value itself is always read through and must not be
        // null.
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    /// <summary>
    /// Despite the name, self does not move: it is neither changed nor compared with _Right.
    /// </summary>
    internal static std.IteratorBase* IteratorAdvance(std.IteratorBase* self, std.IteratorBase* _Right)
    {
        return self;
    }

    internal static std.LightIteratorBase* LightIteratorAdvance(std.LightIteratorBase* self, std.LightIteratorBase* _Right)
    {
        return self;
    }

    internal static std.NodeAllocator2* NodeAllocatorAdvance(std.NodeAllocator2* self, std.NodeAllocator2* _Right)
    {
        return self;
    }

    internal static Vec4f* ReturnVec4fSource(Vec4f* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// This overwrites the pointer slot at _Dest with _Src, which may be null, and returns _Dest so
    /// the call can be chained; _Dest itself must be writable.
    /// </summary>
    internal static Vec4f** StoreVec4fPtr(Vec4f** _Dest, Vec4f* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    /// <summary>
    /// The guard and copy are the same as in ConstructLightElement, and allocator is not read.
    /// </summary>
    internal static void ConstructLightFromSource(std.ElementAllocator* allocator, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            CopyConstructLight(_Ptr, source);
        }
    }

    /// <summary>
    /// This is identical to ConstructLightFromSource.
    /// </summary>
    internal static void ConstructLightFromSourceAlt(std.ElementAllocator* allocator, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            CopyConstructLight(_Ptr, source);
        }
    }

    internal static LightDefinition* ReturnLightSource(LightDefinition* _Src)
    {
        return _Src;
    }

    /// <summary>
    /// This is the light counterpart of StoreVec4fPtr: one pointer write, after which _Dest is
    /// returned.
    /// </summary>
    internal static LightDefinition** StoreLightPtr(LightDefinition** _Dest, LightDefinition* _Src)
    {
        *_Dest = _Src;
        return _Dest;
    }

    /// <summary>
    /// This copies one int like AssignInt does, with a null destination skipped and a non-null
    /// value required.
    /// </summary>
    internal static void AssignIntAlt(std.NodeIterator2* _Al, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    internal static std.IteratorBase* IteratorArgAlt(std.IteratorBase* _Arg)
    {
        return _Arg;
    }

    internal static std.LightIteratorBase* LightIteratorArgAlt(std.LightIteratorBase* _Arg)
    {
        return _Arg;
    }

    internal static std.NodeAllocator2* NodeAllocatorArgAlt(std.NodeAllocator2* _Arg)
    {
        return _Arg;
    }

    internal static Vec4f* DereferenceVec4fIterator(std.Vec4fIterator* self)
    {
        // The iterator's first field is the element pointer, and that pointer is read directly.
        return *(Vec4f**)self;
    }

    /// <summary>
    /// As with the Vec4f iterator, the leading field is the element pointer and is returned without
    /// a bounds check.
    /// </summary>
    internal static LightDefinition* DereferenceLightIterator(std.LightIterator* self)
    {
        return *(LightDefinition**)self;
    }

    /// <summary>
    /// This reads the int pointer held at the start of the iterator and does not dereference it.
    /// </summary>
    internal static int* DereferenceIntIterator(std.IntIterator* self)
    {
        return *(int**)self;
    }

    /// <summary>
    /// first and last are not read, and the tag object comes back as given.
    /// </summary>
    internal static std._Really_trivial_ptr_iterator_tag* PointerIteratorTagPass(std._Really_trivial_ptr_iterator_tag* self, int** first, int** last)
    {
        return self;
    }

    /// <summary>
    /// This is a third copy of the AssignInt pattern, and self is not read.
    /// </summary>
    internal static void AssignIntFromNode(std.NodeIterator2* self, int* _Ptr, int* value)
    {
        if (_Ptr != null)
        {
            *_Ptr = *value;
        }
    }

    internal static Vec4f* ReturnVec4fArgAlt(Vec4f* _Arg)
    {
        return _Arg;
    }

    internal static LightDefinition* ReturnLightArgAlt(LightDefinition* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// allocator is not read, so only _Ptr and source decide the result.
    /// </summary>
    internal static void ConstructLightPrototype(std.LightIteratorBase* allocator, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            // This path uses ConstructLightDefinition, not CopyConstructLight like the
            // ConstructLightAt family does, so the two families are not interchangeable.
            ConstructLightDefinition(_Ptr, source);
        }
    }

    internal static Vec4f* ReturnVec4fArgTwo(Vec4f* _Arg)
    {
        return _Arg;
    }

    internal static LightDefinition* ReturnLightArgTwo(LightDefinition* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// This uses the same ConstructLightDefinition path as ConstructLightPrototype, with an element
    /// allocator that is ignored.
    /// </summary>
    internal static void ConstructLightPrototypeAlt(std.ElementAllocator* _Al, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            ConstructLightDefinition(_Ptr, source);
        }
    }

    /// <summary>
    /// This is identical to ConstructLightPrototypeAlt.
    /// </summary>
    internal static void ConstructLightPrototypeThird(std.ElementAllocator* allocator, LightDefinition* _Ptr, LightDefinition* source)
    {
        if (_Ptr != null)
        {
            ConstructLightDefinition(_Ptr, source);
        }
    }

    /// <summary>
    /// The body is empty, so the triangles from first to last and the allocator are left as they
    /// are.
    /// </summary>
    internal static void DestroyTriangleRange(std.TriangleAllocator* self, Triangle* first, Triangle* last)
    {
    }

    /// <summary>
    /// The triangle pointer is returned without a dereference.
    /// </summary>
    internal static Triangle* ReturnTrianglePtr(Triangle* _Val)
    {
        return _Val;
    }

    internal static Triangle* ReturnTrianglePtrAlt(Triangle* _Ptr)
    {
        return _Ptr;
    }

    internal static Triangle* ReturnTriangleArg(Triangle* _Arg)
    {
        return _Arg;
    }

    internal static Triangle* ReturnTriangleArgAlt(Triangle* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// The tag is returned as given, and the triangle range bounds are not read.
    /// </summary>
    internal static std._Really_trivial_ptr_iterator_tag* TrianglePointerIteratorTag(std._Really_trivial_ptr_iterator_tag* self, Triangle** first, Triangle** last)
    {
        return self;
    }

    internal static float fabsf(float _X)
    {
        // The value is widened to double for Math.Abs, then narrowed back. This is exact for every
        // float, and NaN stays NaN.
        return (float)Math.Abs((double)_X);
    }

    /// <summary>
    /// This does the same as fabsf; for example, -2.5f becomes 2.5f.
    /// </summary>
    internal static float AbsFloatAlt(float _Xx)
    {
        return (float)Math.Abs((double)_Xx);
    }

    /// <summary>
    /// The light storage is reinterpreted as a FloatBuffer and cleared through ClearFloatBuffer, so
    /// both must share the same leading layout.
    /// </summary>
    internal static void ClearLightStorage(std.LightStorage* self)
    {
        ClearFloatBuffer((std.FloatBuffer*)self);
    }

    internal static std.TreeNodeHead* TreeHeadOf(std.TreeNodePtr* self)
    {
        // The payload sits 16 bytes past the start of the node. Every TreeHeadOf-style helper in
        // this file uses the same offset, so changing the node layout means changing all of them
        // together.
        return (std.TreeNodeHead*)(*(byte**)self + 16);
    }

    internal static bool TreeIteratorNotEqual(std.TreeIterator* self, std.TreeIterator* _Right)
    {
        // Iterators compare by the node address they hold, never by the key, so two iterators are
        // equal only if they point at the same node.
        return *(void**)self != *(void**)_Right;
    }

    internal static std.TreeNodePtr* InsertFloatKey(std.FloatBuffer* self, std.TreeNodePtr* result, float3* _Keyval)
    {
        // The core routine fills result, which is then returned so the call can be chained.
        InsertFloatKeyCore(self, result, _Keyval);
        return result;
    }

    internal static std.LightNodePtr* Vec4fStorageAt(std.Vec4fStorage* self, ulong _Pos)
    {
        // Each slot is 24 bytes wide, so slot n starts at n * 24 bytes; for example, slot 3 is at
        // byte 72. The 24 matches AllocateVec4fBuckets and FreeVec4fBuckets, and the three must
        // stay in step.
        return (std.LightNodePtr*)(*(byte**)self + _Pos * 24ul);
    }

    /// <summary>
    /// All the work is done in TidyVec4fStorage, and this adds nothing before or after it.
    /// </summary>
    internal static void ClearVec4fStorage(std.Vec4fStorage* self)
    {
        TidyVec4fStorage(self);
    }

    /// <summary>
    /// Markers compare by the address they hold, so two markers into one block differ unless they
    /// hold the same address.
    /// </summary>
    internal static bool Vec4fMarkerNotEqual(std.Vec4fMarker* self, std.Vec4fMarker* _Right)
    {
        return *(void**)self != *(void**)_Right;
    }

    /// <summary>
    /// The held pointer moves forward by one 272-byte record in place, for example from offset 0 to
    /// 272. No end check is made, and AdvanceVec4fMarker uses the same step.
    /// </summary>
    internal static std.Vec4fPointerHolder* AdvancePointerHolder(std.Vec4fPointerHolder* self)
    {
        *(byte**)self += 272;
        return self;
    }

    /// <summary>
    /// This reads the stored address as a Room pointer without touching the Room, so a null holder
    /// field comes back as null.
    /// </summary>
    internal static SELLARIOCuda.Room* RoomFromHolder(std.Vec4fPointerHolder* self)
    {
        return *(SELLARIOCuda.Room**)self;
    }

    internal static std.ArgRef* LightStorageAt(std.LightStorageBase* self, ulong _Pos)
    {
        // Each slot is 64 bytes wide, so slot 2 starts at byte 128. The stride must match
        // AllocateLightBuckets and FreeLightBuckets.
        return (std.ArgRef*)(*(byte**)self + _Pos * 64ul);
    }

    /// <summary>
    /// This delegates entirely to TidyLightStorage.
    /// </summary>
    internal static void ClearLightStorageBase(std.LightStorageBase* self)
    {
        TidyLightStorage(self);
    }

    /// <summary>
    /// Only the first pointer-sized field of self is copied into result, so the two then refer to
    /// the same place.
    /// </summary>
    internal static std.Vec4fPointerHolder* CopyNodeSource(std.NodeSource* self, std.Vec4fPointerHolder* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static Triangle* TriangleAt(std.TriangleAllocator* self, ulong _Pos)
    {
        // Triangles are 12 bytes apart, so triangle 5 starts at byte 60. No bounds check is made,
        // so _Pos must be below the stored count.
        return (Triangle*)(*(byte**)self + _Pos * 12ul);
    }

    internal static bool IntIteratorNotEqual(std.IntIterator* self, std.IntIterator* _Right)
    {
        // This compares the raw int pointers, which is the end-of-range test for loops that use
        // AdvanceIntIterator.
        return *(void**)self != *(void**)_Right;
    }

    /// <summary>
    /// This steps the stored pointer by one 4-byte int in place, for example from address 100 to
    /// 104.
    /// </summary>
    internal static std.IntStorage* AdvanceIntStorage(std.IntStorage* self)
    {
        *(byte**)self += 4;
        return self;
    }

    /// <summary>
    /// This returns the current int pointer without reading the int it points at.
    /// </summary>
    internal static int* IntStorageHead(std.IntStorage* self)
    {
        return *(int**)self;
    }

    internal static SELLARIOCuda.Room* ReturnRoomPtr(SELLARIOCuda.Room* _Val)
    {
        return _Val;
    }

    internal static std.TreeNodeHead* ReturnTreeNodeHead(std.TreeNodeHead* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// This delegates entirely to TidyNodeStorage.
    /// </summary>
    internal static void ClearNodeStorage(std.NodeStorage* self)
    {
        TidyNodeStorage(self);
    }

    /// <summary>
    /// This uses the same 16-byte payload offset as TreeHeadOf.
    /// </summary>
    internal static std.TreeNodeHead* TreeHeadOfAlt(std.TreeNodePtr* self)
    {
        return (std.TreeNodeHead*)(*(byte**)self + 16);
    }

    /// <summary>
    /// This is the exact negation of TreeIteratorNotEqual, so it tests node identity.
    /// </summary>
    internal static bool TreeIteratorEqual(std.TreeIterator* self, std.TreeIterator* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    /// <summary>
    /// This copies one pointer from the link into result and returns result.
    /// </summary>
    internal static std.TreeNodePtr* CopyNodeLink(std.NodeLink* self, std.TreeNodePtr* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    /// <summary>
    /// Only the leading float of the table is set to 0, and _Hasharg and _Keyeqarg are not read.
    /// </summary>
    internal static std.HashTable* ResetHashTable(std.HashTable* self, std.HashKeyPolicy _Hasharg, std.FloatKeyComparer _Keyeqarg)
    {
        *(float*)self = 0f;
        return self;
    }

    /// <summary>
    /// The storage address is reused as the address of its first field, a pointer to the slot
    /// array.
    /// </summary>
    internal static std.LightNodePtr** Vec4fBucketHead(std.Vec4fBucketStorage* self)
    {
        return (std.LightNodePtr**)self;
    }

    internal static std.Vec4fBucketList* Vec4fBucketStorageCast(std.Vec4fBucketStorage* self)
    {
        return (std.Vec4fBucketList*)self;
    }

    /// <summary>
    /// The body is empty, so nothing is done per slot.
    /// </summary>
    internal static void DestroyVec4fStorageRange(std.Vec4fStorage* self, std.LightNodePtr* first, std.LightNodePtr* last)
    {
    }

    /// <summary>
    /// This is the 64-byte-slot counterpart of Vec4fBucketHead and performs the same
    /// reinterpretation.
    /// </summary>
    internal static std.ArgRef** LightBucketHead(std.LightBucketStorage* self)
    {
        return (std.ArgRef**)self;
    }

    internal static std.LightBucketList* LightBucketStorageCast(std.LightBucketStorage* self)
    {
        return (std.LightBucketList*)self;
    }

    /// <summary>
    /// This is the negation of Vec4fMarkerNotEqual.
    /// </summary>
    internal static bool Vec4fMarkerEqual(std.Vec4fMarker* self, std.Vec4fMarker* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    /// <summary>
    /// The 272-byte step must stay equal to the one in AdvancePointerHolder, because both walk the
    /// same records.
    /// </summary>
    internal static std.Vec4fMarker* AdvanceVec4fMarker(std.Vec4fMarker* self)
    {
        *(byte**)self += 272;
        return self;
    }

    internal static SELLARIOCuda.Room* RoomFromHolderAlt(std.Vec4fPointerHolder* self)
    {
        return *(SELLARIOCuda.Room**)self;
    }

    /// <summary>
    /// Only _Parg is stored, and _Pvector is not read.
    /// </summary>
    internal static std.Vec4fPointerHolder* AssignRoomHolder(std.Vec4fPointerHolder* self, SELLARIOCuda.Room* _Parg, std._Container_base0* _Pvector)
    {
        *(SELLARIOCuda.Room**)self = _Parg;
        return self;
    }

    /// <summary>
    /// The body is empty, so the ArgRef slots in the range are left untouched.
    /// </summary>
    internal static void DestroyLightNodeRange(std.LightStorageBase* self, std.ArgRef* first, std.ArgRef* last)
    {
    }

    internal static std.IteratorTag* ReturnIteratorTag(std.IteratorTag* self)
    {
        return self;
    }

    /// <summary>
    /// The body is empty, so neither self nor _Al changes.
    /// </summary>
    internal static void InitTreeAllocatorBase(std.TreeAllocatorBase* self, std.TreeComparer* _Al)
    {
    }

    internal static void InitTreeStorage(std.TreeStorage* self, std.Float3Allocator* _Al)
    {
    }

    /// <summary>
    /// Two int iterators are equal only when they hold the same address.
    /// </summary>
    internal static bool IntIteratorEqual(std.IntIterator* self, std.IntIterator* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    /// <summary>
    /// This is the same 4-byte in-place step as AdvanceIntStorage.
    /// </summary>
    internal static std.IntIterator* AdvanceIntIterator(std.IntIterator* self)
    {
        *(byte**)self += 4;
        return self;
    }

    /// <summary>
    /// This returns the held int pointer and does not dereference it.
    /// </summary>
    internal static int* IntIteratorHead(std.IntIterator* self)
    {
        return *(int**)self;
    }

    internal static void InitIntAllocator(std.IntAllocator* self, std.NodeAllocator2* _Al)
    {
    }

    internal static void FreeTreeAllocator(std.TreeAllocator* self)
    {
        // A tree node is released as a single 32-byte element. The count of 1 and the size of 32
        // must match how the node was allocated.
        DeallocateBytes(*(void**)self, 1ul, 32ul);
    }

    /// <summary>
    /// The payload sits at the same 16-byte offset used by TreeHeadOf.
    /// </summary>
    internal static std.TreeNodeHead* NodeIteratorHead(std.NodeIteratorStorage* self)
    {
        return (std.TreeNodeHead*)(*(byte**)self + 16);
    }

    internal static bool TreeIteratorCopyNotEqual(std.TreeIteratorCopy* self, std.TreeIteratorCopy* _Right)
    {
        return *(void**)self != *(void**)_Right;
    }

    /// <summary>
    /// The node pointer overwrites the first field, and _Plist is not read.
    /// </summary>
    internal static std.TreeNodePtr* AssignTreeNodePtr(std.TreeNodePtr* self, std.TreeNode* _Pnode, std.TreeNodeList* _Plist)
    {
        *(std.TreeNode**)self = _Pnode;
        return self;
    }

    internal static std.TreeNodeHead* TreeIteratorHead(std.TreeIterator* self)
    {
        return (std.TreeNodeHead*)(*(byte**)self + 16);
    }

    /// <summary>
    /// The node address is reused as the address of its first field.
    /// </summary>
    internal static std.TreeNode** TreeNodeHandle(std.TreeNode* _Pnode)
    {
        return (std.TreeNode**)_Pnode;
    }

    internal static std.TreeNode** TreeNodeStorageHandle(std.TreeNodeStorage* self)
    {
        return (std.TreeNode**)self;
    }

    internal static std.TreeNodeList* TreeNodeListFromStorage(std.TreeNodeStorage* self)
    {
        return (std.TreeNodeList*)self;
    }

    /// <summary>
    /// The node found through the first field is released with the same 1 × 32 sizes as
    /// FreeTreeAllocator.
    /// </summary>
    internal static void FreeTreeNodeStorage(std.TreeNodeStorage* self)
    {
        DeallocateBytes(*(void**)self, 1ul, 32ul);
    }

    internal static std.TreeNode** TreeNodeHandleAlt(std.TreeNode* _Pnode)
    {
        return (std.TreeNode**)_Pnode;
    }

    /// <summary>
    /// This delegates to TidyNodeLink.
    /// </summary>
    internal static void ClearNodeLink(std.NodeLink* self)
    {
        TidyNodeLink(self);
    }

    internal static float* FloatBufferPtr(std.FloatBuffer* self)
    {
        return (float*)self;
    }

    internal static bool HashKeysNotEqual(std.HashTable* self, float3* _Keyval1, float3* _Keyval2)
    {
        // This is the plain negation of Float3KeysEqual, so it defines inequality by exactly the
        // same rule as the comparer.
        return !Float3KeysEqual(_Keyval1, _Keyval2);
    }

    internal static std.Vec4fBucketList* BucketAllocatorCast(std.BucketAllocator* self)
    {
        return (std.Vec4fBucketList*)self;
    }

    internal static void FreeVec4fBuckets(std.Vec4fBucketList* self, std.LightNodePtr* _Ptr, ulong _Count)
    {
        // The _Count given here must be the count the block was allocated with, not the number of
        // slots currently in use.
        DeallocateBytes(_Ptr, _Count, 24ul);
    }

    internal static std.LightNodePtr** Vec4fBucketHeadAlt(std.Vec4fBucketStorage* self)
    {
        return (std.LightNodePtr**)self;
    }

    internal static std.Vec4fNodeList* Vec4fBucketAllocatorCast(std.Vec4fBucketStorage* self)
    {
        return (std.Vec4fNodeList*)self;
    }

    internal static void ResetVec4fBucketStorage(std.Vec4fBucketStorage* self)
    {
    }

    internal static ulong Vec4fMaxCount(std.Vec4fStorage* self)
    {
        // This limit equals ulong.MaxValue / 24, rounded down, which matches the 24-byte slot
        // stride. A count above it would wrap when multiplied by 24.
        return 768614336404564650ul;
    }

    internal static std.LightBucketList* LightBucketAllocatorCast(std.LightBucketAllocator* self)
    {
        return (std.LightBucketList*)self;
    }

    /// <summary>
    /// 64 is the same size AllocateLightBuckets uses, and _Count must match the allocated count.
    /// </summary>
    internal static void FreeLightBuckets(std.LightBucketList* self, std.ArgRef* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 64ul);
    }

    internal static std.ArgRef** LightBucketHeadAlt(std.LightBucketStorage* self)
    {
        return (std.ArgRef**)self;
    }

    internal static std.LightBucketIterator* LightBucketAllocatorAlt(std.LightBucketStorage* self)
    {
        return (std.LightBucketIterator*)self;
    }

    /// <summary>
    /// The body is empty, so the storage is not changed.
    /// </summary>
    internal static void ResetLightBucketStorage(std.LightBucketStorage* self)
    {
    }

    internal static void NoOpVec4fMarker(std.Vec4fMarker* self, std.Vec4fMarker* other)
    {
    }

    /// <summary>
    /// This reads the marker's address as a Room pointer without dereferencing it.
    /// </summary>
    internal static SELLARIOCuda.Room* Vec4fMarkerRoom(std.Vec4fMarker* self)
    {
        return *(SELLARIOCuda.Room**)self;
    }

    /// <summary>
    /// This stores _Parg in the marker's first field, and _Pvector is not read.
    /// </summary>
    internal static std.Vec4fMarker* AssignVec4fMarkerRoom(std.Vec4fMarker* self, SELLARIOCuda.Room* _Parg, std._Container_base0* _Pvector)
    {
        *(SELLARIOCuda.Room**)self = _Parg;
        return self;
    }

    internal static ulong LightStorageMaxCount(std.LightStorageBase* self)
    {
        // This limit equals ulong.MaxValue / 64, rounded down, which matches the 64-byte light
        // slot.
        return 288230376151711743ul;
    }

    /// <summary>
    /// 8 bytes per slot pairs this with AllocateNodeBuckets; freeing 5 slots releases 5 × 8 = 40
    /// bytes.
    /// </summary>
    internal static void FreeNodeBuckets(std.NodeBucketAllocator* self, std.NodeIteratorStorage* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 8ul);
    }

    internal static std.NodeIteratorStorage** NodeBucketHead(std.NodeBucketStorage* self)
    {
        return (std.NodeIteratorStorage**)self;
    }

    internal static std.NodeBucketAllocator* NodeBucketAllocatorCast(std.NodeBucketStorage* self)
    {
        return (std.NodeBucketAllocator*)self;
    }

    internal static void ResetNodeBucketStorage(std.NodeBucketStorage* self)
    {
    }

    internal static void DestroyNodeRange(std.NodeStorage* self, std.NodeIteratorStorage* _First, std.NodeIteratorStorage* _Last)
    {
    }

    internal static std.TreeNodeList* Vec4fBucketAllocatorHandle(std.Vec4fBucketAllocator* self)
    {
        return (std.TreeNodeList*)self;
    }

    /// <summary>
    /// Equality means the same node address; the keys are never compared.
    /// </summary>
    internal static bool TreeIteratorCopyEqual(std.TreeIteratorCopy* self, std.TreeIteratorCopy* _Right)
    {
        return *(void**)self == *(void**)_Right;
    }

    /// <summary>
    /// This uses the shared 16-byte offset from the node start to its payload.
    /// </summary>
    internal static std.TreeNodeHead* TreeIteratorCopyHead(std.TreeIteratorCopy* self)
    {
        return (std.TreeNodeHead*)(*(byte**)self + 16);
    }

    /// <summary>
    /// This writes only the node pointer, and the list argument is not read.
    /// </summary>
    internal static std.TreeIterator* AssignTreeIterator(std.TreeIterator* self, std.TreeNode* _Pnode, std.TreeNodeList* _Plist)
    {
        *(std.TreeNode**)self = _Pnode;
        return self;
    }

    internal static std.TreeNodeList* TreeNodeListAlt(std.TreeNodeStorage* self)
    {
        return (std.TreeNodeList*)self;
    }

    /// <summary>
    /// _Pnode is released as one 32-byte node, and self is not read.
    /// </summary>
    internal static void FreeTreeNodeHandle(std.TreeNodeStorage* self, std.TreeNode* _Pnode)
    {
        DeallocateBytes(_Pnode, 1ul, 32ul);
    }

    internal static float* HashTableFloatPtr(std.HashTable* self)
    {
        return (float*)self;
    }

    internal static std.FloatKeyComparer* HashTableKeyComparer(std.HashTable* self)
    {
        return (std.FloatKeyComparer*)self;
    }

    /// <summary>
    /// The table address itself is passed as the key policy, and the result of HashFloat3Key is
    /// returned unchanged.
    /// </summary>
    internal static ulong HashKeyOf(std.HashTable* self, float3* _Keyval)
    {
        return HashFloat3Key((std.HashKeyPolicy*)self, _Keyval);
    }

    internal static std.Vec4fNodeList* BucketAllocatorListCast(std.BucketAllocator* self)
    {
        return (std.Vec4fNodeList*)self;
    }

    /// <summary>
    /// This returns the same 24-byte bound as Vec4fMaxCount, and the tag is not read.
    /// </summary>
    internal static ulong Vec4fBucketMaxCount(std.Vec4fBucketList* self, std.NilTag tag)
    {
        return 768614336404564650ul;
    }

    internal static std.LightNodePtr* AllocateVec4fBuckets(std.Vec4fBucketList* self, ulong _Count)
    {
        // The size passed here must be the same 24 that FreeVec4fBuckets passes back when it
        // releases this block.
        return (std.LightNodePtr*)AllocateBytes(_Count, 24ul, true);
    }

    internal static std.Vec4fNodeList* Vec4fBucketListCast(std.Vec4fBucketStorage* self)
    {
        return (std.Vec4fNodeList*)self;
    }

    internal static std.Vec4fBucketList* Vec4fBucketListHead(std.Vec4fBucketStorage* self)
    {
        return (std.Vec4fBucketList*)self;
    }

    /// <summary>
    /// This pairs with AllocateLightNodes, which also uses 24 bytes per slot.
    /// </summary>
    internal static void FreeLightNodeBuckets(std.LightNodeAllocator* self, std.LightNodePtr* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 24ul);
    }

    internal static std.LightBucketIterator* LightBucketAllocatorHandle(std.LightBucketAllocator* self)
    {
        return (std.LightBucketIterator*)self;
    }

    /// <summary>
    /// This is the 64-byte bound shared with LightStorageMaxCount.
    /// </summary>
    internal static ulong LightBucketMaxCount(std.LightBucketList* self, std.NilTag tag)
    {
        return 288230376151711743ul;
    }

    internal static std.ArgRef* AllocateLightBuckets(std.LightBucketList* self, ulong _Count)
    {
        // The count and the 64-byte size must be passed unchanged to FreeLightBuckets when this
        // block is released.
        return (std.ArgRef*)AllocateBytes(_Count, 64ul, true);
    }

    internal static std.LightBucketIterator* LightBucketAllocatorHandleAlt(std.LightBucketStorage* self)
    {
        return (std.LightBucketIterator*)self;
    }

    internal static std.LightBucketList* LightBucketListHead(std.LightBucketStorage* self)
    {
        return (std.LightBucketList*)self;
    }

    /// <summary>
    /// This pairs with AllocateLightBucketNodes, and the 64-byte size must match it.
    /// </summary>
    internal static void FreeLightBucketNodes(std.LightBucketAllocatorRef* self, std.ArgRef* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 64ul);
    }

    /// <summary>
    /// self is not read, so any comparer gives the same answer as Float3KeysEqual.
    /// </summary>
    internal static bool FloatKeysEqual(std.FloatKeyComparer* self, float3* _Left, float3* _Right)
    {
        return Float3KeysEqual(_Left, _Right);
    }

    internal static std.NodeBucketAllocator* NodeBucketAllocatorRef(std.LightBucketStorageRef* self)
    {
        return (std.NodeBucketAllocator*)self;
    }

    internal static std.LightBucketIteratorRef* NodeBucketIteratorRef(std.NodeBucketStorage* self)
    {
        return (std.LightBucketIteratorRef*)self;
    }

    internal static std.NodeIteratorRef* InsertNodeRange(std.NodeStorage* self, std.NodeIteratorRef* result, std.LightIteratorStorage _Where, ulong _Count, std.NodeIteratorStorage* _Val)
    {
        // The outcome of the insertion is written into result by the core routine, and result is
        // returned as given.
        InsertNodeRangeCore(self, result, _Where, _Count, _Val);
        return result;
    }

    internal static std.NodeIteratorStorage* NodeStorageAt(std.NodeStorage* self, ulong _Pos)
    {
        // Node slots are 8 bytes wide, one pointer each, so slot 4 is at byte 32. The stride
        // matches AllocateNodeBuckets and FreeNodeBuckets.
        return (std.NodeIteratorStorage*)(*(byte**)self + _Pos * 8ul);
    }

    internal static ulong NodeStorageMaxCount(std.NodeStorage* self)
    {
        // This limit equals ulong.MaxValue / 8, rounded down, which matches the 8-byte pointer
        // slot.
        return 2305843009213693951ul;
    }

    /// <summary>
    /// The first pointer of the node storage, the start of its slot array, is copied into result.
    /// </summary>
    internal static std.NodeIteratorRef* CopyNodeStorageIterator(std.NodeStorage* self, std.NodeIteratorRef* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    /// <summary>
    /// This pairs with AllocateNodeAllocator at 8 bytes per slot.
    /// </summary>
    internal static void FreeNodeAllocation(std.NodeAllocatorRef* self, std.NodeIteratorStorage* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 8ul);
    }

    internal static std.TreeNodeList* Vec4fBucketAllocatorCastAlt(std.Vec4fBucketAllocator* self)
    {
        return (std.TreeNodeList*)self;
    }

    internal static std.TreeIteratorCopy* AssignTreeIteratorCopy(std.TreeIteratorCopy* self, std.TreeNode* _Pnode, std.TreeNodeList* _Plist)
    {
        *(std.TreeNode**)self = _Pnode;
        return self;
    }

    /// <summary>
    /// The size is the count times 32 bytes, so 3 nodes release 96 bytes; _Count must match the
    /// allocation.
    /// </summary>
    internal static void FreeTreeNodeBuckets(std.NodeBucketListRef* self, std.TreeNode* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 32ul);
    }

    internal static std.NodeBucketListRef* TreeNodeBucketListCast(std.TreeNodeStorage* self)
    {
        return (std.NodeBucketListRef*)self;
    }

    /// <summary>
    /// self is not read, and _Pnode is freed as a single 32-byte node.
    /// </summary>
    internal static void FreeTreeAllocation(std.TreeAllocator* self, std.TreeNode* _Pnode)
    {
        DeallocateBytes(_Pnode, 1ul, 32ul);
    }

    /// <summary>
    /// This copies one pointer from the link into the node iterator storage.
    /// </summary>
    internal static std.NodeIteratorStorage* CopyNodeIteratorLink(std.NodeLink* self, std.NodeIteratorStorage* result)
    {
        *(void**)result = *(void**)self;
        return result;
    }

    internal static std.HashBucketData* HashBucketCast(std.HashBucket* self)
    {
        return (std.HashBucketData*)self;
    }

    internal static std.HashBucketData* HashBucketCastAlt(std.HashBucket* self)
    {
        return (std.HashBucketData*)self;
    }

    internal static float* HashBucketDataFloatPtr(std.HashBucketData* self)
    {
        return (float*)self;
    }

    internal static std.FloatKeyComparer* HashBucketDataComparer(std.HashBucketData* self)
    {
        return (std.FloatKeyComparer*)self;
    }

    internal static std.HashKeyPolicy* HashTableKeyPolicy(std.HashTable* self)
    {
        return (std.HashKeyPolicy*)self;
    }

    internal static std.Vec4fNodeList* BucketAllocatorListCastAlt(std.BucketAllocator* self)
    {
        return (std.Vec4fNodeList*)self;
    }

    internal static std.Vec4fBucketList* BucketAllocatorHandle(std.BucketAllocator* self)
    {
        return (std.Vec4fBucketList*)self;
    }

    /// <summary>
    /// This is the 24-byte slot bound, equal to Vec4fMaxCount, and _Al is not read.
    /// </summary>
    internal static ulong LightNodeMaxCount(std.LightNodeAllocator* _Al)
    {
        return 768614336404564650ul;
    }

    /// <summary>
    /// Requesting 10 slots asks AllocateBytes for 10 × 24 = 240 bytes; FreeLightNodeBuckets must
    /// later pass the same 10 and 24.
    /// </summary>
    internal static std.LightNodePtr* AllocateLightNodes(std.LightNodeAllocator* self, ulong _Count)
    {
        return (std.LightNodePtr*)AllocateBytes(_Count, 24ul, true);
    }

    internal static std.LightBucketIterator* LightBucketAllocatorCastAlt(std.LightBucketAllocator* self)
    {
        return (std.LightBucketIterator*)self;
    }

    internal static std.LightBucketList* LightBucketListCast(std.LightBucketAllocator* self)
    {
        return (std.LightBucketList*)self;
    }

    internal static ulong LightBucketMaxCountAlt(std.LightBucketAllocatorRef* _Al)
    {
        return 288230376151711743ul;
    }

    /// <summary>
    /// The 64-byte element size must be matched by FreeLightBucketNodes when this block is
    /// released.
    /// </summary>
    internal static std.ArgRef* AllocateLightBucketNodes(std.LightBucketAllocatorRef* self, ulong _Count)
    {
        return (std.ArgRef*)AllocateBytes(_Count, 64ul, true);
    }

    internal static std.LightBucketIteratorRef* LightBucketStorageIteratorRef(std.LightBucketStorageRef* self)
    {
        return (std.LightBucketIteratorRef*)self;
    }

    /// <summary>
    /// This stores _Parg in the iterator's first field, and _Pvector is not read.
    /// </summary>
    internal static std.NodeIteratorRef* AssignNodeIterator(std.NodeIteratorRef* self, std.NodeIteratorStorage* _Parg, std._Container_base0* _Pvector)
    {
        *(std.NodeIteratorStorage**)self = _Parg;
        return self;
    }

    internal static ulong NodeBucketMaxCount(std.NodeBucketAllocator* self, std.NilTag tag)
    {
        return 2305843009213693951ul;
    }

    internal static std.NodeIteratorStorage* AllocateNodeBuckets(std.NodeBucketAllocator* self, ulong _Count)
    {
        // The 8-byte element size here pairs with FreeNodeBuckets and FreeBucketNodes.
        return (std.NodeIteratorStorage*)AllocateBytes(_Count, 8ul, true);
    }

    internal static std.NodeIteratorStorage** NodeBucketHeadAlt(std.NodeBucketStorage* self)
    {
        return (std.NodeIteratorStorage**)self;
    }

    internal static std.NodeBucketAllocator* NodeBucketAllocatorCastTwo(std.NodeBucketStorage* self)
    {
        return (std.NodeBucketAllocator*)self;
    }

    /// <summary>
    /// This pairs with AllocateBucketNodes at 8 bytes per slot.
    /// </summary>
    internal static void FreeBucketNodes(std.BucketStorage* self, std.NodeIteratorStorage* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 8ul);
    }

    internal static std.NodeBucketListRef* Vec4fBucketAllocatorCastTwo(std.Vec4fBucketAllocator* self)
    {
        return (std.NodeBucketListRef*)self;
    }

    /// <summary>
    /// This overwrites the first field with the node pointer, and _Plist is not read.
    /// </summary>
    internal static std.NodeIteratorStorage* AssignNodeIteratorTree(std.NodeIteratorStorage* self, std.TreeNode* _Pnode, std.TreeNodeList* _Plist)
    {
        *(std.TreeNode**)self = _Pnode;
        return self;
    }

    /// <summary>
    /// Tree nodes are 32 bytes each here, the same as in FreeTreeNodeBuckets.
    /// </summary>
    internal static void FreeBucketTreeNodes(std.BucketAllocatorRef* self, std.TreeNode* _Ptr, ulong _Count)
    {
        DeallocateBytes(_Ptr, _Count, 32ul);
    }

    internal static std.HashKeyPolicy* HashBucketKeyPolicy(std.HashBucket* self)
    {
        return (std.HashKeyPolicy*)self;
    }

    internal static ulong LightNodeMaxCountAlt(std.LightNodeAllocator* self)
    {
        return 768614336404564650ul;
    }

    internal static ulong LightBucketMaxCountTwo(std.LightBucketAllocatorRef* self)
    {
        return 288230376151711743ul;
    }

    internal static std.NodeBucketAllocator* LightBucketStorageAllocatorRef(std.LightBucketStorageRef* self)
    {
        return (std.NodeBucketAllocator*)self;
    }

    /// <summary>
    /// The node slot address is stored in the light iterator's first field, and _Pvector is not
    /// read.
    /// </summary>
    internal static std.LightIteratorStorage* AssignLightIterator(std.LightIteratorStorage* self, std.NodeIteratorStorage* _Parg, std._Container_base0* _Pvector)
    {
        *(std.NodeIteratorStorage**)self = _Parg;
        return self;
    }

    internal static ulong NodeAllocatorMaxCount(std.NodeAllocatorRef* _Al)
    {
        return 2305843009213693951ul;
    }

    internal static std.LightBucketIteratorRef* NodeBucketIteratorRefAlt(std.NodeBucketStorage* self)
    {
        return (std.LightBucketIteratorRef*)self;
    }

    internal static void DestroyNodeStorageRange(std.NodeStorage* self, std.NodeIteratorStorage* first, std.NodeIteratorStorage* last)
    {
    }

    /// <summary>
    /// 8 bytes per slot must match FreeNodeAllocation.
    /// </summary>
    internal static std.NodeIteratorStorage* AllocateNodeAllocator(std.NodeAllocatorRef* self, ulong _Count)
    {
        return (std.NodeIteratorStorage*)AllocateBytes(_Count, 8ul, true);
    }

    internal static std.LightBucketIteratorRef* LightBucketStorageIteratorRefAlt(std.LightBucketStorageRef* self)
    {
        return (std.LightBucketIteratorRef*)self;
    }

    /// <summary>
    /// The pointer moves by _Off whole 8-byte slots, and a negative offset moves it back; for
    /// example, _Off = -2 moves it 16 bytes toward the start.
    /// </summary>
    internal static std.NodeIteratorRef* OffsetNodeIterator(std.NodeIteratorRef* self, long _Off)
    {
        *(byte**)self += _Off * 8L;
        return self;
    }

    internal static std.NodeIteratorStorage* AllocateBucketNodes(std.BucketStorage* self, ulong _Count)
    {
        return (std.NodeIteratorStorage*)AllocateBytes(_Count, 8ul, true);
    }

    /// <summary>
    /// This uses the same 8-byte step as OffsetNodeIterator, so both kinds of iterator walk the
    /// same pointer slots.
    /// </summary>
    internal static std.LightIteratorStorage* OffsetLightIterator(std.LightIteratorStorage* self, long _Off)
    {
        *(byte**)self += _Off * 8L;
        return self;
    }

    internal static std.LightNodePtr* ReturnLightNodePtr(std.LightNodePtr* _Val)
    {
        return _Val;
    }

    internal static std.LightNodePtr* ReturnLightNodePtrAlt(std.LightNodePtr* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// A null target skips the copy, and source is not checked for null.
    /// </summary>
    internal static void ConstructLightNodePtr(std.Vec4fBucketList* allocator, std.LightNodePtr* _Ptr, std.LightNodePtr* source)
    {
        if (_Ptr != null)
        {
            CopyConstructLightNodePtr(_Ptr, source);
        }
    }

    internal static void ConstructLightNodePtrAlt(std.Vec4fBucketList* allocator, std.LightNodePtr* _Ptr, std.LightNodePtr* source)
    {
        if (_Ptr != null)
        {
            CopyConstructLightNodePtr(_Ptr, source);
        }
    }

    internal static std.ArgRef* ReturnLightNode(std.ArgRef* _Val)
    {
        return _Val;
    }

    internal static std.ArgRef* ReturnLightNodeAlt(std.ArgRef* _Ptr)
    {
        return _Ptr;
    }

    /// <summary>
    /// The core routine writes the outcome into result, and result is returned as given.
    /// </summary>
    internal static std.HashIterator* InsertHashIterator(std.LightStorage* self, std.HashIterator* result, float3* _Keyval)
    {
        InsertHashIteratorCore(self, result, _Keyval);
        return result;
    }

    internal static bool TreeComparerNever(std.TreeComparer* _Left, std.TreeComparer* _Right)
    {
        // This always returns false, so callers that compare through it never treat two comparers
        // as interchangeable.
        return false;
    }

    /// <summary>
    /// This always returns false, whatever the two allocators are.
    /// </summary>
    internal static bool TreeAllocatorTraitsNever(std.Float3Allocator* _Left, std.Float3Allocator* _Right)
    {
        return false;
    }

    internal static void DestroyFloat3Range(float3* _First, ulong _Count, std.Float3Allocator* _Al)
    {
        // This forwards to the core routine with a default tag. A count of 0 is passed through
        // unchanged.
        DestroyFloat3RangeCore(_First, _Count, _Al, default(std.AllocTag));
    }

    /// <summary>
    /// This is a constant false, and neither allocator is read.
    /// </summary>
    internal static bool NodeAllocatorNever(std.NodeAllocator2* _Left, std.NodeAllocator2* _Right)
    {
        return false;
    }

    internal static SELLARIOCuda.Room* ReturnRoomPtrAlt(SELLARIOCuda.Room* _Val)
    {
        return _Val;
    }

    internal static std.TreeNodeHead* ReturnTreeNodeHeadAlt(std.TreeNodeHead* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// The payload head is read as the float3 key, so, together with TreeHeadOf, the key starts 16
    /// bytes into a tree node.
    /// </summary>
    internal static float3* TreeNodeHeadAsFloat3(std.TreeNodeHead* _Val)
    {
        return (float3*)_Val;
    }

    /// <summary>
    /// _Right is not read, and self is returned unchanged.
    /// </summary>
    internal static std.NodeAllocatorRef* AssignNodeAllocatorTag(std.NodeAllocatorRef* self, std.IteratorTag* _Right)
    {
        return self;
    }
}
