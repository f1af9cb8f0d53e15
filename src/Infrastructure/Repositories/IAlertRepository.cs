/*
 * Declares alert queries on top of the generic repository operations. The queries come in sets of
 * three, one each for an incubator, a bird or a user, and every set takes the target's id and an
 * Alert.AlertTypeEnum. One method checks a missed attendance interval for a user, and one returns
 * a list of open alerts.
 */
using System;
using System.Collections.Generic;
using IncuBird.Domain.Model;

namespace IncuBird.Infrastructure.Repositories
{
    public interface IAlertRepository : IRepository<Alert>
    {

        /// <summary>
        /// These three and the three HasNotifiedRecently methods below also take a baseDate
        /// reference time.
        /// </summary>
        Alert GetUnattendedNotificationForIncubator(int incubatorId, Alert.AlertTypeEnum type, DateTime baseDate);
        Alert GetUnattendedNotificationForBird(int birdId, Alert.AlertTypeEnum type, DateTime baseDate);
        Alert GetUnattendedNotificationForUser(int userId, Alert.AlertTypeEnum type, DateTime baseDate);

        bool HasNotifiedRecentlyForIncubator(int incubatorId, Alert.AlertTypeEnum type, DateTime baseDate);
        bool HasNotifiedRecentlyForBird(int birdId, Alert.AlertTypeEnum type, DateTime baseDate);
        bool HasNotifiedRecentlyForUser(int userId, Alert.AlertTypeEnum type, DateTime baseDate);
        bool HasOpenNotificationForIncubator(int incubatorId, Alert.AlertTypeEnum type);
        bool HasOpenNotificationForBird(int birdId, Alert.AlertTypeEnum type);
        bool HasOpenNotificationForUser(int userId, Alert.AlertTypeEnum type);
        /// <summary>
        /// This set also takes a userName string alongside the id and alert type.
        /// </summary>
        bool HasSystemUserNotificationForUser(int userId, Alert.AlertTypeEnum type, string userName);
        bool HasIncubatorNotificationForUser(int incubatorId, Alert.AlertTypeEnum type, string userName);
        bool HasBirdNotificationForUser(int birdId, Alert.AlertTypeEnum type, string userName);
        bool HasNotifiedOfCurrentMissedInterval(int userId, int attendanceInterval);
        /// <summary>
        /// Takes an int limit and returns a List rather than a single Alert.
        /// </summary>
        List<Alert> GetOpenNotificationsWithLimit(int limit);
    }
    
}
