using System;

// Starts the game: IntroLoading first, then one typed command a line (help lists them).
Host.Start(args);
Console.WriteLine("Type help for the commands; run SECONDS lets the game go on.");
string line;
while ((line = Console.ReadLine()) != null)
{
    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
    if (!Host.Execute(line)) break;
}
