/*
 * Handles user accounts, login, timesheet clock-in and clock-out, and attendance alerts, on top of
 * repositories obtained per database session. Each public method opens its own session, does its
 * work through one or more repositories and commits before the session is disposed. Users carry
 * flat RolesIds and AttendanceDayIds lists; GetAllUsers fills them, and add, update and delete
 * turn them back into Role and UserAttendanceDay objects through helpers that open separate
 * sessions. Alert processing first gathers alerts from every user, then records or escalates them,
 * then emails the administrator, and commits both passes together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Email;
using IncuBird.Infrastructure.Email.HTML;
using IncuBird.Infrastructure.Exceptions;
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.ApplicationLayer
{
    public static class UserService
    {
        public static SystemUser Authenticate(string userName, string password)
        {
            // The credentials object is only used for validation and lookup; it is checked before
            // any database work, so invalid input fails without opening a session.
            var credentials = new SystemUser(userName, password);
            credentials.Validate();

            using (var session = SessionHelper.OpenSession())
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                var authUser = userRepository.FindByUserName(credentials.UserName);

                if (authUser == null)
                {
                    throw new AuthenticationException(string.Format("The user '{0}' does not exists.", userName));
                }

                // Both the supplied password and the stored hash are trimmed before BCrypt
                // compares them, matching the trimming done when AddUser and UpdateUser hash
                // passwords.
                if (!BCrypt.Net.BCrypt.Verify(password.Trim(), authUser.Password.Trim()))
                {
                    throw new AuthenticationException("The username/password combination is incorrect");
                }

                session.Commit();

                return authUser;
            }
        }

        public static List<SystemUser> GetAllUsers()
        {
            using (var session = SessionHelper.OpenSession())
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                var users = userRepository.FindAll().ToList();

                // Copies the ids of each user's roles and attendance days into plain lists, which
                // GetAllRolesForUser and GetAllAttendanceDaysForUser later use to rebuild the
                // collections when the user is saved.
                foreach (var u in users)
                {
                    u.RolesIds = new List<int>();
                    u.RolesIds.AddRange(u.Roles.Select(r => r.RoleId).ToList());

                    u.AttendanceDayIds = new List<int>();
                    u.AttendanceDayIds.AddRange(u.AttendanceDays.Select(a => a.AttendanceDayId).ToList());
                }

                return users;
            }
        }

        public static List<Role> GetAllRoles()
        {
            using (var session = SessionHelper.OpenSession())
            {
                var roleRepository = RepositoryFactory.GetRepository<IRoleRepository, Role>(session);
                return roleRepository.FindAll().ToList();
            }
        }

        public static SystemUser GetUserProfile(string userName)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                return userRepository.FindByUserName(userName);
            }
        }

        public static SystemUser GetUserProfile(int userId)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                // Filters the full user list in memory; returns null when no user has this id.
                return userRepository.FindAll().Where(u => u.UserId == userId).FirstOrDefault();
            }
        }

        public static void AddUser(SystemUser user)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);

                // The casts succeed because both helpers build their results with ToList or new
                // List, so the IList is a List at run time.
                user.AddRoles((List<Role>)GetAllRolesForUser(user));
                user.AddAttendanceDays((List<UserAttendanceDay>)GetAllAttendanceDaysForUser(user));
                // The plain-text password is trimmed and hashed before storage, so only the BCrypt
                // hash is saved.
                user.Password = BCrypt.Net.BCrypt.HashPassword(user.Password.Trim());

                repository.Add(user);
                session.Commit();
            }
        }

        public static void UpdateUser(SystemUser user)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);

                user.AddRoles((List<Role>)GetAllRolesForUser(user));
                user.AddAttendanceDays((List<UserAttendanceDay>)GetAllAttendanceDaysForUser(user));
                // The incoming value is compared with the stored hash: if the caller sent back the
                // unchanged hash they match and nothing is rehashed; any other value is treated as
                // a new plain-text password and hashed. This lookup opens its own session.
                if (user.Password != GetUserProfile(user.UserId).Password)
                    user.Password = BCrypt.Net.BCrypt.HashPassword(user.Password.Trim());

                repository.Update(user);
                session.Commit();
            }
        }

        public static void DeleteUser(SystemUser user)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                
                // Roles and attendance days are rebuilt from the id lists before removal, as in
                // AddUser and UpdateUser.
                user.AddRoles((List<Role>)GetAllRolesForUser(user));
                user.AddAttendanceDays((List<UserAttendanceDay>)GetAllAttendanceDaysForUser(user));

                repository.Remove(user);
                session.Commit();
            }
        }

        public static void LogOutCurrentUser(string userName)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                var timeTableRepository = RepositoryFactory.GetRepository<ITimeSheetEntryRepository, TimeSheetEntry>(session);

                var user = userRepository.FindByUserName(userName);
                // If the user has an open entry it is closed now; otherwise a zero-length entry
                // with start and end both set to now is added, so a log-out always leaves a
                // record.
                var timesheet = timeTableRepository.GetOpenTimeSheetEntryForLastDay(user);

                if (timesheet != null)
                {
                    timesheet.EndTime = DateTime.Now;
                    timeTableRepository.Update(timesheet);
                }
                else
                {
                    var newEntry = new TimeSheetEntry(user.UserId, DateTime.Now, DateTime.Now);
                    timeTableRepository.Add(newEntry);
                }

                // The timesheet change is committed before the shift report is sent, so the report
                // is built after the entry is saved.
                session.Commit();

                var shiftService = new ShiftService();
                shiftService.SendShiftReport(user);
            }
        }

        public static void LogInCurrentUser(string userName)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                var timeTableRepository = RepositoryFactory.GetRepository<ITimeSheetEntryRepository, TimeSheetEntry>(session);

                var user = userRepository.FindByUserName(userName);
                // A null end time leaves the entry open until LogOutCurrentUser sets it.
                var timesheetEntry = new TimeSheetEntry(user.UserId, DateTime.Now, null);

                timeTableRepository.Add(timesheetEntry);
                session.Commit();
            }
        }

        private static IList<Role> GetAllRolesForUser(SystemUser user)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var roleRepository = RepositoryFactory.GetRepository<IRoleRepository, Role>(session);
                return roleRepository.FindAll().Where(role => user.RolesIds.Contains(role.RoleId)).ToList();
            }
        }

        public static List<UserAttendanceDay> GetAllAttendanceDays()
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repository = RepositoryFactory.GetRepository<IUserAttendanceDayRepository, UserAttendanceDay>(session);
                return repository.FindAll().ToList();
            }
        }

        public static IList<UserAttendanceDay> GetAllAttendanceDaysForUser(SystemUser user)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repository = RepositoryFactory.GetRepository<IUserAttendanceDayRepository, UserAttendanceDay>(session);
                // When the user's AttendanceDays collection is null an empty list is returned;
                // otherwise the days whose id is in AttendanceDayIds are selected.
                if (user.AttendanceDays != null)
                {
                    return repository.FindAll().Where(att => user.AttendanceDayIds.Contains(att.AttendanceDayId)).ToList();
                }
                else
                {
                    return new List<UserAttendanceDay>();
                }
            }
        }

        /// <summary>
        /// Both passes share one session and one commit at the end, so the alert inserts,
        /// escalations and administrator flags are saved together.
        /// </summary>
        public static void BuildNotificationsForUsers()
        {
            var notis = new List<Alert>();

            using (var session = SessionHelper.OpenSession())
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);
                var users = userRepository.FindAll();

                foreach (var u in users)
                {
                    notis.AddRange(u.GetAlerts());
                }

                //1. notifications are to apply to the user in the ui
                CheckAndUpdateOrInsertNotifications(notis, session);
                
                //2. notifications to be send to admin
                CheckAndNotifyAdministrator(notis, session);

                session.Commit();
            }
        }

        private static void CheckAndUpdateOrInsertNotifications(IEnumerable<Alert> notis, DatabaseSession session)
        {
            var repository = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);

            // Null alerts are skipped, and so are alerts for which the current missed interval has
            // already been reported.
            foreach (var n in notis.Where(n => n != null))
            {
                if (HasNotifiedOfCurrentMissedInterval(n, session))
                {
                    continue;
                }

                // An alert of the same type that was not dealt with and is older than the cutoff
                // of now minus 15 minutes is marked critical.
                var notification = repository.GetUnattendedNotificationForUser(Convert.ToInt32(n.UserId), n.Type, DateTime.Now.AddMinutes(-15));
                if (notification != null)
                {
                    notification.IsCritical = true;
                    repository.Update(notification);
                }

                // At most one branch runs, chosen by the alert's expiration period: Daily adds
                // only if no alert of this type was raised in the last 24 hours, Always only if
                // none is still open, and OnceOnly only if none exists for the current principal's
                // name.
                if(n.ExpirationPeriod == Alert.AlertExpirationPeriod.Daily && !repository.HasNotifiedRecentlyForUser(Convert.ToInt32(n.UserId), n.Type, DateTime.Now.AddHours(-24)))
                {
                    repository.Add(n);
                }
                else if (n.ExpirationPeriod == Alert.AlertExpirationPeriod.Always && !repository.HasOpenNotificationForUser(Convert.ToInt32(n.UserId), n.Type))
                {
                    repository.Add(n);
                }
                else if (n.ExpirationPeriod == Alert.AlertExpirationPeriod.OnceOnly && !repository.HasSystemUserNotificationForUser(Convert.ToInt32(n.UserId), n.Type, Thread.CurrentPrincipal.Identity.Name.Trim()))
                {
                    repository.Add(n);
                }
            }            
        }

        private static void CheckAndNotifyAdministrator(IEnumerable<Alert> notis, DatabaseSession session)
        {
            var repository = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);

            // One day of timesheet history goes into each email; for example 1 gives a 24-hour
            // window in the body text and entry filter.
            var reportDays = 1;
            //send emails for notifications
            foreach (var n in notis.Where(n => n != null))
            {
                var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser> (session);
                var user = userRepository.FindAll().Where(u => u.UserId == n.UserId).FirstOrDefault();

                // Only alerts found in the repository by AlertId are emailed, and
                // HasNotifiedAdministrator is set only when the send reports success, so a failed
                // send leaves the flag false.
                var noti = repository.FindAll().Where(a => a.AlertId == n.AlertId).FirstOrDefault();
                if (noti != null)
                {
                    var body = BuildEmailBodyForMissedAttendance(user, reportDays);
                    var success = EmailHelper.SendEmail(String.Format("Incubird missed attendance notification [User: {0}]", user.Name), body);

                    if (success.Success)
                    {
                        noti.HasNotifiedAdministrator = true;
                        repository.Update(noti);
                    }
                }
            }            
        }

        private static string BuildEmailBodyForMissedAttendance(SystemUser user, int reportDays)
        {
            var htmlDocument = new HtmlDocument();
            htmlDocument.AddHeaderText(string.Format("{0} failed to attend in the last {1} hour(s). {2}Please see timesheet entries for the last {3} hour(s)", user.Name, user.AttendanceInterval, Environment.NewLine, reportDays * 24));
            htmlDocument.AddFooterText("Report run date: " + DateTime.Now.ToString());

            var header = new HtmlRow { RowBackColor = HtmlRow.RowBackColorEnum.Gray };
            header.AddColumn(new[] { "Start Time", "End Time "});
            htmlDocument.AddRow(header);

            // Keeps entries created within the last reportDays days, oldest first; with reportDays
            // of 1, an entry created 30 hours ago is left out. An open entry shows an empty
            // end-time cell, since a null nullable DateTime prints as an empty string.
            var timesheetEntries = user.TimeSheet.Where(f => f.CreatedDate > DateTime.Now.AddDays(reportDays * (-1))).OrderBy(d => d.CreatedDate);
            foreach (var t in timesheetEntries)
            {
                var row = new HtmlRow();
                row.AddColumn(new[] { t.StartTime.ToString(), t.EndTime.ToString()});
                htmlDocument.AddRow(row);
            }

            return htmlDocument.ToString();
        }

        private static bool HasNotifiedOfCurrentMissedInterval(Alert noti, DatabaseSession session)
        {
            var notiRepository = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);
            var userRepository = RepositoryFactory.GetRepository<IUserRepository, SystemUser>(session);

            // The alert's user is looked up so the repository check can use that user's
            // AttendanceInterval.
            var user = userRepository.FindAll().Where(u => u.UserId == noti.UserId).FirstOrDefault();

            return notiRepository.HasNotifiedOfCurrentMissedInterval(Convert.ToInt32(user.UserId), user.AttendanceInterval);
        }
    }
}
