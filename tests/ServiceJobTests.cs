/*
 * Exercises the application services against the database: sign-in, user upkeep, the species
 * catalogue, birds, incubators with their temperature readings and solid feedings, checklists, and
 * the incubator alert job.
 */
using System;
using System.Linq;
using IncuBird.ApplicationLayer;
using IncuBird.Domain.Model;
using IncuBird.Domain.Model.Temperature;
using IncuBird.Infrastructure.Exceptions;
using IncuBird.Infrastructure.Repositories;
using ValidationException = IncuBird.Infrastructure.Exceptions.ValidationException;
using Xunit;

namespace IncuBird.Tests
{
    public class ServiceJobTests : DatabaseTest
    {
        [Fact]
        public void SignInChecksTheCredentials()
        {
            var added = AddUser("anna", "secret");
            var auth = new AuthenticateUserService();

            // The stored password differs from the typed one, yet that typed password signs in.
            // The user carries the STAFF role set by AddUser and the upper-cased display name.
            var user = auth.AuthenticateUser("anna", "secret");
            Assert.Equal(added.UserId, user.UserId);
            Assert.NotEqual("secret", Stored<IUserRepository, SystemUser>().Single().Password);
            Assert.Equal("STAFF", user.Roles.Single().RoleCode);
            Assert.Equal("ANNA", auth.GetUserProfile("anna").Name);
            Assert.Equal("anna", UserService.GetUserProfile(user.UserId).UserName);

            // An empty password is a validation error, while a wrong password and an unknown user
            // name both raise AuthenticationException.
            Assert.Throws<ValidationException>(() => auth.AuthenticateUser("anna", ""));
            Assert.Throws<AuthenticationException>(() => auth.AuthenticateUser("anna", "wrong"));
            Assert.Throws<AuthenticationException>(() => auth.AuthenticateUser("nobody", "secret"));
        }

        [Fact]
        public void UsersAreAddedUpdatedAndDeletedWithTheirRolesAndDays()
        {
            // The seeded roles and attendance days are read back: two role codes and day indexes 0
            // to 6.
            Assert.Equal(new[] { "ADMIN", "STAFF" }, UserService.GetAllRoles().Select(r => r.RoleCode).OrderBy(c => c));
            Assert.Equal(Enumerable.Range(0, 7), UserService.GetAllAttendanceDays().Select(d => d.DayIndex).OrderBy(i => i));

            AddUser("anna", "secret");
            var user = UserService.GetAllUsers().Single();
            Assert.Equal(new[] { 2 }, user.RolesIds);
            Assert.Equal(new[] { (int)DateTime.Now.DayOfWeek + 1 }, user.AttendanceDayIds);

            // Replacing RolesIds and updating stores both roles, and the password still signs in
            // after the update.
            user.RolesIds = new System.Collections.Generic.List<int> { 1, 2 };
            user.Name = "Anna B";
            UserService.UpdateUser(user);
            user = UserService.GetAllUsers().Single();
            Assert.Equal(new[] { 1, 2 }, user.RolesIds.OrderBy(i => i));
            Assert.Equal("Anna B", user.Name);
            Assert.Equal(user.UserId, UserService.Authenticate("anna", "secret").UserId);

            // The user is deleted after logging in, when a time-sheet entry exists for them, and
            // the user list is then empty.
            UserService.LogInCurrentUser("anna");
            UserService.DeleteUser(user);
            Assert.Empty(UserService.GetAllUsers());
        }

        [Fact]
        public void SpeciesCatalogueRefusesADuplicateName()
        {
            var birdService = new BirdService();
            var subSpecies = AddSubSpecies();
            // Reusing a species name or a subspecies name is refused. A subspecies may still share
            // its species' name, because each kind is checked only against its own kind.
            Assert.Throws<ValidationException>(() => birdService.InsertSpecies(new BirdSpecies { SpeciesDescription = "Macaw" }));
            Assert.Throws<ValidationException>(() => birdService.InsertSubSpecies(new BirdSubSpecies { SubSpeciesDescription = "Blue-and-yellow macaw", SpeciesId = subSpecies.SpeciesId }));
            var namedLikeItsSpecies = new BirdSubSpecies { SubSpeciesDescription = "Macaw", SpeciesId = subSpecies.SpeciesId };
            birdService.InsertSubSpecies(namedLikeItsSpecies);
            birdService.DeleteSubSpecies(namedLikeItsSpecies);

            // After both are renamed, reading the subspecies back shows its species link kept and
            // the new species name loaded through it.
            var species = new SpeciesApplicationService().GetAllSepcies().Single();
            species.SpeciesDescription = "Parrot";
            birdService.UpdateSpecies(species);
            subSpecies.SubSpeciesDescription = "Scarlet macaw";
            birdService.UpdateSubSpecies(subSpecies);

            var stored = new SpeciesApplicationService().GetAllSubSepcies().Single();
            Assert.Equal("Scarlet macaw", stored.SubSpeciesDescription);
            Assert.Equal("Parrot", stored.Species.SpeciesDescription);
            Assert.Equal(species.SpeciesId, stored.SpeciesId);

            // The subspecies is deleted before the species it points to.
            birdService.DeleteSubSpecies(stored);
            birdService.DeleteSpecies(species);
            Assert.Empty(new SpeciesApplicationService().GetAllSepcies());
        }

