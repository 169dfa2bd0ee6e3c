/*
 * Redeclares AsIObject to return IObject; since the inherited IEcoObject.AsIObject returns
 * IObjectInstance, an implementer must provide both methods, at least one of them explicitly.
 */
using System.Runtime.InteropServices;

namespace Eco.ObjectRepresentation
{
    [ComVisible(true)]
    [Guid("01706422-BE69-4E9C-805B-51D91DFB9646")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IObjectProvider : IEcoObject
    {
        IObject AsIObject();
    }
}
