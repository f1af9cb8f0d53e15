/*
 * Defines a solid-feeding record tied to an incubator, with start and end dates and in and out
 * weights; its only validation is that the start date is filled in.
 */
using System;
using System.ComponentModel.DataAnnotations;
using IncuBird.Domain.Services;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;
using IncuBird.Infrastructure.Exceptions;
using NHibernate.Proxy;

namespace IncuBird.Domain.Model
{
    /// <summary>
    /// The metadata class marks FeedingId as the key; attributes declared there apply to the
    /// same-named properties here.
    /// </summary>
    [MetadataType(typeof(SolidFeedingMetadata))]
    public class SolidFeeding : EntityBase
    {
        #region Properties
        public virtual int IncubatorId { get; set; }
        public virtual int FeedingId { get; set; }
        public virtual DateTime? FeedingStartDate { get; set; }
        public virtual DateTime? FeedingEndDate { get; set; }
        public virtual int InWeight { get; set; }
        public virtual int OutWeight { get; set; }
        #endregion

        #region Methods
        public override void Validate()
        {
            // Only FeedingStartDate is checked; the end date and both weights accept any value.
            ValidationEngine validationEngine = new ValidationEngine();
            validationEngine.IsEmptyDate(FeedingStartDate, "Feeding Start Date");
            validationEngine.ThrowIfAny();
        }
        #endregion
        #region Metadata

        internal sealed class SolidFeedingMetadata
        {
            [Key]
            public int FeedingId { get; set; }
        }
        #endregion

    }

}
