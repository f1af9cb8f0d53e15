/*
 * Records one span of time for a user, with a start and an optional end. The properties are plain
 * virtual accessors over private fields. They are filled either one by one after the parameterless
 * constructor or all at once by the three-argument constructor. Validate adds no rules, and the
 * nested metadata class only sets the key, field order, labels and which members generated UI
 * hides.
 */
using System;
using System.ComponentModel.DataAnnotations;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    /// <summary>
    /// Domain model for a time sheet entry
    /// </summary>
    [MetadataType(typeof(TimeSheetEntryMetadata))]
    public class TimeSheetEntry : EntityBase
    {
        private int _timeSheetEntryId;
        private int _userId;
        private DateTime _startTime;
        /// <summary>
        /// Nullable, so an entry can exist with a start and no end. It is null after the
        /// parameterless constructor.
        /// </summary>
        private DateTime? _endTime;

        public TimeSheetEntry()
        { }

        #region Properties

        public virtual int TimeSheetEntryId
        {
            get { return _timeSheetEntryId; }
            set { _timeSheetEntryId = value; }
        }

        public virtual int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public virtual DateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        public virtual DateTime? EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        #endregion

        #region Constructors

        public TimeSheetEntry(int userId, DateTime startTime, DateTime? endTime)
        {
            this.UserId = userId;
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// No checks run here, so any combination of start and end, including a null end, passes.
        /// </summary>
        public override void Validate()
        {
           
        }

        internal sealed class TimeSheetEntryMetadata
        {
            #region Properties

            [Display(AutoGenerateField = false)]
            [Key]
            public int TimeSheetEntryId { get; set; }

            /// <summary>
            /// Order 1 and 2 place Start Time before End Time in generated forms.
            /// </summary>
            [Display(Order = 1, Name="Start Time")]
            public DateTime StartTime { get; set; }

            [Display(Order = 2, Name = "End Time")]
            public DateTime? EndTime { get; set; }

            [Display(AutoGenerateField = false)]
            public string CreatedBy { get; set; }

            [Display(AutoGenerateField = false)]
            public DateTime CreatedDate { get; set; }

            [Display(AutoGenerateField = false)]
            public string ModifiedBy { get; set; }

            [Display(AutoGenerateField = false)]
            public DateTime ModifiedDate { get; set; }

            #endregion Properties
        }
        #endregion Methods
    }
}
