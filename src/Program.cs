/*
 * Reads the receiver mail list from the configuration section, prints each address, then waits for
 * a key before exiting.
 */
using System;
using MessageConfig.Config;

namespace MessageConfig
{
    class Program
    {
        static void Main(string[] args)
        {
            Mails mails = MessageSection.Instance.ReceiverElement.MailCollection;
            foreach (Mail mail in mails)
            {
                Console.WriteLine("mail address = {0}", mail.address);
            }
            Console.WriteLine("press enter to exit");
            Console.Read();
        }
    }

}
