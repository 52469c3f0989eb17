using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UC.AddinHost;
using UC.Common;
using UC.Common.Platform;
using Xunit;
using static UC.AddinHost.Models.CallsChangedEventModel.CallState;

namespace Addin.CallSounds.Tests;

public class CallSoundsAddinTests
{
    private const string Cfg = "{MuteSpeaker:true,OnRingingSound:'ring.wav',CallWaitingSound:'wait.wav'}";
    private readonly Host _host = new();
    private readonly Device _device = Platform.Current.Device = new();
    private readonly CallSoundsAddin _addin;

    public CallSoundsAddinTests()
    {
        File.WriteAllText("ring.wav", "RIFF....WAVE");
        File.WriteAllText("wait.wav", "RIFF....WAVE");
        _addin = new CallSoundsAddin(_host);
    }

    [Fact]
    public void LoadReportsOnlyWhichOptionsAreSet()
    {
        var output = new StringWriter();
        Console.SetOut(output);
        _addin.Load(Cfg);
        Assert.EndsWith("analytics: Addin.CallSounds [CallWaitingSound, True] [RingingSound, True] [MuteSpeaker, True]\n", output.ToString());
    }

    [Fact]
    public void RingingLoopsTheRingingSoundOnce()
    {
        _addin.Load(Cfg);
        _host.SendCalls(Connected, Ringing);
        _host.SendCalls(Ringing);
        Assert.Equal(new[] { "ring.wav loop" }, _device.Playing);
    }

    [Fact]
    public void WaitingCallSwitchesToTheWaitingSound()
    {
        _addin.Load(Cfg);
        _host.SendCalls(Ringing);
        _host.SendCalls(Ringing, Waiting);
        Assert.Equal(new[] { "wait.wav loop" }, _device.Playing);
    }

    [Fact]
    public void WaitingCallAloneStopsTheSounds()
    {
        _addin.Load(Cfg);
        _host.SendCalls(Ringing, Waiting);
        _host.SendCalls(Waiting);
        Assert.Empty(_device.Playing);
    }

    [Theory]
    [InlineData(Cfg, true)]
    [InlineData("{}", false)]
    public void SpeakerIsMutedWhileOffHookWhenSet(string cfg, bool muted)
    {
        _addin.Load(cfg);
        _host.SetHookState(HookState.OffHook);
        Assert.Equal(muted, _device.IsMuted);
        _host.SetHookState(HookState.OnHook);
        Assert.False(_device.IsMuted);
    }

    [Fact]
    public void UnloadStopsAndDetachesAndLoadAttachesAgain()
    {
        _addin.Load(Cfg);
        _host.SendCalls(Ringing);
        _addin.Unload();
        _host.SendCalls(Ringing);
        Assert.Empty(_device.Playing);
        _addin.Load(Cfg);
        _host.SendCalls(Ringing);
        Assert.Single(_device.Playing);
    }

    [Fact]
    public void ConfigControlEditsTheConfiguration()
    {
        var control = _addin.CreateConfigControl();
        control.Configuration = Cfg;
        var controls = ((Control)control).Controls;
        controls.OfType<CheckBox>().Single().Checked = false;
        controls.OfType<TextBox>().First().Text = "new.wav";
        Assert.Equal("{\"MuteSpeaker\":false,\"OnRingingSound\":\"new.wav\",\"CallWaitingSound\":\"wait.wav\"}", control.Configuration);
    }

    [Fact]
    public void EmptyConfigurationOrUnplayableFilesPlayNothing()
    {
        _addin.Load("");
        _host.SendCalls(Ringing);
        new CallSoundsAddin(_host).Load("{OnRingingSound:'ring.wav',CallWaitingSound:'none.wav'}");
        _host.SendCalls(Ringing, Waiting);
        Assert.Empty(_device.Playing);
        File.WriteAllText("ring.wav", "text");
        _host.SendCalls(Ringing);
        Assert.Empty(_device.Playing);
    }
}
