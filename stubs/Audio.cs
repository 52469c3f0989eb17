// Stand-in for the platform's audio (UC.Common.Platform): a device printing what it plays, stops, mutes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UC.Common.Platform;

public enum PlatformCapabilityKind { AudioPlayback }
public enum ActiveState { Active }
public enum AudioDeviceKind { Communications }
public interface IAudioCapability { IEnumerable<IAudioDevice> EnumerateDevices(ActiveState state, AudioDeviceKind kind); }
public interface IAudioDevice { bool IsDefault { get; } bool IsMuted { get; set; } ISound LoadSound(RawSound sound); }
public interface ISound { void Play(bool loop); void Stop(); }

public class Platform : IAudioCapability
{
    public static Platform Current { get; } = new();
    private readonly IAudioDevice[] _devices = { new Device() };
    public object GetCapability(PlatformCapabilityKind kind) => this;
    public IEnumerable<IAudioDevice> EnumerateDevices(ActiveState state, AudioDeviceKind kind) => _devices;
}

public class RawSound : ISound
{
    private string _name;

    public static RawSound FromFile(string path)
    {
        if (!File.ReadAllText(path).StartsWith("RIFF"))
        {
            throw new InvalidDataException(path + " is not a WAVE sound");
        }
        return new() { _name = Path.GetFileName(path) };
    }

    public void Play(bool loop) => Console.WriteLine("play " + _name + (loop ? " loop" : ""));
    public void Stop() => Console.WriteLine("stop " + _name);
}

public class Device : IAudioDevice
{
    public bool IsDefault => true;
    public bool IsMuted { get; set => Console.WriteLine((field = value) ? "speaker muted" : "speaker unmuted"); }
    public ISound LoadSound(RawSound sound) => sound;
}
