using System;

// The start: builds the scene, then reads one command a line from standard input (see README).
Host.Start();
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit" && Host.Execute(line);) { }
