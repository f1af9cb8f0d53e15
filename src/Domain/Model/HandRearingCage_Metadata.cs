/*
 * Marks HandRearingCageId as the entity key of HandRearingCage through a MetadataType buddy class,
 * whose attributes apply to the entity property with the same name.
 */
using System.ComponentModel.DataAnnotations;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(HandRearingCageMetadata))]
    public partial class HandRearingCage
    {
        internal sealed class HandRearingCageMetadata
        {
            // Metadata classes are not meant to be instantiated.

            #region Properties

            #region Local Variables

            private int _handRearingCageId;

            #endregion Local Variables

            /// <summary>
            /// Renaming the entity's id property without renaming this one loses the key.
            /// </summary>
            [Key]
            public int HandRearingCageId { get { return _handRearingCageId; } set { _handRearingCageId = value; } }

            #endregion Properties
        }
    }
}
