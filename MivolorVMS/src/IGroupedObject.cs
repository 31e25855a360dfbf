using System; 

namespace Mivolor.VMS
{
	/// <summary>
	/// A named object that belongs to a group identified by GroupID.
	/// </summary>
	public interface IGroupedObject : INamedObject
	{
		Guid GroupID { get; set; }
	}

	public interface IObject
	{
		System.Guid ID { get; }
	}

	public interface INamed
	{
		string Name { get; }
	}

	/// <summary>
	/// An object with both an identifier and a name.
	/// </summary>
	public interface INamedObject : IObject, INamed
	{
	}
}
