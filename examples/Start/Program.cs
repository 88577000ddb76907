// Plays the phone for the Android app: launches MainActivity, prints the screen, then runs the
// commands given as arguments (one each) and read from stdin, until EOF or "quit".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.StandIn;

namespace Start
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Phone.Start();
            Phone.Launch<WasteXApp.Droid.MainActivity>();
            // Lets queued main-thread work finish before the first screen is printed.
            MainThread.RunUntilIdle();
            Console.WriteLine(Screen.Print());

            // Argument commands run first, then stdin lines; ReadLines is lazy, so stdin is read
            // only after the arguments and not at all if one of them is quit.
            foreach (var line in args.Concat(ReadLines()))
            {
                var command = line.Trim();
                if (command == "quit")
                    break;
                if (command.Length == 0)
                    continue;
                Console.WriteLine("> " + command);
                // A failing command prints its exception, and the loop goes on with the next one.
                try
                {
                    Run(command);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("[error] " + exception);
                }
            }
        }

        static IEnumerable<string> ReadLines()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                yield return line;
        }

        static void Run(string command)
        {
            // The verb is the text up to the first space, the rest the trimmed remainder: "tap
            // Termine" gives verb tap and rest Termine.
            var space = command.IndexOf(' ');
            var verb = space < 0 ? command : command.Substring(0, space);
            var rest = space < 0 ? "" : command.Substring(space + 1).Trim();
            switch (verb)
            {
                case "screen": break;
                case "tap": Screen.Tap(rest); break;
                case "type": Screen.Type(rest); break;
                case "search": Screen.Search(); break;
                case "back": Screen.Back(); break;
                // Expects hours and minutes such as 07:30; any other form throws, and the loop
                // reports it.
                case "time": Screen.SetTime(TimeSpan.ParseExact(rest, "hh\\:mm", CultureInfo.InvariantCulture)); break;
                case "stepper": Screen.Step(rest == "+"); break;
                // Returns at once, so no main-thread run and no screen print follow.
                case "accept": Screen.AnswerNextAlert(true); return;
                case "pause": Screen.Pause(); break;
                case "resume": Screen.Resume(); break;
                case "boot": Phone.SendBroadcast(Intent.ActionBootCompleted); break;
                case "replaced": Phone.SendBroadcast(Intent.ActionMyPackageReplaced); break;
                case "fire":
                    // An empty rest passes null; otherwise the text must match yyyy-MM-dd HH:mm or
                    // the parse throws.
                    Console.WriteLine($"{Phone.FireDueAlarms(rest.Length == 0 ? null : DateTime.ParseExact(rest, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))} alarm(s) fired");
                    break;
                case "dismiss": Phone.DismissNotification(int.Parse(rest)); break;
                case "alarms":
                    foreach (var alarm in Phone.Alarms)
                        Console.WriteLine(alarm);
                    return;
                case "notifications":
                    for (var i = 0; i < Phone.Notifications.Count; i++)
                        Console.WriteLine($"{i}: {Phone.Notifications[i]}");
                    return;
                // An unknown verb prints the command list and returns without a screen print.
                default: Console.WriteLine("commands: screen, tap <text>, type <text>, search, back, time HH:mm, stepper +|-, accept, pause, resume, boot, replaced, alarms, fire [yyyy-MM-dd HH:mm], notifications, dismiss <n>, quit"); return;
            }
            // Every command that breaks out of the switch runs the pending main-thread work; the
            // broadcast, alarm and dismiss commands then skip the screen print.
            MainThread.RunUntilIdle();
            if (verb != "boot" && verb != "replaced" && verb != "fire" && verb != "dismiss")
                Console.WriteLine(Screen.Print());
        }
    }
}
