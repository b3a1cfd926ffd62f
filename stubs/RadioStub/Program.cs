// Runs the radio stand-in for a user: mono RadioStub.exe IMAGE-FILE [MODEL]
// Prints the port to open, loads the memory image from IMAGE-FILE when it exists, and saves
// it there after each write.
using System;
using System.IO;
using System.Threading;

namespace RadioStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono RadioStub.exe IMAGE-FILE [MODEL]");
                Environment.Exit(2);
            }
            string file = args[0];
            Radio radio = new Radio();
            if (args.Length > 1)
            {
                radio.Model = args[1];
            }
            if (File.Exists(file))
            {
                byte[] saved = File.ReadAllBytes(file);
                Array.Copy(saved, radio.Image, Math.Min(saved.Length, radio.Image.Length));
            }
            radio.Written += () => File.WriteAllBytes(file, radio.Image);
            Console.WriteLine(radio.PortName);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
