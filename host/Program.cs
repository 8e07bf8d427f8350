// The start: what MainActivity and the platform's services do on a phone. Prints each page as it
// shows and every dialog, and takes the person's actions as lines on stdin until it closes:
//   tap TEXT | type FIELD = VALUE (\n in FIELD: a line break) | swipe TEXT | back | show | touch X Y
//   tapicon ICON (an icon without text: its image file, font glyph in hex, or the command its tap runs)
//   answer BUTTON (next alert or action sheet) | confirm yes|no | choose ENTRY (next dialog of the app)
//   pick FILE (next file picked) | photo FILE (next gallery picture) | sleep | resume
using System;
using System.IO;
using Acr.UserDialogs;
using Plugin.FilePicker;
using Plugin.Media;
using RallaTec.Host;
using RallaTec.Platform;

var api = Environment.GetEnvironmentVariable("RALLATEC_API") ?? HostSetup.DefaultApi;
var data = Environment.GetEnvironmentVariable("RALLATEC_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RallaTec");
FormsPlatform.PageShown += page => Console.WriteLine("[page] " + page.GetType().Name);
var app = HostSetup.Start(data, api);

string line;
while ((line = Console.ReadLine()) != null)
{
    var parts = line.Trim().Split(' ', 2);
    var argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
    try
    {
        switch (parts[0])
        {
            case "tap": Driver.Tap(argument); break;
            
            case "type":
                var field = argument.Split('=', 2);
                Driver.Type(field[0].Trim().Replace("\\n", "\n"), field[1].Trim());
                break;
            case "swipe": Driver.Swipe(argument); break;
            case "back": Driver.Back(); break;
            case "tapicon": Driver.TapIcon(argument); break;
            case "touch":
                var point = argument.Split(' ', 2);
                Driver.Touch(float.Parse(point[0]), float.Parse(point[1]));
                break;
            case "show": Console.WriteLine(Driver.Screen()); break;
            case "answer": FormsPlatform.Answers.Enqueue(argument); break;
            case "confirm": UserDialogs.ConfirmAnswers.Enqueue(argument.Equals("yes", StringComparison.OrdinalIgnoreCase)); break;
            case "choose": UserDialogs.ActionSheetAnswers.Enqueue(argument); break;
            case "pick": CrossFilePicker.Files.Enqueue(Path.GetFullPath(argument)); break;
            case "photo": CrossMedia.Pictures.Enqueue(Path.GetFullPath(argument)); break;
            case "sleep": FormsPlatform.Invoke(app.SendSleep); break;
            case "resume": FormsPlatform.Invoke(app.SendResume); FormsPlatform.WaitIdle(); break;
            case "": break;
            default: Console.WriteLine("unknown command: " + parts[0]); break;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine("[failed] " + ex.Message);
    }
}
