/*
 * Writes fixed status and error texts to the console for each outcome of a run: wrong argument
 * count, unsupported model, a duplicate registration being made the default, a trimmed model name,
 * a finished upgrade and a created scanner. Main calls these before it exits or after
 * ConfigurationHelper succeeds.
 */
using System;

namespace CreateSource.Messages
{
    public class Message
    {
        public static void NotSupported()
        {
            Console.WriteLine("Model not supported");
        }
        public static void InvalidArgumentLength()
        {
            Console.WriteLine("Enter Model and IP for Network");
            Console.WriteLine("Enter Model Only for USB");
        }
        public static void DuplicateNetworkModelIp()
        {
            Console.WriteLine("Duplicate Model and IP Address");
            Console.WriteLine("Setting it Default");
        }
        public static void DuplicateUsbModel()
        {
            Console.WriteLine("Duplicate USB");
            Console.WriteLine("Setting it Default");
        }
        public static void JapaneseModel()
        {
            Console.WriteLine("Japanese Model");
        }
        public static void UpgradeComplete()
        {
            Console.WriteLine("Upgrade Complete");
        }
        /// <summary>
        /// An empty ip is taken to mean a USB registration, and any other value a network one. Main
        /// passes string.Empty for USB, and the address argument otherwise.
        /// </summary>
        public static void CreatedMessage(string name, string model, string ip)
        {
            if (ip == string.Empty)
            {
                Console.WriteLine("Scanner Name: " + name + " " + "Scanner Model: " + model);
                Console.WriteLine("Scanner USB Created");
            }
            else
            {
                Console.WriteLine("Scanner Name: " + name + " " + "Scanner Model: " + model + " " + "Scanner Address: " + ip);
                Console.WriteLine("Scanner Network Created");
            }
        }
    }
}
