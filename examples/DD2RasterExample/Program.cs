/*
 * Runs the DD2raster converter once from the command line on the drawing path given first, with
 * optional font and xref folders, and prints the result of each call in turn: Init, Open,
 * GetLayoutCount, Close and Terminate.
 */
using System;

/// <summary>
/// Opens a drawing, prints the converter's events and the drawing's layout count.
/// Usage: DD2RasterExample drawing.dxf [fonts folder] [xref folder]
/// </summary>
class Program
{
    /// <summary>
    /// Echoes every converter callback to the console, and its OnAbort always answers 0, so loading
    /// is never asked to stop.
    /// </summary>
    class PrintingCallback : ICallback
    {
        public override void OnProgress(short msg) { Console.WriteLine("progress " + msg); }
        public override int OnAbort() { return 0; }
        public override void OnError(short id, String str, String str1, String str2) { Console.WriteLine("error " + id + " " + str); }
        public override void OnPhase(short phase) { Console.WriteLine("phase " + phase); }
    }

    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.WriteLine("usage: DD2RasterExample drawing.dxf [fonts folder] [xref folder]");
            return 2;
        }
        // The callback is installed before Init and Open, so their events reach it.
        DD2raster.pCallback = new PrintingCallback();
        DD2RASTER_PARAMS_VS7 settings = new DD2RASTER_PARAMS_VS7();
        // A missing optional argument leaves the path null.
        settings.fontsPath = args.Length > 1 ? args[1] : null;
        settings.xrefPath = args.Length > 2 ? args[2] : null;

        Console.WriteLine("Init: " + DD2raster.Init(null, 1));
        int opened = DD2raster.Open(args[0], settings);
        Console.WriteLine("Open: " + opened);
        Console.WriteLine("GetLayoutCount: " + DD2raster.GetLayoutCount());
        Console.WriteLine("Close: " + DD2raster.Close());
        Console.WriteLine("Terminate: " + DD2raster.Terminate());
        // The exit code is 0 when Open returned nonzero, 1 when it returned 0, and 2 for a usage
        // error.
        return opened != 0 ? 0 : 1;
    }
}
