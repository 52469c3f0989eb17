/*
 * A WinForms panel that edits the add-in's settings as JSON text. The constructor lays out a mute
 * checkbox at the top and two labelled sound path boxes below it. Setting Configuration parses
 * JSON into those controls, and reading it serializes their current values back under the same
 * property names, so a value that is read can be set again.
 */
#region Using Directives

using System.Windows.Forms;
using Newtonsoft.Json;
using UC.Common.Addin;
using UC.Common.Extensions;

#endregion

namespace Addin.CallSounds
{
    public class ConfigControl : UserControl, IAddinConfigControl
    {
        #region Constructor

        public ConfigControl(CallSoundsAddin addin)
        {
            _onRingingSound = AddSoundRow("Ringing sound", 30);
            _callWaitingSound = AddSoundRow("Call waiting sound", 60);
            Controls.Add(_muteSpeaker);
            Size = new(400, 90);
        }

        #endregion

        #region Public Properties

        public string Configuration
        {
            // Anonymous type members serialize in declaration order, giving MuteSpeaker,
            // OnRingingSound, CallWaitingSound in that order.
            get => JsonConvert.SerializeObject(new
            {
                MuteSpeaker = _muteSpeaker.Checked,
                OnRingingSound = _onRingingSound.Text,
                CallWaitingSound = _callWaitingSound.Text
            });
            set
            {
                // Empty or null text is read as "{}"; IsNullOrEmpty can be called on a null value
                // because it is an extension method.
                var cfg = (value.IsNullOrEmpty() ? "{}" : value).DeserializeFromJson<CallSoundsAddin.Configuration>();
                _muteSpeaker.Checked = cfg.MuteSpeaker;
                _onRingingSound.Text = cfg.OnRingingSound;
                _callWaitingSound.Text = cfg.CallWaitingSound;
            }
        }

        #endregion

        #region Private Methods

        private TextBox AddSoundRow(string text, int top)
        {
            // The box spans 130 to 390, right of the 125-wide label and inside the control's
            // 400-pixel width.
            var path = new TextBox { Left = 130, Top = top, Width = 260 };
            Controls.AddRange(new Control[] { new Label { Text = text, Top = top, Width = 125 }, path });
            return path;
        }

        #endregion

        #region Private Fields

        private readonly CheckBox _muteSpeaker = new() { Text = "Mute the speaker while off hook", Width = 300 };
        private readonly TextBox _onRingingSound;
        private readonly TextBox _callWaitingSound;

        #endregion
    }
}
