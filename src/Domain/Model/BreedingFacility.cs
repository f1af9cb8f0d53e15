/*
 * Defines the domain shapes for a breeding facility: a facility with an id and a list of rooms, a
 * breeding room holding its incubators, hand-rearing cages and temperature readings, and an
 * email-history record tying an id to a bird id. The classes only store values. No constructor
 * creates their collections, so each list stays null until it is assigned.
 */
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    public class BreedingFacility
    {
        public int FacilityId { get; set; }
        public System.Collections.Generic.List<BreedingRoom> BreedingRooms { get; set; }
    }

    public partial class BreedingRoom : EntityBase
    {
        private int _breedingRoomId;
        private int _breedingRoomNumber;
        /// <summary>
        /// Null until set. The getter hands back this same list, so a caller that adds to it
        /// changes the room's contents.
        /// </summary>
        private System.Collections.Generic.IList<Incubator> _incubators;
        private System.Collections.Generic.IList<HandRearingCage> _handRearingCages;
        private System.Collections.Generic.IList<Temperature.TemperatureInfo> _temperatureHistory;

        public virtual int BreedingRoomId
        {
            get { return _breedingRoomId; }
            set { _breedingRoomId = value; }
        }

        public virtual int BreedingRoomNumber
        {
            get { return _breedingRoomNumber; }
            set { _breedingRoomNumber = value; }
        }

        public virtual System.Collections.Generic.IList<Incubator> Incubators
        {
            get { return _incubators; }
            set { _incubators = value; }
        }

        public virtual System.Collections.Generic.IList<HandRearingCage> HandRearingCages
        {
            get { return _handRearingCages; }
            set { _handRearingCages = value; }
        }

        /// <summary>
        /// The metadata class declares a property spelled exactly TemperatureHisotory, and that
        /// matching name is how its Association and Include attributes reach this property.
        /// </summary>
        public virtual System.Collections.Generic.IList<Temperature.TemperatureInfo> TemperatureHisotory
        {
            get { return _temperatureHistory; }
            set { _temperatureHistory = value; }
        }
    }

    public class FeedingEmailHistory : EntityBase
    {
        private int _emailHistoryId;
        private int _birdId;

        public virtual int EmailHistoryId
        {
            get { return _emailHistoryId; }
            set { _emailHistoryId = value; }
        }

        public virtual int BirdId
        {
            get { return _birdId; }
            set { _birdId = value; }
        }
    }
}
