/*
 * Attaches validation, display and RIA Services attributes to BreedingRoom through a buddy class
 * named in MetadataType. Each attribute on a metadata property applies to the BreedingRoom
 * property with the same name, so the metadata fields and accessors only give those attributes a
 * place to sit and hold no room data. The room id is the key and the room number is required. The
 * three child lists are associations sent along with the room, and the audit values are kept out
 * of generated UI.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel.DomainServices.Server;
using IncuBird.Domain.Model.Temperature;

namespace IncuBird.Domain.Model
{
    [MetadataType(typeof(BreedingRoomMetadata))]
    public partial class BreedingRoom
    {
        internal sealed class BreedingRoomMetadata
        {
            // Metadata classes are not meant to be instantiated.

            #region Local Variables

            private int _breedingRoomId;
            private int _breedingRoomNumber;
            private IList<Incubator> _incubators;
            private IList<HandRearingCage> _handRearingCages;
            private IList<TemperatureInfo> _temperatureHistory;
            private string _createdBy;
            private DateTime _createdDate;
            private string _modifiedBy;
            private DateTime _modifiedDate;

            #endregion Local Variables

            #region Properties

            /// <summary>
            /// Key marks the room's identity. AutoGenerateField false keeps the id out of generated
            /// forms and grids.
            /// </summary>
            [Key]
            [Display(AutoGenerateField = false)]
            public int BreedingRoomId
            {
                get { return _breedingRoomId; }
                set { _breedingRoomId = value; }
            }

            /// <summary>
            /// The property is an int, so Required never sees a null and a room number of 0 still
            /// passes. The label shown for it is Room Number.
            /// </summary>
            [Required]
            [Display(Name="Room Number")]
            public int BreedingRoomNumber
            {
                get { return _breedingRoomNumber; }
                set { _breedingRoomNumber = value; }
            }

            /// <summary>
            /// Include makes the domain service serialize the room's Incubator entities together
            /// with it. The association name and the two key names given here must match existing
            /// properties for the link to resolve.
            /// </summary>
            [Include]
            [Association("Room_Incubators", "IncubatorId", "BreedingRoomId")]
            public IList<Incubator> Incubators
            {
                get { return _incubators; }
                set { _incubators = value; }
            }

            [Include]
            [Association("Room_HandRearingCage", "HandRearingCageId", "BreedingRoomId")]
            public IList<HandRearingCage> HandRearingCages
            {
                get { return _handRearingCages; }
                set { _handRearingCages = value; }
            }

            [Association("Room_TemperatureInfo", "TemperatureInfoId", "BreedingRoomId")]
            [Include]
            public IList<TemperatureInfo> TemperatureHisotory
            {
                get { return _temperatureHistory; }
                set { _temperatureHistory = value; }
            }

            /// <summary>
            /// The four audit properties carry only this attribute, which hides them from generated
            /// UI without changing how they are stored.
            /// </summary>
            [Display(AutoGenerateField = false)]
            public string CreatedBy
            {
                get { return _createdBy; }
                set { _createdBy = value; }
            }

            [Display(AutoGenerateField = false)]

            public DateTime CreatedDate
            {
                get { return _createdDate; }
                set { _createdDate = value; }
            }

            [Display(AutoGenerateField = false)]

            public string ModifiedBy
            {
                get { return _modifiedBy; }
                set { _modifiedBy = value; }
            }

            [Display(AutoGenerateField = false)]

            public DateTime ModifiedDate
            {
                get { return _modifiedDate; }
                set { _modifiedDate = value; }
            }
        }
        #endregion Properties
    }
}
