/*
 * Records one temperature reading: the incubator it belongs to, found by IncubatorId, the
 * reading's date and its measured value.
 */
using System;
using IncuBird.Infrastructure.Base;

namespace IncuBird.Domain.Model.Temperature
{
    public class TemperatureInfo : EntityBase
    {
        public virtual int TemperatureInfoId { get; set; }
        public virtual int IncubatorId { get; set; }
        public virtual DateTime Date { get; set; }
        public virtual double Temperature { get; set; }
    }
}
