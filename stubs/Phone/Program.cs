// Stands in for the phone's screen and touches: runs the phone, one command a line from standard input.
using System;

// Without --data the phone keeps its data in ALLEVEX_PHONE_DATA, else in a new temp folder (PhoneState).
var at = Array.IndexOf(args, "--data");
var data = at >= 0 && at + 1 < args.Length ? args[at + 1] : null;

var phone = new Allevex.Phone.Phone();
phone.Start(data);
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0)
        continue;
    var output = phone.Run(line);
    if (output.Length > 0)
        Console.WriteLine(output);
    if (line == "quit")
        break;
}
phone.Stop();
