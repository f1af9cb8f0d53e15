/*
 * Represents a user role as a code and a description. Validate checks both with IsNullOrEmpty, and
 * RoleMetaData marks RoleId as the key through MetadataType.
 */
using System.ComponentModel.DataAnnotations;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;
using IncuBird.Domain.Services;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(RoleMetaData))]
    public class Role : EntityBase
    {

        #region Properties
        public virtual int RoleId { get; set; }
        public virtual string RoleCode { get; set; }
        public virtual string RoleDescription { get; set; }


        #endregion
        #region ctor
        public Role()
        {
        }
        public Role(string roleCode, string roleDescription)
        {
            RoleCode = roleCode;
            RoleDescription= roleDescription;

        }
        #endregion

        #region Validation
        /// <summary>
        /// Both checks run before ThrowIfAny, so a role lacking both code and description reports
        /// both failures in one throw.
        /// </summary>
        public override void Validate()
        {
            ValidationEngine engine = new ValidationEngine();
            engine.IsNullOrEmpty(RoleCode, "RoleCode");
            engine.IsNullOrEmpty(RoleDescription, "RoleDescription");

            engine.ThrowIfAny();
        }
        #endregion

        #region Inner class

        internal sealed class RoleMetaData
        {
            [Key]
            public string RoleId { get; set; }
        }
        #endregion
    }
}
