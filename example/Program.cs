// The terminal host's part, played with the stand-in host of stubs/: an admin (PIN 1111), a user
// without admin rights (PIN 2222), the plug-in's config folder, and the plugins menu.
using System;
using System.IO;
using System.Linq;
using Autofac;
using Plugin.App;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;

var host = new TerminalHost(Path.GetFullPath(args.Length > 0 ? args[0] : "example/configs"))
{
    Users = { ["1111"] = true, ["2222"] = false }
};
var keypad = new ViewManager(title =>
{
    Console.Write(title + ": ");
    return Console.ReadLine();
});

using var plugin = new IssueAreaPlugin();
var buttons = host.PluginsMenu.Keys.ToList();
for (var i = 0; i < buttons.Count; i++)
    Console.WriteLine($"{i + 1}. {buttons[i]}");
Console.WriteLine("Номер кнопки - нажать её; order <номер> <текст> - заказ к выдаче; пустая строка - выход.");

string line;
while (!string.IsNullOrEmpty(line = Console.ReadLine()))
{
    var words = line.Split(new[] { ' ' }, 3);
    if (words[0] == "order")
        plugin.Container.Resolve<IReserveManagementService>().SetReserve(int.Parse(words[1]), words.ElementAtOrDefault(2) ?? string.Empty);
    else
        host.PluginsMenu[buttons[int.Parse(words[0]) - 1]]((keypad, null));
}
