/*
 * Plays looping sounds for incoming and waiting calls, and mutes the default communications
 * playback device while the phone is off hook. Load reads a JSON configuration and subscribes to
 * host events only when a config string is given; Unload unsubscribes and stops any sound. Each
 * CallsChanged event becomes two flags, which DoPlaySound turns into at most one looping sound,
 * with waiting taking precedence over ringing. Hook-state events go to DoMuteSpeaker instead. _cfg
 * and the two sound fields are shared by these handlers.
 */
#region Using Directives

using System;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using UC.AddinHost;
using UC.AddinHost.Models.CallsChangedEventModel;
using UC.Common;
using UC.Common.Addin;
using UC.Common.Analytics;
using UC.Common.Extensions;
using UC.Common.Logging;
using UC.Common.Platform;
using UC.Common.Utils;

#endregion

namespace Addin.CallSounds
{
    [AddinDescription(nameof(CallSoundsAddin), Description = AddinDescription)]
    public class CallSoundsAddin : AddinBase
    {
        #region Constructor

        public CallSoundsAddin(IAddinHost addinHost)
            : base(nameof(CallSoundsAddin), AddinDescription)
        {
            _addinHost = addinHost;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hook changes go to muting and call changes to sound selection; every other event type is
        /// ignored.
        /// </summary>
        private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
        {
            if (e.Event.EventType == EventType.AddinHookStateChanged)
            {
                DoMuteSpeaker();
                return;
            }

            if (e.Event.EventType != EventType.CallsChanged)
            {
                return;
            }

            // The cast assumes CallsChanged events carry a CallsChangedModel; any other payload
            // type throws InvalidCastException.
            var model = (CallsChangedModel)e.Event.Payload;
            var ringing = model.Calls.Any(a => a.CallState == CallState.Ringing);

            // A waiting call counts with or without a ringing one, as while another call is connected.
            var waiting = model.Calls.Any(a => a.CallState == CallState.Waiting);

            DoPlaySound(ringing, waiting);
        }

        /// <summary>
        /// Example: ringing and waiting both true plays the waiting sound and stops the ringing
        /// one. A repeated event with the same state keeps the current sound playing, because a
        /// sound is only loaded while its field is null.
        /// </summary>
        private void DoPlaySound(bool isRinging, bool isWaiting)
        {
            if (isWaiting)
            {
                _ringingSound?.Stop(); _ringingSound = null;
                // _cfg is set before the event subscription, so it is non-null here. A missing or
                // empty path leaves nothing playing without any error.
                if (_waitingSound == null && !string.IsNullOrEmpty(_cfg.CallWaitingSound) && File.Exists(_cfg.CallWaitingSound))
                {
                    try
                    {
                        // A null RenderDevice leaves the field null, so the next event tries to
                        // load the sound again.
                        _waitingSound = RenderDevice?.LoadSound(RawSound.FromFile(_cfg.CallWaitingSound));
                        _waitingSound?.Play(true);
                    }
                    catch (Exception exc)
                    {
                        Logger.Exception(exc);
                    }
                }
            }
            else if (isRinging)
            {
                _waitingSound?.Stop(); _waitingSound = null;

                if (_ringingSound == null && !string.IsNullOrEmpty(_cfg.OnRingingSound) && File.Exists(_cfg.OnRingingSound))
                {
                    try
                    {
                        _ringingSound = RenderDevice?.LoadSound(RawSound.FromFile(_cfg.OnRingingSound));
                        _ringingSound?.Play(true);
                    }
                    catch (Exception exc)
                    {
                        Logger.Exception(exc);
                    }
                }
            }
            else
            {
                // With neither flag set, both sounds stop and their fields are cleared so the next
                // ring starts fresh.
                _ringingSound?.Stop(); _ringingSound = null;
                _waitingSound?.Stop(); _waitingSound = null;
            }
        }

        #endregion

        #region Configuration
        public class Configuration
        {
            public bool MuteSpeaker { get; set; }
            public string CallWaitingSound { get; set; }
            public string OnRingingSound { get; set; }
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// An empty config returns before subscribing, so the add-in stays inactive and _cfg stays
        /// null.
        /// </summary>
        public override System.Threading.Tasks.Task Load(string cfg)
        {
            Logger.Trace("cfg: " + cfg);

            if (cfg.IsNullOrEmpty())
            {
                return System.Threading.Tasks.Task.CompletedTask;
            }

            _cfg = cfg.DeserializeFromJson<Configuration>();
            var args = DictionaryUtils.CreateStringDictionary()
                .AddInline("CallWaitingSound", (!_cfg.CallWaitingSound.IsNullOrEmpty()).ToString())
                .AddInline("RingingSound", (!_cfg.OnRingingSound.IsNullOrEmpty()).ToString())
                .AddInline("MuteSpeaker", _cfg.MuteSpeaker.ToString());

            Analyst.Current.TrackEvent("Addin.CallSounds", args);

            // Subscribing last ensures the handlers only run once _cfg is assigned.
            _addinHost.Event += AddinHostOnEvent;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// This re-queries the platform on every access and is null when playback capability or a
        /// default communications device is missing.
        /// </summary>
        private IAudioDevice RenderDevice => Platform.Current.GetCapability(PlatformCapabilityKind.AudioPlayback).Cast<IAudioCapability>()
          ?.EnumerateDevices(ActiveState.Active, AudioDeviceKind.Communications)
          .FirstOrDefault(f => f.IsDefault);

        private void DoMuteSpeaker()
        {
            // Muting applies only when configured and off hook; any other case sets IsMuted to
            // false, so going back on hook unmutes the device.
            var mute = _cfg != null && _cfg.MuteSpeaker && _addinHost.HookState == HookState.OffHook;
            if (RenderDevice != null)
            {
                RenderDevice.IsMuted = mute;
            }
        }

        /// <summary>
        /// Unsubscribing first stops new events from restarting sounds while they are being
        /// stopped.
        /// </summary>
        public override System.Threading.Tasks.Task Unload()
        {
            _addinHost.Event -= AddinHostOnEvent;
            _waitingSound?.Stop(); _waitingSound = null;
            _ringingSound?.Stop(); _ringingSound = null;

            return System.Threading.Tasks.Task.CompletedTask;
        }

        public override IAddinConfigControl CreateConfigControl()
        {
            return new ConfigControl(this);
        }

        #endregion

        #region Private Fields

        private readonly IAddinHost _addinHost;
        private Configuration _cfg;
        private const string AddinDescription = "Call mute";
        private ISound _ringingSound;
        private ISound _waitingSound;

        #endregion
    }
}
