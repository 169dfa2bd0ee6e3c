/*
 * Reports state per object and per property: dirty or new for objects, dirty or invalid for
 * properties.
 */
using System.Runtime.InteropServices;
namespace Eco.Services {
	using Eco.ObjectRepresentation;
	using Eco.UmlRt;
	
	[Guid("1CAEA52A-8DB8-407F-8916-4E3E4FA772CC")]
	[ComVisible(true)]
	public interface IStateService {
		bool IsDirty(IEcoObject obj);
		bool IsDirty(IProperty prop);
		bool IsInvalid(IProperty prop);
		bool IsNew(IEcoObject obj);
	}
}
