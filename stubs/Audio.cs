// Stand-in for the platform's audio (UC.Common.Platform): a default device that plays nothing but prints
// and keeps what it plays or stops, and prints each mute or unmute. It reads only RIFF/WAVE files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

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
    public Device Device = new();
    public object GetCapability(PlatformCapabilityKind kind) => this;
    public IEnumerable<IAudioDevice> EnumerateDevices(ActiveState state, AudioDeviceKind kind) => new[] { Device };
}

public class RawSound
{
    public string Name;

    public static RawSound FromFile(string path)
    {
        var header = Encoding.ASCII.GetString(File.ReadAllBytes(path)).PadRight(12);
        if (!header.StartsWith("RIFF") || header.Substring(8, 4) != "WAVE")
        {
            throw new InvalidDataException(path + " is not a WAVE sound");
        }
        return new() { Name = Path.GetFileName(path) };
    }
}

public class Device : IAudioDevice
{
    private bool _isMuted;
    public List<string> Playing = new();
    public bool IsDefault => true;
    public bool IsMuted { get => _isMuted; set => Console.WriteLine((_isMuted = value) ? "speaker muted" : "speaker unmuted"); }
    public ISound LoadSound(RawSound sound) => new Sound { Device = this, Name = sound.Name };

    private class Sound : ISound
    {
        public Device Device;
        public string Name;

        public void Play(bool loop)
        {
            Device.Playing.Add(Name += loop ? " loop" : "");
            Console.WriteLine("play " + Name);
        }

        public void Stop()
        {
            Device.Playing.Remove(Name);
            Console.WriteLine("stop " + Name);
        }
    }
}
