/*
 * Tests CallSoundsAddin by sending command lines through the stub Host and comparing what the stub
 * audio, analytics and logger print. xUnit builds a new instance for each test. The constructor
 * therefore gives each test a fresh StringWriter as Console output, sound files whose text starts
 * with "RIFF" so the stub loads them, and a new add-in. Run loads a configuration, discards what
 * loading printed, then sends each line and returns only what those lines printed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UC.AddinHost;
using Xunit;

namespace Addin.CallSounds.Tests;

public class CallSoundsAddinTests
{
    /// <summary>
    /// Names are unquoted and strings single-quoted, which Newtonsoft's reader accepts.
    /// </summary>
    private const string Cfg = "{MuteSpeaker:true,OnRingingSound:'ring.wav',CallWaitingSound:'wait.wav'}";
    private readonly StringWriter _output = new();
    private readonly Host _host = new();
    private readonly CallSoundsAddin _addin;

    public CallSoundsAddinTests()
    {
        Console.SetOut(_output);
        File.WriteAllText("ring.wav", "RIFF");
        File.WriteAllText("wait.wav", "RIFF");
        _addin = new CallSoundsAddin(_host);
    }

    private string Run(string cfg, params string[] lines)
    {
        _addin.Load(cfg);
        _output.GetStringBuilder().Clear();
        Array.ForEach(lines, _host.Send);
        return _output.ToString();
    }

    [Fact]
    public void LoadReportsOnlyWhichOptionsAreSet()
    {
        _addin.Load(Cfg);
        // The stub Analyst prints dictionary entries as [key, value] through string.Join.
        Assert.EndsWith("analytics: Addin.CallSounds [CallWaitingSound, True] [RingingSound, True] [MuteSpeaker, True]\n", _output.ToString());
    }

    [Fact]
    public void RingingLoopsTheRingingSoundOnce()
    {
        Assert.Equal("play ring.wav loop\n", Run(Cfg, "calls Connected Ringing", "calls Ringing"));
    }

    [Fact]
    public void WaitingCallSwitchesToTheWaitingSound()
    {
        // Ringing alone loops ring.wav; adding a waiting call stops it and loops wait.wav; the
        // third line, still with Waiting, prints nothing more.
        Assert.Equal("play ring.wav loop\nstop ring.wav\nplay wait.wav loop\n", Run(Cfg, "calls Ringing", "calls Ringing Waiting", "calls Connected Waiting"));
    }

    [Fact]
    public void NoRingingOrWaitingCallStopsTheSounds()
    {
        Assert.Equal("play wait.wav loop\nstop wait.wav\n", Run(Cfg, "calls Connected Waiting", "calls Connected"));
    }

    [Theory]
    [InlineData(Cfg, "speaker muted\nspeaker unmuted\n")]
    [InlineData("{}", "speaker unmuted\nspeaker unmuted\n")]
    public void SpeakerIsMutedWhileOffHookWhenSet(string cfg, string printed)
    {
        Assert.Equal(printed, Run(cfg, "hook OffHook", "hook OnHook"));
    }

    [Fact]
    public void UnloadStopsAndDetachesAndLoadAttachesAgain()
    {
        Run(Cfg, "calls Ringing");
        _addin.Unload();
        _host.Send("calls Ringing");
        // Output was not cleared after Unload, so it shows the first play and Unload's stop, and
        // the send after Unload printed nothing.
        Assert.Equal("play ring.wav loop\nstop ring.wav\n", _output.ToString());
        Assert.Equal("play ring.wav loop\n", Run(Cfg, "calls Ringing"));
    }

    [Fact]
    public void ConfigControlEditsTheConfiguration()
    {
        var control = _addin.CreateConfigControl();
        control.Configuration = Cfg;
        ((Control)control).Controls.OfType<TextBox>().First().Text = "new.wav";
        Assert.Equal("{\"MuteSpeaker\":true,\"OnRingingSound\":\"new.wav\",\"CallWaitingSound\":\"wait.wav\"}", control.Configuration);
    }

    [Fact]
    public void EmptyConfigurationOrUnplayableFilesPlayNothing()
    {
        Assert.Empty(Run("", "calls Ringing", "hook OffHook"));
        // Text not starting with RIFF makes the stub's FromFile throw.
        File.WriteAllText("ring.wav", "text");
        Assert.Equal("error: ring.wav is not a WAVE sound\n", Run("{OnRingingSound:'ring.wav',CallWaitingSound:'none.wav'}", "calls Ringing Waiting", "calls Ringing"));
    }
}
