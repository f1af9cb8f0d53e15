/*
 * Models a user's checklist and its yes/no items, plus templates for checklist questions. A
 * checklist owns a list of items. MakeParent writes the back-reference into each item, and the
 * metadata association links items to the checklist by UserCheckListId so they travel with it.
 * Validating a checklist checks optional new-shift credentials through UserService, while a
 * template rejects a question that DomainChecklistItemService reports as already existing.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices.Server;
using IncuBird.ApplicationLayer;
using IncuBird.Domain.Services;
using IncuBird.Infrastructure.Base;
using IncuBird.Infrastructure.Exceptions;

namespace IncuBird.Domain.Model
{
    [KnownType(typeof(UserChecklist))]
    [MetadataType(typeof(UserChecklistMetadata))]
    public class UserChecklist : EntityBase
    {
        #region Properties

        public virtual int UserId { get; set; }

        public virtual int? UserCheckListId { get; set; }

        public virtual string Comment { get; set; }
        
        public virtual IList<UserChecklistItem> UserChecklistItems { get; set; }
        
        public virtual string NewShiftUserName { get; set; }
        
        public virtual string NewShiftPassword { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Starting with an empty list lets items be added and MakeParent iterate without a null
        /// check.
        /// </summary>
        public UserChecklist()
        {
            UserChecklistItems = new List<UserChecklistItem>();
        }

        #endregion

        #region Methods

        public override void Validate()
        {
            // Credentials are checked only when a new-shift user name is given; the password is
            // passed as is, even when it is null or empty.
            if (!string.IsNullOrEmpty(NewShiftUserName))
            {
                // An authentication or validation failure is replaced by a single validation error
                // with a fixed message, while any other exception from Authenticate propagates
                // unchanged.
                try { UserService.Authenticate(NewShiftUserName, NewShiftPassword); }
                catch (System.Exception e) when (e is AuthenticationException || e is IncuBird.Infrastructure.Exceptions.ValidationException) { throw new IncuBird.Infrastructure.Exceptions.ValidationException("New shift credentials are incorrect"); }
            }
        }

        /// <summary>
        /// Sets each current item's CheckList to this instance; items added afterwards keep
        /// whatever CheckList they had, so call this once the list is complete.
        /// </summary>
        public virtual void MakeParent()
        {
            foreach (var item in UserChecklistItems)
            {
                item.CheckList = this;
            }
        } 

        #endregion

        internal sealed class UserChecklistMetadata
        {
            #region Primitive Properties


            #region Properties

            [Key]
            [Display(AutoGenerateField = false)]
            public int? UserCheckListId { get; set; }

            [Display(Name = "Comment")]
            public string Comment { get; set; }

            /// <summary>
            /// Include makes RIA Services send the items with the checklist, and the association
            /// pairs each item's UserCheckListId with the checklist's UserCheckListId.
            /// </summary>
            [Include]
            [DataMember]
            [Association("Checklist_Items1", "UserCheckListId", "UserCheckListId")]
            public IList<UserChecklistItem> UserChecklistItems { get; set; }
            #endregion

            #endregion
        }
    }

    [MetadataType(typeof(ChecklistItemMetadata))]
    public class UserChecklistItem : EntityBase
    {
        #region Properties

        public virtual UserChecklist CheckList { get; set; }

        public virtual int UserCheckListId { get; set; }
        public virtual int CheckListItemId { get; set; }
        public virtual string Question { get; set; }
        public virtual bool Answer { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Renders the answer as Yes or No; for example, Answer true gives Yes.
        /// </summary>
        public override string ToString()
        {
            return Answer ? "Yes" : "No";
        } 

        #endregion

        internal sealed class ChecklistItemMetadata
        {
            #region Primitive Properties


            [Key]
            [Display(AutoGenerateField = false)]
            public int CheckListItemId { get; set; }

            [Display(Name = "Question")]
            public string Question { get; set; }

            [Display(Name = "Answer")]
            public bool Answer { get; set; }

            #endregion
        }
    }

    [MetadataType(typeof(UserChecklistItemTemplateMetaData))]
    public class UserChecklistItemTemplate : EntityBase
    {
        #region Properties
        public virtual int ItemId { get; set; }
        public virtual string Question { get; set; } 
        #endregion

        #region Methods
        public override void Validate()
        {
            DomainChecklistItemService domainChecklistItemService = new DomainChecklistItemService();
            // A duplicate question is rejected with the DataAnnotations ValidationException rather
            // than the infrastructure one that UserChecklist throws.
            if (domainChecklistItemService.DoesQuestionExists(Question, ItemId))
            {
                throw new System.ComponentModel.DataAnnotations.ValidationException("This question already exists in the checklist");
            }
        } 
        #endregion

        internal sealed class UserChecklistItemTemplateMetaData
        {
            /// <summary>
            /// AutoGenerateField false keeps the key out of generated UI fields, while Question is
            /// marked required.
            /// </summary>
            [Display(AutoGenerateField = false)]
            [Key]
            public int ItemId { get; set; }

            [Required]
            [Display(Name = "Question")]
            public string Question { get; set; }
        }
    }
}
