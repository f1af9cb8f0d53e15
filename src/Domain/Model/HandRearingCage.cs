/*
 * Entity for a hand-rearing cage holding its identifiers, a name and lists of birds and
 * temperature readings, all exposed as virtual pass-through properties. The class is partial and
 * derives from EntityBase. Only derived types can use the protected parameterless constructor;
 * other code must supply a cage name. Validate checks the name alone, recording failures in a
 * ValidationEngine and handing them to ThrowIfAny.
 */
using System.Collections.Generic;
using IncuBird.Domain.Model.Temperature;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model
{
    public partial class HandRearingCage : EntityBase
    {
        #region Declarations
        private int _handRearingCageId;
        private int _handRearingCageNumber;
        private string _handRearingCageName;

        /// <summary>
        /// Both lists stay null until assigned, because no constructor creates them.
        /// </summary>
        private IList<Bird> _birds;
        private IList<TemperatureInfo> _temperatureHistory;        
        #endregion Declarations

        #region Properties

        public virtual int HandRearingCageId
        {
            get { return this._handRearingCageId; }
            set { this._handRearingCageId = value; }
        }

        public virtual int HandRearingCageNumber
        {
            get { return this._handRearingCageNumber; }
            set { this._handRearingCageNumber = value; }
        }

        public virtual string HandRearingCageName
        {
            get { return this._handRearingCageName; }
            set { this._handRearingCageName = value; }
        }

        public virtual IList<Bird> Birds
        {
            get { return this._birds; }
            set { this._birds = value; }
        }

        public virtual IList<TemperatureInfo> TemperatureHistory
        {
            get { return this._temperatureHistory; }
            set { this._temperatureHistory = value; }
        }
        #endregion Properties

        #region Constructor
        protected HandRearingCage()
        {

        }

        public HandRearingCage(string cageName)
        {
            this.HandRearingCageName = cageName;
        }
        #endregion Constructor

        public override void Validate()
        {
            ValidationEngine validation = new ValidationEngine();
            // A null or empty name is the only failure recorded; for example, a cage built with ""
            // fails here, while number and id are never checked.
            validation.IsNullOrEmpty(this.HandRearingCageName, "HandRearingCageName");

            validation.ThrowIfAny();
        }
    }
}
