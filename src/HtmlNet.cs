using System.Runtime.InteropServices;

/// <summary>
/// The block the native half of the filter hands over: at 0 an aw* holding the page's HTML as
/// UTF-8, the page width at 4, height at 8 and bits per pixel at 12, and at 16 an aw* that
/// receives the rendered page as enhanced-metafile bits.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct HTMLNET { }

/// <summary>
/// Lays out the page in the HTMLNET block and reports its size.
/// </summary>
internal unsafe class InfoClass {
    /// <summary>
    /// Returned when the block holds no HTML, or HTML that is not UTF-8.
    /// </summary>
    internal const int ERROR_NO_HTML = -2;

    protected readonly HTMLNET* m_pHtmlNet;

    internal InfoClass(HTMLNET* pHtmlNet) {
        m_pHtmlNet = pHtmlNet;
    }

    /// <summary>
    /// Writes the width, height and 24 bits per pixel, and returns 1. On an error the outputs are
    /// left alone.
    /// </summary>
    internal virtual int Run() {
        int result = LayOut(out int width, out int height);

        if (result == 1) {
            *(int*)((nint)m_pHtmlNet + 4) = width;
            *(int*)((nint)m_pHtmlNet + 8) = height;
            *(int*)((nint)m_pHtmlNet + 12) = 24;
        }

        return result;
    }

    /// <summary>
    /// Turns the HTML bytes into text with the module's UTF-8 conversion and has the renderer lay
    /// it out. The scratch buffers of the conversion are freed before returning.
    /// </summary>
    protected int LayOut(out int width, out int height) {
        aw* html = *(aw**)m_pHtmlNet;
        byte* utf8 = stackalloc byte[sizeof(L_UTF8)];
        uint length;
        int result;

        width = 0;
        height = 0;

        if (html == null || *(byte**)html == null || *(int*)((nint)html + 4) == 0) {
            return ERROR_NO_HTML;
        }

        length = (uint)(*(int*)((nint)html + 4));

        try {
            char* text = Module1.Utf8ToWide((L_UTF8*)utf8, *(sbyte**)html, &length, &result);

            if (result != 1) {
                return result < 0 ? result : ERROR_NO_HTML;
            }

            HtmlRenderer.LayOut(new string(text, 0, (int)length), out width, out height);

            return 1;
        } finally {
            Module1.L_LocalFree(*(void**)(utf8 + 8), 0, null);
            Module1.L_LocalFree(*(void**)(utf8 + 24), 0, null);
        }
    }
}

/// <summary>
/// Lays out the page as InfoClass does, then has it drawn as an enhanced metafile whose bits go
/// into the output buffer.
/// </summary>
internal unsafe class LoadClass : InfoClass {
    internal LoadClass(HTMLNET* pHtmlNet) : base(pHtmlNet) { }

    internal override int Run() {
        aw* output = *(aw**)((nint)m_pHtmlNet + 16);
        int result = LayOut(out int width, out int height);

        if (result != 1) {
            return result;
        }

        byte[] bits = HtmlRenderer.DrawEnhMetaFile(width, height);

        fixed (byte* data = bits) {
            return Module1.BufferAssign(output, data, (uint)bits.Length);
        }
    }
}
