// Stand-in for the maker's library of the namespace Zenlelio.WELVIREL.PiWeb.Api.Common.Data.
namespace Zenlelio.WELVIREL.PiWeb.Api.Common.Data
{
	/// <summary>
	/// An item of inspection data that has attribute values.
	/// </summary>
	public interface IAttributeItem
	{
		/// <summary>
		/// The item's value of the attribute with the key, or null.
		/// </summary>
		string GetAttributeValue(ushort key);
	}
}
