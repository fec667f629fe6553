// The controller's part, and no more: the plug-in host creates Pri2Module and walks it through
// its life cycle, with the platform stand-ins of stubs/ in place of the controller's services.
using System;
using System.Diagnostics;
using Ixvera.Dvcprx.Dmms.Tray;

Trace.Listeners.Add(new ConsoleTraceListener());

var module = new Pri2Module();
module.Init().Wait();
module.InfraRegister().Wait();
module.Connect().Wait();
module.Prepare().Wait();

Console.WriteLine("DMMS tray plug-in running; press Enter to stop.");
Console.ReadLine();

module.Stop().Wait();
module.Disconnect().Wait();
module.Terminate().Wait();
return 0;
