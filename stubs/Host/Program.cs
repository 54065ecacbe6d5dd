// The host stand-in's console: prints the screen, reads one input line at a time (see the README).
using TicketVerifierApp.Host;

var phone = Phone.Start();
Console.WriteLine(phone.Settle());
while (Console.ReadLine() is { } line && line != "quit")
{
    try
    {
        if (line.Length > 0)
            phone.Input(line);
    }
    catch (Exception ex)
    {
        Console.WriteLine(ex.Message);
    }
    Console.WriteLine(phone.Settle());
}
