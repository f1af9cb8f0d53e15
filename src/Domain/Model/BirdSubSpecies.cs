/*
 * Defines a sub-species belonging to one BirdSpecies, held both as the Species object and as the
 * SpeciesId key. Validate requires a description and asks DomainBirdSepeciesService whether it is
 * unique before calling ThrowIfAny. Bird.SetSubSpecieId calls SetSpecies to copy the key down from
 * the loaded Species.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.ServiceModel.DomainServices.Server;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(BirdSubSpeciesMetadata))]
    public class BirdSubSpecies : EntityBase
    {
        public virtual int SubSpeciesId { get; set; }

        public virtual string SubSpeciesDescription { get; set; }

        public virtual BirdSpecies Species { get; set; }

        /// <summary>
        /// Kept in step with Species only when SetSpecies runs; the metadata marks it Required and
        /// uses it as both ends of the Bird_Species association.
        /// </summary>
        public virtual int SpeciesId { get; set; }

        public override void Validate()
        {
            ValidationEngine valEngine = new ValidationEngine();
            valEngine.IsNullOrEmpty(this.SubSpeciesDescription, "Sub Species Name");

            var domService = new Services.DomainBirdSepeciesService();
            if (!domService.IsSubSpeciesDescriptionUnique(this.SubSpeciesDescription, this.SubSpeciesId))
            {
                valEngine.AddCustomValidation("The specified sub-species already exists in the system");
            }

            valEngine.ThrowIfAny();
        }

        /// <summary>
        /// A null Species causes a NullReferenceException here.
        /// </summary>
        public virtual void SetSpecies()
        {
            this.SpeciesId = this.Species.SpeciesId;
        }

        internal sealed class BirdSubSpeciesMetadata
        {
            [Key]
            public Int32 SubSpeciesId { get; set; }

            [Required]
            public String SubSpeciesDescription { get; set; }

            [Required]
            public Int32 SpeciesId { get; set; }

            [Include, DataMember]
            [Association("Bird_Species", "SpeciesId", "SpeciesId")]
            public BirdSpecies Species { get; set; }
        }
    }
}
