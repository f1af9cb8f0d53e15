/*
 * Application-level operations for incubators, their temperature readings, solid feedings and
 * alerts. Every public method opens its own DatabaseSession, gets repositories from
 * RepositoryFactory bound to that session, and disposes the session when its using block ends.
 * Writes become durable only when session.Commit is reached, so an exception before that point
 * leaves nothing committed by the method. Most write methods call the entity's Validate before the
 * database is touched. BuildIncubatorNotifications loads all incubators, collects their alerts and
 * passes them, with the same session, to CheckAndUpdateOrInsertNotifications. That method decides
 * for each alert whether to escalate an earlier one and whether to store the new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IncuBird.Domain.Model;
using IncuBird.Domain.Model.Temperature;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Exceptions;
using IncuBird.Infrastructure.Repositories;
using System;

namespace IncuBird.ApplicationLayer
{
    public class IncubatorService
    {

        /// <summary>
        /// Returns every incubator with NumberOfBirds filled by a bird-count query (one query per
        /// incubator) and with InitializeIncubator already run on it.
        /// </summary>
        public List<Incubator> GetAllIncubators()
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                var inc = repo.GetAllIncubators().ToList();

                // The bird repository is bound to the same session as the incubator repository, so
                // the list and the counts are read within one session.
                var birdRepo = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);

                foreach (Incubator i in inc)
                {
                    // IncubatorId is converted to int for the bird repository, and the count is
                    // assigned before InitializeIncubator is called on the same object.
                    i.NumberOfBirds = birdRepo.GetTotalBirdCountInIncubator(Convert.ToInt32(i.IncubatorId));
                    i.InitializeIncubator();
                }

                return inc;
            }

        }

        /// <summary>
        /// Returns one page of readings for an incubator, newest CreatedDate first. For example,
        /// skip 20 and size 10 yield the 21st to 30th newest readings, and a skip past the end
        /// yields an empty list.
        /// </summary>
        public List<TemperatureInfo> GetPagedTemperatureInfoForIncubator(int incubatorId, int skip, int size)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ITemperatureInfoRepository repo = RepositoryFactory.GetRepository<ITemperatureInfoRepository, TemperatureInfo>(session);

                // ToList runs the query while the session is still open, so the caller receives a
                // filled list rather than a pending query.
                return repo.FindAll().Where(t => t.IncubatorId == incubatorId)
                                .OrderByDescending(d=>d.CreatedDate)
                                .Skip(skip).Take(size).ToList();
            }
        }

        #region Incubator

        /// <summary>
        /// Validate runs before a session is opened, so invalid input throws without any database
        /// work. Every new incubator is placed in breeding room 1, whatever value the caller set.
        /// </summary>
        public void AddIncubator(Incubator incu)
        {
            incu.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                //Default breeding room...
                incu.BreedingRoomId = 1;

                // Add alone is not enough; the incubator is stored only once Commit succeeds.
                repo.Add(incu);
                session.Commit();
            }
        }

        public void UpdateIncubator(Incubator incu)
        {
            incu.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                repo.Update(incu);
                session.Commit();
            }
        }

        public void DeleteIncubator(Incubator incu)
        {
            // Deletion also requires the incubator to pass Validate, so an incubator that fails
            // validation cannot be removed through this method.
            incu.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                repo.Remove(incu);
                session.Commit();
                
            }

        }

        #endregion Incubator

        #region Temperature

        public void AddTemperatureInfo(TemperatureInfo info)
        {
            info.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ITemperatureInfoRepository repo = RepositoryFactory.GetRepository<ITemperatureInfoRepository, TemperatureInfo>(session);

                // Date is always stamped with the server's local time here, replacing any value
                // the caller supplied; paging orders by CreatedDate, which is a different
                // property.
                info.Date = DateTime.Now;
                repo.Add(info);
                session.Commit();
            }
        }

        public void UpdateTemperatureInfo(TemperatureInfo info)
        {
            info.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ITemperatureInfoRepository repo = RepositoryFactory.GetRepository<ITemperatureInfoRepository, TemperatureInfo>(session);

                repo.Update(info);
                session.Commit();
            }
        }

        /// <summary>
        /// Unlike the other write methods, no Validate call is made before removal.
        /// </summary>
        public void DeleteTemperatureInfo(TemperatureInfo info)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ITemperatureInfoRepository repo = RepositoryFactory.GetRepository<ITemperatureInfoRepository, TemperatureInfo>(session);

                repo.Remove(info);
                session.Commit();
            }
        }

        #endregion Temperature

        #region Notification

        /// <summary>
        /// Runs the whole alert cycle in one session and commits once at the end, so escalations
        /// and newly inserted alerts are saved together.
        /// </summary>
        public void BuildIncubatorNotifications()
        {
            using (DatabaseSession session = SessionHelper.OpenSession()) 
            {
                var notis = new List<Alert>();

                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                List<Incubator> incubators = repo.GetAllIncubators().ToList();

                foreach (Incubator incu in incubators)
                {
                    incu.InitializeIncubator();
                    
                    notis.AddRange(incu.GetAlerts());
                }

                CheckAndUpdateOrInsertNotifications(notis, session);
                session.Commit();
            }
        }

        /// <summary>
        /// Skips null alerts. For each remaining alert, first escalates a matching earlier alert,
        /// then inserts the new one only if its ExpirationPeriod rule allows. It does not commit;
        /// the caller does.
        /// </summary>
        private void CheckAndUpdateOrInsertNotifications(IEnumerable<Alert> notis, DatabaseSession session)
        {
            IAlertRepository repo = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);

            foreach (Alert noti in notis.Where(n => n != null))
            {
                //Check for notification set to critical(15 minutes ago)
                Alert alert = repo.GetUnattendedNotificationForIncubator(Convert.ToInt32(noti.IncubatorId), noti.Type,
                                                                         DateTime.Now.AddMinutes(-15));
                // An unattended alert of the same incubator and type, looked up with a cutoff of
                // 15 minutes before now, is marked critical. This happens whether or not the new
                // alert is inserted below.
                if (alert != null)
                {
                    alert.IsCritical = true;
                    repo.Update(alert);
                }

                // Daily alerts are inserted only when none for that incubator and type was
                // recorded in the last 24 hours. For example, a previous one 25 hours ago allows a
                // new insert, while one 23 hours ago does not.
                if (noti.ExpirationPeriod == Alert.AlertExpirationPeriod.Daily && (!repo.HasNotifiedRecentlyForIncubator(Convert.ToInt32(noti.IncubatorId), noti.Type, DateTime.Now.AddHours(-24))))
                {
                    repo.Add(noti);
                }
                else if (noti.ExpirationPeriod == Alert.AlertExpirationPeriod.Always &&
                    (!repo.HasOpenNotificationForIncubator(Convert.ToInt32(noti.IncubatorId), noti.Type)))
                {
                    // Always alerts are inserted only while no open alert of that incubator and
                    // type exists, so this path does not add a second open one.
                    repo.Add(noti);
                }
                else if (noti.ExpirationPeriod == Alert.AlertExpirationPeriod.OnceOnly &&
                    (!repo.HasIncubatorNotificationForUser(Convert.ToInt32(noti.IncubatorId), noti.Type, Thread.CurrentPrincipal.Identity.Name.Trim())))
                {
                    // OnceOnly alerts are checked against the trimmed name of the current thread
                    // principal, so this path gives each user such an alert at most once per
                    // incubator and type. Periods matching none of the three branches are never
                    // inserted.
                    repo.Add(noti);
                }
            }
        }

        #endregion Notification

        #region Solid Feeding

        public void AddSolidFeeding(SolidFeeding feeding)
        {
            // The start date is set before Validate, so validation sees it; any start date the
            // caller supplied is replaced.
            feeding.FeedingStartDate = DateTime.Now;

            feeding.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                var repository = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                repository.AddSolidFeeding(feeding);
                session.Commit();
            }

        }

        public void UpdateSolidFeeding(SolidFeeding feeding)
        {

            feeding.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
             
                var repository = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                //If out weight is input then set feeding end date
                if (feeding.OutWeight != 0)
                {
                    // A non-zero OutWeight marks the feeding as finished. Because the end date is
                    // reset to now on every such update, editing a finished feeding moves its end
                    // date.
                    feeding.FeedingEndDate = DateTime.Now;
                }

                repository.UpdateSolidFeeding(feeding);
                session.Commit();
            }


        }

        /// <summary>
        /// Removal also requires Validate to pass and goes through the incubator repository, which
        /// handles solid feedings as well.
        /// </summary>
        public void RemoveSolidFeeding(SolidFeeding feeding)
        {
            feeding.Validate();

            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                var repository = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                repository.DeleteSolidFeeding(feeding);

                session.Commit();
            }

        }

        public List<SolidFeeding> GetPagedSolidFeedingsForIncubator(int incubatorId, int skip, int size)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IIncubatorRepository repo = RepositoryFactory.GetRepository<IIncubatorRepository, Incubator>(session);

                // Same paging as the temperature readings: filtered by incubator, newest
                // CreatedDate first, then Skip and Take, materialized before the session closes.
                return repo.GetAllSolidFoodFeedings(incubatorId).OrderByDescending(d=>d.CreatedDate)
                                     .Skip(skip).Take(size).ToList();
            }
        }

        #endregion Solid Feeding


    }
}
