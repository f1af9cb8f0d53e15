/*
 * Defines a bird species as an id and a description, with annotations supplied through
 * BirdSpeciesMetadata. Validate requires a description and asks DomainBirdSepeciesService whether
 * it is unique before calling ThrowIfAny.
 */
using System;
using System.ComponentModel.DataAnnotations;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(BirdSpeciesMetadata))]
    public class BirdSpecies : EntityBase
    {
        public virtual int SpeciesId { get; set; }

        public virtual string SpeciesDescription { get; set; }

        internal sealed class BirdSpeciesMetadata
        {
            [Key]
            public Int32 SpeciesId { get; set; }

            [Required]
            public String SpeciesDescription { get; set; }
        }

        public override void Validate()
        {
            ValidationEngine valEngine = new ValidationEngine();
            valEngine.IsNullOrEmpty(this.SpeciesDescription, "Species Name");

            var domService = new Services.DomainBirdSepeciesService();
            // The uniqueness query receives this SpeciesId with the description, and it runs even
            // after the empty-description check has failed.
            if (!domService.IsSpeciesDescriptionUnique(this.SpeciesDescription, this.SpeciesId))
            {
                valEngine.AddCustomValidation("The specified species already exists in the system");
            }

            valEngine.ThrowIfAny();
        }
    }
}
