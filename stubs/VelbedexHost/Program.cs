// Stand-in for the phone and MvvmCross's Android part: the console start of the app.
// Usage: dotnet run --project stubs/VelbedexHost -- [--data FOLDER] [--passcode]
using System;
using System.IO;
using VelbedexHost;

var dataFolder = Path.GetFullPath("data");
var hasPasscode = false;
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--data" && i + 1 < args.Length)
    {
        dataFolder = Path.GetFullPath(args[++i]);
    }
    else if (args[i] == "--passcode")
    {
        hasPasscode = true;
    }
}

var phone = Phone.Start(dataFolder, hasPasscode, TextWriter.Synchronized(Console.Out));
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    phone.Enter(line);
}
