/*
 * Holds one alert about an incubator, a bird or a user. It carries a title and description, an
 * AlertTypeEnum kind and how long it stays relevant, plus acknowledgement and follow-up details.
 * The parameterised constructor fills only the identifying and descriptive fields.
 * Acknowledgement, criticality, due date and the administrator flag keep their defaults until
 * other code sets them. NotificationMetadata is attached through MetadataType, so its Key and
 * DataMember attributes apply to the same-named Alert properties.
 */
using System.ComponentModel.DataAnnotations;
using System;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices.Server;
using IncuBird.Domain.Model.Temperature;
using IncuBird.Domain.Services;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(NotificationMetadata))]
    public class Alert : EntityBase
    {
        #region ctor
        /// <summary>
        /// Creates an alert with every property at its default; callers then set fields one by one.
        /// </summary>
        public Alert()
        {

        }
        #endregion
        #region Properties
        public virtual int? AlertId { get; set; }
        public virtual int? IncubatorId { get; set; }
        public virtual int? BirdId { get; set; }
        public virtual int? UserId { get; set; }
        public virtual string Title { get; set; }
        public virtual string Description { get; set; }
        public virtual AlertTypeEnum Type { get; set; }
        public virtual string AcknowledgedBy { get; set; }
        public virtual DateTime? AcknowledgedDate { get; set; }
        public virtual bool IsCritical { get; set; }
        public virtual AlertExpirationPeriod ExpirationPeriod { get; set; }
        public virtual bool HasNotifiedAdministrator { get; set; }
        public virtual string ProblemReason { get; set; }
        public virtual DateTime? DueDate { get; set; }

        #endregion
        #region Methods
        /// <summary>
        /// Any of incubatorId, birdId and userId may be null; Incubator.GetAlerts passes only the
        /// incubator id and nulls for the other two.
        /// </summary>
        public Alert(string title, string description, AlertTypeEnum type, AlertExpirationPeriod expirationPeriod, int? incubatorId, int? birdId, int? userId)
        {
            Title = title;
            Description = description;
            IncubatorId = incubatorId;
            BirdId = birdId;
            Type = type;
            ExpirationPeriod = expirationPeriod;
            UserId = userId;

        }
        #endregion
        #region Enums
        public enum AlertTypeEnum
        {
            MissedFeeding,
            MissedTemperatureReading,
            MoveIncubator,
            EggExpiryPeriod,
            HasToBeRinged,
            NewBird,
            MissedAttendance,
            TakeOutSolidFood,
            PutInSolidFood,
            RemoveEggFromRollers
        }

        /// <summary>
        /// Incubator.GetAlerts gives every alert it builds the Always period.
        /// </summary>
        public enum AlertExpirationPeriod
        {
            Daily,
            Always,
            OnceOnly
        }

        #endregion
        #region Validation
        public override void Validate()
        {

        }
        #endregion
        #region Inner class
        /// <summary>
        /// Read through MetadataType: AlertId is marked as the entity key and Type as a data
        /// member.
        /// </summary>
        internal sealed class NotificationMetadata
        {
            [Key]
            public string AlertId { get; set; }
            [DataMember]
            public Alert.AlertTypeEnum Type { get; set; }
        }
        #endregion
    }
}
