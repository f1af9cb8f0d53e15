using System.ComponentModel.DataAnnotations;
using IncuBird.Domain.Model.MetaData;

namespace IncuBird.Domain.Model.MetaData
{
    [MetadataType(typeof(HandRearingCageMetadata))]
    public class HandRearingCage
    {
        internal sealed class HandRearingCageMetadata
        {
            // Metadata classes are not meant to be instantiated.

            #region Properties

            #region Local Varibales

            private int _handRearingCageId;

            #endregion Local Varibales

            [Key]
            public int HandRearingCageId { get { return _handRearingCageId; } set { _handRearingCageId = value; } }

            #endregion Properties
        }
    }
}
