/*
 * Application operations on birds, species, sub-species and feedings, where most methods open
 * their own session, do their repository work and commit before the session is disposed. Bird
 * reads fill in each bird's last feeding and sub-species id before returning.
 * BuildBirdNotifications instead uses the inherited per-thread Session: it walks the active birds,
 * collects their alerts, emails feeding reports for birds that have no recorded report, then
 * stores alerts according to each alert's expiration rule and commits once. Feedings can also be
 * read a page at a time, newest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IncuBird.ApplicationLayer;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;
using System.Threading;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Email;
using System.Net.Mail;
using IncuBird.Infrastructure.Email.HTML;

namespace IncuBird.ApplicationLayer
{
    public class BirdService : ApplicationServiceBase
    {
        public void AddBird(Bird newBird)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                // The move date is set before Validate, so validation sees it filled in; the
                // sub-species is then loaded by id in the same session, so the bird is saved with
                // the loaded object and not only its id.
                newBird.DateMovedToCurrentIncubator = DateTime.Now;
                newBird.Validate();
                ISubSpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);
                newBird.SubSpecies = speciesRepository.FindBy(newBird.SubSpeciesId);
                IBirdRepository birdRepository = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);
                birdRepository.Add(newBird);
                session.Commit();
            }
        }

        /// <summary>
        /// SetLastFeeding and SetSubSpecieId run on each bird while the session is still open,
        /// before the list leaves the method; GetAllBirds below does the same for every bird,
        /// active or not.
        /// </summary>
        public IList<Bird> GetAllActiveBirds() 
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IBirdRepository birdRepository = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);
                var birds = birdRepository.GetActiveBirds();
                foreach (Bird b in birds)
                {
                    b.SetLastFeeding();
                    b.SetSubSpecieId();
                }
                return birds;
            }
        }

        public IList<Bird> GetAllBirds()
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IBirdRepository birdRepository = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);
                var birds = birdRepository.GetAllBirds();
                foreach (Bird b in birds)
                {
                    b.SetLastFeeding();
                    b.SetSubSpecieId();
                }
                return birds;
            }
        }

        public int GetActiveBirdCountForIncubator(int incubatorId)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IBirdRepository birdRepository = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);
                return birdRepository.GetTotalBirdCountInIncubator(incubatorId);
            }
        }

        public void UpdateBird(Bird bird)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                bird.Validate();
                IBirdRepository birdRepository = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);
                // The stored copy is read only to compare incubator and hatch state and to supply
                // the feedings.
                Bird oldBird = birdRepository.FindBy(bird.BirdId);

                // The move date is restamped when the bird changes incubator or goes from not
                // hatched to hatched; moving a bird from incubator 2 to 5 restamps it, while
                // editing only a comment keeps whatever date the caller sent.
                if(oldBird.IncubatorId != bird.IncubatorId || (!oldBird.HasHatched && bird.HasHatched))
                    bird.DateMovedToCurrentIncubator = DateTime.Now;
                
                // Evicting the loaded copy keeps the session from tracking two instances with the
                // same id when Update attaches the caller's bird.
                session.HibernateSession.Evict(oldBird);
                ISubSpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);
                bird.SubSpecies = speciesRepository.FindBy(bird.SubSpeciesId);

                // The caller's feedings list is replaced by the stored one, so feedings are not
                // changed through this update.
                bird.Feedings = oldBird.Feedings;

                birdRepository.Update(bird);
                session.Commit();
            }
        }

        public void DeleteBird(Bird bird)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IBirdRepository birdRepository = RepositoryFactory.GetRepository<IBirdRepository, Bird>(session);
                ISubSpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);
                // The bird is matched by id; an id that is not found makes the delete return
                // without doing anything.
                var existingBird = birdRepository.FindAll().Where(b=>b.BirdId == bird.BirdId).FirstOrDefault();
                if (existingBird == null)
                    return;
                // The caller's object takes the stored sub-species, and the loaded copy is evicted
                // so Remove acts on the caller's instance without a second copy of it in the
                // session.
                bird.SubSpecies = existingBird.SubSpecies;
                session.HibernateSession.Evict(existingBird);
                birdRepository.Remove(bird);
                session.Commit();
            }
        }

        public void BuildBirdNotifications()
        {
            // Every read of Session goes through the getter, which opens a new session if the
            // cached one is no longer open; the using block disposes the session held at its
            // start.
            using (Session)
            {
                List<Alert> notis = new List<Alert>();
                IAlertRepository notificationRepository = RepositoryFactory.GetRepository<IAlertRepository, Alert>(Session);
                IBirdRepository birdRepository = RepositoryFactory.GetRepository<IBirdRepository, Bird>(Session);
                // ToList loads all active birds before the loop, which sends email and queues
                // history rows bird by bird.
                List<Bird> birds = birdRepository.GetActiveBirds().ToList();
                foreach (var bird in birds)
                {
                    bird.SetLastFeeding();
                    notis.AddRange(bird.GetAlerts());
                    // Emails go out inside the loop, but history rows and alerts are committed
                    // only by the single Commit at the end.
                    CheckAndEmailFeedingHistory(bird, Session);
                }
                CheckAndUpdateOrInsertNotifications(notis, Session);
                Session.Commit();
            }
        }

        /// <summary>
        /// For each non-null alert, escalates a matching unattended alert, then inserts the new
        /// alert only if its expiration rule allows it. Daily adds unless the bird had that alert
        /// type within the last 24 hours, Always adds unless one is still open, and OnceOnly adds
        /// unless the current user already has one; other periods are never added. A single pass
        /// can both escalate an old alert and add a new one.
        /// </summary>
        void CheckAndUpdateOrInsertNotifications(IEnumerable<Alert> notis, DatabaseSession session)
        {
            IAlertRepository notificationRepository = RepositoryFactory.GetRepository<IAlertRepository, Alert>(session);
            foreach (var noti in notis.Where(n=>!(n == null)))
            {
                // The lookup uses a cutoff 15 minutes before now, for the same bird and alert
                // type.
                var notiInstance = notificationRepository.GetUnattendedNotificationForBird(Convert.ToInt32(noti.BirdId), noti.Type, DateTime.Now.AddMinutes(-15));
                if (notiInstance != null)
                {
                    // The match is marked critical whatever happens to the new alert below.
                    notiInstance.IsCritical = true;
                    notificationRepository.Update(notiInstance);
                }

                if(noti.ExpirationPeriod == Alert.AlertExpirationPeriod.Daily
                    && !notificationRepository.HasNotifiedRecentlyForBird(Convert.ToInt32(noti.BirdId), noti.Type, DateTime.Now.AddHours(-24)))
                {
                    notificationRepository.Add(noti);
                }
                else if (noti.ExpirationPeriod == Alert.AlertExpirationPeriod.Always
                    && !notificationRepository.HasOpenNotificationForBird(Convert.ToInt32(noti.BirdId), noti.Type))
                {
                    notificationRepository.Add(noti);
                }
                else if (noti.ExpirationPeriod == Alert.AlertExpirationPeriod.OnceOnly
                    && !notificationRepository.HasBirdNotificationForUser(Convert.ToInt32(noti.BirdId), noti.Type, Thread.CurrentPrincipal.Identity.Name.Trim()))
                {
                    notificationRepository.Add(noti);
                }
            }
        }

        /// <summary>
        /// Skips birds that the history repository reports as already sent for a one-day window,
        /// and birds with no feedings. A history row is added only when the send succeeds, so a
        /// failed send leaves no record.
        /// </summary>
        private void CheckAndEmailFeedingHistory(Bird bird, DatabaseSession session)
        {
            IFeedingEmailHistoryRepository feedingReportingRepository = RepositoryFactory.GetRepository<IFeedingEmailHistoryRepository, FeedingEmailHistory>(session);

            if (feedingReportingRepository.HasSentFeedingHistory(bird, 1))
                return;

            if (bird.Feedings.Count == 0)
                return;

            string emailBody = BuildEmailBodyForFeedingHistory(bird, 1);
            SendEmailResult emailResult = EmailHelper.SendEmail(String.Format("Incubird Feeding History Report [Ring Number: {0}]", bird.RingNumber), emailBody);
            if (emailResult.Success)
            {
                FeedingEmailHistory feedingReporting = new FeedingEmailHistory();
                feedingReporting.BirdId = bird.BirdId.Value;
                feedingReportingRepository.Add(feedingReporting);
            }
        }

        /// <summary>
        /// Builds an HTML table of feedings created within the last days days, oldest first, under
        /// a header of bird details and a footer with the run time. With days = 1 at 10:00,
        /// feedings created after 10:00 the previous day are kept. The filter uses CreatedDate,
        /// while the first column shows FeedingTime.
        /// </summary>
        private string BuildEmailBodyForFeedingHistory(Bird bird, int days)
        {
            HtmlDocument document = new HtmlDocument();
            document.AddHeaderText(BuildEmailHeaderForBird(bird));
            document.AddFooterText("Report run date: " + DateTime.Now.ToString());
            HtmlRow headerRow = new HtmlRow() { RowBackColor = HtmlRow.RowBackColorEnum.Gray };
            // These headings must stay in the same order as the cells added for each feeding
            // below.
            headerRow.AddColumn("Feeding Time", "Quantity ", "Weight", "Comment", "User");
            document.AddRow(headerRow);

            foreach (var feed in bird.Feedings.Where(f=>f.CreatedDate > DateTime.Now.AddDays(-days)).OrderBy(d=>d.CreatedDate))
            {
                HtmlRow row = new HtmlRow();
                row.AddColumn(" " + feed.FeedingTime.ToString(), feed.Quantity.ToString(), feed.Weight.ToString(), feed.Comment, feed.CreatedBy);
                document.AddRow(row);
            }

            return document.ToString();
        }

        /// <summary>
        /// Lines end in &lt;br/&gt; because the text goes into the HTML body. A bird with no hatch
        /// date shows "Not hatched yet", and SubSpecies must already be loaded.
        /// </summary>
        private string BuildEmailHeaderForBird(Bird b)
        {
            StringBuilder emailHeader = new StringBuilder();
            emailHeader.Append("Bird Sub-Species: ").Append(b.SubSpecies.SubSpeciesDescription).Append("<br/>");
            string hatchDate = !b.HatchDate.HasValue ? "Not hatched yet" : b.HatchDate.ToString();
            emailHeader.Append("Hatch date: ").Append(hatchDate).Append("<br/>");
            emailHeader.Append("Parents cage number: ").Append(b.ParentsCageNumber).Append("<br/>");
            return emailHeader.ToString();
        }

        public void InsertSpecies(BirdSpecies birdSpecies)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);
                birdSpecies.Validate();
                speciesRepository.Add(birdSpecies);
                session.Commit();
            }
        }

        /// <summary>
        /// Species deletion skips Validate, unlike insert and update.
        /// </summary>
        public void DeleteSpecies(BirdSpecies birdSpecies)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);
                speciesRepository.Remove(birdSpecies);
                session.Commit();
            }
        }

        public void UpdateSpecies(BirdSpecies birdSpecies)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);
                birdSpecies.Validate();
                speciesRepository.Update(birdSpecies);
                session.Commit();
            }
        }

        /// <summary>
        /// Validate checks the sub-species as sent, before its species is looked up. The species is
        /// then found by SpeciesId; an unknown id leaves Species null, since FirstOrDefault returns
        /// null.
        /// </summary>
        public void InsertSubSpecies(BirdSubSpecies birdSubSpecies)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISubSpeciesRepository subSpeciesRepository = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);
                ISpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);
                birdSubSpecies.Validate();
                birdSubSpecies.Species = speciesRepository.FindAll().Where(s => s.SpeciesId == birdSubSpecies.SpeciesId).FirstOrDefault();
                subSpeciesRepository.Add(birdSubSpecies);
                session.Commit();
            }
        }

        public void UpdateSubSpecies(BirdSubSpecies birdSubSpecies)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISubSpeciesRepository subSpeciesRepository = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);
                ISpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);
                birdSubSpecies.Validate();
                birdSubSpecies.Species = speciesRepository.FindAll().Where(s => s.SpeciesId == birdSubSpecies.SpeciesId).FirstOrDefault();
                subSpeciesRepository.Update(birdSubSpecies);
                session.Commit();
            }
        }

        /// <summary>
        /// The species is attached before Remove, as in insert and update, but no validation is
        /// done.
        /// </summary>
        public void DeleteSubSpecies(BirdSubSpecies birdSubSpecies)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                ISubSpeciesRepository subSpeciesRepository = RepositoryFactory.GetRepository<ISubSpeciesRepository, BirdSubSpecies>(session);
                ISpeciesRepository speciesRepository = RepositoryFactory.GetRepository<ISpeciesRepository, BirdSpecies>(session);
                birdSubSpecies.Species = speciesRepository.FindAll().Where(s => s.SpeciesId == birdSubSpecies.SpeciesId).FirstOrDefault();
                subSpeciesRepository.Remove(birdSubSpecies);
                session.Commit();
            }
        }

        /// <summary>
        /// Returns one page of a bird's feedings, newest FeedingTime first; skipCount 20 with
        /// pageSize 10 gives the 21st to 30th newest. ToList reads the results before the session
        /// is disposed.
        /// </summary>
        public IList<Feeding> GetPagedFeedingsForBird(int birdId, int skipCount, int pageSize)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IFeedingRepository feedingRepository = RepositoryFactory.GetRepository<IFeedingRepository, Feeding>(session);
                return feedingRepository.FindAll()
                    .Where(f => f.BirdId == birdId)
                    .OrderByDescending(f => f.FeedingTime)
                    .Skip(skipCount)
                    .Take(pageSize)
                    .ToList()
                    ;
            }
        }
    }
}
