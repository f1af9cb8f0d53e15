/*
 * Runs the e-mailing jobs against the database and the local mail server, then checks both the
 * stored rows and the received messages. The cases are the shift report sent at log-out, hand
 * feedings and their paging, and the building, mailing and acknowledging of open alerts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IncuBird.ApplicationLayer;
using IncuBird.Domain.Model;
using IncuBird.Domain.Services;
using IncuBird.Infrastructure.Repositories;
using netDumbster.smtp;
using Xunit;
using ValidationException = IncuBird.Infrastructure.Exceptions.ValidationException;

namespace IncuBird.Tests
{
    /// <summary>The jobs that e-mail, with netDumbster as the mail server on port 25 of localhost.</summary>
    public class MailedJobTests : DatabaseTest, IDisposable
    {
        /// <summary>
        /// Each test instance starts its own server, and Dispose stops it. The assembly runs tests
        /// one at a time, so only one server binds port 25 at once.
        /// </summary>
        private readonly SimpleSmtpServer mailServer = SimpleSmtpServer.Start(25);

        public void Dispose()
        {
            mailServer.Stop();
        }

        private string[] Subjects()
        {
            // Sorted so that assertions do not depend on the order in which mails arrived.
            return mailServer.ReceivedEmail.Select(m => m.Subject).OrderBy(s => s).ToArray();
        }

        private static Feeding FeedingAt(Bird bird, DateTime time, int weight)
        {
            // The bird must already be stored, because its nullable BirdId is read with Value.
            return new Feeding(20, time, weight) { BirdId = bird.BirdId.Value };
        }

        [Fact]
        public void LogOutClosesTheShiftAndMailsItsReport()
        {
            AddUser("anna", "secret");
            SignIn("anna");
            new BirdService().AddBird(NewBird("R-1", AddSubSpecies(), AddIncubator(1)));

            // Logging in opens a time-sheet entry. Logging out gives it an end time and mails one
            // report naming the user, the bird's ring number and its subspecies.
            UserService.LogInCurrentUser("anna");
            UserService.LogOutCurrentUser("anna");

            Assert.NotNull(Stored<ITimeSheetEntryRepository, TimeSheetEntry>().Single().EndTime);
            var report = Assert.Single(mailServer.ReceivedEmail);
            Assert.Equal("Incubird Shift Report [User: ANNA]", report.Subject);
            var body = report.MessageParts[0].BodyData;
            Assert.Contains("User: ANNA", body);
            Assert.Contains("Shift End:", body);
            Assert.Contains("<td>R-1</td>", body);
            Assert.Contains("Blue-and-yellow macaw", body);

            // A report can also be sent for a user that was never stored.
            new ShiftService().SendShiftReport(new SystemUser("ben", "night") { Name = "BEN" });
            Assert.Contains(mailServer.ReceivedEmail, m => m.Subject == "Incubird Shift Report [User: BEN]");
        }

        [Fact]
        public void HandFeedingsAreRecordedAndPagedNewestFirst()
        {
            var birdService = new BirdService();
            var bird = NewBird("R-1", AddSubSpecies(), AddIncubator(1));
            birdService.AddBird(bird);
            var feedingService = new DomainFeedingService();
            feedingService.AddFeeding(FeedingAt(bird, DateTime.Now.AddHours(-2), 100));
            feedingService.AddFeeding(FeedingAt(bird, DateTime.Now.AddHours(-1), 110));
            // A feeding that carries only the bird and a weight is refused.
            Assert.Throws<ValidationException>(() => feedingService.AddFeeding(new Feeding { BirdId = bird.BirdId.Value, Weight = 90 }));

            // Feedings come newest first; the call with (1, 1) returns only the older 100.
            Assert.Equal(new[] { 110, 100 }, birdService.GetPagedFeedingsForBird(bird.BirdId.Value, 0, 10).Select(f => f.Weight));
            Assert.Equal(new[] { 100 }, birdService.GetPagedFeedingsForBird(bird.BirdId.Value, 1, 1).Select(f => f.Weight));

            birdService.DeleteBird(birdService.GetAllBirds().Single());
            // Deleting the bird also removes its feedings.
            Assert.Empty(birdService.GetPagedFeedingsForBird(bird.BirdId.Value, 0, 10));
        }

        [Fact]
        public void OpenAlertsAreBuiltOnceMailedAndAcknowledged()
        {
            // The setup raises each alert kind once. The egg is a day past its hatch date. The
            // chick was last fed three hours ago against a two-hour interval. The incubator has no
            // solid feeding against a four-hour interval. The user, with an 8-hour interval, has
            // no shift.
            AddUser("anna", "secret", attendanceInterval: 8);
            var subSpecies = AddSubSpecies();
            var incubator = AddIncubator(1, handFeedingInterval: 2, solidFeedingInterval: 4);
            var birdService = new BirdService();
            var egg = NewBird("R-1", subSpecies, incubator);
            egg.ExpectedHatchDate = DateTime.Now.AddDays(-1);
            birdService.AddBird(egg);
            var chick = NewBird("R-2", subSpecies, incubator);
            chick.HasHatched = true;
            chick.HatchDate = DateTime.Now.AddDays(-2);
            birdService.AddBird(chick);
            new DomainFeedingService().AddFeeding(FeedingAt(chick, DateTime.Now.AddHours(-3), 80));

            var service = new AlertService();
            var alerts = service.GetAllOpenAlerts();
            var expected = new[]
            {
                "EggExpiryPeriod R-1", "NewBird R-1", "RemoveEggFromRollers R-1", "MissedFeeding R-2", "NewBird R-2",
                "PutInSolidFood incubator", "MissedAttendance user"
            }.OrderBy(s => s);
            Func<Alert, string> describe = a => a.Type + " " + (a.BirdId.HasValue ? (a.BirdId == egg.BirdId ? "R-1" : "R-2") : a.IncubatorId.HasValue ? "incubator" : "user");
            Assert.Equal(expected, alerts.Select(describe).OrderBy(s => s));
            // Only two of the seven alerts send mail: a feeding history report for the chick and a
            // missed-attendance notice for the user.
            Assert.Equal(new[] { "Incubird Feeding History Report [Ring Number: R-2]", "Incubird missed attendance notification [User: ANNA]" }, Subjects());

            // Building again returns the same set without any new mail; the count stays at two.
            alerts = service.GetAllOpenAlerts();
            Assert.Equal(expected, alerts.Select(describe).OrderBy(s => s));
            Assert.Equal(2, mailServer.ReceivedEmailCount);

            var eggAlert = alerts.Single(a => a.Type == Alert.AlertTypeEnum.EggExpiryPeriod);
            eggAlert.AcknowledgedBy = "tester";
            eggAlert.AcknowledgedDate = DateTime.Now;
            // Once acknowledged, the egg alert drops out and no new EggExpiryPeriod alert replaces
            // it.
            service.UpdateNotification(eggAlert);
            Assert.DoesNotContain(service.GetAllOpenAlerts(), a => a.AlertId == eggAlert.AlertId || a.Type == Alert.AlertTypeEnum.EggExpiryPeriod);

            var held = new ChecklistService().Session;
            // The bird job runs on a separate long-running task while a ChecklistService session
            // stays open; afterwards the held session must still be open.
            Task.Factory.StartNew(() => new BirdService().BuildBirdNotifications(), TaskCreationOptions.LongRunning).Wait();
            Assert.True(held.HibernateSession.IsOpen);
            held.Dispose();
        }
    }
}
