// Stand-in for the [Include] attribute of WCF RIA Services (System.ServiceModel.DomainServices.Server),
// which no package registry serves. It only marks an association for the web front end's data
// transfer and carries no behaviour here.
using System;

namespace System.ServiceModel.DomainServices.Server
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class IncludeAttribute : Attribute
    {
    }
}
