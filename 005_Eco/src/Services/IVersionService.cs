/*
 * Declares a COM-visible versioning contract that converts between integer versions, DateTime
 * points and elements as they were at a given version. Four GetChangePointCondition overloads each
 * build an AbstractCondition for one object or an object list, across a start–stop version range,
 * optionally limited to an array of member names.
 */
using System;
using System.Runtime.InteropServices;
using Eco.UmlRt;
using Eco.Persistence;
using Eco.ObjectRepresentation;


namespace Eco.Services
{
    [GuidAttribute("0E9B9C5D-20C4-45A7-B5A5-31FF5BD988EB")]
    [ComVisible(true)]
    public interface IVersionService
    {
        IElement GetVersion(int version, IElement element);
        int ElementVersion(IElement element);
        int VersionAtTime(DateTime time);
        DateTime TimeForVersion(int version);
        int CurrentVersion { get; }
        int MaxSavedVersion { get; }
        AbstractCondition GetChangePointCondition(IObjectList objects, int startVersion, int stopVersion, string[] members);
        AbstractCondition GetChangePointCondition(IObjectList objects, int startVersion, int stopVersion);
        AbstractCondition GetChangePointCondition(IEcoObject obj, int startVersion, int stopVersion, string[] members);
        AbstractCondition GetChangePointCondition(IEcoObject obj, int startVersion, int stopVersion);
    }
}
