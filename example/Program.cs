// Does the part of IncuBird's web front end, and no more: signs a keeper in, records a bird
// with its feeding and temperature, lists the alerts and signs out. Run db/start.sh first.
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using IncuBird.ApplicationLayer;
using IncuBird.Domain.Model;
using IncuBird.Domain.Model.Temperature;
using IncuBird.Domain.Services;
using netDumbster.smtp;

namespace IncuBird.Example
{
    /// <summary>
    /// Runs one pass of the keeper's workflow against the services: setup as administrator,
    /// sign-in, records, listings, sign-out.
    /// </summary>
    public static class Program
    {
        const string UserName = "keeper";
        const string Password = "keeper";

        static void SetCurrentUser(string userName)
        {
            // The role array is empty, so IsInRole on this principal returns false for every role;
            // only the identity name is carried.
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(userName), new string[0]);
        }

        public static void Main()
        {
            // The mail server's stand-in: the reports are sent to port 25 of localhost.
            using var mailServer = SimpleSmtpServer.Start(25);

            // An administrator makes sure a staff user exists who works today.
            SetCurrentUser("administrator");
            // The keeper is added only when no user has that name, so repeated runs reuse the
            // existing account.
            if (!UserService.GetAllUsers().Any(u => u.UserName == UserName))
            {
                var keeper = new SystemUser(UserName, Password) { Name = "Keeper", AttendanceInterval = 8 };
                keeper.RolesIds.Add(UserService.GetAllRoles().Single(r => r.RoleCode == "STAFF").RoleId);
                // DayIndex is compared with DayOfWeek cast to int, where Sunday is 0 and Saturday
                // 6. Single throws if no day, or more than one, has today's index.
                keeper.AttendanceDayIds.Add(UserService.GetAllAttendanceDays().Single(d => d.DayIndex == (int)DateTime.Now.DayOfWeek).AttendanceDayId);
                UserService.AddUser(keeper);
            }

            var user = new AuthenticateUserService().AuthenticateUser(UserName, Password);
            // The thread principal is switched from administrator to the authenticated user before
            // the login is recorded, so later calls run under the keeper's name.
            SetCurrentUser(user.UserName);
            UserService.LogInCurrentUser(user.UserName);
            Console.WriteLine("Signed in: {0} ({1})", user.Name, string.Join(", ", user.Roles.Select(r => r.RoleDescription)));

            var birdService = new BirdService();
            var speciesService = new SpeciesApplicationService();
            // Species and sub-species are looked up by description first and inserted only when
            // absent, so reruns do not duplicate them.
            var species = speciesService.GetAllSepcies().FirstOrDefault(s => s.SpeciesDescription == "Macaw");
            if (species == null)
            {
                species = new BirdSpecies { SpeciesDescription = "Macaw" };
                birdService.InsertSpecies(species);
            }
            var subSpecies = speciesService.GetAllSubSepcies().FirstOrDefault(s => s.SubSpeciesDescription == "Blue-and-yellow macaw");
            if (subSpecies == null)
            {
                // The parent link is read from species, whether it was found or just inserted.
                subSpecies = new BirdSubSpecies { SubSpeciesDescription = "Blue-and-yellow macaw", SpeciesId = species.SpeciesId };
                birdService.InsertSubSpecies(subSpecies);
            }

            var incubatorService = new IncubatorService();
            // The new number is one above the highest existing number: with 1, 2 and 5 it is 6,
            // and with no incubators DefaultIfEmpty(0) gives 1.
            var incubator = new Incubator(incubatorService.GetAllIncubators().Select(i => i.IncubatorNumber).DefaultIfEmpty(0).Max() + 1)
            {
                HandFeedingInterval = 3, SolidFeedingInterval = 6, OccupationPeriod = 14
            };
            incubatorService.AddIncubator(incubator);

            // The ring number embeds the current time to the second, so runs a second or more
            // apart get different numbers.
            var bird = new Bird("EX-" + DateTime.Now.ToString("yyyyMMddHHmmss"), subSpecies, true, DateTime.Now.AddDays(-1))
            {
                SubSpeciesId = subSpecies.SubSpeciesId,
                IncubatorId = incubator.IncubatorId.Value,
                ParentsCageNumber = 12,
                IsRinged = true,
                ExpectedHatchDate = DateTime.Now.AddDays(-1),
                ExpectedRingDate = DateTime.Now.AddDays(10)
            };
            birdService.AddBird(bird);
            new DomainFeedingService().AddFeeding(new Feeding(15, DateTime.Now, 42) { BirdId = bird.BirdId.Value, Comment = "First feed" });
            incubatorService.AddTemperatureInfo(new TemperatureInfo { IncubatorId = incubator.IncubatorId.Value, Temperature = 37.4 });

            Console.WriteLine("Active birds:");
            foreach (var b in birdService.GetAllActiveBirds())
                Console.WriteLine("  {0}  {1}, last weight {2} g", b.RingNumber, b.SubSpecies.SubSpeciesDescription, b.LastFeeding == null ? 0 : b.LastFeeding.Weight);
            Console.WriteLine("Incubators:");
            foreach (var i in incubatorService.GetAllIncubators())
                Console.WriteLine("  number {0}: {1} bird(s), {2}", i.IncubatorNumber, i.NumberOfBirds, i.CurrentTemperature == null ? "no reading" : i.CurrentTemperature.Temperature + " °C");

            Console.WriteLine("Open alerts:");
            foreach (var alert in new AlertService().GetAllOpenAlerts())
                Console.WriteLine("  [{0}] {1}: {2}", alert.Type, alert.Title, alert.Description);

            UserService.LogOutCurrentUser(user.UserName);
            Console.WriteLine("Signed out. Mails received by the mail server:");
            // The received mail is read last, after sign-out, so it covers everything that reached
            // port 25 during the run.
            foreach (var mail in mailServer.ReceivedEmail)
                Console.WriteLine("  " + mail.Subject);
        }
    }
}
