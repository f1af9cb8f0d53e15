/*
 * Defines an attendance day entry with a numeric day index and a description; its metadata class
 * marks AttendanceDayId as the key.
 */
using System.ComponentModel.DataAnnotations;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(UserAttendanceDayMetaData))]
    public class UserAttendanceDay : EntityBase
    {
        public virtual int AttendanceDayId { get; set; }
        public virtual int DayIndex { get; set; }
        public virtual string Description { get; set; }

        internal sealed class UserAttendanceDayMetaData
        {
            [Key]
            public string AttendanceDayId { get; set; }
        }
    }
}
