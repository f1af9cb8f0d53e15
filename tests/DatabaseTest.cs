/*
 * A module initializer points configuration at the test assembly's .config file. The constructor,
 * which xUnit runs before every test, signs in "tester" and truncates the tables. Static helpers
 * run raw SQL, read committed rows in a fresh session, and add users, species, subspecies and
 * incubators through the application services, so test data goes through the services' own checks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.Threading;
using IncuBird.ApplicationLayer;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Tests
{
    /// <summary>
    /// Base of the tests that run the services against the database of db/start.sh: each starts
    /// from emptied tables (the seeded roles, days and mail settings stay) with a signed-in user.
    /// </summary>
    public abstract class DatabaseTest
    {
        /// <summary>
        /// Runs when the module loads, before any test code, so the configuration file is set
        /// before anything reads settings.
        /// </summary>
        [ModuleInitializer]
        internal static void UseLibraryConfig()
        {
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", typeof(DatabaseTest).Assembly.Location + ".config");
        }

        protected DatabaseTest()
        {
            SignIn("tester");
            // CASCADE also empties the tables that reference these ones.
            Sql("TRUNCATE BirdSpecies, Incubator, Alert, SystemUser, UserChecklistItemTemplate CASCADE");
        }

        protected static void SignIn(string userName)
        {
            Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(userName), new string[0]);
        }

        /// <summary>
        /// Runs the statement in its own session and commits it, so later sessions see the change.
        /// </summary>
        protected static void Sql(string statement)
        {
            using (var session = SessionHelper.OpenSession())
            {
                session.HibernateSession.CreateSQLQuery(statement).ExecuteUpdate();
                session.Commit();
            }
        }

        protected static IList<T> Stored<TRepository, T>() where TRepository : class, IRepository<T> where T : EntityBase
        {
            using (var session = SessionHelper.OpenSession())
            {
                // Loads every row in a new session, so the list shows what was committed and no
                // object cached by an earlier session.
                return RepositoryFactory.GetRepository<TRepository, T>(session).FindAll();
            }
        }

        protected static SystemUser AddUser(string userName, string password, int attendanceInterval = 0)
        {
            var user = new SystemUser(userName, password) { Name = userName.ToUpper(), AttendanceInterval = attendanceInterval };
            // Role id 2, which ServiceJobTests reads back as STAFF, and one attendance day id
            // computed as today's DayOfWeek value plus one.
            user.RolesIds.Add(2);
            user.AttendanceDayIds.Add((int)DateTime.Now.DayOfWeek + 1);
            UserService.AddUser(user);
            return user;
        }

        protected static BirdSubSpecies AddSubSpecies()
        {
            var birdService = new BirdService();
            var species = new BirdSpecies { SpeciesDescription = "Macaw" };
            birdService.InsertSpecies(species);
            var subSpecies = new BirdSubSpecies { SubSpeciesDescription = "Blue-and-yellow macaw", SpeciesId = species.SpeciesId };
            birdService.InsertSubSpecies(subSpecies);
            return subSpecies;
        }

        protected static Incubator AddIncubator(int number, int handFeedingInterval = 0, int solidFeedingInterval = 0)
        {
            var incubator = new Incubator(number) { HandFeedingInterval = handFeedingInterval, SolidFeedingInterval = solidFeedingInterval, OccupationPeriod = 10 };
            new IncubatorService().AddIncubator(incubator);
            return incubator;
        }

        protected static Bird NewBird(string ringNumber, BirdSubSpecies subSpecies, Incubator incubator)
        {
            // Builds an unsaved bird due to hatch in 10 days and be ringed in 20. The incubator
            // must already be stored, because its nullable id is read with Value.
            return new Bird
            {
                RingNumber = ringNumber,
                SubSpeciesId = subSpecies.SubSpeciesId,
                IncubatorId = incubator.IncubatorId.Value,
                ParentsCageNumber = 4,
                ExpectedHatchDate = DateTime.Now.AddDays(10),
                ExpectedRingDate = DateTime.Now.AddDays(20),
                Feedings = new List<Feeding>()
            };
        }
    }
}