        [Fact]
        public void BirdsAreKeptPerIncubatorAndARingNumberIsUsedOnce()
        {
            var birdService = new BirdService();
            var subSpecies = AddSubSpecies();
            var incubator = AddIncubator(1);
            birdService.AddBird(NewBird("R-1", subSpecies, incubator));
            birdService.AddBird(NewBird("R-2", subSpecies, incubator));
            // A second bird with ring number R-1 is refused, and the active count stays at 2.
            Assert.Throws<ValidationException>(() => birdService.AddBird(NewBird("R-1", subSpecies, incubator)));
            Assert.Equal(2, birdService.GetActiveBirdCountForIncubator(incubator.IncubatorId.Value));

            var sold = birdService.GetAllBirds().First(b => b.RingNumber == "R-2");
            Assert.Equal("Blue-and-yellow macaw", sold.SubSpecies.SubSpeciesDescription);
            // Marking R-2 as sold, with a date and a buyer, drops it from the active list while
            // GetAllBirds still returns both birds.
            sold.Status = BirdStatusEnum.Sold;
            sold.SellDate = DateTime.Now;
            sold.Buyer = "Zoo";
            birdService.UpdateBird(sold);
            Assert.Equal(new[] { "R-1" }, birdService.GetAllActiveBirds().Select(b => b.RingNumber));
            Assert.Equal(2, birdService.GetAllBirds().Count);

            birdService.DeleteBird(sold);
            Assert.Equal(new[] { "R-1" }, birdService.GetAllBirds().Select(b => b.RingNumber));
        }

        [Fact]
        public void IncubatorsRefuseANumberInUseAndCountTheirBirds()
        {
            var service = new IncubatorService();
            var incubator = AddIncubator(5);
            // A second incubator numbered 5 is refused.
            Assert.Throws<ValidationException>(() => AddIncubator(5));
            new BirdService().AddBird(NewBird("R-1", AddSubSpecies(), incubator));

            incubator.OccupationPeriod = 30;
            service.UpdateIncubator(incubator);
            var stored = service.GetAllIncubators().Single();
            Assert.Equal(30, stored.OccupationPeriod);
            // NumberOfBirds counts the bird added through BirdService after the incubator was
            // stored.
            Assert.Equal(1, stored.NumberOfBirds);

            var empty = AddIncubator(6);
            service.AddTemperatureInfo(new TemperatureInfo { IncubatorId = empty.IncubatorId.Value, Temperature = 37.5 });
            // An incubator holding a temperature reading can still be deleted, leaving only
            // incubator 5.
            service.DeleteIncubator(empty);
            Assert.Equal(new[] { 5 }, service.GetAllIncubators().Select(i => i.IncubatorNumber));
        }

        [Fact]
        public void TemperatureReadingsArePagedNewestFirst()
        {
            var service = new IncubatorService();
            var incubatorId = AddIncubator(1).IncubatorId.Value;
            var first = new TemperatureInfo { IncubatorId = incubatorId, Temperature = 36.0 };
            service.AddTemperatureInfo(first);
            service.AddTemperatureInfo(new TemperatureInfo { IncubatorId = incubatorId, Temperature = 37.0 });
            first.Temperature = 36.5;
            // Updating the first reading changes its value but not its place: the list stays
            // newest first, with 37.0 ahead of 36.5.
            service.UpdateTemperatureInfo(first);

            Assert.Equal(new[] { 37.0, 36.5 }, service.GetPagedTemperatureInfoForIncubator(incubatorId, 0, 10).Select(t => t.Temperature));
            // With 1 as the second argument the newest reading is skipped and only 36.5 remains,
            // even though the size is 10.
            Assert.Equal(new[] { 36.5 }, service.GetPagedTemperatureInfoForIncubator(incubatorId, 1, 10).Select(t => t.Temperature));

            service.DeleteTemperatureInfo(first);
            Assert.Single(service.GetPagedTemperatureInfoForIncubator(incubatorId, 0, 10));
        }

