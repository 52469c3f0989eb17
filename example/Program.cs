// Plays the host's part for the add-in, as README.md tells.
using System;
using System.IO;
using System.Windows.Forms;
using Addin.CallSounds;
using UC.AddinHost;

var host = new Host();
var addin = new CallSoundsAddin(host);
// Without a path argument to an existing file, the configuration is empty text.
var cfg = args.Length > 0 && File.Exists(args[0]) ? File.ReadAllText(args[0]) : "";
addin.Load(cfg);
string line;
while ((line = Console.ReadLine()) != null && line != "quit")
{
    try
    {
        if (line == "config")
        {
            var control = addin.CreateConfigControl();
            control.Configuration = cfg;
            // Top 95 puts the button just under the config control, which is 90 pixels high; the
            // form's AutoSize grows to fit both.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Top = 95 };
            using var form = new Form { AutoSize = true, AcceptButton = ok };
            form.Controls.AddRange(new[] { (Control)control, ok });
            if (form.ShowDialog() == DialogResult.OK)
            {
                addin.Unload();
                // Assigning cfg keeps the edited text, so the next dialog starts from it.
                addin.Load(cfg = control.Configuration);
            }
        }
        else
        {
            host.Send(line);
        }
    }
    catch (Exception exc)
    {
        // A bad line, such as an unknown state name for Enum.Parse, is reported and the loop goes
        // on.
        Console.WriteLine(exc.Message);
    }
}
addin.Unload();
