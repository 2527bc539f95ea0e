/*
 * Wraps native calls for a few recurring jobs: comparing GUIDs, keeping a size in step with memory
 * registered through L_ManageMemory, starting and stopping redirects to memory buffers, converting
 * text between UTF-8 and UTF-16 in scratch storage held by an L_UTF8 object, and registering or
 * releasing tracked objects. Every structure is reached through raw pointers at fixed byte
 * offsets, so each helper depends on the layout at those offsets: usually a handle or size at
 * offset 0, with int flags further in recording whether a native resource is live. The redirect
 * helpers follow a start/stop order. Start fills the handle and sets an active flag, and Stop ends
 * the redirect only while that flag is set, so a second Stop does not end the same redirect twice.
 * The rest of the class declares Win32, C runtime and lkernel.dll entry points that these helpers
 * and other code call.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal unsafe partial class Module1 {
    /// <summary>
    /// Forwards to FindChar, which binds to the C runtime strchr. It returns a pointer to the first
    /// occurrence of _Ch in the string, or null when there is none.
    /// </summary>
    internal static unsafe sbyte* strchr(sbyte* _String, int _Ch) {
        return FindChar(_String, _Ch);
    }

    /// <summary>
    /// Compares the two 16-byte GUIDs byte by byte. It returns 0 at the first difference and 1 only
    /// when all bytes match, so field order and alignment play no part.
    /// </summary>
    internal static unsafe int IsEqualGUID(_GUID* rguid1, _GUID* rguid2) {
        byte* first = (byte*)rguid1;
        byte* second = (byte*)rguid2;

        // The bound 16 is the size of a GUID, and both pointers must address at least that many
        // readable bytes.
        for (uint index = 0u; index < 16u; index++) {
            if (first[index] != second[index]) {
                return 0;
            }
        }

        return 1;
    }

    /// <summary>
    /// Converts the 0/1 result of IsEqualGUID to bool, and the U1 return marshaling hands it to
    /// native callers as a one-byte value.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool GuidEquals(_GUID* guidOne, _GUID* guidOther) {
        return IsEqualGUID(guidOne, guidOther) != 0;
    }

    /// <summary>
    /// Forwards to the wide-character SendMessageW, with wParam and lParam passed as the 32-bit
    /// values the import declares.
    /// </summary>
    internal static unsafe int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam) {
        return SendMessageW(hWnd, Msg, wParam, lParam);
    }

    /// <summary>
    /// Undoes the registration built up by ManageBufferSizeResize. The int at offset 16 is set only
    /// after memory has been added through L_ManageMemory, and from then on every resize keeps the
    /// long at offset 0 equal to the registered amount, so freeing that size balances the account.
    /// With the flag clear nothing was registered and nothing is freed.
    /// </summary>
    internal static unsafe void ManageBufferSizeRelease(CManageBufferSize* self) {
        if (*(int*)((nint)self + 16) != 0) {
            ulong size = (ulong)(*(long*)self);

            // A zero size means nothing remains registered, so the free call is skipped.
            if (size != 0ul) {
                L_ManageMemory(L_MEMORY_COMMAND.L_MEMORY_FREE, size, null);
            }
        }
    }

    /// <summary>
    /// Moves the recorded size at offset 0 to uSize and keeps the amount registered with
    /// L_ManageMemory in step. It returns 1 on success, or the L_ManageMemory result on failure, in
    /// which case the size stays as it was. Trace with 200 at offset 8 and the flag clear: 100 to
    /// 150 succeeds with no call, 150 to 300 adds 300 and sets the flag, and 300 to 250 then frees
    /// 50.
    /// </summary>
    internal static unsafe int ManageBufferSizeResize(CManageBufferSize* self, ulong uSize) {
        int result;
        ulong current;

        current = (ulong)(*(long*)self);

        // An unchanged size needs nothing registered or freed.
        if (uSize == current) {
            return 1;
        }

        // Shrinking cannot fail. The surplus is released only when memory is registered, and the
        // size drops in either case.
        if (uSize < current) {
            if (*(int*)((nint)self + 16) != 0) {
                L_ManageMemory(L_MEMORY_COMMAND.L_MEMORY_FREE, current - uSize, null);
            }

            *(long*)self = (long)uSize;

            return 1;
        }

        // With the flag set, growing registers only the difference, because the current size is
        // already counted.
        if (*(int*)((nint)self + 16) != 0) {
            result = L_ManageMemory(L_MEMORY_COMMAND.L_MEMORY_ADD, uSize - current, null);
        } else if (uSize <= (ulong)(*(long*)((nint)self + 8))) {
            result = 1;
        } else {
            // Beyond that limit the whole new size is registered, not the difference, because
            // nothing was counted before. Setting the flag afterwards makes later resizes and
            // ManageBufferSizeRelease work from this total.
            result = L_ManageMemory(L_MEMORY_COMMAND.L_MEMORY_ADD, uSize, null);

            if (result == 1) {
                *(int*)((nint)self + 16) = 1;
            }
        }

        // If the add fails, the size at offset 0 stays unchanged, so the record still matches what
        // is actually registered.
        if (result == 1) {
            *(long*)self = (long)uSize;
        }

        return result;
    }

    /// <summary>
    /// Installs the redirect function table held in the first 64 bytes of self, at most once per
    /// object. The int at offset 68 records that the install has happened, and the int at offset 64
    /// holds the redirect type.
    /// </summary>
    internal static unsafe void RedirectToRestore(CRedirectTo* self) {
        if (*(int*)((nint)self + 68) == 0) {
            int redirectType = *(int*)((nint)self + 64);

            // For type 4 the table in self is installed as it stands. For any other type,
            // L_GetRedirectFunctions must first fill those 64 bytes and return 1. If it does not,
            // the flag stays clear and a later call tries again.
            if (redirectType == 4 || L_GetRedirectFunctions((tagREDIRECTFUNCTIONS*)self, 64u, (L_REDIRECT_TYPE)redirectType, 0) == 1) {
                L_SetRedirectFunctions((tagREDIRECTFUNCTIONS*)self, 0, 0);

                *(int*)((nint)self + 68) = 1;
            }
        }
    }

    /// <summary>
    /// Sets up an inactive loader. The handle at offset 0 and the active flag at offset 4 are zero,
    /// and the wide string at offset 8 is made empty so RedirectLoadFromBufferStop skips the global
    /// restore.
    /// </summary>
    internal static unsafe CRedirectLoadFromBuffer* RedirectLoadFromBufferInit(CRedirectLoadFromBuffer* self) {
        *(int*)((nint)self + 4) = 0;
        *(int*)self = 0;
        *(short*)((nint)self + 8) = 0;

        return self;
    }

    /// <summary>
    /// Starts a redirect at once over uBufferSize bytes of pBuffer, passing that size as both
    /// length and capacity. The active flag at offset 4 becomes 1 only when the start returns 1.
    /// The raw result goes to pnRet when it is non-null, because the return value is self.
    /// </summary>
    internal static unsafe CRedirectLoadFromBuffer* RedirectLoadFromBufferInit(CRedirectLoadFromBuffer* self, byte* pBuffer, uint uBufferSize, int* pnRet) {
        int result;

        result = L_StartRedirectToBuffer((void**)self, null, 4u, pBuffer, uBufferSize, uBufferSize);

        *(int*)((nint)self + 4) = result == 1 ? 1 : 0;

        if (pnRet != null) {
            *pnRet = result;
        }

        *(short*)((nint)self + 8) = 0;

        return self;
    }

    /// <summary>
    /// Destruction needs only the stop, which ends any redirect still active.
    /// </summary>
    internal static unsafe void RedirectLoadFromBufferDestroy(CRedirectLoadFromBuffer* self) {
        RedirectLoadFromBufferStop(self);
    }

    /// <summary>
    /// Restarts on a new buffer. Stopping first ends any redirect still running before its handle
    /// at offset 0 is written again. Because the stop already cleared the flag, a failed start
    /// leaves the object inactive.
    /// </summary>
    internal static unsafe int RedirectLoadFromBufferStart(CRedirectLoadFromBuffer* self, byte* pBuffer, uint uBufferSize) {
        int result;

        RedirectLoadFromBufferStop(self);

        result = L_StartRedirectToBuffer((void**)self, null, 4u, pBuffer, uBufferSize, uBufferSize);

        if (result == 1) {
            *(int*)((nint)self + 4) = 1;
        }

        return result;
    }

    /// <summary>
    /// Works like the pointer-and-size overload, but takes the data pointer from offset 0 of buffer
    /// and the length from the int at offset 4. That length is again passed as both size and
    /// capacity.
    /// </summary>
    internal static unsafe int RedirectLoadFromBufferStart(CRedirectLoadFromBuffer* self, aw* buffer) {
        int result;
        byte* data;
        uint size;

        size = (uint)(*(int*)((nint)buffer + 4));
        data = *(byte**)buffer;

        RedirectLoadFromBufferStop(self);

        result = L_StartRedirectToBuffer((void**)self, null, 4u, data, size, size);

        if (result == 1) {
            *(int*)((nint)self + 4) = 1;
        }

        return result;
    }

    /// <summary>
    /// Ends the redirect only while the active flag is set and then clears the flag, so a second
    /// call does not stop the same handle twice. The null output pointers ask for no data, length
    /// or capacity back.
    /// </summary>
    internal static unsafe void RedirectLoadFromBufferStop(CRedirectLoadFromBuffer* self) {
        if (*(int*)((nint)self + 4) != 0) {
            L_StopRedirectToBuffer(*(void**)self, null, null, null);

            *(int*)((nint)self + 4) = 0;
        }

        // The global restore runs whether or not a redirect was active. An empty string at offset
        // 8, as both init overloads leave it, skips the call.
        char* savedName = (char*)((nint)self + 8);

        if (*(ushort*)savedName != 0) {
            L_SetGlobalRedirectFunctions(savedName, 0u, null);
        }
    }

    /// <summary>
    /// Zeroes the handle, the active flag and the saved fields at offsets 8 and 12 before starting,
    /// so that after a failed start, Stop and Destroy find an inactive object. The start's result
    /// goes to pnRet when that pointer is non-null.
    /// </summary>
    internal static unsafe CRedirectSaveToBuffer* RedirectSaveToBufferInit(CRedirectSaveToBuffer* self, aw* buffer, int bCanResizeBuffer, int* pnRet, L_HFILE__** phFile) {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(int*)((nint)self + 12) = 0;

        int result = RedirectSaveToBufferStart(self, buffer, bCanResizeBuffer, phFile);

        if (pnRet != null) {
            *pnRet = result;
        }

        return self;
    }

    /// <summary>
    /// Destruction delegates to the stop, which acts only while the active flag is set.
    /// </summary>
    internal static unsafe void RedirectSaveToBufferDestroy(CRedirectSaveToBuffer* self) {
        RedirectSaveToBufferStop(self, null, null, null);
    }

    /// <summary>
    /// Starts a redirect over the memory that buffer describes: a data pointer at offset 0, a
    /// length at offset 4 and a capacity at offset 8. phFile is passed through unchanged. On
    /// success the object records buffer at offset 8 and its original data pointer at offset 12.
    /// </summary>
    internal static unsafe int RedirectSaveToBufferStart(CRedirectSaveToBuffer* self, aw* buffer, int bCanResizeBuffer, L_HFILE__** phFile) {
        int canResize, result;
        int sizeFlag;
        byte* data;

        uint size = (uint)(*(int*)((nint)buffer + 4));

        // The value 4 joins the flag word only when the buffer already has a length; an empty
        // buffer contributes 0.
        if (size == 0u) {
            sizeFlag = 0;
        } else {
            sizeFlag = 4;
        }

        data = *(byte**)buffer;

        // Bit 1 is set either by an explicit bCanResizeBuffer or by a null data pointer, so a
        // buffer with no data always gets it.
        if (data == null || bCanResizeBuffer != 0) {
            canResize = 1;
        } else {
            canResize = 0;
        }

        // The flag word always includes 24 plus the bits chosen above. A buffer with data, length
        // 100 and bCanResizeBuffer 0 gives 4 | 24 = 28, while a null, empty buffer gives 1 | 24 =
        // 25. The last argument is the capacity from offset 8.
        result = L_StartRedirectToBuffer((void**)self, phFile, (uint)(canResize | sizeFlag | 24), data, size, (uint)(*(int*)((nint)buffer + 8)));

        if (result == 1) {
            *(int*)((nint)self + 4) = 1;

            *(aw**)((nint)self + 8) = buffer;
            *(byte**)((nint)self + 12) = data;
        }

        return result;
    }

    /// <summary>
    /// Ends an active redirect and passes the addresses of buffer's fields at offsets 0, 4 and 8,
    /// so the stop call can write the final data pointer, length and capacity into them. The saved
    /// fields are then cleared, which makes a second call do nothing.
    /// </summary>
    internal static unsafe void RedirectSaveToBufferStop(CRedirectSaveToBuffer* self, aw* buffer) {
        if (*(int*)((nint)self + 4) != 0) {
            L_StopRedirectToBuffer(*(void**)self, (byte**)buffer, (uint*)((nint)buffer + 4), (uint*)((nint)buffer + 8));

            *(int*)((nint)self + 4) = 0;
            *(int*)((nint)self + 8) = 0;
            *(int*)((nint)self + 12) = 0;
        }
    }

    /// <summary>
    /// Converts a zero-terminated string; the null length pointer makes the full overload measure
    /// it.
    /// </summary>
    internal static unsafe char* Utf8ToWide(L_UTF8* self, sbyte* p, int* pnRet) {
        return Utf8ToWide(self, p, null, pnRet);
    }

    /// <summary>
    /// Converts UTF-8 to UTF-16 into scratch storage reserved at offset 24 of self. pnRet starts at
    /// 1 and is lowered on failure. When puTextLen is given, it supplies the input length in bytes,
    /// or -1 to measure up to the terminator, and it receives the converted count.
    /// </summary>
    internal static unsafe char* Utf8ToWide(L_UTF8* self, sbyte* p, uint* puTextLen, int* pnRet) {
        if (pnRet != null) {
            *pnRet = 1;
        }

        // A null input succeeds, with a null result and a zero length.
        if (p == null) {
            if (puTextLen != null) {
                *(int*)puTextLen = 0;
            }

            return null;
        }

        uint length;

        // A value of -1 in puTextLen asks for measurement. For "abc" the scan stops at the
        // terminator and length becomes 3.
        if (puTextLen != null && *(int*)puTextLen != -1) {
            length = *puTextLen;
        } else {
            sbyte* end = p;

            if (*p != 0) {
                do {
                    end++;
                } while (*end != 0);
            }

            length = (uint)(end - p);
        }

        // One extra unit holds the terminator, so 3 input bytes reserve 4 wide characters. That is
        // enough because each UTF-8 byte yields at most one UTF-16 unit.
        char* text = WideScratchReserve((CWideScratchBuffer*)((nint)self + 24), length + 1u, 0);

        if (text == null) {
            if (pnRet != null) {
                *pnRet = -1;
            }

            if (puTextLen != null) {
                *(int*)puTextLen = 0;
            }

            // If the reservation fails, pnRet becomes -1 and a non-null pointer into self is
            // returned, so callers must check pnRet rather than the pointer.
            return (char*)((nint)self + 4);
        }

        // The destination size passed is length + 1 units, matching the reservation.
        int converted = L_WideFromUTF8(p, length, text, length + 1u);

        // A zero count leaves an empty string. It counts as failure (pnRet 0) only for non-empty
        // input, so converting "" still reports 1.
        if (converted == 0) {
            *text = '\0';

            if (pnRet != null && length > 0u) {
                *pnRet = 0;
            }
        }

        // The converted count, not the input length, is reported back.
        if (puTextLen != null) {
            *(int*)puTextLen = converted;
        }

        return text;
    }

    /// <summary>
    /// Converts the other way, UTF-16 to UTF-8, into the narrow scratch area at offset 8 of self.
    /// It uses the same pnRet and puTextLen conventions as Utf8ToWide, with input lengths counted
    /// in UTF-16 units and the output count in bytes.
    /// </summary>
    internal static unsafe sbyte* WideToUtf8(L_UTF8* self, char* p, uint* puTextLen, int* pnRet) {
        if (pnRet != null) {
            *pnRet = 1;
        }

        if (p == null) {
            if (puTextLen != null) {
                *(int*)puTextLen = 0;
            }

            return null;
        }

        sbyte* result;
        uint length, converted, capacity;

        if (puTextLen != null && *(int*)puTextLen != -1) {
            length = *puTextLen;
        } else {
            char* end = p;

            if (*p != 0) {
                do {
                    end++;
                } while (*end != 0);
            }

            length = (uint)(end - p);
        }

        // Three bytes per UTF-16 unit covers the worst case. A lone unit needs at most 3 bytes,
        // and a surrogate pair of 2 units needs 4. For example, 10 units reserve 31 bytes,
        // terminator included.
        result = NarrowScratchReserve((CNarrowScratchBuffer*)((nint)self + 8), length * 3u + 1u, 0);

        if (result == null) {
            if (pnRet != null) {
                *pnRet = -1;
            }

            if (puTextLen != null) {
                *(int*)puTextLen = 0;
            }

            // As in Utf8ToWide, a failed reservation returns a pointer into self rather than null,
            // with pnRet at -1.
            return (sbyte*)self;
        }

        // Empty input returns an empty string without calling the converter, whose 0 result would
        // otherwise be read as failure.
        if (length == 0u) {
            *result = 0;
            if (puTextLen != null) *(int*)puTextLen = 0;
            return result;
        }

        // The destination capacity comes from the int at offset 12 of self, not from the size just
        // requested.
        capacity = (uint)(*(int*)((nint)self + 12));

        converted = (uint)L_WideToUTF8(p, length, result, capacity);

        // A failed conversion leaves an empty string and reports -1851, which callers can tell
        // apart from the -1 used when the reservation fails.
        if (converted == 0u) {
            *result = 0;

            if (pnRet != null) {
                *pnRet = -1851;
            }
        }

        if (puTextLen != null) {
            *(int*)puTextLen = (int)converted;
        }

        return result;
    }

    /// <summary>
    /// Zero-terminated form; the null length pointer makes the full overload measure the input.
    /// </summary>
    internal static unsafe sbyte* WideToUtf8(L_UTF8* self, char* p, int* pnRet) {
        return WideToUtf8(self, p, null, pnRet);
    }

    /// <summary>
    /// Same replace-not-append rule as BufferAssign; BufferStringTerminate runs only after a
    /// successful copy.
    /// </summary>
    internal static unsafe int BufferStringCopy(CBufferString* self, sbyte* p, uint len) {
        int result;

        *(int*)((nint)self + 4) = 0;

        // Clearing the length at offset 4 just before this call makes the append write from the
        // start, so the string ends up holding exactly the len bytes of p.
        result = BufferStringAppend((CBufferStringBase*)self, p, len);

        if (result == 1) {
            // When the append fails, its error code is returned and the terminate step is skipped.
            result = BufferStringTerminate(self);
        }

        return result;
    }

    /// <summary>
    /// Builds an InfoClass over pHtmlNet and returns whatever its Run returns.
    /// </summary>
    internal static unsafe int InterOpHtmlGetFileInfo(HTMLNET* pHtmlNet) {
        var infoClass = new InfoClass(pHtmlNet);

        return infoClass.Run();
    }

    /// <summary>
    /// Follows the same pattern as InterOpHtmlGetFileInfo, using LoadClass.
    /// </summary>
    internal static unsafe int InterOpHtmlGetFileLoad(HTMLNET* pHtmlNet) {
        var loadClass = new LoadClass(pHtmlNet);

        return loadClass.Run();
    }

    /// <summary>
    /// Has the callback shape used when enumerating enhanced-metafile records. A zero data value
    /// returns 0, which stops the enumeration. Otherwise each record goes to
    /// AddMetaFileRecordBorders with data, and that result decides whether enumeration continues.
    /// </summary>
    internal static unsafe int AddMetaFileBordersProc(HDC__* hdc, tagHANDLETABLE* lpht, tagENHMETARECORD* lpmr, int nHandles, int data) {
        if (data == 0) {
            return 0;
        }

        return AddMetaFileRecordBorders(data, lpmr);
    }

    /// <summary>
    /// Returns the held pointer and clears the holder, so ownership passes to the caller and the
    /// holder no longer refers to it.
    /// </summary>
    internal static unsafe aw* BufferHolderDetach(CBufferHolder* self) {
        aw* result;

        result = *(aw**)self;
        *(aw**)self = null;

        return result;
    }

    /// <summary>
    /// Stores p at offset 0; the bitmap and callback holders below do the same for their pointer
    /// types.
    /// </summary>
    internal static unsafe CBufferHolder* BufferHolderInit(CBufferHolder* self, aw* p) {
        *(aw**)self = p;
        return self;
    }

    internal static unsafe CBitmapHolder* BitmapHolderInit(CBitmapHolder* self, _BITMAPHANDLE* p) {
        *(_BITMAPHANDLE**)self = p;
        return self;
    }

    internal static unsafe CCallbackHolder* CallbackHolderInit(CCallbackHolder* self, CBindStatusCallback* p) {
        *(CBindStatusCallback**)self = p;
        return self;
    }

    /// <summary>
    /// Moves src into self. Whatever self held is released first by BufferFree. Afterwards src
    /// has no data, size or capacity, so only self owns the block. The fields at offsets 12 and 16
    /// are copied but left in src.
    /// </summary>
    internal static unsafe void BufferMoveFrom(aw* self, aw* src) {
        BufferFree(self);

        *(int*)((nint)self + 4) = *(int*)((nint)src + 4);
        *(int*)((nint)self + 8) = *(int*)((nint)src + 8);
        *(int*)((nint)self + 12) = *(int*)((nint)src + 12);
        *(int*)((nint)self + 16) = *(int*)((nint)src + 16);

        // The data pointer is read before src's fields are cleared; reading it afterwards would
        // lose the block.
        byte* data = *(byte**)src;

        *(byte**)src = null;
        *(int*)((nint)src + 4) = 0;
        *(int*)((nint)src + 8) = 0;
        *(byte**)self = data;
    }

    /// <summary>
    /// Asks BufferReserve for room for len more bytes beyond the current length at offset 4, so
    /// length 10 and len 5 reserve 15. The pointer BufferReserve returns is passed on.
    /// </summary>
    internal static unsafe byte* BufferGrow(aw* self, uint len) {
        return BufferReserve(self, (uint)(*(int*)((nint)self + 4)) + len);
    }

    /// <summary>
    /// Setting the length to zero first turns the append into a replacement, and BufferAppend's
    /// result is returned as is.
    /// </summary>
    internal static unsafe int BufferAssign(aw* self, byte* p, uint len) {
        *(int*)((nint)self + 4) = 0;
        return BufferAppend(self, p, len);
    }

    /// <summary>
    /// Removes p from resource tracking, using the caller's line and file name, and then deletes it
    /// with flag 1 so its memory is freed too. A null p is ignored. This is the counterpart of
    /// TrackBuffer.
    /// </summary>
    internal static unsafe void ReleaseTrackedBuffer(int line, char* fileName, aw* p) {
        if (p != null) {
            L_ResourceRemove(RESOURCE_TYPE.RES_TYPE_BUFFER, p, line, fileName);
            DeleteBufferObject(p, 1u);
        }
    }

    /// <summary>
    /// Applies the same removal and deletion to tracked objects. All three release helpers and all
    /// three track helpers use RES_TYPE_BUFFER as the resource type.
    /// </summary>
    internal static unsafe void ReleaseTrackedObject(int line, char* fileName, CTrackedObject* p) {
        if (p != null) {
            L_ResourceRemove(RESOURCE_TYPE.RES_TYPE_BUFFER, p, line, fileName);
            DeleteTrackedObject(p, 1u);
        }
    }

    /// <summary>
    /// Applies the same removal and deletion to callback objects, pairing with TrackCallback.
    /// </summary>
    internal static unsafe void ReleaseTrackedCallback(int line, char* fileName, CBindStatusCallback* p) {
        if (p != null) {
            L_ResourceRemove(RESOURCE_TYPE.RES_TYPE_BUFFER, p, line, fileName);
            DeleteCallbackObject(p, 1u);
        }
    }

    /// <summary>
    /// Registers p with the call site's line and file name and returns it unchanged, so it can wrap
    /// the expression that creates the object. A null p is passed through without registration.
    /// </summary>
    internal static unsafe aw* TrackBuffer(int line, char* fileName, aw* p) {
        if (p != null) {
            L_ResourceAdd(RESOURCE_TYPE.RES_TYPE_BUFFER, p, line, fileName);
        }

        return p;
    }

    internal static unsafe CTrackedObject* TrackObject(int line, char* fileName, CTrackedObject* p) {
        if (p != null) {
            L_ResourceAdd(RESOURCE_TYPE.RES_TYPE_BUFFER, p, line, fileName);
        }

        return p;
    }

    internal static unsafe CBindStatusCallback* TrackCallback(int line, char* fileName, CBindStatusCallback* p) {
        if (p != null) {
            L_ResourceAdd(RESOURCE_TYPE.RES_TYPE_BUFFER, p, line, fileName);
        }

        return p;
    }

    /// <summary>
    /// EncodePointer and DecodePointer are a Windows pair: decoding recovers a pointer encoded
    /// earlier in the same process.
    /// </summary>
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [System.Security.SecurityCritical]
    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    public static extern unsafe void* DecodePointer(void* _Ptr);

    [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    [System.Security.SecurityCritical]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* EncodePointer(void* _Ptr);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SvgRasterizerLoad(CSvgRasterizer* p0, sbyte* p1, aw* p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SvgRasterizerStepA(CSvgRasterizer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SvgRasterizerStepB(CSvgRasterizer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SvgRasterizerStepC(CSvgRasterizer* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void SvgRasterizerGetOutput(CSvgRasterizer* p0, aw* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int BufferQueryA(aw* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int BufferQueryB(aw* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static unsafe void* DeleteBufferObject(aw* self, uint flags) {
        BufferFree(self);
        return DeleteTrackedObject((CTrackedObject*)self, flags);
    }

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static unsafe void* DeleteTrackedObject(CTrackedObject* self, uint flags) {
        // Bit 0 of flags selects whether the object's own memory is released here; with it clear,
        // nothing is freed.
        if ((flags & 1u) != 0u) {
            L_LocalFree(self, 0, null);
        }

        // self is returned in both cases, and after a freeing call the returned pointer must not
        // be dereferenced.
        return self;
    }

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static unsafe void* DeleteCallbackObject(CBindStatusCallback* self, uint flags) {
        // Callback objects take no extra step here and go straight to DeleteTrackedObject.
        return DeleteTrackedObject((CTrackedObject*)self, flags);
    }

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* DeleteSvgRasterizer(CSvgRasterizer* p0, uint p1);

    /// <summary>
    /// DeleteTrackedObject calls this with 0 and null as the last two arguments.
    /// </summary>
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void L_LocalFree(void* p0, [MarshalAs(UnmanagedType.I4)] int p1, char* p2);

    /// <summary>
    /// A bitmap from CreateCompatibleBitmap is released with DeleteObject once it is no longer
    /// selected into a DC.
    /// </summary>
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HBITMAP__* CreateCompatibleBitmap(HDC__* p0, [MarshalAs(UnmanagedType.I4)] int p1, [MarshalAs(UnmanagedType.I4)] int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void L_ResourceRemove([MarshalAs(UnmanagedType.U4)] RESOURCE_TYPE p0, void* p1, [MarshalAs(UnmanagedType.I4)] int p2, char* p3);

    /// <summary>
    /// SelectObject returns the previously selected object, which is selected back before the new
    /// one is deleted.
    /// </summary>
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* SelectObject(HDC__* p0, void* p1);

    /// <summary>
    /// GetTickCount counts milliseconds since system start in 32 bits and wraps after about 49.7
    /// days, so elapsed times should be taken by unsigned subtraction.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern uint GetTickCount();

    /// <summary>
    /// WideToUtf8 treats a return of 0 from this call as failure and any other value as the byte
    /// count written.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal static extern unsafe int L_WideToUTF8(char* p0, [MarshalAs(UnmanagedType.U4)] uint p1, sbyte* p2, [MarshalAs(UnmanagedType.U4)] uint p3);

    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void L_ResourceAdd([MarshalAs(UnmanagedType.U4)] RESOURCE_TYPE p0, void* p1, [MarshalAs(UnmanagedType.I4)] int p2, char* p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetWindowRect(HWND__* p0, tagRECT* p1);

    /// <summary>
    /// A DC from CreateCompatibleDC is released with DeleteDC, unlike one from GetWindowDC, which
    /// needs ReleaseDC.
    /// </summary>
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HDC__* CreateCompatibleDC(HDC__* p0);

    /// <summary>
    /// As called here, the arguments are the handle out-pointer, an optional file-handle
    /// out-pointer, the flag word, the data, the length and the capacity. A return of 1 means
    /// success.
    /// </summary>
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_StartRedirectToBuffer(void** p0, L_HFILE__** p1, [MarshalAs(UnmanagedType.U4)] uint p2, byte* p3, [MarshalAs(UnmanagedType.U4)] uint p4, [MarshalAs(UnmanagedType.U4)] uint p5);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_WideFromUTF8(sbyte* p0, [MarshalAs(UnmanagedType.U4)] uint p1, char* p2, [MarshalAs(UnmanagedType.U4)] uint p3);

    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_SetGlobalRedirectFunctions(char* p0, [MarshalAs(UnmanagedType.U4)] uint p1, tagREDIRECTFUNCTIONS* p2);

    /// <summary>
    /// FindChar binds to the C runtime strchr under another name, using the cdecl convention of the
    /// C runtime.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [DllImport("msvcrt.dll", EntryPoint = "strchr", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    internal static extern unsafe sbyte* FindChar(sbyte* p0, [MarshalAs(UnmanagedType.I4)] int p1);

    [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HWND__* SetActiveWindow(HWND__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* strstr(sbyte* p0, sbyte* p1);

    /// <summary>
    /// SendMessageW returns the result of the target window procedure after it has handled the
    /// message.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int SendMessageW(HWND__* p0, [MarshalAs(UnmanagedType.U4)] uint p1, [MarshalAs(UnmanagedType.U4)] uint p2, [MarshalAs(UnmanagedType.I4)] int p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* LocalFree(void* p0);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* L_HtmlFindAndSkipTag(sbyte* p0, [MarshalAs(UnmanagedType.U4)] uint p1, sbyte* p2, [MarshalAs(UnmanagedType.I4)] int p3);

    /// <summary>
    /// Called with L_MEMORY_ADD or L_MEMORY_FREE and a byte count; ManageBufferSizeResize treats 1
    /// as success.
    /// </summary>
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_ManageMemory([MarshalAs(UnmanagedType.U4)] L_MEMORY_COMMAND p0, [MarshalAs(UnmanagedType.U8)] ulong p1, ulong* p2);

    /// <summary>
    /// CloseEnhMetaFile ends recording on a DC created by CreateEnhMetaFileW and returns the
    /// metafile handle, which is later freed with DeleteEnhMetaFile.
    /// </summary>
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HENHMETAFILE__* CloseEnhMetaFile(HDC__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int OffsetRect(tagRECT* p0, [MarshalAs(UnmanagedType.I4)] int p1, [MarshalAs(UnmanagedType.I4)] int p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe int L_HtmlUpdatePaths(sbyte* p0, aw* p1, [MarshalAs(UnmanagedType.I4)] int p2, int* p3);

    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_GetRedirectFunctions(tagREDIRECTFUNCTIONS* p0, [MarshalAs(UnmanagedType.U4)] uint p1, [MarshalAs(UnmanagedType.U4)] L_REDIRECT_TYPE p2, [MarshalAs(UnmanagedType.I4)] int p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe sbyte* StrInsert(sbyte* p0, [MarshalAs(UnmanagedType.U4)] uint p1, [MarshalAs(UnmanagedType.U4)] uint p2, sbyte* p3);

    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HENHMETAFILE__* SetEnhMetaFileBits([MarshalAs(UnmanagedType.U4)] uint p0, byte* p1);

    /// <summary>
    /// GetEnhMetaFileHeader and GetEnhMetaFileBits return the required size when the buffer pointer
    /// is null, so one call can size a buffer and a second call fills it.
    /// </summary>
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint GetEnhMetaFileHeader(HENHMETAFILE__* p0, [MarshalAs(UnmanagedType.U4)] uint p1, tagENHMETAHEADER* p2);

    /// <summary>
    /// strcpy_s takes the destination size including the terminator and fails rather than writing
    /// past it.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int strcpy_s(sbyte* p0, [MarshalAs(UnmanagedType.U4)] uint p1, sbyte* p2);

    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_SetRedirectFunctions(tagREDIRECTFUNCTIONS* p0, [MarshalAs(UnmanagedType.U4)] L_REDIRECT_TYPE p1, [MarshalAs(UnmanagedType.I4)] int p2);

    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HDC__* CreateEnhMetaFileW(HDC__* p0, char* p1, tagRECT* p2, char* p3);

    /// <summary>
    /// _strnicmp compares at most p2 characters, ignoring case, and returns 0 when they match.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int _strnicmp(sbyte* p0, sbyte* p1, [MarshalAs(UnmanagedType.U4)] uint p2);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_HtmlAddCharset(sbyte** p0, uint* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeleteEnhMetaFile(HENHMETAFILE__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* L_LocalRealloc(void* p0, [MarshalAs(UnmanagedType.U4)] uint p1, [MarshalAs(UnmanagedType.I4)] int p2, char* p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal static extern void Sleep([MarshalAs(UnmanagedType.U4)] uint p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    internal static extern unsafe void delete(void* p0, [MarshalAs(UnmanagedType.U4)] uint p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0, std.nothrow_t* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void delete(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetDeviceCaps(HDC__* p0, [MarshalAs(UnmanagedType.I4)] int p1);

    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* L_LocalAllocInit([MarshalAs(UnmanagedType.U4)] uint p0, [MarshalAs(UnmanagedType.U4)] uint p1, [MarshalAs(UnmanagedType.I4)] int p2, char* p3);

    /// <summary>
    /// The three trailing pointers receive the data pointer, length and capacity; the load stop
    /// passes null for all three.
    /// </summary>
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int L_StopRedirectToBuffer(void* p0, byte** p1, uint* p2, uint* p3);

    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeleteDC(HDC__* p0);

    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe uint GetEnhMetaFileBits(HENHMETAFILE__* p0, [MarshalAs(UnmanagedType.U4)] uint p1, byte* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HENHMETAFILE__* L_WinSetEnhMetaFileBits([MarshalAs(UnmanagedType.U4)] uint p0, byte* p1, [MarshalAs(UnmanagedType.I4)] int p2, char* p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int LoadLTSVGIfNecessary();

    /// <summary>
    /// GetWindowDC covers the whole window, non-client area included, and is released with
    /// ReleaseDC on the same window.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe HDC__* GetWindowDC(HWND__* p0);

    /// <summary>
    /// Each EnterCriticalSection must be matched by a LeaveCriticalSection on the same thread.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int CombineTransform(tagXFORM* p0, tagXFORM* p1, tagXFORM* p2);

    /// <summary>
    /// The nothrow form of new returns null on failure instead of throwing.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* @new([MarshalAs(UnmanagedType.U4)] uint p0, std.nothrow_t* p1);

    [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int GetClientRect(HWND__* p0, tagRECT* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ProcessHtmlImages(aw* p0, char* p1, int* p2, int* p3);

    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern int L_OsGetLastError([MarshalAs(UnmanagedType.I4)] int p0);

    [DllImport("gdi32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int DeleteObject(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    internal static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// memmove copies correctly even when source and destination overlap.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("lkernel.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void* L_LocalAlloc([MarshalAs(UnmanagedType.U4)] uint p0, [MarshalAs(UnmanagedType.U4)] uint p1, [MarshalAs(UnmanagedType.I4)] int p2, char* p3);

    /// <summary>
    /// modf returns the fractional part of p0 and stores the integer part through p1, both with the
    /// sign of p0.
    /// </summary>
    [DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe double modf(double p0, double* p1);

    [DllImport("user32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    internal static extern unsafe void ReleaseBlock(void* p0, [MarshalAs(UnmanagedType.U4)] uint p1);
}
