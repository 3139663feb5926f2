// The phone's and the user's part: starts the app on the stand-in device, then relays one command a line from standard input.
using System;
using System.Reflection;
using Android.Runtime;

namespace Device
{
    public static class Program
    {
        public static void Main()
        {
            Phone.Boot(Assembly.Load("JalleTix"));
            Phone.Launch();
            Console.Write(Phone.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(Phone.Command(line));
            }
        }
    }
}
