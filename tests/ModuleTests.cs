/*
 * Checks Module1's helpers in a 32-bit process: C string search, GUID comparison, SendMessage
 * failure through the last Win32 error, and holder structs that each store one pointer. The holder
 * test reuses one pointer-sized local as the holder's storage, so each Init writes into it and the
 * asserts read it back.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

// The kernel stand-in keeps one memory total, one set of tables and one list for the process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class ModuleTests {
    [Fact]
    public void RunsAsA32BitProcess() {
        Assert.Equal(4, IntPtr.Size);
    }

    [Fact]
    public void StrchrFindsTheCharacterOrTheTerminator() {
        sbyte* text = stackalloc sbyte[] { (sbyte)'a', (sbyte)'b', (sbyte)'c', 0 };

        Assert.True(Module1.strchr(text, 'b') == text + 1);
        Assert.True(Module1.strchr(text, 'z') == null);
        // Searching for 0 returns the terminator's address at index 3, not null.
        Assert.True(Module1.strchr(text, 0) == text + 3);
    }

    [Fact]
    public void GuidsAreEqualOnlyInAllSixteenBytes() {
        Guid first = Guid.NewGuid(), same = first;
        byte[] bytes = first.ToByteArray();
        // Flipping one bit of the last byte makes the GUIDs differ only in byte 15, so any
        // comparison that skips that byte would call them equal.
        bytes[15] ^= 1;
        Guid other = new Guid(bytes);

        Assert.Equal(1, Module1.IsEqualGUID((_GUID*)&first, (_GUID*)&same));
        Assert.Equal(0, Module1.IsEqualGUID((_GUID*)&first, (_GUID*)&other));
        Assert.True(Module1.GuidEquals((_GUID*)&first, (_GUID*)&same));
        Assert.False(Module1.GuidEquals((_GUID*)&first, (_GUID*)&other));
    }

    [Fact]
    public void SendMessageToAnUnknownWindowFailsWithInvalidHandle() {
        Assert.Equal(0, Module1.SendMessage((HWND__*)0x1234, 0x000C, 0u, 0));
        // 1400 is ERROR_INVALID_WINDOW_HANDLE.
        Assert.Equal(1400, Marshal.GetLastWin32Error());
    }

    [Fact]
    public void HoldersHoldAndDetachHandsThePointerOver() {
        IntPtr holder;
        CBufferHolder* buffers = Module1.BufferHolderInit((CBufferHolder*)&holder, (aw*)0x1000);

        // Detach returns the stored pointer and zeroes the holder, so a second Detach yields null.
        Assert.True(Module1.BufferHolderDetach(buffers) == (aw*)0x1000);
        Assert.Equal(IntPtr.Zero, holder);
        Assert.True(Module1.BufferHolderDetach(buffers) == null);

        Module1.BitmapHolderInit((CBitmapHolder*)&holder, (_BITMAPHANDLE*)0x2000);
        Assert.Equal((IntPtr)0x2000, holder);
        Module1.CallbackHolderInit((CCallbackHolder*)&holder, (CBindStatusCallback*)0x3000);
        Assert.Equal((IntPtr)0x3000, holder);
    }
}
