/*
 * Models one egg or bird in incubation, from unhatched egg through hatching, ringing, feeding and
 * an end status such as sold or deceased. Validate runs its rule checks on one ValidationEngine
 * and calls ThrowIfAny last, asking DomainBirdService about ring-number clashes for new birds. The
 * schedule predicates compare DateTime.Now with the stored expected dates, and some fetch the
 * bird's Incubator through a new DomainBirdService. GetAlerts runs the predicates in turn and
 * turns each true one into an Alert. LastFeeding changes only through SetLastFeeding or direct
 * assignment, so the feeding check sees whatever was last stored there.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices.Server;
using IncuBird.Domain.Services;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    /// <summary>
    /// MetadataType lets the nested BirdMetadata class supply data annotations for the properties
    /// of the same name here.
    /// </summary>
    [MetadataType(typeof(BirdMetadata))]
    public class Bird : EntityBase
    {
        /// <summary>
        /// Nullable so an unsaved bird has no id; Validate treats a missing value as a new bird and
        /// only then checks for a duplicate ring number.
        /// </summary>
        public virtual Int32? BirdId { get; set; }

        public virtual String RingNumber { get; set; }

        public virtual Int32? SubSpeciesId { get; set; }

        public virtual BirdSubSpecies SubSpecies { get; set; }

        public virtual Boolean HasHatched { get; set; }

        public virtual DateTime? HatchDate { get; set; }

        public virtual IList<Feeding> Feedings { get; set; }

        public virtual Int32 IncubatorId { get; set; }

        public virtual DateTime DateMovedToCurrentIncubator { get; set; }

        /// <summary>
        /// SetLastFeeding fills this from Feedings; HasMissedHandFeeding and GetAlerts read only
        /// this property, never the list.
        /// </summary>
        public virtual Feeding LastFeeding { get; set; }

        public virtual DateTime? DeceaseDate { get; set; }

        public virtual String AutopsyResult { get; set; }

        public virtual Int32 ParentsCageNumber { get; set; }

        public virtual Boolean IsRinged { get; set; }

        public virtual DateTime ExpectedRingDate { get; set; }

        /// <summary>
        /// Drives the egg checks: inspection becomes due after this moment, and removal from the
        /// rollers from three days before it.
        /// </summary>
        public virtual DateTime ExpectedHatchDate { get; set; }

        public virtual Boolean HasBeenMovedOffRolers { get; set; }

        public virtual DateTime? MovedFromRollersDate { get; set; }

        public virtual DateTime? SellDate { get; set; }

        public virtual BirdStatusEnum Status { get; set; }

        public virtual String Buyer { get; set; }

        public virtual Int32 PostponeHatchDateByDays { get; set; }

        public virtual Int32 PostponeRingDateByDays { get; set; }

        /// <summary>
        /// Annotations here reach Bird only through MetadataType: Key marks the identity,
        /// Association names the key pairs linking related entities, Include sends those entities
        /// along with the bird, and AutoGenerateField = false hides a member from generated forms.
        /// </summary>
        internal sealed class BirdMetadata
        {
            [Display(AutoGenerateField = false), Key]
            public Int32 BirdId { get; set; }

            [Required, Display(Name = "Ring Number")]
            public Int32? RingNumber { get; set; }

            [Association("Bird_SubSpecies", "SubSpeciesId", "SubSpeciesId"), Include, DataMember]
            public BirdSubSpecies SubSpecies { get; set; }

            public Boolean HasHatched { get; set; }

            public DateTime HatchDate { get; set; }

            public DateTime MovedFromRollersDate { get; set; }

            public DateTime SellDate { get; set; }

            [Include, DataMember, Association("FeedingsRows", "BirdId", "BirdId")]
            public IList<Feeding> Feedings { get; set; }

            [Required]
            public Int32 IncubatorId { get; set; }

            [Include, Association("Bird_last_feeding", "BirdId", "BirdId")]
            public Feeding LastFeeding { get; set; }

            [Required]
            public Int32 ParentsCageNumber { get; set; }

            [Display(AutoGenerateField = false)]
            public DateTime DateMovedToCurrentIncubator { get; set; }

            [Required]
            public DateTime ExpectedRingDate { get; set; }

            [Required]
            public DateTime ExpectedHatchDate { get; set; }

            [Required]
            public Int32 SubSpeciesId { get; set; }

            [Display(AutoGenerateField = false)]
            public string CreatedBy { get; set; }

            [Display(AutoGenerateField = false)]
            public DateTime CreatedDate { get; set; }

            [Display(AutoGenerateField = false)]
            public string ModifiedBy { get; set; }

            [Display(AutoGenerateField = false)]
            public DateTime ModifiedDate { get; set; }

            [DataMember]
            public BirdStatusEnum Status { get; set; }
        }

        /// <summary>
        /// Starts with an empty list so AddFeeding and the LINQ queries over Feedings need no null
        /// check.
        /// </summary>
        public Bird()
        {
            Feedings = new List<Feeding>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so Feedings exists before these fields are set.
        /// </summary>
        public Bird(String ringNumber, BirdSubSpecies subSpecies, Boolean hasHatched, DateTime hatchDate) : this()
        {
            RingNumber = ringNumber;
            SubSpecies = subSpecies;
            HasHatched = hasHatched;
            HatchDate = hatchDate;
        }

        public virtual void AddFeeding(Feeding newFeeding)
        {
            Feedings.Add(newFeeding);
        }

        public override void Validate()
        {
            ValidationEngine valEngine = new ValidationEngine();

            valEngine.IsNullOrEmpty(this.RingNumber, "RingNumber");

            if (!this.SubSpeciesId.HasValue)
            {
                valEngine.AddCustomValidation("You need to specify a valid sub-species");
            }

            // An existing bird skips the duplicate ring number lookup entirely.
            if (!this.BirdId.HasValue)
            {
                DomainBirdService domService = new DomainBirdService();
                Boolean ringNumberExists = domService.DoesRingNumberExists(this.RingNumber);

                if (ringNumberExists)
                {
                    valEngine.AddCustomValidation(String.Format("The ring number '{0}' is already assigned to a bird in the system", this.RingNumber));
                }
            }            

            // A hatched bird needs a hatch date, and an unhatched egg must not carry one.
            if (this.HasHatched)
            {
                valEngine.IsEmptyDate(this.HatchDate, "Hatch Date");
            }
            else
            {
                if (this.HatchDate.HasValue)
                {
                    valEngine.AddCustomValidation("If you supply a hatch date, you need to mark the bird as hatched.");
                }
            }

            // A deceased bird needs a decease date and an autopsy result, and a sold bird needs a
            // sell date and a buyer; other statuses add no checks.
            if (this.Status == BirdStatusEnum.Deceased)
            {
                valEngine.IsEmptyDate(this.DeceaseDate, "Decease Date");
                valEngine.IsNullOrEmpty(this.AutopsyResult, "Autopsy Result");
            }

            if (this.Status == BirdStatusEnum.Sold)
            {
                valEngine.IsEmptyDate(this.SellDate, "Sell Date");
                valEngine.IsNullOrEmpty(this.Buyer, "Buyer");
            }

            if (this.HasBeenMovedOffRolers)
            {
                valEngine.IsEmptyDate(this.MovedFromRollersDate, "Date moved from rollers");
            }

            valEngine.IsEmptyDate(this.DateMovedToCurrentIncubator, "MovedToCurrentIncubatorDate");
            valEngine.ThrowIfAny();
        }

        /// <summary>
        /// Orders by CreatedDate, not FeedingTime; with no feedings LastFeeding becomes null.
        /// </summary>
        public virtual void SetLastFeeding()
        {
            this.LastFeeding = this.Feedings.OrderByDescending(f => f.CreatedDate).FirstOrDefault();
        }

        /// <summary>
        /// Copies the keys down from the loaded navigation objects, first to this bird and then,
        /// through SetSpecies, to the sub-species; a null SubSpecies or Species causes a
        /// NullReferenceException.
        /// </summary>
        public virtual void SetSubSpecieId()
        {
            this.SubSpeciesId = this.SubSpecies.SubSpeciesId;
            this.SubSpecies.SetSpecies();
        }

        /// <summary>
        /// A hatched bird never triggers this, however late its expected date.
        /// </summary>
        public virtual Boolean EggHasToBeInspected()
        {
            if (!this.HasHatched)
            {
                if (DateTime.Now > this.ExpectedHatchDate)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The window opens three days before ExpectedHatchDate and stays open until the egg
        /// hatches or is marked as off the rollers; for an expected hatch at noon on the 20th it
        /// turns true after noon on the 17th.
        /// </summary>
        public virtual Boolean HasToMoveEggFromRollers()
        {
            if (!this.HasHatched && !this.HasBeenMovedOffRolers)
            {
                if (DateTime.Now > this.ExpectedHatchDate.AddDays(-3))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares fractional days since DateMovedToCurrentIncubator with OccupationPeriod: with a
        /// period of 10, a bird moved 10.5 days ago gives true. The incubator lookup runs even for
        /// unhatched eggs, which always give false.
        /// </summary>
        public virtual Boolean ShouldBirdMoveToNextIncubator()
        {
            DomainBirdService domService = new DomainBirdService();
            Incubator inc = domService.GetIncubatorById(this.IncubatorId);

            if (this.HasHatched)
            {
                TimeSpan elapsed = DateTime.Now.Subtract(this.DateMovedToCurrentIncubator);
                return elapsed.TotalDays > inc.OccupationPeriod;
            }

            return false;
        }

        /// <summary>
        /// A HandFeedingInterval of 0 turns the check off. Otherwise the interval is compared in
        /// hours with the time since LastFeeding.FeedingTime: an interval of 3 and a last feeding 4
        /// hours ago gives true. Without a LastFeeding it gives false.
        /// </summary>
        public virtual Boolean HasMissedHandFeeding()
        {
            DomainBirdService domService = new DomainBirdService();
            Incubator inc = domService.GetIncubatorById(this.IncubatorId);

            if (inc.HandFeedingInterval == 0)
            {
                return false;
            }

            Feeding lastFeeding = this.LastFeeding;

            if (lastFeeding != null)
            {
                if (DateTime.Now.Subtract(lastFeeding.FeedingTime).TotalHours > inc.HandFeedingInterval)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Once IsRinged is set the bird never triggers this, whatever ExpectedRingDate holds.
        /// </summary>
        public virtual Boolean ShouldBirdBeRinged()
        {

            if (!this.IsRinged)
            {
                return DateTime.Now > this.ExpectedRingDate;
            }

            return false;
        }

        public virtual Boolean IsCurrentUserAwareOfMe()
        {
            DomainBirdService domService = new DomainBirdService();

            return domService.IsCurrentUserAwareOfBird(this);
        }

        /// <summary>
        /// Adds at most one alert per predicate, in this fixed order, each tied to this BirdId:
        /// Daily expiry for most, Always for a missed feeding and OnceOnly for a new bird.
        /// </summary>
        public virtual List<Alert> GetAlerts()
        {
            List<Alert> alerts = new List<Alert>();

            if (this.EggHasToBeInspected())
            {
                String alertMessage = String.Format(

                    "The egg for ring number {0} was expected to have hatched already, you need to re-evaluate the probability that this egg will hatch",
                    this.RingNumber);

                alerts.Add(new Alert("Re-evaluate egg condition", alertMessage, Alert.AlertTypeEnum.EggExpiryPeriod,
                                     Alert.AlertExpirationPeriod.Daily, null, this.BirdId, null));

            }

            if (this.ShouldBirdMoveToNextIncubator())
            {
                String alertMessage = String.Format(

                    "The bird with ring number {0} has reached the maximum occupation period for the current incubator, you need to re-evaluate if this bird should stay longer in the same incubator",
                    this.RingNumber);

                alerts.Add(new Alert("Move bird to the next incubator", alertMessage, Alert.AlertTypeEnum.MoveIncubator,
                                     Alert.AlertExpirationPeriod.Daily, null, this.BirdId, null));

            }

            if (this.HasMissedHandFeeding())
            {
                // Not null here, because HasMissedHandFeeding returns true only when LastFeeding
                // is set; the minutes are truncated, so 4.5 hours reads as 270.
                Feeding lastFeeding = this.LastFeeding;

                String alertMessage = String.Format(

                   "The bird with ring number {0} was not fed in the last {1} minutes", this.RingNumber, (Int32)DateTime.Now.Subtract(lastFeeding.FeedingTime).TotalMinutes);

                alerts.Add(new Alert("Missed Hand Feeding", alertMessage, Alert.AlertTypeEnum.MissedFeeding,
                                     Alert.AlertExpirationPeriod.Always, null, this.BirdId, null));

            }


            if (this.ShouldBirdBeRinged())
            {
                String alertMessage = String.Format("The bird with ring number {0} should be ringed today", this.RingNumber);

                alerts.Add(new Alert("Ring Bird", alertMessage, Alert.AlertTypeEnum.HasToBeRinged,
                                     Alert.AlertExpirationPeriod.Daily, null, this.BirdId, null));
            }

            if (!this.IsCurrentUserAwareOfMe())
            {
                DomainBirdService domService = new DomainBirdService();
                Incubator inc =domService.GetIncubatorById(this.IncubatorId);

                String alertMessage = String.Format(

                    "Please take note the bird with ring number {0} is new in the system and can be viewed in Incubator number: {1}", this.RingNumber, inc.IncubatorNumber);

                alerts.Add(new Alert("New Baby", alertMessage, Alert.AlertTypeEnum.NewBird,
                                    Alert.AlertExpirationPeriod.OnceOnly, null, this.BirdId, null));
            }

            if (this.HasToMoveEggFromRollers())
            {
                String alertMessage = String.Format("The bird with ring number {0} is scheduled to hatch in {1}, please remove the egg from the rollers", this.RingNumber, this.GetTimeTillHatchDate());

                alerts.Add(new Alert("Remove egg from roller", alertMessage, Alert.AlertTypeEnum.RemoveEggFromRollers,
                                     Alert.AlertExpirationPeriod.Daily, null, this.BirdId, null));
            }

            return alerts;
        }

        /// <summary>
        /// Truncates toward zero, so 2.7 days reads as 2 day(s); anything under one day, including
        /// a hatch date already past, reads as less than a day.
        /// </summary>
        private String GetTimeTillHatchDate()
        {
            TimeSpan elapsed = this.ExpectedHatchDate.Subtract(DateTime.Now);

            if (elapsed.TotalDays < 1)
            {
                return "less than a day";
            }

            return ((Int32)elapsed.TotalDays).ToString() + " day(s)";
        }

        /// <summary>
        /// Subtracts the weight of the oldest feeding in the period from the newest, both chosen by
        /// CreatedDate; no feedings, none in range or a single match all give 0.
        /// </summary>
        public virtual Int32 GetWeightGainedForPeriod(DateTime start, DateTime end)
        {
            if(this.Feedings == null || this.Feedings.Count == 0)
            {
                return 0;
            }

            // Formatting and re-parsing drops the time of day, so the range starts at midnight;
            // the filters are strict, so a feeding stamped exactly at that midnight or at end is
            // left out.
            DateTime startDate = DateTime.Parse(start.ToString("yyyy/MM/dd"));

            Feeding firstFeeding = this.Feedings.OrderBy(f => f.CreatedDate).FirstOrDefault(f => f.CreatedDate < end && f.CreatedDate > startDate);

            Feeding lastFeeding = this.Feedings.OrderByDescending(f => f.CreatedDate).FirstOrDefault(f => f.CreatedDate < end && f.CreatedDate > startDate);

            Int32 startWeight = firstFeeding == null ? 0 : firstFeeding.Weight;
            Int32 endWeight = lastFeeding == null ? 0 : lastFeeding.Weight;

            // Feedings of 50 on the 2nd and 80 on the 5th inside the range give 80 minus 50, a
            // gain of 30.
            return endWeight - startWeight;
        }
    }
}
