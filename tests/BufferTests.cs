/*
 * Tests Module1's buffer, redirect, UTF-8 and tracking helpers on raw memory that is read back by
 * offset. The layouts are 20-byte aw buffers (data, size, capacity and two more ints), 16-byte
 * save redirects, 32-byte L_UTF8 converters with scratch pointers at 8 and 24, and 12-byte string
 * buffers. After a free or a resource removal, the last error shows whether a block or a listing
 * was still alive.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

public unsafe class BufferTests {
    private const int ENOENT = 2;
    private const int EINVAL = 22;

    private static void Assign(byte* buffer, string text) {
        byte[] bytes = Encoding.UTF8.GetBytes(text);

        fixed (byte* data = bytes) {
            Assert.Equal(1, Module1.BufferAssign((aw*)buffer, data, (uint)bytes.Length));
        }
    }

    private static string Text(byte* data, int length) {
        return Encoding.UTF8.GetString(data, length);
    }

    [Fact]
    public void SaveRedirectKeepsTheBufferAndStopWritesItBack() {
        byte* buffer = stackalloc byte[20];
        byte* self = stackalloc byte[16];
        var save = (CRedirectSaveToBuffer*)self;
        int result;

        // A successful Init reports 1 through result, sets the active flag at 4 and stores the
        // buffer's address at 8.
        Module1.RedirectSaveToBufferInit(save, (aw*)buffer, 0, &result, null);
        Assert.Equal(1, result);
        Assert.Equal(1, *(int*)(self + 4));
        Assert.True(*(byte**)(self + 8) == buffer);
        Module1.RedirectSaveToBufferStop(save, (aw*)buffer);

        Assign(buffer, "ten bytes!");
        byte* data = *(byte**)buffer;
        Assert.Equal(1, Module1.RedirectSaveToBufferStart(save, (aw*)buffer, 0, null));
        Assert.True(*(byte**)(self + 12) == data);

        *(byte**)buffer = null;
        *(int*)(buffer + 4) = 0;
        *(int*)(buffer + 8) = 0;
        // The buffer was cleared first, so what Stop leaves in it can only come from the redirect:
        // the same block, with size and capacity both 10.
        Module1.RedirectSaveToBufferStop(save, (aw*)buffer);
        Assert.True(*(byte**)buffer == data);
        Assert.Equal(10, *(int*)(buffer + 4));
        Assert.Equal(10, *(int*)(buffer + 8));
        Assert.Equal(0, *(int*)(self + 4) | *(int*)(self + 8) | *(int*)(self + 12));

        Module1.BufferFree((aw*)buffer);
    }

    [Fact]
    public void SaveRedirectRefusesSizeWithoutDataAndDestroyEndsALiveOne() {
        byte* buffer = stackalloc byte[20];
        byte* self = stackalloc byte[16];
        var save = (CRedirectSaveToBuffer*)self;
        int result;

        *(int*)(buffer + 4) = 5;
        // A size of 5 with no data pointer is refused: the result is negative and all four ints
        // stay zero. Destroy must then accept the never-started redirect.
        Module1.RedirectSaveToBufferInit(save, (aw*)buffer, 0, &result, null);
        Assert.True(result < 0);
        Assert.Equal(0, *(int*)self | *(int*)(self + 4) | *(int*)(self + 8) | *(int*)(self + 12));
        Module1.RedirectSaveToBufferDestroy(save);

        *(int*)(buffer + 4) = 0;
        Assert.Equal(1, Module1.RedirectSaveToBufferStart(save, (aw*)buffer, 1, null));
        void* live = *(void**)self;
        Module1.RedirectSaveToBufferDestroy(save);
        Assert.Equal(0, *(int*)(self + 4) | *(int*)(self + 8));
        // The handle saved before Destroy can no longer be stopped, which shows Destroy ended the
        // live redirect.
        Assert.True(Module1.L_StopRedirectToBuffer(live, null, null, null) < 0);
    }

    [Theory]
    [InlineData("plain text")]
    [InlineData("accentué déjà")]
    [InlineData("four bytes: \U0001F600")]
    public void TextRoundTripsThroughUtf8(string text) {
        byte* self = stackalloc byte[32];
        var utf8 = (L_UTF8*)self;
        int result;

        fixed (char* wide = text) {
            uint length = uint.MaxValue;
            // On return length holds the UTF-8 byte count, which is checked by decoding exactly
            // that many bytes.
            sbyte* narrow = Module1.WideToUtf8(utf8, wide, &length, &result);

            Assert.Equal(1, result);
            Assert.Equal(text, Text((byte*)narrow, (int)length));
            // Converting the same text again must give back the same pointer, because the narrow
            // scratch buffer is reused while it is large enough.
            Assert.True(Module1.WideToUtf8(utf8, wide, &result) == narrow);

            Assert.Equal(text, new string(Module1.Utf8ToWide(utf8, narrow, &result)));
            Assert.Equal(1, result);
            // Here length goes in as the UTF-8 byte count and comes back in UTF-16 units, so the
            // emoji case counts as two.
            char* back = Module1.Utf8ToWide(utf8, narrow, &length, &result);
            Assert.Equal(text, new string(back, 0, (int)length));
        }

        Module1.L_LocalFree(*(void**)(self + 8), 0, null);
        Module1.L_LocalFree(*(void**)(self + 24), 0, null);
    }

    [Fact]
    public void NullEmptyAndMalformedText() {
        byte* self = stackalloc byte[32];
        var utf8 = (L_UTF8*)self;
        // 0xC3 opens a two-byte UTF-8 sequence, but 0x28 is not a continuation byte. The wide text
        // is a high surrogate with no low surrogate after it.
        sbyte* malformed = stackalloc sbyte[] { unchecked((sbyte)0xC3), 0x28, 0 };
        char* lone = stackalloc char[] { '\uD800', 'a', '\0' };
        sbyte empty = 0;
        char emptyWide = '\0';
        int result;
        uint length = uint.MaxValue;

        Assert.True(Module1.Utf8ToWide(utf8, null, &result) == null);
        Assert.Equal(1, result);
        Assert.True(Module1.WideToUtf8(utf8, null, &result) == null);
        Assert.Equal(1, result);

        Assert.Equal("", new string(Module1.Utf8ToWide(utf8, &empty, &length, &result)));
        Assert.Equal(0u, length);
        Assert.Equal(1, result);
        length = uint.MaxValue;
        Assert.Equal(0, *Module1.WideToUtf8(utf8, &emptyWide, &length, &result));
        Assert.Equal(0u, length);
        Assert.Equal(1, result);

        // Malformed UTF-8 yields empty text with result 0, while the lone surrogate below yields
        // an empty narrow string and a negative code.
        Assert.Equal("", new string(Module1.Utf8ToWide(utf8, malformed, &result)));
        Assert.Equal(0, result);
        length = uint.MaxValue;
        Assert.Equal(0, *Module1.WideToUtf8(utf8, lone, &length, &result));
        Assert.Equal(-1851, result);

        Module1.L_LocalFree(*(void**)(self + 8), 0, null);
        Module1.L_LocalFree(*(void**)(self + 24), 0, null);
    }

    [Fact]
    public void BuffersAssignGrowAndMove() {
        byte* source = stackalloc byte[20];
        byte* target = stackalloc byte[20];

        Assign(source, "hello");
        Assign(source, "hi");
        Assert.Equal("hi", Text(*(byte**)source, *(int*)(source + 4)));

        Assert.True(Module1.BufferGrow((aw*)source, 10u) != null);
        // BufferGrow adds room for 10 bytes past the used size of 2, so the capacity becomes 12
        // and the text stays.
        Assert.Equal(12, *(int*)(source + 8));
        Assert.Equal("hi", Text(*(byte**)source, *(int*)(source + 4)));

        Assign(target, "old");
        byte* old = *(byte**)target;
        byte* data = *(byte**)source;
        *(int*)(source + 12) = 7;
        *(int*)(source + 16) = 9;
        // The data, size and capacity move to the target and are zeroed in the source. The ints at
        // 12 and 16, set to 7 and 9, are copied but stay in the source.
        Module1.BufferMoveFrom((aw*)target, (aw*)source);
        Assert.True(*(byte**)target == data);
        Assert.Equal(new[] { 2, 12, 7, 9 }, new[] { *(int*)(target + 4), *(int*)(target + 8), *(int*)(target + 12), *(int*)(target + 16) });
        Assert.True(*(byte**)source == null);
        Assert.Equal(new[] { 0, 0, 7, 9 }, new[] { *(int*)(source + 4), *(int*)(source + 8), *(int*)(source + 12), *(int*)(source + 16) });
        // Freeing the target's former block fails with EINVAL, which shows MoveFrom released it.
        Module1.L_LocalFree(old, 0, null);
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());

        Module1.BufferFree((aw*)target);
    }

    [Fact]
    public void StringCopyReplacesTheTextAndEndsItWithAZero() {
        byte* text = stackalloc byte[12];
        sbyte* longer = stackalloc sbyte[] { (sbyte)'l', (sbyte)'o', (sbyte)'n', (sbyte)'g' };

        Assert.Equal(1, Module1.BufferStringCopy((CBufferString*)text, longer, 4u));
        // Copying a shorter text over a longer one must set the length to 2 and end it with a
        // zero, so the read gives "ng" and stops before the old bytes.
        Assert.Equal(1, Module1.BufferStringCopy((CBufferString*)text, longer + 2, 2u));
        Assert.Equal(2, *(int*)(text + 4));
        Assert.Equal("ng", new string(*(sbyte**)text));

        Module1.BufferFree((aw*)text);
    }

    [Fact]
    public void TrackedPointersAreListedUntilReleasedAndFreed() {
        aw* buffer = (aw*)Module1.L_LocalAlloc(1u, 20u, 0, null);
        Assign((byte*)buffer, "block");
        byte* block = *(byte**)buffer;

        Assert.True(Module1.TrackBuffer(0, null, buffer) == buffer);
        Assert.True(Module1.TrackBuffer(0, null, null) == null);
        // Removing the buffer by hand succeeds with last error 0, which shows TrackBuffer listed
        // it.
        Module1.L_ResourceRemove(RESOURCE_TYPE.RES_TYPE_BUFFER, buffer, 0, null);
        Assert.Equal(0, Marshal.GetLastWin32Error());

        Module1.TrackBuffer(0, null, buffer);
        Module1.ReleaseTrackedBuffer(0, null, buffer);
        Module1.ReleaseTrackedBuffer(0, null, null);
        // After the release the buffer is no longer listed, and both its block and the aw itself
        // are already freed. Releasing null is ignored.
        Module1.L_ResourceRemove(RESOURCE_TYPE.RES_TYPE_BUFFER, buffer, 0, null);
        Assert.Equal(ENOENT, Marshal.GetLastWin32Error());
        Module1.L_LocalFree(block, 0, null);
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());
        Module1.L_LocalFree(buffer, 0, null);
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());

        // Tracked objects are likewise unlisted and freed by their release call, and tracked
        // callbacks are freed by theirs.
        CTrackedObject* tracked = Module1.TrackObject(0, null, (CTrackedObject*)Module1.L_LocalAlloc(1u, 4u, 0, null));
        Module1.ReleaseTrackedObject(0, null, tracked);
        Module1.L_ResourceRemove(RESOURCE_TYPE.RES_TYPE_BUFFER, tracked, 0, null);
        Assert.Equal(ENOENT, Marshal.GetLastWin32Error());
        Module1.L_LocalFree(tracked, 0, null);
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());

        CBindStatusCallback* callback = Module1.TrackCallback(0, null, (CBindStatusCallback*)Module1.L_LocalAlloc(1u, 4u, 0, null));
        Module1.ReleaseTrackedCallback(0, null, callback);
        Module1.L_LocalFree(callback, 0, null);
        Assert.Equal(EINVAL, Marshal.GetLastWin32Error());
    }
}
