/*
 * Holds one staff account: login name, password, display name, an attendance interval in hours,
 * and the user's roles, attendance days, time-sheet entries and checklists. Both constructors
 * leave every collection empty rather than null, so the query methods work on a fresh instance.
 * GetAlerts combines AttendanceDays, TimeSheet and the clock to raise at most one
 * missed-attendance alert. Validate checks the two login fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    public class SystemUser : EntityBase
    {
        #region Properties
        public virtual int UserId { get; set; }
        public virtual string UserName { get; set; }
        public virtual string Password { get; set; }
        public virtual string Name { get; set; }
        public virtual int AttendanceInterval { get; set; }
        public virtual IList<Role> Roles { get; set; }
        public virtual IList<UserAttendanceDay> AttendanceDays { get; set; }
        public virtual IList<TimeSheetEntry> TimeSheet { get; set; }
        public virtual IList<UserChecklist> CheckLists { get; set; }
        /// <summary>
        /// Plain id lists kept beside Roles and AttendanceDays; the tests fill them when adding or
        /// updating a user and read them back after loading.
        /// </summary>
        public virtual List<int> RolesIds { get; set; }
        public virtual List<int> AttendanceDayIds { get; set; }
        #endregion

        #region ctor
        public SystemUser()
        {
            Roles = new List<Role>();
            AttendanceDays = new List<UserAttendanceDay>();
            TimeSheet = new List<TimeSheetEntry>();
            CheckLists = new List<UserChecklist>();
            RolesIds = new List<int>();
            AttendanceDayIds = new List<int>();
        }

        public SystemUser(string userName, string password) : this()
        {
            UserName = userName;
            Password = password;
        }
        #endregion

        #region Methods
        public virtual void AddRoles(List<Role> roles)
        {
            // Replaces the whole collection with the caller's list instead of appending to it;
            // AddAttendanceDays works the same way.
            Roles = roles;
        }

        public virtual void AddAttendanceDays(List<UserAttendanceDay> attendanceDays)
        {
            AttendanceDays = attendanceDays;
        }

        public virtual TimeSheetEntry GetLastShift()
        {
            // Returns the entry with the latest StartTime, or null when the time sheet is empty.
            return TimeSheet.OrderByDescending(t => t.StartTime).FirstOrDefault();
        }

        public virtual UserChecklist GetLastCheckList()
        {
            return CheckLists.OrderByDescending(c => c.CreatedDate).FirstOrDefault();
        }

        public virtual List<Alert> GetAlerts()
        {
            var result = new List<Alert>();
            // All three conditions must hold. The interval must be positive. Today's DayOfWeek
            // number, with Sunday as 0, must match some DayIndex. No shift may have started within
            // the last AttendanceInterval hours. With an interval of 8 and a last start 20 hours
            // ago the alert is raised; with a start one hour ago it is not.
            if (AttendanceInterval > 0
                && AttendanceDays.Any(d => d.DayIndex == (int)DateTime.Now.DayOfWeek)
                && !TimeSheet.Any(t => t.StartTime > DateTime.Now.AddHours(-AttendanceInterval)))
            {
                var message = string.Format("{0} failed to attend in the last {1} hour(s)", Name, AttendanceInterval);
                result.Add(new Alert("Missed attendance", message, Alert.AlertTypeEnum.MissedAttendance, Alert.AlertExpirationPeriod.Daily, null, null, UserId));
            }
            return result;
        }
        #endregion

        #region Validation
        public override void Validate()
        {
            var engine = new ValidationEngine();
            engine.IsNullOrEmpty(UserName, "UserName");
            engine.IsNullOrEmpty(Password, "Password");
            // ThrowIfAny comes last so that both checks have run before it decides.
            engine.ThrowIfAny();
        }
        #endregion
    }
}
