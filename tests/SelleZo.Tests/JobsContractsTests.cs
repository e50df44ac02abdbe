/*
 * Checks that job contracts keep their data through serialization: DataContractSerializer round
 * trips of a job definition with a derived command and trigger, default flags restored when stored
 * XML lacks them, a flags value beyond int range, the handler attribute's argument checks, and
 * MailAddress parsing, formatting and XmlSerializer round trip.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using System.Xml.Serialization;
using SelleZo.Sequence.Jobs;
using SelleZo.Sequence.Jobs.Listeners.Email;
using Xunit;

namespace SelleZo.Tests
{
    public class JobsContractsTests
    {
        /// <summary>
        /// DataContract and DataMember put Target into the stored XML; the attribute names the test
        /// class itself as handler, which the attribute test reads back.
        /// </summary>
        [DataContract]
        [JobHandler(typeof(JobsContractsTests))]
        sealed class SampleCommand : Command
        {
            [DataMember]
            public string Target { get; set; }
        }

        /// <summary>
        /// Writes the value with a serializer typed as T, rewinds the stream and reads it back, so
        /// the result is a new object built only from the written XML; knownTypes lets derived
        /// types that T does not declare be read.
        /// </summary>
        static T RoundTrip<T>(T value, params Type[] knownTypes)
        {
            var serializer = new DataContractSerializer(typeof(T), knownTypes);
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // Without rewinding, ReadObject would start at the end of the written data and
                // fail.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void JobDefinitionKeepsItsTriggerAndCommandThroughStorage()
        {
            var definition = new JobDefinition
            {
                Id = Guid.NewGuid(),
                Name = "Nightly",
                Priority = JobPriority.Highest,
                Command = new SampleCommand { Target = "ledger", HandlerContextMode = JobHandlerContextMode.Default },
                Trigger = new MonthlyDOWTrigger
                {
                    DaysOfWeek = DaysOfWeek.Monday,
                    WeeksOfMonth = WeeksOfMonth.Second | WeeksOfMonth.Last,
                    MonthsOfYear = MonthsOfYear.January,
                    StartBoundary = new DateTime(2026, 1, 1),
                    Repetition = new RepetitionPattern { Interval = TimeSpan.FromMinutes(15), Duration = TimeSpan.FromHours(2), StopAtDurationEnd = true },
                },
            };

            // Only SampleCommand is listed, because Command is declared by its base type;
            // MonthlyDOWTrigger is read back without being listed, so the contract itself must
            // make it known.
            var read = RoundTrip(definition, typeof(SampleCommand));

            var trigger = Assert.IsType<MonthlyDOWTrigger>(read.Trigger);
            Assert.Equal(TriggerType.MonthlyDOW, trigger.Type);
            // Second and Last are combined to show that a multi-flag value survives, not only a
            // single member.
            Assert.Equal(WeeksOfMonth.Second | WeeksOfMonth.Last, trigger.WeeksOfMonth);
            Assert.Equal(TimeSpan.FromMinutes(15), trigger.Repetition.Interval);
            Assert.True(trigger.Repetition.StopAtDurationEnd);
            // IsType both checks that the derived command came back and casts it for reading
            // Target.
            Assert.Equal("ledger", Assert.IsType<SampleCommand>(read.Command).Target);
            Assert.Equal(definition.Id, read.Id);
        }

        [Fact]
        public void AListenerCommandStoredWithoutItsFlagsStillDetectsDuplicatesAndAcknowledges()
        {
            // A command stored before the two flags were written: its XML lacks them.
            var serializer = new DataContractSerializer(typeof(Command), new[] { typeof(EmailListenerCommand) });
            // The object is written into an XDocument rather than a stream so its elements can be
            // edited before reading.
            var stored = new XDocument();
            using (var writer = stored.CreateWriter())
                serializer.WriteObject(writer, new EmailListenerCommand { Folder = "Inbox" });
            // Removes every element at any depth whose local name starts with "Requires", leaving
            // only Folder and whatever else the contract writes.
            stored.Descendants().Where(e => e.Name.LocalName.StartsWith("Requires")).Remove();

            var read = (EmailListenerCommand)serializer.ReadObject(stored.CreateReader());
            Assert.Equal("Inbox", read.Folder);
            // DataContractSerializer runs no constructor or field initializer, so both flags read
            // true only if the contract restores that default itself when the elements are absent.
            Assert.True(read.RequiresDuplicateDetection);
            Assert.True(read.RequiresAcknowledgement);
        }

        [Fact]
        public void LastDayOfMonthNeedsTheLongBackingOfTheFlags()
        {
            // No known types are passed: MonthlyTrigger must be resolvable from Trigger's own
            // contract.
            var trigger = RoundTrip<Trigger>(new MonthlyTrigger { DaysOfMonth = DaysOfMonth.D31 | DaysOfMonth.Last });
            Assert.Equal(DaysOfMonth.D31 | DaysOfMonth.Last, ((MonthlyTrigger)trigger).DaysOfMonth);
            // Last lies above int.MaxValue, so DaysOfMonth needs a long underlying type; an int
            // backing could not hold it alongside D31.
            Assert.True((long)DaysOfMonth.Last > int.MaxValue);
        }

        [Fact]
        public void JobHandlerNamesItsHandlerAndRefusesNone()
        {
            var attribute = (JobHandlerAttribute)Attribute.GetCustomAttribute(typeof(SampleCommand), typeof(JobHandlerAttribute));
            // The handler is kept as an assembly-qualified name string, and the one-argument form
            // leaves the context mode at Default.
            Assert.Equal(typeof(JobsContractsTests).AssemblyQualifiedName, attribute.HandlerType);
            Assert.Equal(JobHandlerContextMode.Default, attribute.HandlerContextMode);
            // An empty handler name and a null handler type are refused with different exception
            // types.
            Assert.Throws<ArgumentException>(() => new JobHandlerAttribute(""));
            Assert.Throws<ArgumentNullException>(() => new JobHandlerAttribute((Type)null, JobHandlerContextMode.Default));
        }

        [Fact]
        public void MailAddressSplitsAndQuotesItsDisplayName()
        {
            // The display name arrives quoted and padded; ToString shows it trimmed and requoted,
            // and the address is split at the '@' into User and Host.
            var address = new MailAddress("ann@example.org", "\" Ann \"");
            Assert.Equal("ann", address.User);
            Assert.Equal("example.org", address.Host);
            Assert.Equal("\"Ann\" <ann@example.org>", address.ToString());
            Assert.Throws<ArgumentException>(() => new MailAddress(""));
            Assert.Throws<ArgumentNullException>(() => new MailAddress(null));
        }

        [Fact]
        public void MailAddressRoundTripsThroughXml()
        {
            // XmlSerializer needs a public parameterless constructor and settable public members;
            // Host is not stored separately here, yet it must come back from Address after
            // reading.
            var serializer = new XmlSerializer(typeof(MailAddress));
            var writer = new StringWriter();
            serializer.Serialize(writer, new MailAddress("bob@example.org", "Bob"));
            var read = (MailAddress)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal("bob@example.org", read.Address);
            Assert.Equal("example.org", read.Host);
            Assert.Equal("Bob", read.DisplayName);
        }
    }
}