        [Fact]
        public void SolidFeedingIsClosedByItsOutWeight()
        {
            var service = new IncubatorService();
            var incubatorId = AddIncubator(1).IncubatorId.Value;
            var feeding = new SolidFeeding { IncubatorId = incubatorId, InWeight = 200 };
            service.AddSolidFeeding(feeding);

            // Updating before an out weight is set leaves the feeding open with FeedingEndDate
            // null. Setting OutWeight to 50 and updating again closes it with an end date.
            service.UpdateSolidFeeding(feeding);
            Assert.Null(service.GetPagedSolidFeedingsForIncubator(incubatorId, 0, 10).Single().FeedingEndDate);

            feeding.OutWeight = 50;
            service.UpdateSolidFeeding(feeding);
            var stored = service.GetPagedSolidFeedingsForIncubator(incubatorId, 0, 10).Single();
            Assert.Equal(50, stored.OutWeight);
            Assert.NotNull(stored.FeedingEndDate);

            service.RemoveSolidFeeding(stored);
            Assert.Empty(service.GetPagedSolidFeedingsForIncubator(incubatorId, 0, 10));
        }

        [Fact]
        public void ChecklistsHoldTemplatesAndConfirmTheNewShift()
        {
            var service = new ChecklistService();
            service.AddItemTemplate(new UserChecklistItemTemplate { Question = "Rollers checked?" });
            // A repeated question is refused with the DataAnnotations ValidationException, not the
            // domain one named by the using alias.
            Assert.ThrowsAny<System.ComponentModel.DataAnnotations.ValidationException>(() => service.AddItemTemplate(new UserChecklistItemTemplate { Question = "Rollers checked?" }));
            service.AddItemTemplate(new UserChecklistItemTemplate { Question = "Lights off?" });
            service.DeleteItemTemplate(service.GetAllTemplates().Single(t => t.Question == "Lights off?"));
            var template = service.GetAllTemplates().Single();
            template.Question = "Rollers and water checked?";
            service.UpdateItemTemplate(template);
            // Updating the same template twice in a row is accepted.
            service.UpdateItemTemplate(template);
            Assert.Equal("Rollers and water checked?", service.GetAllTemplates().Single().Question);

            var anna = AddUser("anna", "secret");
            AddUser("ben", "night");
            SignIn("anna");
            // Anna hands over to ben. The checklist is refused while ben's password is wrong and
            // stored once it is right.
            var checklist = new UserChecklist { UserId = anna.UserId, NewShiftUserName = "ben", NewShiftPassword = "wrong" };
            checklist.UserChecklistItems.Add(new UserChecklistItem { Question = template.Question, Answer = true });
            Assert.ThrowsAny<System.ComponentModel.DataAnnotations.ValidationException>(() => service.AddUserChecklist(checklist));

            checklist.NewShiftPassword = "night";
            service.AddUserChecklist(checklist);
            // The checklist is listed under anna, the user who filed it, and not under ben, who
            // took over.
            var stored = service.GetChecklistsForUser("anna").Single();
            Assert.Equal("ben", stored.NewShiftUserName);
            Assert.True(stored.UserChecklistItems.Single().Answer);
            Assert.Empty(service.GetChecklistsForUser("ben"));
        }

        [Fact]
        public void IncubatorAlertIsRaisedOnceAndTurnsCriticalWhenLeftUnattended()
        {
            var incubator = AddIncubator(3, solidFeedingInterval: 4);
            new BirdService().AddBird(NewBird("R-1", AddSubSpecies(), incubator));
            var service = new IncubatorService();

            // Building twice still leaves a single PutInSolidFood alert, which is not critical
            // yet.
            service.BuildIncubatorNotifications();
            service.BuildIncubatorNotifications();
            var alert = Assert.Single(Stored<IAlertRepository, Alert>(), a => a.Type == Alert.AlertTypeEnum.PutInSolidFood);
            Assert.False(alert.IsCritical);

            // Back-dating every alert by 20 minutes makes the next build mark that same alert
            // critical instead of adding another.
            Sql("UPDATE Alert SET CreatedDate = now() - interval '20 minutes'");
            service.BuildIncubatorNotifications();
            alert = Assert.Single(Stored<IAlertRepository, Alert>(), a => a.Type == Alert.AlertTypeEnum.PutInSolidFood);
            Assert.True(alert.IsCritical);
        }
    }
}
