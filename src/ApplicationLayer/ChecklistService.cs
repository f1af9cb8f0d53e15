/*
 * Adds, updates, deletes and lists checklist item templates, and stores and lists users'
 * checklists. Each method opens its own session and gets a repository from RepositoryFactory for
 * it. Write methods commit only after their change succeeds, so an exception from Validate or the
 * repository leaves nothing committed. Reads are turned into lists before the session is disposed.
 */
using System.Collections.Generic;
using System.Linq;
using IncuBird.Infrastructure.Repositories;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure;

namespace IncuBird.ApplicationLayer
{
	public class ChecklistService : ApplicationServiceBase
	{
        public void AddItemTemplate(UserChecklistItemTemplate itemTemplate)
        {
            using (var session = SessionHelper.OpenSession())
            {
                // Validation runs before the repository call, so an invalid template is never
                // added.
                itemTemplate.Validate();
                var repo = RepositoryFactory.GetRepository<IUserChecklistItemTemplateRepository, UserChecklistItemTemplate>(session);
                repo.Add(itemTemplate);
                session.Commit();
            }
        }

        public void DeleteItemTemplate(UserChecklistItemTemplate itemTemplate)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repo = RepositoryFactory.GetRepository<IUserChecklistItemTemplateRepository, UserChecklistItemTemplate>(session);
                // The match is by ItemId, so the caller's object only needs the right id and not
                // the session's own instance. SingleOrDefault throws if two templates share that
                // id.
                var template = repo.FindAll().SingleOrDefault(p => p.ItemId == itemTemplate.ItemId);
                // An unknown id returns without committing or raising an error.
                if (template == null)
                    return;
                repo.Remove(template);
                session.Commit();
            }
        }

        public void UpdateItemTemplate(UserChecklistItemTemplate itemTemplate)
        {
            using (var session = SessionHelper.OpenSession())
            {
                itemTemplate.Validate();
                var repo = RepositoryFactory.GetRepository<IUserChecklistItemTemplateRepository, UserChecklistItemTemplate>(session);
                // The template is passed straight to Update without loading the stored copy, so
                // every field comes from the caller.
                repo.Update(itemTemplate);
                session.Commit();
            }
        }

        public List<UserChecklistItemTemplate> GetAllTemplates()
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repo = RepositoryFactory.GetRepository<IUserChecklistItemTemplateRepository, UserChecklistItemTemplate>(session);
                // ToList runs inside the using block so the rows are read before the session
                // closes.
                return repo.FindAll().ToList();
            }
        }

        public void AddUserChecklist(UserChecklist checklist)
        {
            using (var session = SessionHelper.OpenSession())
            {
                checklist.Validate();
                // MakeParent runs after validation and before Add, so whatever it sets on the
                // checklist is in place when it is saved.
                checklist.MakeParent();
                var repo = RepositoryFactory.GetRepository<IUserChecklistRepository, UserChecklist>(session);
                repo.Add(checklist);
                session.Commit();
            }
        }

        public List<UserChecklist> GetChecklistsForUser(string user)
        {
            using (var session = SessionHelper.OpenSession())
            {
                var repo = RepositoryFactory.GetRepository<IUserChecklistRepository, UserChecklist>(session);
                // CreatedBy must equal user exactly. An unknown user gives an empty list rather
                // than null.
                return repo.FindAll().Where(c => c.CreatedBy == user).ToList();
            }
        }
	}
}
