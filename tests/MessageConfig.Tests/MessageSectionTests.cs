/*
 * Tests that the custom section registered as "messageSection" reads sender settings, receiver
 * mails and the rtx user from XML, rejects bad sender input, accepts an absent receiver, and saves
 * edits back to disk. Helpers wrap a section fragment in a full configuration document, write it
 * to a temporary file and open it as a mapped exe configuration, so each test gets its own file.
 * One test instead runs the built program as a child process against a config placed beside its
 * assembly.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MessageConfig.Config;
using Xunit;

namespace MessageConfig.Tests
{
    public class MessageSectionTests
    {
        /// <summary>
        /// The configSections entry maps the element name to the MessageSection type in the
        /// MessageConfig assembly; without it GetSection could not resolve the element.
        /// </summary>
        private static string Config(string section)
        {
            return "<?xml version=\"1.0\"?><configuration><configSections>"
                + "<section name=\"messageSection\" type=\"MessageConfig.Config.MessageSection, MessageConfig\" />"
                + "</configSections>" + section + "</configuration>";
        }

        /// <summary>
        /// Emits one mail element per argument, in argument order, plus an rtx element whose
        /// username is "rtx"; with no arguments the mail collection is empty.
        /// </summary>
        private static string Mails(params string[] addresses)
        {
            return "<receiverElement><mailCollection>"
                + string.Concat(addresses.Select(a => "<mail address=\"" + a + "\" />"))
                + "</mailCollection><rTXElement username=\"rtx\" /></receiverElement>";
        }

        private static Configuration Open(string path)
        {
            ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = path };
            // ConfigurationUserLevel.None opens only this file, with no per-user files merged in.
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        }

        private static MessageSection Load(string section)
        {
            // GetTempFileName creates a unique empty file that is then overwritten; the file is
            // left behind afterwards.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, Config(section));
            return (MessageSection)Open(path).GetSection("messageSection");
        }

        [Fact]
        public void ProgramPrintsEachReceiverMail()
        {
            // The program reads MessageConfig.dll.config from its base directory, so the file is
            // written next to the test output where MessageConfig.dll sits.
            string dir = AppContext.BaseDirectory;
            File.WriteAllText(Path.Combine(dir, "MessageConfig.dll.config"),
                Config("<messageSection>" + Mails("a@example.com", "b@example.com") + "</messageSection>"));
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "MessageConfig.dll")
            {
                WorkingDirectory = dir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using Process process = Process.Start(start);
            // Closing standard input ends the program's input when it waits for enter, so it can
            // exit instead of blocking the test.
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            // Splitting on \n and trimming \r lets the check hold for either line-ending style;
            // the prompt line comes after the mails.
            Assert.Equal(new[] { "mail address = a@example.com", "mail address = b@example.com", "press enter to exit" },
                output.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')));
        }

        [Fact]
        public void SenderSettingsAreRead()
        {
            Sender sender = Load("<messageSection><senderElement server=\"smtp.example.com\" port=\"587\" "
                + "email=\"s@example.com\" username=\"user\" password=\"secret\" /></messageSection>").SenderElement;

            Assert.Equal(("smtp.example.com", 587, "s@example.com", "user", "secret"),
                (sender.server, sender.port, sender.email, sender.username, sender.password));
        }

        [Theory]
        [InlineData("<senderElement port=\"25\" email=\"s@example.com\" />")]
        [InlineData("<senderElement server=\"smtp.example.com\" port=\"abc\" email=\"s@example.com\" />")]
        public void InvalidSenderFailsToLoad(string element)
        {
            // The lambda covers both loading and reading port, so the error may surface at either
            // step; the first case lacks server, the second has a non-numeric port.
            Assert.Throws<ConfigurationErrorsException>(() => Load("<messageSection>" + element + "</messageSection>").SenderElement.port);
        }

        [Fact]
        public void ReceiverMailsAndRtxUserAreRead()
        {
            Receiver receiver = Load("<messageSection>" + Mails("a@example.com", "b@example.com") + "</messageSection>").ReceiverElement;

            Assert.Equal(new[] { "a@example.com", "b@example.com" }, receiver.MailCollection.Cast<Mail>().Select(m => m.address));
            Assert.Equal("b@example.com", receiver.MailCollection[1].address);
            // Index 2 is one past the two mails, so any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => receiver.MailCollection[2]);
            Assert.Equal("rtx", receiver.RTXElement.username);
        }

        [Fact]
        public void AbsentReceiverGivesEmptyDefaultsAndXmlnsIsAccepted()
        {
            // A section carrying xmlns and no receiverElement still loads, with a non-null, empty
            // mail collection.
            MessageSection section = Load("<messageSection xmlns=\"urn:message\" />");

            Assert.NotNull(section.ReceiverElement.MailCollection);
            Assert.Empty(section.ReceiverElement.MailCollection);
        }

        [Fact]
        public void EditedSectionIsSaved()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, Config("<messageSection><senderElement server=\"smtp.example.com\" port=\"25\" email=\"s@example.com\" />"
                + Mails("a@example.com", "b@example.com", "c@example.com") + "</messageSection>"));
            Configuration configuration = Open(path);
            MessageSection section = (MessageSection)configuration.GetSection("messageSection");

            section.ReceiverElement.MailCollection.Add(new Mail { address = "d@example.com" });
            // Removal passes a new Mail with the same address, so the collection must match
            // entries by address, not reference; the remaining order is b, c, then the added d.
            section.ReceiverElement.MailCollection.Remove(new Mail { address = "a@example.com" });
            section.SenderElement.port = 587;
            configuration.Save();

            // Reopening the file in a fresh Configuration shows the changes were written to disk.
            MessageSection saved = (MessageSection)Open(path).GetSection("messageSection");
            Assert.Equal(new[] { "b@example.com", "c@example.com", "d@example.com" },
                saved.ReceiverElement.MailCollection.Cast<Mail>().Select(m => m.address));
            Assert.Equal(587, saved.SenderElement.port);
        }
    }
}
