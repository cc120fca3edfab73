/*
 * Tests the process-wide DD2raster converter against tiny DXF drawings written into a temporary
 * folder. xUnit builds a new class instance for each test, so every test gets a fresh folder,
 * recorder and settings. The constructor installs the recorder, clears the password and calls
 * Init, and Dispose calls Terminate and deletes the folder. Recorder turns each callback into a
 * string so that tests can compare exact event and error sequences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// The converter state is shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DD2rasterTests : IDisposable
{
    class Recorder : ICallback
    {
        public List<string> Events = new List<string>();
        /// <summary>
        /// OnAbort returns this value, and the abort test sets it to 1 to stop Open.
        /// </summary>
        public int AbortAnswer;
        public override void OnProgress(short msg) { Events.Add("progress " + msg); }
        public override int OnAbort() { Events.Add("abort"); return AbortAnswer; }
        public override void OnError(short id, String str, String str1, String str2) { Events.Add("error " + id + " " + str); }
        public override void OnPhase(short phase) { Events.Add("phase " + phase); }
        /// <summary>
        /// Keeps only the error entries, in order, so that assertions ignore phase and progress
        /// lines.
        /// </summary>
        public string[] Errors => Events.Where(e => e.StartsWith("error")).ToArray();
    }

    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly Recorder recorder = new Recorder();
    readonly DD2RASTER_PARAMS_VS7 settings = new DD2RASTER_PARAMS_VS7();

    public DD2rasterTests()
    {
        DD2raster.pCallback = recorder;
        // The password is reset because converter state outlives each test instance.
        DD2raster.SetPassword(null);
        DD2raster.Init(null, 1);
    }

    public void Dispose()
    {
        DD2raster.Terminate();
        Directory.Delete(folder, true);
    }

    static string Section(string name, params string[] groups)
    {
        // Writes DXF code and value pairs one per line; for example, Section("X", "0", "A") gives
        // "0\nSECTION\n2\nX\n0\nA\n0\nENDSEC\n".
        return "0\nSECTION\n2\n" + name + "\n" + string.Concat(groups.Select(g => g + "\n")) + "0\nENDSEC\n";
    }

    static string Style(string font)
    {
        return Section("TABLES", "0", "TABLE", "2", "STYLE", "0", "STYLE", "2", "Standard", "3", font, "0", "ENDTAB");
    }

    static string Xref(string path)
    {
        // Writes a block whose group 70 is 4 and whose group 1 holds the path, which is the shape
        // the xref tests use.
        return Section("BLOCKS", "0", "BLOCK", "2", "Ref", "70", "4", "1", path, "0", "ENDBLK");
    }

    /// <summary>
    /// Holds two LAYOUT objects, so an opened drawing built with it should report 2 layouts.
    /// </summary>
    static readonly string TwoLayouts = Section("OBJECTS", "0", "LAYOUT", "1", "Model", "0", "LAYOUT", "1", "Layout1");

    string Drawing(params string[] sections)
    {
        string path = Path.Combine(folder, "drawing.dxf");
        // Every call overwrites the same drawing.dxf and appends the EOF marker.
        File.WriteAllText(path, string.Concat(sections) + "0\nEOF\n");
        return path;
    }

    [Fact]
    public void OpenNeedsInitAndTerminateClosesTheDrawing()
    {
        string path = Drawing(TwoLayouts);
        // Open is tried without Init, which must fail with ERR_INIT_FAILED.
        DD2raster.Terminate();
        Assert.Equal(0, DD2raster.Open(path, settings));

        Assert.NotEqual(0, DD2raster.Init(null, 1));
        Assert.NotEqual(0, DD2raster.Open(path, settings));
        Assert.NotEqual(0, DD2raster.Terminate());
        // A count of 0 after Terminate shows the open drawing was dropped, and the next Open fails
        // again, which gives the second error.
        Assert.Equal(0, DD2raster.GetLayoutCount());
        Assert.Equal(0, DD2raster.Open(path, settings));

        Assert.Equal(new[] { "error " + DD2raster.Defs.ERR_INIT_FAILED + " " + path, "error " + DD2raster.Defs.ERR_INIT_FAILED + " " + path }, recorder.Errors);
    }

    [Fact]
    public void OpenCountsLayoutsUntilClose()
    {
        Assert.NotEqual(0, DD2raster.Open(Drawing(Style(""), TwoLayouts), settings));
        Assert.Equal(2, DD2raster.GetLayoutCount());
        Assert.NotEqual(0, DD2raster.Close());
        Assert.Equal(0, DD2raster.GetLayoutCount());
        Assert.Empty(recorder.Errors);
    }

    [Fact]
    public void RepeatedCallsReleaseTheirStringCopies()
    {
        string path = Drawing(TwoLayouts);
        // Both paths share one string of 60000 characters.
        settings.fontsPath = settings.xrefPath = new string('a', 60000);
        long before = Environment.WorkingSet;
        for (int i = 0; i < 2000; i++)
        {
            DD2raster.Init(settings.fontsPath, 1);
            DD2raster.SetPassword(settings.fontsPath);
            DD2raster.Open(path, settings);
        }
        // Each string is about 120 KB as UTF-16, so four per round over 2000 rounds comes to about
        // 960 MB, far above the 104857600-byte bound that 100 << 20 gives.
        Assert.True(Environment.WorkingSet - before < 100 << 20);
    }

    [Fact]
    public void OpenFailsOnAMissingOrNonDxfFile()
    {
        string missing = Path.Combine(folder, "missing.dxf");
        string text = Path.Combine(folder, "notes.dxf");
        File.WriteAllText(text, "just some notes\n");

        Assert.Equal(0, DD2raster.Open(missing, settings));
        // A missing file and a file of plain text report the same error id, each with its own
        // path.
        Assert.Equal(0, DD2raster.Open(text, settings));
        int id = DD2raster.Defs.ERR_UNABLE_TO_OPEN_INPUT_FILE;
        Assert.Equal(new[] { "error " + id + " " + missing, "error " + id + " " + text }, recorder.Errors);
    }

    [Fact]
    public void FontIsLookedUpInTheFontFolderThenFallsBackToTheDefaultFont()
    {
        settings.fontsPath = folder;
        File.WriteAllText(Path.Combine(folder, "here.shx"), "");
        Assert.NotEqual(0, DD2raster.Open(Drawing(Style("here.shx"), TwoLayouts), settings));
        Assert.Empty(recorder.Errors);

        // A font that cannot be found still lets the drawing open and count its layouts, but it
        // reports the name as written in the style.
        Assert.NotEqual(0, DD2raster.Open(Drawing(Style("gone.shx"), TwoLayouts), settings));
        Assert.Equal(new[] { "error " + DD2raster.Defs.ERR_UNABLE_TO_OPEN_FONT_FILE + " gone.shx" }, recorder.Errors);
        Assert.Equal(2, DD2raster.GetLayoutCount());

        settings.defaultFontsPath = Path.Combine(folder, "here.shx");
        Assert.NotEqual(0, DD2raster.Open(Drawing(Style("gone.shx")), settings));
        // The Errors list is cumulative, so a single entry means that setting defaultFontsPath
        // added no new font error.
        Assert.Single(recorder.Errors);
    }

    [Fact]
    public void XrefIsLookedUpByFileNameInTheXrefFolder()
    {
        settings.xrefPath = folder;
        File.WriteAllText(Path.Combine(folder, "here.dwg"), "");
        // The Windows-style path resolves through its file name alone, here.dwg, inside xrefPath.
        Assert.NotEqual(0, DD2raster.Open(Drawing(Xref("C:\\plans\\here.dwg")), settings));
        Assert.Empty(recorder.Errors);

        Assert.NotEqual(0, DD2raster.Open(Drawing(Xref("/plans/gone.dwg")), settings));
        Assert.Equal(new[] { "error " + DD2raster.Defs.ERR_UNABLE_TO_OPEN_XREF_FILE + " /plans/gone.dwg" }, recorder.Errors);
    }

    [Fact]
    public void ProtectedDrawingOpensWithItsOwnPasswordOnly()
    {
        string path = Drawing(Section("HEADER", "9", "$PASSWORD", "1", "secret"), TwoLayouts);
        // With no password set the drawing is reported as encrypted, and a wrong password gives a
        // different error.
        Assert.Equal(0, DD2raster.Open(path, settings));
        DD2raster.SetPassword("wrong");
        Assert.Equal(0, DD2raster.Open(path, settings));
        DD2raster.SetPassword("secret");
        Assert.NotEqual(0, DD2raster.Open(path, settings));
        Assert.Equal(2, DD2raster.GetLayoutCount());

        Assert.Equal(new[] { "error " + DD2raster.Defs.ERR_FILE_AC2004_IS_ENCRYPTED + " " + path, "error " + DD2raster.Defs.ERR_FILE_AC2004_WRONG_PASSWORD + " " + path }, recorder.Errors);
    }

    [Fact]
    public void ClientHearsLoadingPhaseProgressAndAbortChecks()
    {
        Assert.NotEqual(0, DD2raster.Open(Drawing(Style(""), TwoLayouts), settings));

        Assert.Equal("phase " + DD2raster.Defs.PHASE_LOADING, recorder.Events[0]);
        // Substring(9) strips the 9 characters of "progress ", so "progress 100" becomes 100.
        int[] progress = recorder.Events.Where(e => e.StartsWith("progress")).Select(e => int.Parse(e.Substring(9))).ToArray();
        Assert.Equal(0, progress.First());
        Assert.Equal(100, progress.Last());
        // Progress values must never go down.
        Assert.Equal(progress.OrderBy(p => p), progress);
        // Each progress step is followed by an abort check.
        Assert.Equal(recorder.Events.Skip(1), progress.SelectMany(p => new[] { "progress " + p, "abort" }));
    }

    [Fact]
    public void AbortAnswerStopsTheOpenUntilTheNextOne()
    {
        string path = Drawing(TwoLayouts);
        recorder.AbortAnswer = 1;
        // A nonzero abort answer makes Open return 0, sets IsAbort to 1, leaves no layouts and
        // reports ERR_ABORT.
        Assert.Equal(0, DD2raster.Open(path, settings));
        Assert.Equal(1, DD2raster.IsAbort());
        Assert.Equal(0, DD2raster.GetLayoutCount());
        Assert.Equal(new[] { "error " + DD2raster.Defs.ERR_ABORT + " " + path }, recorder.Errors);

        // Resetting the answer to 0 lets the next Open succeed and clears IsAbort.
        recorder.AbortAnswer = 0;
        Assert.NotEqual(0, DD2raster.Open(path, settings));
        Assert.Equal(0, DD2raster.IsAbort());
    }
}
