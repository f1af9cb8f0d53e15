/*
 * Defines the two food types, hand feeding (0) and solid (1), as data-contract enum members with
 * display names.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace IncuBird.Domain.Model
{
    [DataContract(Name= "FoodType", Namespace = "http://www.mysite.com/site/")]
    public enum FoodTypeEnum
    {
        [EnumMember][Display(Name="Hand Feeding")]
        HandFeeding = 0,
        [EnumMember][Display(Name="Solid ")]
        Solid = 1
    }
}
