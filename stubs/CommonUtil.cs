// Stand-in for the maker's library of the namespace Zenlelio.WELVIREL.PiWeb.Common.Util.
namespace Zenlelio.WELVIREL.PiWeb.Common.Util
{
	/// <summary>
	/// How an attribute definition comes to the destination.
	/// </summary>
	public enum DataChange
	{
		Add,
		Update,
		ManuallyImported
	}
}
