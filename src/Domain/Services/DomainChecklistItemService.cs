/*
 * Checks whether a checklist question text is already used by a different item template, opening
 * its own session for the lookup.
 */
using System.Linq;
using IncuBird.Domain.Model;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Data;
using IncuBird.Infrastructure.Repositories;

namespace IncuBird.Domain.Services
{
    public class DomainChecklistItemService
    {

        public bool DoesQuestionExists(string question, int itemId)
        {
            using (DatabaseSession session = SessionHelper.OpenSession())
            {
                IUserChecklistItemTemplateRepository repository =
                    RepositoryFactory.GetRepository<IUserChecklistItemTemplateRepository, UserChecklistItemTemplate>(
                        session);

                // Excluding the given itemId means re-saving an item with its own unchanged
                // question is not a duplicate. For example, "Fed?" stored only on item 5 gives
                // false for itemId 5 and true for itemId 7.
                var questionItem = repository.FindAll().FirstOrDefault(i => i.Question == question && i.ItemId != itemId);

                return (questionItem != null);

            }

        }
    }
}
