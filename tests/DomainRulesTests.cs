/*
 * Checks domain rules that need no database: incubator and user alerts built from in-memory state,
 * weight and egg rules, bird validation, HTML row output, enum serialization and key metadata. The
 * assembly attribute turns off parallel runs for the whole assembly, so database tests that
 * truncate and refill shared tables never overlap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using IncuBird.Domain.Model;
using IncuBird.Domain.Model.Temperature;
using IncuBird.Infrastructure.Email.HTML;
using IncuBird.Infrastructure.Exceptions;
using IncuBird.Infrastructure.Helpers;
using Xunit;
using ValidationException = IncuBird.Infrastructure.Exceptions.ValidationException;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IncuBird.Tests
{
    public class DomainRulesTests
    {
        /// <summary>
        /// Builds incubator 7 with id 1, the given number of empty birds, at most one temperature
        /// reading and at most one solid feeding, then calls InitializeIncubator before any alerts
        /// are read.
        /// </summary>
        static Incubator IncubatorWith(int birds, int solidFeedingInterval, TemperatureInfo reading, SolidFeeding solid)
        {
            var incubator = new Incubator(7) { IncubatorId = 1, SolidFeedingInterval = solidFeedingInterval };
            incubator.Birds = Enumerable.Range(0, birds).Select(i => new Bird()).ToList();
            incubator.TemperatureHistory = reading == null ? new List<TemperatureInfo>() : new List<TemperatureInfo> { reading };
            incubator.SolidFeedings = solid == null ? new List<SolidFeeding>() : new List<SolidFeeding> { solid };
            incubator.InitializeIncubator();
            return incubator;
        }

        static List<Alert.AlertTypeEnum> Types(List<Alert> alerts)
        {
            return alerts.Select(a => a.Type).ToList();
        }

        [Fact]
        public void IncubatorAlertsMissedTemperatureReadingOnlyWhenOlderThanAnHourAndOccupied()
        {
            // A reading 90 minutes old with one bird raises exactly one MissedTemperatureReading
            // alert. A reading 10 minutes old raises none, and so does the old reading in an
            // incubator with no birds.
            var old = new TemperatureInfo { CreatedDate = DateTime.Now.AddMinutes(-90) };
            var alerts = IncubatorWith(1, 0, old, null).GetAlerts();
            Assert.Equal(new[] { Alert.AlertTypeEnum.MissedTemperatureReading }, Types(alerts));
            Assert.Equal(Alert.AlertExpirationPeriod.Always, alerts[0].ExpirationPeriod);
            Assert.Equal(1, alerts[0].IncubatorId);

            Assert.Empty(IncubatorWith(1, 0, new TemperatureInfo { CreatedDate = DateTime.Now.AddMinutes(-10) }, null).GetAlerts());
            Assert.Empty(IncubatorWith(0, 0, old, null).GetAlerts());
        }

        [Fact]
        public void IncubatorAlertsSolidFoodToPutInAndToTakeOut()
        {
            // With a 4-hour solid-feeding interval, having no feeding or one closed six hours ago
            // asks for food to be put in. One closed an hour ago asks for nothing. One started two
            // hours ago with no end date asks for the food to be taken out.
            Assert.Equal(new[] { Alert.AlertTypeEnum.PutInSolidFood }, Types(IncubatorWith(1, 4, null, null).GetAlerts()));

            var closedLongAgo = new SolidFeeding { FeedingStartDate = DateTime.Now.AddHours(-8), FeedingEndDate = DateTime.Now.AddHours(-6) };
            Assert.Equal(new[] { Alert.AlertTypeEnum.PutInSolidFood }, Types(IncubatorWith(1, 4, null, closedLongAgo).GetAlerts()));

            var closedRecently = new SolidFeeding { FeedingStartDate = DateTime.Now.AddHours(-3), FeedingEndDate = DateTime.Now.AddHours(-1) };
            Assert.Empty(IncubatorWith(1, 4, null, closedRecently).GetAlerts());

            var leftIn = new SolidFeeding { FeedingStartDate = DateTime.Now.AddHours(-2) };
            Assert.Equal(new[] { Alert.AlertTypeEnum.TakeOutSolidFood }, Types(IncubatorWith(1, 4, null, leftIn).GetAlerts()));
        }

        /// <summary>
        /// Builds user 3, Anna, with an 8-hour interval and one attendance day; each start time
        /// becomes a time-sheet entry.
        /// </summary>
        static SystemUser UserAttending(DayOfWeek day, params DateTime[] shiftStarts)
        {
            var user = new SystemUser("anna", "secret") { UserId = 3, Name = "Anna", AttendanceInterval = 8 };
            user.AddAttendanceDays(new List<UserAttendanceDay> { new UserAttendanceDay { DayIndex = (int)day } });
            foreach (var start in shiftStarts)
                user.TimeSheet.Add(new TimeSheetEntry(3, start, null));
            return user;
        }

        [Fact]
        public void UserAlertsMissedAttendanceOnlyOnAnAttendanceDayWithoutRecentShift()
        {
            // A shift 20 hours ago is older than 8 hours, so the alert is raised. Using tomorrow's
            // day leaves today off the attendance days, so there is no alert. A shift an hour ago
            // is recent enough.
            var alerts = UserAttending(DateTime.Now.DayOfWeek, DateTime.Now.AddHours(-20)).GetAlerts();
            Assert.Equal(new[] { Alert.AlertTypeEnum.MissedAttendance }, Types(alerts));
            Assert.Equal(3, alerts[0].UserId);
            Assert.Equal(Alert.AlertExpirationPeriod.Daily, alerts[0].ExpirationPeriod);
            Assert.Contains("failed to attend in the last 8 hour(s)", alerts[0].Description);

            Assert.Empty(UserAttending(DateTime.Now.AddDays(1).DayOfWeek).GetAlerts());
            Assert.Empty(UserAttending(DateTime.Now.DayOfWeek, DateTime.Now.AddHours(-1)).GetAlerts());
        }

        [Fact]
        public void WeightGainedForPeriodIsLastMinusFirstFeedingInsideIt()
        {
            var bird = new Bird();
            Assert.Equal(0, bird.GetWeightGainedForPeriod(DateTime.Now.AddDays(-1), DateTime.Now));

            // The feedings are added out of time order. Inside the last day, the earliest is 120
            // (two hours ago) and the latest is 130 (30 minutes ago), giving a gain of 10. The 100
            // from three days ago falls outside, and a window with no feedings gives 0.
            bird.AddFeeding(new Feeding(10, DateTime.Now, 100) { CreatedDate = DateTime.Now.AddDays(-3) });
            bird.AddFeeding(new Feeding(10, DateTime.Now, 130) { CreatedDate = DateTime.Now.AddMinutes(-30) });
            bird.AddFeeding(new Feeding(10, DateTime.Now, 120) { CreatedDate = DateTime.Now.AddHours(-2) });
            Assert.Equal(10, bird.GetWeightGainedForPeriod(DateTime.Now.AddDays(-1), DateTime.Now));
            Assert.Equal(0, bird.GetWeightGainedForPeriod(DateTime.Now.AddDays(-5), DateTime.Now.AddDays(-4)));
        }

        [Fact]
        public void EggRulesFollowExpectedHatchAndRingDates()
        {
            // An egg past its expected hatch date needs inspection until it has hatched. Hatching
            // in two days means moving it off the rollers until that is marked done; five days
            // away does not. A passed ring date asks for ringing unless the bird is already
            // ringed.
            var overdue = new Bird { ExpectedHatchDate = DateTime.Now.AddHours(-1) };
            Assert.True(overdue.EggHasToBeInspected());
            overdue.HasHatched = true;
            Assert.False(overdue.EggHasToBeInspected());

            var dueSoon = new Bird { ExpectedHatchDate = DateTime.Now.AddDays(2) };
            Assert.False(dueSoon.EggHasToBeInspected());
            Assert.True(dueSoon.HasToMoveEggFromRollers());
            dueSoon.HasBeenMovedOffRolers = true;
            Assert.False(dueSoon.HasToMoveEggFromRollers());
            Assert.False(new Bird { ExpectedHatchDate = DateTime.Now.AddDays(5) }.HasToMoveEggFromRollers());

            Assert.True(new Bird { ExpectedRingDate = DateTime.Now.AddHours(-1) }.ShouldBirdBeRinged());
            Assert.False(new Bird { ExpectedRingDate = DateTime.Now.AddHours(-1), IsRinged = true }.ShouldBirdBeRinged());
            Assert.False(new Bird { ExpectedRingDate = DateTime.Now.AddDays(1) }.ShouldBirdBeRinged());
        }

        [Fact]
        public void KnownBirdValidationRefusesHatchWithoutDateAndDateWithoutHatch()
        {
            // A stored bird marked hatched without a HatchDate fails validation. It passes once
            // the date is set, and fails again when HasHatched is cleared while the date remains.
            var bird = new Bird { BirdId = 1, RingNumber = "R1", SubSpeciesId = 1, DateMovedToCurrentIncubator = DateTime.Now, HasHatched = true };
            Assert.Throws<ValidationException>(() => bird.Validate());
            bird.HatchDate = DateTime.Now;
            bird.Validate();
            bird.HasHatched = false;
            Assert.Throws<ValidationException>(() => bird.Validate());
        }

        [Fact]
        public void HtmlRowSpansHeaderAndRightAlignsNumbers()
        {
            var row = new HtmlRow { RowBackColor = HtmlRow.RowBackColorEnum.Gray };
            row.AddHeader("Birds");
            row.AddColumn("R-1", "12345");
            var html = row.ToString();
            // The header cell spans both columns of the row, and the number is right-aligned with
            // a thousands separator. FormatToWholeNumber rounds 12.7 up to 13.
            Assert.StartsWith("<tr  bgcolor=\"#E0E0E0\"><td align=\"left\" colspan=\"2\">Birds</td></tr>", html);
            Assert.Contains("<td>R-1</td>", html);
            Assert.Contains("<td align=\"right\">12,345</td>", html);
            Assert.Equal("13", StringHelper.FormatToWholeNumber("12.7"));
        }

        [Fact]
        public void BirdStatusAndFoodTypeSerializeSideBySide()
        {
            // Both enum types are passed as known types, so one object array holding a value of
            // each round-trips through DataContractSerializer.
            var serializer = new DataContractSerializer(typeof(object[]), new[] { typeof(BirdStatusEnum), typeof(FoodTypeEnum) });
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new object[] { BirdStatusEnum.Sold, FoodTypeEnum.Solid });
            stream.Position = 0;
            Assert.Equal(new object[] { BirdStatusEnum.Sold, FoodTypeEnum.Solid }, (object[])serializer.ReadObject(stream));
        }

        [Fact]
        public void BreedingRoomAndHandRearingCageCarryTheirKeyMetadata()
        {
            foreach (var (type, key) in new[] { (typeof(BreedingRoom), "BreedingRoomId"), (typeof(HandRearingCage), "HandRearingCageId") })
            {
                // The provider merges in attributes from the type's associated metadata class, so
                // the check sees a Key attribute declared there as well as one on the property.
                var properties = new AssociatedMetadataTypeTypeDescriptionProvider(type).GetTypeDescriptor(type).GetProperties();
                Assert.NotNull(properties[key].Attributes[typeof(KeyAttribute)]);
            }
        }
    }
}
