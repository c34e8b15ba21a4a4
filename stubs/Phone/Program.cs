// Stand-in for the phone: starts the app on the phone stand-in and reads commands from standard
// input, one a line, printing the screen after each once the app is idle.
using System;
using System.Linq;
using Phone;

var phone = Telefono.Start(() => new PridaRex.App());
var pantalla = new Pantalla(phone);
Console.WriteLine(pantalla.Screen());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() == "quit") break;
    if (line.Trim().Length == 0) continue;
    Console.WriteLine("> " + line);
    Console.WriteLine(pantalla.Execute(line));
    foreach (var uri in phone.Opened) Console.WriteLine("(opened " + uri + ")");
    phone.Opened.Clear();
}
