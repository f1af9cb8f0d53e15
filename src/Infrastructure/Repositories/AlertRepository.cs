/*
 * Answers alert questions through NHibernate LINQ, so each filter is translated into a database
 * query. AlertsOfType scopes every lookup to one alert type and one owner: an incubator, bird or
 * user id. The methods then differ only in the extra condition: the oldest open alert created
 * before a date, any alert created after a date, any still open, or any created by a given user
 * name. GetOpenNotificationsWithLimit is the only query that spans all types and owners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IncuBird.Domain.Model;
using global::NHibernate.Linq;

namespace IncuBird.Infrastructure.Repositories
{
    public class AlertRepository : NHibernate.NHibernateRepository<IncuBird.Domain.Model.Alert>, IAlertRepository
    {
        public AlertRepository(Data.DatabaseSession session) : base(session) { }

        // An alert is open until it is acknowledged.
        private IQueryable<Alert> AlertsOfType(Expression<Func<Alert, bool>> owner, Alert.AlertTypeEnum type)
        {
            // The second Where keeps the caller's owner expression separate from the type filter;
            // both still run in the same database query.
            return Session.Query<Alert>().Where(owner).Where(a => a.Type == type);
        }

        private static Alert GetUnattended(IQueryable<Alert> alerts, DateTime baseDate)
        {
            // Returns the oldest unacknowledged alert created strictly before baseDate, or null
            // when there is none.
            return alerts.Where(a => a.AcknowledgedDate == null && a.CreatedDate < baseDate).OrderBy(a => a.CreatedDate).FirstOrDefault();
        }

        public Alert GetUnattendedNotificationForIncubator(int incubatorId, Alert.AlertTypeEnum type, DateTime baseDate)
        {
            return GetUnattended(AlertsOfType(a => a.IncubatorId == incubatorId, type), baseDate);
        }

        public Alert GetUnattendedNotificationForBird(int birdId, Alert.AlertTypeEnum type, DateTime baseDate)
        {
            return GetUnattended(AlertsOfType(a => a.BirdId == birdId, type), baseDate);
        }

        public Alert GetUnattendedNotificationForUser(int userId, Alert.AlertTypeEnum type, DateTime baseDate)
        {
            return GetUnattended(AlertsOfType(a => a.UserId == userId, type), baseDate);
        }

        public bool HasNotifiedRecentlyForIncubator(int incubatorId, Alert.AlertTypeEnum type, DateTime baseDate)
        {
            // Acknowledged alerts count too: any alert created after baseDate means a notice was
            // already raised, whether it is open or not.
            return AlertsOfType(a => a.IncubatorId == incubatorId, type).Any(a => a.CreatedDate > baseDate);
        }

        public bool HasNotifiedRecentlyForBird(int birdId, Alert.AlertTypeEnum type, DateTime baseDate)
        {
            return AlertsOfType(a => a.BirdId == birdId, type).Any(a => a.CreatedDate > baseDate);
        }

        public bool HasNotifiedRecentlyForUser(int userId, Alert.AlertTypeEnum type, DateTime baseDate)
        {
            return AlertsOfType(a => a.UserId == userId, type).Any(a => a.CreatedDate > baseDate);
        }

        public bool HasOpenNotificationForIncubator(int incubatorId, Alert.AlertTypeEnum type)
        {
            return AlertsOfType(a => a.IncubatorId == incubatorId, type).Any(a => a.AcknowledgedDate == null);
        }

        public bool HasOpenNotificationForBird(int birdId, Alert.AlertTypeEnum type)
        {
            return AlertsOfType(a => a.BirdId == birdId, type).Any(a => a.AcknowledgedDate == null);
        }

        public bool HasOpenNotificationForUser(int userId, Alert.AlertTypeEnum type)
        {
            return AlertsOfType(a => a.UserId == userId, type).Any(a => a.AcknowledgedDate == null);
        }

        public bool HasSystemUserNotificationForUser(int userId, Alert.AlertTypeEnum type, string userName)
        {
            // Matches on CreatedBy, the name that created the alert, not on who acknowledged it.
            return AlertsOfType(a => a.UserId == userId, type).Any(a => a.CreatedBy == userName);
        }

        public bool HasIncubatorNotificationForUser(int incubatorId, Alert.AlertTypeEnum type, string userName)
        {
            return AlertsOfType(a => a.IncubatorId == incubatorId, type).Any(a => a.CreatedBy == userName);
        }

        public bool HasBirdNotificationForUser(int birdId, Alert.AlertTypeEnum type, string userName)
        {
            return AlertsOfType(a => a.BirdId == birdId, type).Any(a => a.CreatedBy == userName);
        }

        public bool HasNotifiedOfCurrentMissedInterval(int userId, int attendanceInterval)
        {
            // Looks back one attendance interval from now; with 8, any MissedAttendance alert for
            // the user created in the last 8 hours counts.
            return HasNotifiedRecentlyForUser(userId, Alert.AlertTypeEnum.MissedAttendance, DateTime.Now.AddHours(-attendanceInterval));
        }

        public List<Alert> GetOpenNotificationsWithLimit(int limit)
        {
            // Returns open alerts of every type and owner, newest first, at most limit of them.
            return Session.Query<Alert>()
                .Where(a => a.AcknowledgedDate == null)
                .OrderByDescending(a => a.CreatedDate)
                .Take(limit)
                .ToList();
        }
    }
}
