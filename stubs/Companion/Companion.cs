// Sustituto (stand-in) de los programas acompañantes del ERP (r5.decimales.cmd.exe, cfdi.view.details.exe,
// talnoza.cfdiemail.exe, CFDIPrintConfig.exe): cada uno muestra con qué argumentos se llamó, agrega la
// línea "<nombre del exe> <argumentos>" a companions.log en la carpeta actual y termina con 0.
using System;
using System.IO;
using System.Reflection;

class Companion
{
    static int Main(string[] args)
    {
        string exe = Path.GetFileName(Assembly.GetEntryAssembly().Location);
        string linea = (exe + " " + string.Join(" ", args)).TrimEnd();
        Console.WriteLine("Llamado como: " + linea);
        File.AppendAllText("companions.log", linea + Environment.NewLine);
        return 0;
    }
}
