// The phone for the app: starts it on a 360×640 screen, then reads commands from standard input
// (tap X Y, stop, resume, quit) and prints the screen after each: every visible Label and Button
// with its text, bounds and background colour.
using System.Globalization;
using Example;

var host = new PhoneHost();
host.Start();
Print();
string? line;
while ((line = Console.ReadLine()) != null)
{
    var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (p.Length == 0) continue;
    Console.WriteLine("> " + line);
    switch (p[0])
    {
        case "tap" when p.Length == 3 && double.TryParse(p[1], CultureInfo.InvariantCulture, out var x)
                                      && double.TryParse(p[2], CultureInfo.InvariantCulture, out var y):
            host.Tap(x, y); break;
        case "stop": host.Stop(); break;
        case "resume": host.Resume(); break;
        case "quit": host.Quit(); Print(); return;
        default: Console.WriteLine("? unknown command"); continue;
    }
    Print();
}

void Print()
{
    foreach (var l in host.ScreenLines()) Console.WriteLine(l);
    Console.WriteLine();
}
