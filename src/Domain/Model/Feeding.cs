/*
 * Holds one feeding of a bird: amount, time, weight, food type and comment, linked by bird id. The
 * three-argument constructor fills quantity, time and weight. Validate runs object-level checks
 * through a ValidationEngine and ends with ThrowIfAny. The nested FeedingMetadata supplies the
 * key, the range limits and a serialization mark, which MetadataType applies to the properties
 * with the same names.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    /// <summary>
    /// Domain model for feeding data
    /// </summary>
    [MetadataType(typeof(FeedingMetadata))]
    public class Feeding : EntityBase
    {
        private int _feedingId;
        private int _quantity;
        private DateTime _feedingTime;
        private int _weight;
        private int _birdId;
        private string _comment;
        private FoodTypeEnum _foodType;

        #region Properties

        public virtual int FeedingId
        {
            get { return _feedingId; }
            set { _feedingId = value; }
        }

        public virtual int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; }
        }

        public virtual DateTime FeedingTime
        {
            get { return _feedingTime; }
            set { _feedingTime = value; }
        }

        public virtual int Weight
        {
            get { return _weight; }
            set { _weight = value; }
        }

        public virtual int BirdId
        {
            get { return _birdId; }
            set { _birdId = value; }
        }

        public virtual string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        public virtual FoodTypeEnum FoodType
        {
            get { return _foodType; }
            set { _foodType = value; }
        }

        #endregion Properties

        #region Constructors

        public Feeding() { }

        /// <summary>
        /// BirdId, Comment and FoodType keep their defaults here (0, null and the enum's zero
        /// value) and are left for the caller to set.
        /// </summary>
        public Feeding(int quantity, DateTime feedingTime, int weight)
        {
            this.Quantity = quantity;
            this.FeedingTime = feedingTime;
            this.Weight = weight;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Override this method to define object-level business rule checks
        /// </summary>
        public override void Validate()
        {
            ValidationEngine validationEngine = new ValidationEngine();
            // Checks are registered before ThrowIfAny, which is the last call, so any new check
            // belongs above it.
            validationEngine.IsEmptyDate(FeedingTime, "FeedingTime");           
            validationEngine.ThrowIfAny();
        }

        internal sealed class FeedingMetadata
        {
            #region Properties

            [Key]
            public int FeedingId { get; set; }

            [Required]
            [Range(0, 1000, ErrorMessage = "A valid quantity is required")]
            public int Quantity { get; set; }

            [Required]
            [Range(0, 1000, ErrorMessage = "A valid weight is required")]
            public int Weight { get; set; }

            /// <summary>
            /// DataMember reaches the entity's FoodType through the metadata class and marks the
            /// enum value for data-contract serialization.
            /// </summary>
            [DataMember]
            public FoodTypeEnum FoodType { get; set; }

            #endregion Properties
        }

        #endregion Methods
    }
}
