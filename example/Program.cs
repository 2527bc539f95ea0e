/*
 * Reads the HTML file named by the single argument into a page buffer, points a 20-byte HTMLNET
 * block at it and at an empty output buffer, and calls the info entry point and then the load
 * entry point on that block. The size that info writes at offsets 4, 8 and 12 is printed. The
 * metafile that load leaves in the output buffer is saved beside the input with an .emf extension.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

/// <summary>
/// Reads an HTML file, prints the page's size from InterOpHtmlGetFileInfo and writes the metafile
/// from InterOpHtmlGetFileLoad beside it.
/// </summary>
internal static unsafe class Program {
    private static int Main(string[] args) {
        if (args.Length != 1) {
            Console.Error.WriteLine("usage: Example.exe PAGE.html");
            return 2;
        }

        byte[] html = File.ReadAllBytes(args[0]);
        byte* page = stackalloc byte[20];
        byte* bits = stackalloc byte[20];
        byte* net = stackalloc byte[20];

        fixed (byte* data = html) {
            Module1.BufferAssign((aw*)page, data, (uint)html.Length);
        }

        *(aw**)net = (aw*)page;
        *(aw**)(net + 16) = (aw*)bits;

        int result = Module1.InterOpHtmlGetFileInfo((HTMLNET*)net);

        // Both entry points return 1 on success; any other value ends with exit code 1, leaving 2
        // for a wrong argument count.
        if (result != 1) {
            Console.Error.WriteLine($"InterOpHtmlGetFileInfo failed: {result}");
            return 1;
        }

        Console.WriteLine($"width {*(int*)(net + 4)}, height {*(int*)(net + 8)}, {*(int*)(net + 12)} bits per pixel");

        result = Module1.InterOpHtmlGetFileLoad((HTMLNET*)net);

        if (result != 1) {
            Console.Error.WriteLine($"InterOpHtmlGetFileLoad failed: {result}");
            return 1;
        }

        // The output buffer's used size at offset 4 and its data pointer at 0 give the metafile
        // bytes to copy out.
        var metafile = new byte[*(int*)(bits + 4)];
        Marshal.Copy((IntPtr)(*(byte**)bits), metafile, 0, metafile.Length);

        string path = Path.ChangeExtension(args[0], ".emf");
        File.WriteAllBytes(path, metafile);
        Console.WriteLine($"{path}: {metafile.Length} bytes");

        Module1.BufferFree((aw*)page);
        Module1.BufferFree((aw*)bits);

        return 0;
    }
}
