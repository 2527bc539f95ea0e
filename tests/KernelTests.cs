/*
 * Tests the memory-charge tracker, the redirect-table restore and the load-from-buffer redirect on
 * stack memory read by offset. Charged reads the running total by adding 0, so each test compares
 * against the total taken at its start. CManageBufferSize holds the size at 0, the limit at 8 and
 * a charged flag at 16. CRedirectTo holds a 64-byte table, its type at 64 and a flag at 68.
 */
using System;
using Xunit;

public unsafe class KernelTests {
    private static ulong Charged() {
        ulong total;

        Module1.L_ManageMemory(L_MEMORY_COMMAND.L_MEMORY_ADD, 0ul, &total);

        return total;
    }

    [Fact]
    public void ResizeChargesPastTheLimitAndReleaseFreesOnlyWhatWasCharged() {
        byte* self = stackalloc byte[24];
        var size = (CManageBufferSize*)self;
        ulong start = Charged();

        *(long*)(self + 8) = 100;
        // At 80, under the limit of 100, nothing is charged and the flag stays 0.
        Assert.Equal(1, Module1.ManageBufferSizeResize(size, 80ul));
        Module1.ManageBufferSizeRelease(size);
        Assert.Equal(start, Charged());
        Assert.Equal(0, *(int*)(self + 16));

        // Past the limit the whole 150 is charged. Later resizes move the charge by the
        // difference: going to 200 adds 50, and going to 120 gives 80 back.
        Assert.Equal(1, Module1.ManageBufferSizeResize(size, 150ul));
        Assert.Equal(start + 150ul, Charged());
        Assert.Equal(1, *(int*)(self + 16));
        Assert.Equal(1, Module1.ManageBufferSizeResize(size, 200ul));
        Assert.Equal(start + 200ul, Charged());
        Assert.Equal(1, Module1.ManageBufferSizeResize(size, 120ul));
        Assert.Equal(start + 120ul, Charged());
        Assert.Equal(120L, *(long*)self);

        // Release gives back exactly what was charged.
        Module1.ManageBufferSizeRelease(size);
        Assert.Equal(start, Charged());
    }

    [Fact]
    public void RefusedGrowKeepsTheSizeAndTheFlag() {
        byte* self = stackalloc byte[24];
        var size = (CManageBufferSize*)self;
        ulong start = Charged();

        *(long*)(self + 8) = 100;
        Module1.ManageBufferSizeResize(size, 50ul);
        // 5 << 32 is refused with a negative result. The size and the flag stay as they were,
        // whether or not a charge was in force.
        Assert.True(Module1.ManageBufferSizeResize(size, 5ul << 32) < 0);
        Assert.Equal(50L, *(long*)self);
        Assert.Equal(0, *(int*)(self + 16));

        Module1.ManageBufferSizeResize(size, 200ul);
        Assert.True(Module1.ManageBufferSizeResize(size, 5ul << 32) < 0);
        Assert.Equal(200L, *(long*)self);
        Assert.Equal(1, *(int*)(self + 16));
        Assert.Equal(start + 200ul, Charged());

        Module1.ManageBufferSizeRelease(size);
    }

    [Fact]
    public void RestorePutsTheFetchedTableInForceOnce() {
        byte* table = stackalloc byte[64];
        byte* self = stackalloc byte[72];
        table[0] = 0xAB;
        Module1.L_SetRedirectFunctions((tagREDIRECTFUNCTIONS*)table, (L_REDIRECT_TYPE)2, 0);

        *(int*)(self + 64) = 2;
        Module1.RedirectToRestore((CRedirectTo*)self);
        // Restore fetched the table stored for type 2 and put it in force. So the flag at 68 is 1
        // and the current table starts with 0xAB.
        Assert.Equal(1, *(int*)(self + 68));
        Assert.Equal(1, Module1.L_GetRedirectFunctions((tagREDIRECTFUNCTIONS*)table, 64u, 0, 0));
        Assert.Equal(0xAB, table[0]);

        Module1.L_SetRedirectFunctions(null, 0, 0);
        // With the flag set, a second Restore applies nothing, so the table cleared just above
        // stays cleared.
        Module1.RedirectToRestore((CRedirectTo*)self);
        Module1.L_GetRedirectFunctions((tagREDIRECTFUNCTIONS*)table, 64u, 0, 0);
        Assert.Equal(0, table[0]);
        Module1.L_SetRedirectFunctions(null, (L_REDIRECT_TYPE)2, 0);
    }

