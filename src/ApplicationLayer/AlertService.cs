/*
 * Updates stored alerts and returns currently open alerts. Before reading alerts, it has the bird,
 * incubator and user services build their notifications, and each database step runs in its own
 * session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Repositories;
using IncuBird.Domain.Model;

namespace IncuBird.ApplicationLayer
{
	public class AlertService 
    {
		public void UpdateNotification(Alert noti)
        {
            using (var session = SessionHelper.OpenSession())
            {
                noti.Validate();
                var repo = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);
                // If no stored alert has the same AlertId, existingNoti is null and the next line
                // throws before anything is written.
                var existingNoti = repo.FindAll().FirstOrDefault(n=>n.AlertId == noti.AlertId);
                // Type and ExpirationPeriod always come from the stored copy, so the caller's
                // values for these two fields are discarded.
                noti.Type = existingNoti.Type;
                noti.ExpirationPeriod = existingNoti.ExpirationPeriod;
                // The loaded copy is evicted so that the session does not hold two instances with
                // the same id when Update attaches noti.
                session.HibernateSession.Evict(existingNoti);
                repo.Update(noti);
                session.Commit();
            }
        }

        public List<IncuBird.Domain.Model.Alert> GetAllOpenAlerts()
        {
            var birdService = new BirdService();
            birdService.BuildBirdNotifications();

            var incubatorService = new IncubatorService();
            incubatorService.BuildIncubatorNotifications();

            UserService.BuildNotificationsForUsers();
            
            using (var session = SessionHelper.OpenSession())
            {
                var repo = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);
                // The notification builders run first, so the result includes alerts they just
                // created, capped at 10.
                return  repo.GetOpenNotificationsWithLimit(10);
            }
        }
	}
}
