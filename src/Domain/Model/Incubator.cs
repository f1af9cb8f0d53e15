/*
 * Models an incubator with its birds, temperature history and solid feedings, and turns their
 * recent state into alerts. After the collections are loaded, InitializeIncubator derives the
 * latest solid feeding, the current temperature and the bird count from them. The notification
 * checks compare those values with the current clock, and GetAlerts builds one Alert for each
 * check that fires. Validate gathers failures in a ValidationEngine and throws once at the end.
 * IncubatorMetadata supplies key, association, display and required attributes for the same-named
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices.Server;
using IncuBird.Domain.Model.Temperature;
using IncuBird.Domain.Services;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(IncubatorMetadata))]
    public class Incubator : EntityBase
    {
        #region Persistence properties

        public virtual int NumberOfBirds { get; set; }

        [Association("IncuBator_CurrentTemperature", "IncubatorId", "IncubatorId")]
        [Include]
        [DataMember]
        public virtual TemperatureInfo CurrentTemperature { get; set; }

        /// <summary>
        /// Used through CustomValidation on SolidFeedingInterval. int.Parse throws on null,
        /// non-numeric text or values outside the int range, and any such exception becomes the
        /// error result. So "12" passes while "12a" or "3000000000" fails.
        /// </summary>
        public static ValidationResult ValidateInteger(string value, ValidationContext context)
        {
            try
            {
                int.Parse(value);
                return ValidationResult.Success;

            }
            catch
            {
                return new ValidationResult("Please enter a valid numeric value");
            }
        }

        #endregion
        #region Properties

        public virtual int? IncubatorId { get; set; }
        private int _incubatorNumber;
        public virtual int IncubatorNumber
        {
            get
            {
                return _incubatorNumber;
            }
            set
            {
                _incubatorNumber = value;
            }
        }
        public virtual IList<Bird> Birds { get; set; }
        public virtual IList<TemperatureInfo> TemperatureHistory { get; set; }
        public virtual int BreedingRoomId { get; set; }
        public virtual int HandFeedingInterval { get; set; }
        public virtual int SolidFeedingInterval { get; set; }
        public virtual int OccupationPeriod { get; set; }
        public virtual IList<SolidFeeding> SolidFeedings { get; set; }
        public virtual SolidFeeding LastSolidFeeding { get; set; }
        #endregion
        #region ctor

        public Incubator()
        {
        }

        public Incubator(int incubatorNumber)
        {
            IncubatorNumber = incubatorNumber;
        }
        #endregion

        #region Methods

        /// <summary>
        /// SolidFeedings, TemperatureHistory and Birds must all be non-null here, since the LINQ
        /// calls and Count throw on a null collection. The solid-food checks read the
        /// LastSolidFeeding set here.
        /// </summary>
        public virtual void InitializeIncubator()
        {
            // Newest feeding by CreatedDate, or null when there are none.
            LastSolidFeeding = SolidFeedings.OrderByDescending(t => t.CreatedDate).FirstOrDefault();
            // Take(1) leaves at most one element, so SingleOrDefault returns the newest reading by
            // Date, or null for an empty history, without throwing.
            CurrentTemperature = TemperatureHistory.OrderByDescending(t => t.Date).Take(1).SingleOrDefault();
            NumberOfBirds = Birds.Count;
        }

        #region Validation
        public override void Validate()
        {
            var engine = new ValidationEngine();
            engine.IsEmptyInteger(IncubatorNumber, "Incubator Number");
            // Only incubators without an IncubatorId are checked for a number already in use;
            // others skip the service lookup.
            if (IncubatorId == null)
            {
                var service = new DomainIncubatorService();
                if (service.IsIncubatorNumberInUse(IncubatorNumber))
                    engine.AddCustomValidation(string.Format("The number '{0}' is already assigned to an incubator in the system", IncubatorNumber));
            }
            engine.ThrowIfAny();
        }
        #endregion
        #region Notifications

        bool HasBirds()
        {
            return Birds.Count > 0;
        }
        /// <summary>
        /// Returns false when there is no history or there are no birds. Otherwise it is true when
        /// the reading with the newest CreatedDate is more than 60 minutes old. For example, a last
        /// reading at 10:00 checked at 11:01 gives 61 &gt; 60; exactly 60 minutes does not count.
        /// </summary>
        public virtual bool HasMissedTemperatureReading()
        {
            if (TemperatureHistory == null || TemperatureHistory.Count == 0)
                return false;
            if(! HasBirds())
                return false;
            var lastReading = TemperatureHistory.OrderByDescending(t => t.CreatedDate).FirstOrDefault();
            return (lastReading != null && DateTime.Now.Subtract(lastReading.CreatedDate).TotalMinutes > 60);
        }


        /// <summary>
        /// A SolidFeedingInterval of 0 turns this check off. With birds present, it is true when no
        /// feeding was ever recorded, or when the last feeding has ended and more than
        /// SolidFeedingInterval hours have passed. For example, interval 4, ended 08:00, now 12:30
        /// gives 4.5 &gt; 4. A feeding still in progress returns false.
        /// </summary>
        bool HasMissedSolidFeeding()
        {
            if (SolidFeedingInterval == 0)
                return false;
            if(! HasBirds())
                return false;
            if (LastSolidFeeding == null || LastSolidFeeding.FeedingEndDate != null)
            {
                if (LastSolidFeeding == null)
                    return true;
                else
                {
                    if (DateTime.Now.Subtract(LastSolidFeeding.FeedingEndDate.Value).TotalHours > SolidFeedingInterval)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only while the last feeding has no end date and began more than one hour ago;
        /// FeedingStartDate must then be set, since .Value is read. This is the opposite state to
        /// HasMissedSolidFeeding, so at most one of the two food alerts is produced.
        /// </summary>
        bool HasToTakeOutSolidFood()
        {
            if (SolidFeedingInterval == 0)
                return false;
            if(! HasBirds())
                return false;
            if (LastSolidFeeding != null && LastSolidFeeding.FeedingEndDate == null)
            {
                if (DateTime.Now.Subtract(LastSolidFeeding.FeedingStartDate.Value).TotalHours > 1)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks run in a fixed order, so alerts come as temperature, put-in food, then take-out
        /// food. Each alert carries only the incubator id and the Always expiration period; an
        /// empty list means nothing is due.
        /// </summary>
        public virtual List<Alert> GetAlerts()
        {
            var result = new List<Alert>();
            if (HasMissedTemperatureReading())
            {
                var message = string.Format("There was no temperature reading taken for incubator {0} in the last 60 minutes", IncubatorNumber);
                var notification = new Alert("Missing temperature reading", message, Alert.AlertTypeEnum.MissedTemperatureReading, Alert.AlertExpirationPeriod.Always, IncubatorId, null, null);
                result.Add(notification);
            }
            if (HasMissedSolidFeeding())
            {
                var message = string.Format("Please put fresh solid food in incubator {0}", IncubatorNumber);
                var notification = new Alert("Fresh solid food", message, Alert.AlertTypeEnum.PutInSolidFood, Alert.AlertExpirationPeriod.Always, IncubatorId, null, null);
                result.Add(notification);
            }
            if (HasToTakeOutSolidFood())
            {
                var message = string.Format("Please take out the solid food out of incubator {0}", IncubatorNumber);
                var notification = new Alert("Remove solid food", message, Alert.AlertTypeEnum.TakeOutSolidFood, Alert.AlertExpirationPeriod.Always, IncubatorId, null, null);
                result.Add(notification);
            }
            return result;
        }
        #endregion
        #endregion

        #region Inner class

        /// <summary>
        /// Applied through MetadataType to the same-named Incubator properties. The Association
        /// entries use IncubatorId on both sides to link temperatures and feedings.
        /// </summary>
        internal sealed class IncubatorMetadata
        {
            [Key]
            public int IncubatorId { get; set; }

            [DataMember]
            [Association("IncuBator_Temprature", "IncubatorId", "IncubatorId")]
            public IList<TemperatureInfo> TemperatureHistory { get; set; }

            [Required(ErrorMessage = "Incubator number is required")]
            [Display(Name = "Incubator Number")]
            public int IncubatorNumber
            {
                get;
                set;
            }

            [Required]
            [Display(Name = "Feeding Interval")]
            public int HandFeedingInterval { get; set; }

            [Display(Name = "Solid Feeding Interval")]
            [Required]
            [CustomValidation(typeof(Incubator), "ValidateInteger")]
            public int SolidFeedingInterval { get; set; }

            [Required]
            [Display(Name = "Occupation Period")]
            public int OccupationPeriod { get; set; }

            [DataMember]
            [Association("IncuBator_Feedings", "IncubatorId", "IncubatorId")]
            public IList<SolidFeeding> SolidFeedings { get; set; }

            [DataMember]
            [Association("IncuBator_LasSolid", "IncubatorId", "IncubatorId")]
            public SolidFeeding LastSolidFeeding { get; set; }
        }
        #endregion
    }
}