    [Fact]
    public void RestoreOfTypeFourSkipsTheFetchAndAFailedFetchIsRetried() {
        byte* self = stackalloc byte[72];
        byte* table = stackalloc byte[64];

        *(int*)(self + 64) = 99;
        self[0] = 7;
        // With type 99 the fetch fails, so the flag stays 0 and the next Restore tries again.
        Module1.RedirectToRestore((CRedirectTo*)self);
        Assert.Equal(0, *(int*)(self + 68));

        *(int*)(self + 64) = 4;
        // Type 4 puts the object's own 64 bytes in force as they are, so the table starts with the
        // 7 written at offset 0.
        Module1.RedirectToRestore((CRedirectTo*)self);
        Assert.Equal(1, *(int*)(self + 68));
        Module1.L_GetRedirectFunctions((tagREDIRECTFUNCTIONS*)table, 64u, 0, 0);
        Assert.Equal(7, table[0]);
        Module1.L_SetRedirectFunctions(null, 0, 0);
    }

    [Fact]
    public void LoadRedirectStartsStopsAndDestroys() {
        byte* data = stackalloc byte[8];
        byte* buffer = stackalloc byte[20];
        byte* self = stackalloc byte[528];
        var load = (CRedirectLoadFromBuffer*)self;
        int result;

        Module1.RedirectLoadFromBufferInit(load, data, 8u, &result);
        Assert.Equal(1, result);
        Assert.Equal(1, *(int*)(self + 4));
        void* first = *(void**)self;

        // Starting an active redirect again ends the previous one: its handle can no longer be
        // stopped, and a new handle takes offset 0.
        Assert.Equal(1, Module1.RedirectLoadFromBufferStart(load, data, 8u));
        Assert.True(Module1.L_StopRedirectToBuffer(first, null, null, null) < 0);
        void* second = *(void**)self;

        *(byte**)buffer = data;
        *(int*)(buffer + 4) = 8;
        // The aw overload takes the data pointer and size from offsets 0 and 4 of the buffer.
        Assert.Equal(1, Module1.RedirectLoadFromBufferStart(load, (aw*)buffer));
        Assert.True(Module1.L_StopRedirectToBuffer(second, null, null, null) < 0);
        void* third = *(void**)self;

        Module1.RedirectLoadFromBufferStop(load);
        // A second Stop on an idle redirect does nothing.
        Module1.RedirectLoadFromBufferStop(load);
        Assert.Equal(0, *(int*)(self + 4));
        Assert.True(Module1.L_StopRedirectToBuffer(third, null, null, null) < 0);

        Module1.RedirectLoadFromBufferInit(load);
        Assert.Equal(0, *(int*)(self + 4));
        Module1.RedirectLoadFromBufferStart(load, data, 8u);
        void* live = *(void**)self;
        // Destroy ends a live redirect as Stop does.
        Module1.RedirectLoadFromBufferDestroy(load);
        Assert.Equal(0, *(int*)(self + 4));
        Assert.True(Module1.L_StopRedirectToBuffer(live, null, null, null) < 0);
    }

    [Fact]
    public void LoadRedirectStopRemovesTheGlobalTableOfItsName() {
        byte* self = stackalloc byte[528];
        byte* table = stackalloc byte[64];
        char* name = (char*)(self + 8);

        Module1.RedirectLoadFromBufferInit((CRedirectLoadFromBuffer*)self);
        for (int index = 0; index < 4; index++) {
            name[index] = "page"[index];
        }

        // Stop removes the global table registered under the name at offset 8, so removing it
        // again fails.
        Assert.Equal(1, Module1.L_SetGlobalRedirectFunctions(name, 0u, (tagREDIRECTFUNCTIONS*)table));

        Module1.RedirectLoadFromBufferStop((CRedirectLoadFromBuffer*)self);
        Assert.True(Module1.L_SetGlobalRedirectFunctions(name, 0u, null) < 0);
    }
}
