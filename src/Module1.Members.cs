using System;

internal unsafe partial class Module1 {
    /// <summary>
    /// Frees the buffer's block and leaves it with no data, size or capacity.
    /// </summary>
    internal static unsafe void BufferFree(aw* self) {
        void* data = *(void**)self;

        if (data != null) {
            L_LocalFree(data, 0, null);
        }

        *(void**)self = null;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
    }

    /// <summary>
    /// Makes the capacity at offset 8 at least uNeeded, keeping the contents and the used size.
    /// Returns the data pointer, or null with the buffer unchanged when the block cannot grow.
    /// </summary>
    internal static unsafe byte* BufferReserve(aw* self, uint uNeeded) {
        byte* data = *(byte**)self;

        if (uNeeded <= (uint)(*(int*)((nint)self + 8))) {
            return data;
        }

        data = (byte*)L_LocalRealloc(data, uNeeded, 0, null);

        if (data != null) {
            *(byte**)self = data;
            *(int*)((nint)self + 8) = (int)uNeeded;
        }

        return data;
    }

    /// <summary>
    /// Appends len bytes after the used size. Returns 1, or -1 when there is no memory for them.
    /// </summary>
    internal static unsafe int BufferAppend(aw* self, byte* p, uint len) {
        uint size = (uint)(*(int*)((nint)self + 4));

        if (len == 0u) {
            return 1;
        }

        byte* data = BufferReserve(self, size + len);

        if (data == null) {
            return -1;
        }

        memmove(data + size, p, len);
        *(int*)((nint)self + 4) = (int)(size + len);

        return 1;
    }

    /// <summary>
    /// The string buffer holds its data, length and capacity where aw does, so it appends the same
    /// way.
    /// </summary>
    internal static unsafe int BufferStringAppend(CBufferStringBase* self, sbyte* p, uint len) {
        return BufferAppend((aw*)self, (byte*)p, len);
    }

    /// <summary>
    /// Puts a zero after the text without counting it in the length. Returns 1, or -1 when there is
    /// no room for it.
    /// </summary>
    internal static unsafe int BufferStringTerminate(CBufferString* self) {
        uint length = (uint)(*(int*)((nint)self + 4));
        byte* data = BufferReserve((aw*)self, length + 1u);

        if (data == null) {
            return -1;
        }

        data[length] = 0;

        return 1;
    }

    /// <summary>
    /// The narrow scratch buffer of L_UTF8, with its capacity in bytes at offset 4.
    /// </summary>
    internal static unsafe sbyte* NarrowScratchReserve(CNarrowScratchBuffer* self, uint count, int keep) {
        return (sbyte*)GrowScratch(self, count, 1u, keep);
    }

    /// <summary>
    /// The wide scratch buffer of L_UTF8, with its capacity in wide chars at offset 4.
    /// </summary>
    internal static unsafe char* WideScratchReserve(CWideScratchBuffer* self, uint count, int keep) {
        return (char*)GrowScratch(self, count, 2u, keep);
    }

    /// <summary>
    /// A scratch buffer is reused while count fits the capacity it records at offset 4, so it only
    /// grows. The old contents are kept only when keep is nonzero; on failure the buffer stays as
    /// it was and null is returned.
    /// </summary>
    private static unsafe void* GrowScratch(void* self, uint count, uint unitSize, int keep) {
        void* data = *(void**)self;

        if (data != null && count <= (uint)(*(int*)((nint)self + 4))) {
            return data;
        }

        void* grown = keep != 0 ? L_LocalRealloc(data, count * unitSize, 0, null) : L_LocalAlloc(count, unitSize, 0, null);

        if (grown == null) {
            return null;
        }

        if (keep == 0 && data != null) {
            L_LocalFree(data, 0, null);
        }

        *(void**)self = grown;
        *(int*)((nint)self + 4) = (int)count;

        return grown;
    }

    /// <summary>
    /// Ends an active save redirect, handing the buffer back through the outs that are given, and
    /// clears the active flag, the buffer and the data pointer. An idle one is left alone.
    /// </summary>
    internal static unsafe void RedirectSaveToBufferStop(CRedirectSaveToBuffer* self, byte** ppData, uint* puSize, uint* puCapacity) {
        if (*(int*)((nint)self + 4) != 0) {
            L_StopRedirectToBuffer(*(void**)self, ppData, puSize, puCapacity);

            *(int*)((nint)self + 4) = 0;
            *(int*)((nint)self + 8) = 0;
            *(int*)((nint)self + 12) = 0;
        }
    }

    /// <summary>
    /// data is the address of the tagRECT that gathers the borders. It grows to take in the bounds
    /// at offset 8 of the header and of the drawing records that carry one, and 1 is returned so
    /// the enumeration goes on.
    /// </summary>
    internal static unsafe int AddMetaFileRecordBorders(int data, tagENHMETARECORD* lpmr) {
        int* rect = (int*)data;
        int* bounds = (int*)((nint)lpmr + 8);

        if (!HasBounds(*(int*)lpmr) || bounds[2] < bounds[0] || bounds[3] < bounds[1]) {
            return 1;
        }

        if (rect[0] >= rect[2] || rect[1] >= rect[3]) {
            for (int index = 0; index < 4; index++) {
                rect[index] = bounds[index];
            }
        } else {
            rect[0] = Math.Min(rect[0], bounds[0]);
            rect[1] = Math.Min(rect[1], bounds[1]);
            rect[2] = Math.Max(rect[2], bounds[2]);
            rect[3] = Math.Max(rect[3], bounds[3]);
        }

        return 1;
    }

    /// <summary>
    /// The record types that start with a bounds rectangle: the header, the poly shapes, the
    /// ellipse to pie shapes, the blits and the text outputs.
    /// </summary>
    private static bool HasBounds(int type) {
        return (type >= 1 && type <= 8) || (type >= 42 && type <= 47) || type == 76 || type == 77 || type == 80 || type == 81 || (type >= 83 && type <= 92);
    }
}
