/*
 * Tests the HTML entry points and the metafile border callback on HTMLNET blocks and aw buffers in
 * stack memory, read by offset. Fill builds each block the way the example program does.
 */
using System.Text;
using Xunit;

public unsafe class HtmlTests {
    /// <summary>
    /// An HTMLNET over a page buffer holding html and an empty output buffer.
    /// </summary>
    private static void Fill(byte* net, byte* page, byte* bits, string html) {
        byte[] bytes = Encoding.UTF8.GetBytes(html);

        fixed (byte* data = bytes) {
            Module1.BufferAssign((aw*)page, data, (uint)bytes.Length);
        }

        *(aw**)net = (aw*)page;
        *(aw**)(net + 16) = (aw*)bits;
    }

    [Fact]
    public void BordersWidenToTheUnionOfTheRecordsBounds() {
        int* rect = stackalloc int[4];
        // Each record is its type, its size and its bounds; types 1 and 43 both carry bounds
        // according to HasBounds.
        int* header = stackalloc int[] { 1, 108, 10, 10, 50, 40 };
        int* rectangle = stackalloc int[] { 43, 24, 0, 20, 80, 30 };

        // With no rectangle address the callback returns 0. With one, the first bounds fill the
        // empty rectangle and the second widens it to the union: left goes from 10 to 0 and right
        // from 50 to 80.
        Assert.Equal(0, Module1.AddMetaFileBordersProc(null, null, (tagENHMETARECORD*)header, 0, 0));
        Assert.Equal(1, Module1.AddMetaFileBordersProc(null, null, (tagENHMETARECORD*)header, 0, (int)rect));
        Assert.Equal(new[] { 10, 10, 50, 40 }, new[] { rect[0], rect[1], rect[2], rect[3] });
        Assert.Equal(1, Module1.AddMetaFileBordersProc(null, null, (tagENHMETARECORD*)rectangle, 0, (int)rect));
        Assert.Equal(new[] { 0, 10, 80, 40 }, new[] { rect[0], rect[1], rect[2], rect[3] });
    }

    [Fact]
    public void InfoSizesThePageByItsTextAndRefusesEmptyHtml() {
        byte* net = stackalloc byte[20];
        byte* page = stackalloc byte[20];
        byte* bits = stackalloc byte[20];

        Fill(net, page, bits, "<p>short</p>");
        Assert.Equal(1, Module1.InterOpHtmlGetFileInfo((HTMLNET*)net));
        int width = *(int*)(net + 4), height = *(int*)(net + 8);
        Assert.Equal(24, *(int*)(net + 12));

        Fill(net, page, bits, "<p>a much longer line</p><p>and a second</p>");
        Assert.Equal(1, Module1.InterOpHtmlGetFileInfo((HTMLNET*)net));
        Assert.True(*(int*)(net + 4) > width);
        Assert.True(*(int*)(net + 8) > height);

        Module1.BufferFree((aw*)page);
        *(int*)(net + 4) = -7;
        // With the page freed there is no HTML, so info returns a negative code, and the planted
        // -7 shows the width was left alone.
        Assert.True(Module1.InterOpHtmlGetFileInfo((HTMLNET*)net) < 0);
        Assert.Equal(-7, *(int*)(net + 4));
    }

    [Fact]
    public void LoadDrawsAMetafileOfTheSizeThatInfoReports() {
        byte* net = stackalloc byte[20];
        byte* page = stackalloc byte[20];
        byte* bits = stackalloc byte[20];

        Fill(net, page, bits, "<h1>Title</h1>Some text<br>and more");
        Assert.Equal(1, Module1.InterOpHtmlGetFileInfo((HTMLNET*)net));
        Assert.Equal(1, Module1.InterOpHtmlGetFileLoad((HTMLNET*)net));

        int* metafile = *(int**)bits;
        int size = *(int*)(bits + 4);
        // The header bounds end one short of the reported width and height, and the int at index
        // 12 holds the total size. The last 20 bytes are the end record, type 14.
        Assert.Equal(new[] { 1, 0, 0, *(int*)(net + 4) - 1, *(int*)(net + 8) - 1 }, new[] { metafile[0], metafile[2], metafile[3], metafile[4], metafile[5] });
        Assert.Equal(size, metafile[12]);
        Assert.Equal(14, metafile[(size - 20) / 4]);

        Module1.BufferFree((aw*)page);
        Module1.BufferFree((aw*)bits);
    }
}
