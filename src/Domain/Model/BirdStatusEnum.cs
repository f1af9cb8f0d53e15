/*
 * Defines the three statuses a bird can have as data-contract enum members with display names,
 * stored as 0, 1 and 2.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace IncuBird.Domain.Model
{
    [DataContract(Name = "BirdStatus", Namespace = "http://www.mysite.com/site/")]
    public enum BirdStatusEnum
    {
        [EnumMember]
            [Display(Name="Available")]
        Available = 0,
        [EnumMember]
            [Display(Name="Deceased")]
        Deceased = 1,
        [EnumMember]
            [Display(Name="Sold")]
        Sold = 2
    }
}
